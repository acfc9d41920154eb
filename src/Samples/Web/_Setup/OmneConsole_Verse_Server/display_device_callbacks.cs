/*
 * Builds a text report of devices and the class names of their registered callbacks, then appends
 * it to the reply message. The request may carry one filter. It is the first non-empty field among
 * device name, aka, group name and category, checked in that order. Each device's matching
 * property must equal the filter exactly. A device-name filter stops at the first match, the other
 * filters report every match, and with no filter every device is reported.
 */
using System;
using System.Text;
using System.Collections;

using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class display_device_callbacks : OMPage
    {
        public display_device_callbacks()
        {
            OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data] " +
                "[MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
        }


        public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM,
            OMMessage oWriteMsg, string sLang)
        {
            StringBuilder oData = new StringBuilder(8192);
            OMNM oWriteNM = new OMNM();

	        string sParam = "";
            string sMatchParam = null;

            OMDeviceInfo oDvInfo = null;
            IEnumerator iEnum = null;
            int iMatchTag = -1;
            bool bMatchRequest = false;
            bool bFoundDevice = false;
            bool bMatchFullname = false;
            bool bMatchFirst = false;

            // Any language that does not compare equal to "english" returns here, so nothing is
            // appended to the reply.
            if (sLang.CompareTo("english") != 0)
            {
                return;
            }

            // bMatchRequest starts false, so this chain picks the first non-empty field and skips
            // the rest. For example, an empty name, aka "X" and group "G" give an aka filter of
            // "X" and ignore the group.
            if (bMatchRequest == false)
            {
                sParam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
                if (sParam.Length != 0)
                {
                    iMatchTag = OMFieldIds.MNM_DEVICE_NAME;
                    // Only the device-name filter sets bMatchFirst, which makes the loop stop
                    // after one match; names are presumably unique, while aka, group and category
                    // can match several devices.
                    bMatchFirst = true;
                    bMatchRequest = true;
                }
            }

            if (bMatchRequest == false)
            {
                sParam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA);
                if (sParam.Length != 0)
                {
                    iMatchTag = OMFieldIds.MNM_DEVICE_AKA;
                    bMatchFirst = false;
                    bMatchRequest = true;
                }
            }

            if (bMatchRequest == false)
            {
                sParam = getOptParam(oReadNM, OMFieldIds.MNM_GROUP_NAME);
                if (sParam.Length != 0)
                {
                    iMatchTag = OMFieldIds.MNM_GROUP_NAME;
                    bMatchFirst = false;
                    bMatchRequest = true;
                }
            }

            if (bMatchRequest == false)
            {
                sParam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_CATEGORY);
                if (sParam.Length != 0)
                {
                    iMatchTag = OMFieldIds.MNM_DEVICE_CATEGORY;
                    bMatchFirst = false;
                    bMatchRequest = true;
                }
            }

            iEnum = oVerse.OMgetDeviceList().GetEnumerator();
            // bFoundDevice becomes true only after a match under bMatchFirst, so without a name
            // filter the whole list is walked.
            while (!bFoundDevice && iEnum.MoveNext())
            {
                oDvInfo = (OMDeviceInfo)iEnum.Current;

                if (bMatchRequest)
                {
                    switch (iMatchTag)
                    {
                        case OMFieldIds.MNM_DEVICE_NAME:
                            sMatchParam = oDvInfo.OMgetDeviceName();
                            break;
                        case OMFieldIds.MNM_DEVICE_AKA:
                            sMatchParam = oDvInfo.OMgetAka();
                            break;
                        case OMFieldIds.MNM_GROUP_NAME:
                            sMatchParam = oDvInfo.OMgetGroupName();
                            break;
                        case OMFieldIds.MNM_DEVICE_CATEGORY:
                            sMatchParam = oDvInfo.OMgetCategory();
                            break;
                        default:
                            throw OMErrors.OMcreate(OMErrorCodes.PAGE_INSTANCE_RUNTIME,
                                this, "display_device_callbacks"); /* should never happen */
                    }
                    // String.Compare is case-sensitive. A device whose property is null never
                    // equals a non-empty sParam, so such a device is never reported under that
                    // filter.
                    if (String.Compare(sParam, sMatchParam) == 0)
                    {
                        bMatchFullname = true;
                    }
                    else
                    {
                        bMatchFullname = false;
                    }
                }
                else
                {
                    // Without a filter every device counts as a match and is dumped.
                    bMatchFullname = true;
                }
                if (bMatchFullname)
                {
                    dumpSpecifiedDeviceInfo(oDvInfo, oData);
                    if (bMatchFirst)
                    {
                        bFoundDevice = true;
                    }
                }
            }

            // The report is appended even when no device matched, in which case the text is empty.
            appendText(oWriteMsg, oWriteNM, oData.ToString());
        }

        /// <summary>
        /// Appends one block per device: a name line with the aka in parentheses, then five
        /// labelled lines and a blank separator line. A missing callback leaves its label followed
        /// by nothing. Because it is protected internal virtual, a derived page can change the
        /// block format without touching the filtering in OMrunPage.
        /// </summary>
        protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, StringBuilder oData)
        {
            OMCallback cb = null;
            String sDvAka = null;
            String sServiceCB = "";
            String sStartCB = "";
            String sFinishCB = "";
            String sSalvager = "";
            String sEndCB = "";


            oData.Append(" Device name : " + oDvInfo.OMgetDeviceName());
            // A null or empty aka both end the name line without parentheses.
            if ((sDvAka = oDvInfo.OMgetAka()) == null || sDvAka.Length == 0)
            {
                oData.Append("\n");
            }
            else
            {
                oData.Append(" (" + sDvAka + ")" + "\n");
            }

            // Callbacks are shown by the full name of their runtime class, not by any value they
            // hold.
            if ((cb = oDvInfo.OMgetCallback()) != null)
            {
                sServiceCB = cb.GetType().FullName;
            }
            if ((cb = oDvInfo.OMgetStartClose()) != null)
            {
                sStartCB = cb.GetType().FullName;
            }
            if ((cb = oDvInfo.OMgetFinishOpen()) != null)
            {
                sFinishCB = cb.GetType().FullName;
            }
            if ((cb = oDvInfo.OMgetEndNotifier()) != null)
            {
                sEndCB = cb.GetType().FullName;
            }
            // The salvager is read as a string rather than a callback object, so it is printed as
            // is, with null shown as an empty field.
            if ((sSalvager = oDvInfo.OMgetSalvager()) == null)
            {
                sSalvager = "";
            }

            oData.Append("             Service Callback : " + sServiceCB + "\n");
            oData.Append("         Start Close Callback : " + sStartCB + "\n");
            oData.Append("         Finish Open Callback : " + sFinishCB + "\n");
            oData.Append("            Salvager Callback : " + sSalvager + "\n");
            oData.Append("        End Notifier Callback : " + sEndCB + "\n");
            oData.Append("\n");
        }
    }
}
