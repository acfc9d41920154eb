/*
 * Disables output for the device named by the required MNM_DEVICE_NAME parameter; nothing is
 * written back.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class disable_output : OMPage
	{
		public disable_output()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			oVerse.OMdisableOutput(OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
		}
	}
}
