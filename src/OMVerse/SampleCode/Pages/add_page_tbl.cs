/*
 * Adds a page table to a lexed page encyclopaedia, taking both names from the request parameters
 * listed in the help text. A cast failure while fetching the encyclopaedia is turned into
 * ERR_MSG_TRUNCATED.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class add_page_tbl : OMPage 
    {
        public add_page_tbl()
        {
            OMsetHelp("MNM_ENC_NAME 1 data MNM_TBL_NAME 1 data\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
            OMLexedEnc oEnc;

            string sEncName = OMPage.getParam(oReadNM, OMTags.MNM_ENC_NAME);
            string sTblName = OMPage.getParam(oReadNM, OMTags.MNM_TBL_NAME);

            try {
                oEnc = oVerse.OMgetLexedPageEnc(sEncName);
            }
            catch (System.InvalidCastException) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "add_page_tbl");
            }

            oEnc.OMaddPageTbl(sTblName);
        }
    }
}
