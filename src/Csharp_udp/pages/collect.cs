/*
 * Forces a garbage collection of all generations when run; all arguments are ignored and nothing
 * is written.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class collect : OMPage
	{
		public collect()
		{
		}

		public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.GC.Collect();
		}
	}
}
