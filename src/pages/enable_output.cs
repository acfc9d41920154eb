using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> Enables an output device.</summary>
    public class enable_output : OMPage
    {
        public enable_output()
		{

            this.OMsetHelp(
                 "MNM_DEVICE_NAME 1 data\n"
            );
		}
        /// <summary> this callback is used to enable an output device</summary>
        public override void OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{

			// Acts on the device named in MNM_DEVICE_NAME, the one field the help text declares,
			// not on sCurDevice.
			oVerse.OMenableOutput(getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
		}
	}
}
