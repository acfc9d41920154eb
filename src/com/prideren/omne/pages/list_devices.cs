/*
 * Writes the name of every entry in OMgetDeviceList, one per line, as a single text block in the
 * write message. The device name, read message and language arguments are ignored.
 */
using System;
using System.Collections;

using com.prideren.omne.om;

namespace com.prideren.omne.pages {

    public class list_devices : OMPage {

        public list_devices() : base() {
        }

        public override void OMrunPage(OMNEVerse oVerse, 
                                       String sDeviceName, 
                                       OMNM oReadNM, 
                                       OMMessage oWriteMsg, 
                                       String sLang) {
            OMDeviceInfo dev = null;

            IEnumerator enm = null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            OMNM oReportNM = new OMNM();

            enm = oVerse.OMgetDeviceList().GetEnumerator();
            while (enm.MoveNext()) { 
                // Each entry is cast to OMDeviceInfo, so an entry of another type throws
                // InvalidCastException.
                dev = (OMDeviceInfo)(enm.Current);
                sb.Append(dev.OMgetDeviceName() + "\n");
            }

            OMPage.appendText(oWriteMsg, oReportNM, sb.ToString());
        }
    }
} 
