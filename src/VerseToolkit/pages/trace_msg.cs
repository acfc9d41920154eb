using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    /**
     * OMPage <p>
     * Page_Name: trace_msg <br>
     * Description: Writes a message to the verse's trace <br>
     */
    public class trace_msg : OMPage
    {
        public trace_msg()
        {
            OMsetHelp("MNM_TEXT 1 <msg>" + "\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, // Verse
                                        string sCurDevice, // Device Name
                                        OMNM oReadNM, // Read NM
                                        OMMessage oWriteMsg, // Write Msg
                                        string sLang) // language
        {
            // Passes the MNM_TEXT value to the verse trace as is; the language is ignored and
            // nothing is written to the response.
            OMMisc.OMtrace(getParam(oReadNM, OMFieldIds.MNM_TEXT));
        }
    }
}
