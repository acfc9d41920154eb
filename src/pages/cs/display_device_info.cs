/*
 * Builds a plain-text report on devices known to the verse and appends it to the reply message.
 * OMrunPage takes at most one filter from the request, tried in the order device name, aka, group
 * name, category. It then walks the device list, calling dumpSpecifiedDeviceInfo for each device
 * whose chosen field equals the filter, or for every device when no filter is given.
 * dumpSpecifiedDeviceInfo writes labelled lines into one shared StringBuilder, adding
 * encyclopaedia, related and physical device and recovery frequency lines by device type. Only the
 * "english" language produces a reply.
 */
using System;
using System.Text;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.pages {
    public class display_device_info : OMPage {
        /// <summary>
        /// Codes compared against OMgetType(); IO and connector devices are both reported as "io"
        /// but get different detail lines.
        /// </summary>
        private const int DEVICE_TYPE_TIMER = 1;
        private const int DEVICE_TYPE_IO = 2;
        private const int DEVICE_TYPE_CONNECTOR = 3;
        private const int DEVICE_TYPE_QUEUE = 4;
        private const int DEVICE_TYPE_EXTERNAL = 5;

        /// <summary>
        /// Codes compared against OMgetState(); open-pending and recover-pending both print "open
        /// pending", close-pending and suspended both print "close pending", and any other value
        /// prints no State line.
        /// </summary>
        private const int DEVICE_STATE_CLOSED = 2;
        private const int DEVICE_STATE_OPEN_PENDING = 3;
        private const int DEVICE_STATE_RECOVER_PENDING = 4;
        private const int DEVICE_STATE_OPEN = 5;
        private const int DEVICE_STATE_CLOSE_PENDING = 6;
        private const int DEVICE_STATE_SUSPENDED = 7;

        /// <summary>
        /// Code handed to OMErrors.OMcreate when the filter selector holds a value the loop does
        /// not handle.
        /// </summary>
        private const int INTERNAL_ERROR = 7;

        public display_device_info() {
            // All four filters are optional, but only the first non-empty one in this order is
            // applied.
            OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data] [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
        }
        public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
            // Collects every device block so the reply is sent in one piece; the capacity is only
            // a starting size.
            StringBuilder oDataSection = new StringBuilder(8192);
            OMNM oNM = new OMNM();
            string optparam = "";
            string tstring = null;
            OMDeviceInfo oDvInfo = null;
            System.Collections.IEnumerator iter = null;
            // Each filter branch below stores its own tag here, and the switch in the loop uses
            // that tag to pick which device field to compare; -1 means no filter.
            int enumParam = -1;
            bool conditionIsSet = false;
            bool trueCondition = false;
            // Only the device-name filter sets this, so the loop stops at the first matching
            // device; the other filters list every match.
            bool returnAfterTrue = false;
            bool returnToCaller = false;

            // Any other language value returns before anything is written to oWriteMsg.
            if (sLang.CompareTo("english") != 0) {
                return;
            }

            // An empty value counts as absent. Once one filter is found, conditionIsSet skips the
            // later checks; a request with both an aka and a group name filters by aka only.
            if (!conditionIsSet) {
                optparam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
                if (optparam.Length != 0) {
                    enumParam = 10000;
                    returnAfterTrue = true;
                    conditionIsSet = true;
                }
            }
            if (!conditionIsSet) {
                optparam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA);
                if (optparam.Length != 0) {
                    enumParam = 10002;
                    returnAfterTrue = false;
                    conditionIsSet = true;
                }
            }
            if (!conditionIsSet) {
                optparam = getOptParam(oReadNM, OMFieldIds.MNM_GROUP_NAME);
                if (optparam.Length != 0) {
                    enumParam = 10609;
                    returnAfterTrue = false;
                    conditionIsSet = true;
                }
            }
            if (!conditionIsSet) {
                optparam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_CATEGORY);
                if (optparam.Length != 0) {
                    enumParam = 10122;
                    returnAfterTrue = false;
                    conditionIsSet = true;
                }
            }

            iter = oVerse.OMgetDeviceList().GetEnumerator();

            // Ends at the end of the device list or as soon as returnToCaller is set after a
            // device-name match.
            while (returnToCaller == false && iter.MoveNext()) {              // while returnToCaller not set
                oDvInfo = (OMDeviceInfo)iter.Current;                  // get next DeviceInfo
                if (conditionIsSet) {                                        // if condition set on command line
                    switch(enumParam) {
                        case 10000:                                           // check for matching value
                            tstring = oDvInfo.OMgetDeviceName();
                            break;
                        case 10002:
                            tstring = oDvInfo.OMgetAka();
                            break;
                        case 10609:
                            tstring = oDvInfo.OMgetGroupName();
                            break;
                        case 10122:
                            tstring = oDvInfo.OMgetCategory();
                            break;
                        default:
                            // When conditionIsSet, enumParam only holds the four tags set above,
                            // so this throw is reached only if a tag is added without a matching
                            // case.
                            throw OMErrors.OMcreate(
                                INTERNAL_ERROR, this, "display_device_info");
                    }
                    // A null field never matches, since string.CompareTo(null) returns a positive
                    // value.
                    if (optparam.CompareTo(tstring) == 0) {
                        trueCondition = true;
                    } else {
                        trueCondition = false;
                    }
                } else {
                    // With no filter, every device in the list is dumped.
                    trueCondition = true;                                // if no condition set
                }
                if (trueCondition) {                                         // if trueCondition is set
                    dumpSpecifiedDeviceInfo(oDvInfo, oDataSection);          // dump device data
                    if (returnAfterTrue) {                                   // if returnAfterTrue is set
                        returnToCaller = true;                               // set returnToCaller to exit while loop
                    }
                }
            }                                                                // end while returnToCaller not set

            // When no device matched, the report text is empty but appendText is still called.
            appendText(oWriteMsg, oNM, oDataSection.ToString());             // return page to client app
        }

        /// <summary>
        /// Writes one device's block: name and aka, type, state, type-specific lines, then category
        /// and group, ending with a blank line. Null text fields become empty strings, so their
        /// lines still appear. The casts below expect the info object to be the subclass that
        /// matches its type code.
        /// </summary>
        protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, StringBuilder oData) {
            int devTypeVal = 0;      // MNM_DEVICE_TYPE
            long recFreq = 0;      // MNM_RECOVER_FREQ
            OMTimerDeviceInfo dvTimer = null;          // UTIMER devices
            OMQueueDeviceInfo dvQueue = null;          // QUEUE devices
            OMConnectorInfo dvConnector = null;          // CONNECTOR devices
            OMIODeviceInfo dvIO = null;          // IO devices
            OMStdCB cb = null;                 // cb for QUEUE, UTIMER, and IO
            OMStdCnnctrCB cbConnector = null;          // cb for CONNECTOR
            OMPageEnc enc = null;                 // enc for QUEUE, UTIMER, IO
            string encName = null;          // MNM_ENCYCLODAEDIA_NAME
            string related_dev = null;          // MNM_RELATED_DEVICE
            string phys_dev = null;          // MNM_PHYSICAL_DEVICE
            string grp_name = null;          // MNM_GROUP_NAME
            string aka = null;          // MNM_DEVICE_AKA
            string cat = null;          // MNM_DEVICE_CATEGORY

            oData.Append(" Device name : " + oDvInfo.OMgetDeviceName() + "\n");

            if ((aka = oDvInfo.OMgetAka()) == null) {
                aka = "";
            }
            oData.Append("                   Aka : " + aka + "\n");

            // These are fetched up front and written later, either in the type-specific section or
            // after it.
            if ((related_dev = oDvInfo.OMgetRelatedDevice()) == null) {
                related_dev = "";
            }
            if ((phys_dev = oDvInfo.OMgetPhysicalName()) == null) {
                phys_dev = "";
            }
            if ((grp_name = oDvInfo.OMgetGroupName()) == null) {
                grp_name = "";
            }
            if ((cat = oDvInfo.OMgetCategory()) == null) {
                cat = "";
            }

            devTypeVal = oDvInfo.OMgetType();
            // An unrecognised type code writes no Type line, and the type-specific switch below
            // then adds nothing.
            switch (devTypeVal) {
                case DEVICE_TYPE_TIMER:
                    oData.Append("                  Type : timer\n");
                    break;
                case DEVICE_TYPE_QUEUE:
                    oData.Append("                  Type : queue\n");
                    break;
                case DEVICE_TYPE_EXTERNAL:
                    oData.Append("                  Type : external\n");
                    break;
                case DEVICE_TYPE_IO:
                case DEVICE_TYPE_CONNECTOR:
                    oData.Append("                  Type : io\n");
                    break;
            }

            switch (oDvInfo.OMgetState()) {
                case DEVICE_STATE_CLOSED:
                    oData.Append("                 State : closed\n");
                    break;
                case DEVICE_STATE_OPEN_PENDING:
                case DEVICE_STATE_RECOVER_PENDING:
                    oData.Append("                 State : open pending\n");
                    break;
                case DEVICE_STATE_OPEN:
                    oData.Append("                 State : open\n");
                    break;
                case DEVICE_STATE_CLOSE_PENDING:
                case DEVICE_STATE_SUSPENDED:
                    oData.Append("                 State : close pending\n");
                    break;
            }

            // For queue, timer and IO devices the Encyclopaedia line appears only when a callback
            // exists, and it shows an empty name when the callback has no page encyclopaedia.
            switch (devTypeVal) {
                case DEVICE_TYPE_QUEUE:
                    dvQueue = (OMQueueDeviceInfo)oDvInfo;
                    cb = (OMStdCB)dvQueue.OMgetCallback();
                    if (cb != null) {
                        enc = cb.OMgetPageEnc();                       // get encyclodaedia
                        if (enc != null) {                             // if encyclodaedia exists
                            encName = enc.OMgetName();                 // get encyclodaedia name
                        } else {
                            encName = "";
                        }
                        oData.Append("         Encyclopaedia : " + encName + "\n");
                    }

                    oData.Append("        Related Device : " + related_dev + "\n");
                    oData.Append("       Physical Device : " + phys_dev + "\n");
                    break;
                case DEVICE_TYPE_TIMER:
                    dvTimer = (OMTimerDeviceInfo)oDvInfo;
                    cb = (OMStdCB)dvTimer.OMgetCallback();
                    if (cb != null) {
                        enc = cb.OMgetPageEnc();                       // get encyclodaedia
                        if (enc != null) {                             // if encyclodaedia exists
                            encName = enc.OMgetName();                 // get encyclodaedia name
                        } else {
                            encName = "";
                        }
                        oData.Append("         Encyclopaedia : " + encName + "\n");
                    }
                    oData.Append("        Related Device : " + related_dev + "\n");
                    oData.Append("       Physical Device : " + phys_dev + "\n");
                    // Timer devices always show a fixed zero frequency here.
                    oData.Append("     Recover Frequency : 0.000000\n");
                    break;
                case DEVICE_TYPE_IO:
                    dvIO = (OMIODeviceInfo)oDvInfo;
                    cb = (OMStdCB)dvIO.OMgetCallback();
                    // Scaled by 1000.0 before formatting with 6 as the second argument; a stored
                    // 2500 gives 2.5.
                    recFreq = dvIO.OMgetRecoverFrequency();
                    if (cb != null) {
                        enc = cb.OMgetPageEnc();                          // get encyclodaedia
                        if (enc != null) {                                // if encyclodaedia exists
                            encName = enc.OMgetName();                    // get encyclodaedia name
                        } else {
                            encName = "";
                        }
                        oData.Append("         Encyclopaedia : " + encName + "\n");
                    }

                    oData.Append("        Related Device : " + related_dev + "\n");
                    oData.Append("       Physical Device : " + phys_dev + "\n");
                    oData.Append("     Recover Frequency : " + OMMisc.OMfmtDbl(recFreq / 1000.0, 6) + "\n");
                    break;
                case DEVICE_TYPE_CONNECTOR:
                    dvConnector = (OMConnectorInfo)oDvInfo;
                    // Connectors use a different callback type whose stream encyclopaedia name is
                    // shown, so this Encyclopaedia line is always written.
                    cbConnector = (OMStdCnnctrCB)dvConnector.OMgetCallback();
                    if ((encName = cbConnector.OMgetStreamEnc()) == null) {    // get encyclodaedia
                        encName = "";                                               // if null, set to ""
                    }
                    oData.Append("         Encyclopaedia : " + encName + "\n");

                    oData.Append("        Related Device : " + related_dev + "\n");
                    oData.Append("       Physical Device : " + phys_dev + "\n");
                    oData.Append("     Recover Frequency : 0.000000\n");
                    break;
                // External devices get only the related and physical device lines, with no
                // encyclopaedia or frequency.
                case DEVICE_TYPE_EXTERNAL:
                    oData.Append("        Related Device : " + related_dev + "\n");
                    oData.Append("       Physical Device : " + phys_dev + "\n");
                    break;
            }
            // Category and group close every block, whatever the type, followed by a blank
            // separator line.
            oData.Append("              Category : " + cat + "\n");
            oData.Append("            Group Name : " + grp_name + "\n");
            oData.Append("\n");
        }
    }
}
