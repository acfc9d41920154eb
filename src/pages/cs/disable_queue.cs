/*
 * Disables the queue named by the request's MNM_DEVICE_NAME field through the verse; the
 * constructor registers help naming that single parameter.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages {
    public class disable_queue : OMPage {
        public disable_queue() {
            OMsetHelp("MNM_DEVICE_NAME 1 data\n");
        }
        public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
            oVerse.OMdisableQueue(getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
        }
    }
}
