/*
 * Page that, when run, forces a garbage collection through GC.Collect, leaving the reply message
 * untouched.
 */
using System;
using System.Diagnostics;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class finalize:OMPage
	{
		public finalize()
		{
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			Process.GetCurrentProcess();
			GC.Collect();
		}
	}
}
