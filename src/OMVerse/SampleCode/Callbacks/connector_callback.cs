/*
 * For a named connector device and a server stream, checks that the connector exists and is open,
 * then registers a server under the stream's own name with this callback's stream encyclopaedia,
 * stream callback and the given context. It then opens the server and enables input and output.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class connector_callback : OMStdCnnctrCB 
    {
        public connector_callback() : base() {}

        public override void OMcall(string sDeviceName, OMServerStream oServer, object oContext)
        {
            OMDeviceInfo oInfo;
            OMConnectorInfo oCnnctr;

            // Check the state of the calling device
            if ((oInfo = PRO_oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, OMDeviceInfo.CONNECTOR, false)) == null) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "OMcall");
            }

            // Only an open connector may add servers; any other state throws ERR_BAD_PARM.
            if (oInfo.OMgetState() != OMDeviceInfo.OPEN) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_PARM, this, "OMcall");
            }

            oCnnctr = (OMConnectorInfo)oInfo;

            // A connector with the broadcast flag registers a broadcast server; both paths use
            // admin priority.
            if (oCnnctr.OMgetBroadcastFlag() == true) {
                PRO_oVerse.OMaddBroadcastServer(oServer.OMgetName(), sDeviceName, PRO_sStreamEnc, "callbacks_encyclopaedia",
                                                PRO_sStreamCB, oContext, OMTags.ADMIN_PRIORITY);
            }
            else {
                // Add the server with the same name and context as the connector
                PRO_oVerse.OMaddServer(oServer.OMgetName(), sDeviceName, PRO_sStreamEnc, "callbacks_encyclopaedia",
                                       PRO_sStreamCB, oContext, OMTags.ADMIN_PRIORITY);
            }

            // Open the server
            try {
                // Failures while opening or enabling are only logged; errors from the add calls
                // above are outside the try and reach the caller.
                PRO_oVerse.OMopenServer(oServer.OMgetName(), oServer);
                PRO_oVerse.OMenableInput(oServer.OMgetName());
                PRO_oVerse.OMenableOutput(oServer.OMgetName());
            }
            catch (OMException e) {
                OMMisc.OMlog(sDeviceName + " failed to open server " + oServer.OMgetName() + ".\n" + e);
            }
        }
    }
}
