/*
 * Disables the connector named by the request's MNM_DEVICE_NAME field through the verse and writes
 * nothing to the reply.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages {
    public class disable_connector : OMPage {
        public disable_connector() {
        }
        public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
            oVerse.OMdisableConnector(getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
        }
    }
}
