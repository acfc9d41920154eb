using System;
using System.Text;

using System.Collections;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class display_enc_page_info : OMPage 
    {
        public display_enc_page_info() : base()
        {
            OMsetHelp("[MNM_ENC_NAME 1 data]\n");
        }

        /// <summary>
        /// Replies with one MNM_FMTTD_DATA field listing the pages of the named page encyclopaedia,
        /// or of every encyclopaedia when MNM_ENC_NAME is absent.
        /// </summary>
        public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
            StringBuilder oData = new StringBuilder (8192);
            OMNM oAppendNM = new OMNM();
            string sEncName = "";
            OMEnc oEnc = null;
            IEnumerator oEncIter = null;

            Boolean bSpecific = false;
            
            // Only English output exists; any other language returns with nothing appended. sLang
            // must not be null.
            if (sLang.CompareTo("english") != 0) {
                return;
            }

            if (oReadNM.OMgetFieldCount(OMTags.MNM_ENC_NAME) > 0) {
                sEncName = OMPage.getParam(oReadNM, OMTags.MNM_ENC_NAME);
                // A name matching no encyclopaedia throws ERR_BAD_DEVICE_NAME.
                if ((oEnc = oVerse.OMgetEnc(sEncName)) == null) {
                    throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_DEVICE_NAME, this, "display_enc_page_info");
                }
                bSpecific = true;
            }

            if (bSpecific == true) {
                dumpSpecifiedEncInfo(oEnc, oData);
            }
            else { // assume they requested the info for all encyclopaedias
                oEncIter = oVerse.OMgetEncList().GetEnumerator();
                while (oEncIter.MoveNext()) {
                    oEnc = (OMEnc)oEncIter.Current;
                    // Encyclopaedias that are not page ones add only the separating blank line.
                    dumpSpecifiedEncInfo(oEnc, oData);
                    oData.Append("\n");
                }
            }

            oAppendNM.OMaddData(OMTags.MNM_FMTTD_DATA, oData.ToString());
            oWriteMsg.OMappendMsg (oAppendNM.OMwriteMsg());
        }

        /// <summary>
        /// Appends the encyclopaedia name and each page's details; returns with nothing appended
        /// unless the type is PAGE_ENC.
        /// </summary>
        protected internal virtual void dumpSpecifiedEncInfo(OMEnc oEnc, StringBuilder oData)
        {
            OMPageEnc oPageEnc;
            OMLexRefEntry oPageRefEntry;

            if (oEnc.OMgetType() != OMEnc.PAGE_ENC) {
                return;
            }

            oPageEnc = (OMPageEnc)oEnc;
            oData.Append(" Encyclopaedia Name : " + oPageEnc.OMgetName() + "\n");
            oData.Append("\n");

            IEnumerator oPageIter;
            if ((oPageIter = oPageEnc.OMgetPageList().GetEnumerator()) != null) {
                while (oPageIter.MoveNext()) {
                    string sPage = (string)oPageIter.Current;

                    // A page whose reference cannot be fetched is skipped, not allowed to fail the
                    // whole listing.
                    try {
                        oPageRefEntry = oPageEnc.OMgetPageRef(sPage);
                    }
                    catch (OMException) {
                        continue;
                    }

                    oData.Append("                   Page : " + oPageRefEntry.OMgetLexRef() + "\n");
                    oData.Append("       Permission Level : " + oPageRefEntry.OMgetPermissionLevel() + "\n");
                    oData.Append("           Page Routine : " + oPageRefEntry.OMgetPage() + "\n");
                    oData.Append("          Page Help Fmt : " + oPageRefEntry.OMgetHelp() + "\n");
                    oData.Append("\n");
               }
            }
            else {
                oData.Append(" No help specified for this encyclopaedia.\n");
            }
        }
    }
}
