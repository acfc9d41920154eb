/*
 * Reads the required device name field from the request and passes it to the verse's
 * OMdisableInputRecovery call, writing no reply text.
 */
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class disable_input_recovery : OMPage
    {
        public disable_input_recovery()
        {
            OMsetHelp("MNM_DEVICE_NAME 1 data\n");
        }


        public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
            OMMessage oWriteMsg, string sLang)
        {
            oVerse.OMdisableInputRecovery(getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
        }
    }
}
