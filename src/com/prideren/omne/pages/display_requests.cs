/*
 * Builds a text report of the requests queued on the device named by MNM_DEVICE_NAME in the read
 * message. Only the language "english" is handled. The device is looked up, and its callback must
 * be a request_handler_callback with a non-null request list. Each request is then written with
 * its text, a repeat count and a dump, and the whole text is appended to the write message as one
 * block.
 */
using System;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.pages {
    public class display_requests : OMPage {

        public display_requests() : base() {

            OMsetHelp("MNM_DEVICE_NAME 1 data\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, 
                                       String sDeviceName, 
                                       OMNM oReadNM,
                                       OMMessage oWriteMsg, 
                                       String sLang) {
            System.Text.StringBuilder oSB = new System.Text.StringBuilder(8 * 1024);
            OMNM oReportNM = new OMNM();
            String sReqLast = "";

            String sMyDevice = null;
            OMDeviceInfo oDev = null;
            OMCallback oCB = null;
            OMRequest oReq = null;
            request_handler_callback oReqCB = null;
            OMList oReqList = null;

            int nDups = 0;

            // Any other language returns silently, with nothing appended.
            if (sLang.CompareTo("english") != 0) {
                return;
            }

            sMyDevice = OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
            oDev = (OMDeviceInfo)oVerse.OMgetDeviceInState(sMyDevice, OMDeviceInfo.ANY, 6, 
                                                           false);
            if (oDev == null) {
                throw OMErrors.OMcreate(7, this, "display_requests");
            }

            oCB = oDev.OMgetCallback();
            // A device with no callback returns without appending anything.
            if (oCB != null) {

                try {
                    // A callback of another type makes this cast throw. The catch records a
                    // message and leaves oReqCB null, so the check below writes only that message.
                    oReqCB = (request_handler_callback)oCB;
                } catch (InvalidCastException) {
                    oSB.Append("The device " + sMyDevice + 
                               " does not have a service routine that handles request queueing." + 
                               "\n");
                }

                // A null request list writes an empty text block, because nothing has been added
                // to oSB yet.
                if (oReqCB == null ||
                    (oReqList = oReqCB.OMgetRqList()) == null) {
                    OMPage.appendText(oWriteMsg, oReportNM, oSB.ToString());
                    return;
                }

                oReq = (OMRequest)(oReqList.OMgetFirstItem());
                while (oReq != null) {
                    // Counts consecutive repeats only. Example: requests A, A, B, A get counts 0,
                    // 1, 0, 0.
                    if (oReq.OMgetRequest().CompareTo(sReqLast) == 0) {
                        nDups++;
                    } else {
                        sReqLast = oReq.OMgetRequest();
                        nDups = 0;
                    }

                    oSB.Append("       Request : " + oReq.OMgetRequest() + 
                               " (" + nDups + ")" + "\n");

                    oReq.OMdump(true, oSB);
                    oSB.Append("\n");

                    oReq = (OMRequest)(oReqList.OMgetNextItem());
                }

                OMPage.appendText(oWriteMsg, oReportNM, oSB.ToString());
            }
        }
    }
} 
