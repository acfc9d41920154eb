/*
 * Removes the device named in the request, but only when the lookup finds it closed. The removal
 * call is chosen by device type and, for IO devices, by IO subtype. Unknown types or subtypes fall
 * through without removing anything or raising an error.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class remove_device : OMPage 
    {
        public remove_device()
        {
            OMsetHelp("MNM_DEVICE_NAME 1 data\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
            string sDeviceName = "";
            OMDeviceInfo oInfo = null;
            OMIODeviceInfo oIoInfo = null;

            sDeviceName = OMPage.getParam(oReadNM, OMTags.MNM_DEVICE_NAME);
            // The lookup asks for an exact name in the CLOSED state; a null result throws
            // ERR_BAD_DEVICE_NAME, so nothing is removed.
            if ((oInfo = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.CLOSED, OMNEVerse.OMEXACT, false)) == null) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_DEVICE_NAME, this, "remove_device");
            }

            switch (oInfo.OMgetType()) {
                case OMDeviceInfo.TIMER:
                    oVerse.OMremoveTimer(sDeviceName);
                    break;
                    
                case OMDeviceInfo.IO:
                    // The cast gives access to the IO subtype, which picks client, server, input
                    // file or output file removal.
                    oIoInfo = (OMIODeviceInfo)oInfo;
                    switch (oIoInfo.OMgetIOType()) {
                        case OMIODeviceInfo.CLIENT:
                            oVerse.OMremoveClient(sDeviceName);
                            break;
                                
                        case OMIODeviceInfo.SERVER:
                            oVerse.OMremoveServer(sDeviceName);
                            break;

                        case OMIODeviceInfo.INPUT_FILE:
                            oVerse.OMremoveInputFile(sDeviceName);
                            break;

                        case OMIODeviceInfo.OUTPUT_FILE:
                            oVerse.OMremoveOutputFile(sDeviceName);
                            break;

                        default:
                            break;
                    }
                    break;
                    
                case OMDeviceInfo.CONNECTOR:
                    oVerse.OMremoveConnector(sDeviceName);
                    break;
                    
                case OMDeviceInfo.QUEUE:
                    oVerse.OMremoveQueue(sDeviceName);
                    break;
                    
                case OMDeviceInfo.EXTERNAL_SOCKET:
                    oVerse.OMremoveExt(sDeviceName);
                    break;

                default:
                    break;
            }
        } 
    }
}
