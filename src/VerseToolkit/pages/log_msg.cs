using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.pages
{
    /**
     * OMPage <p>
     * Page_Name: log_msg <br>
     * Description: Logs a message for the verse <br>
     */
    public class log_msg : OMPage
    {
        public log_msg()
        {
            // The help text lists the one field this page reads.
            OMsetHelp("MNM_TEXT 1 <msg>" + "\n");
        }

        /// <summary>
        /// Logs the MNM_TEXT field of the read NM. Nothing is added to oWriteMsg, so the reply
        /// carries no data from this page.
        /// </summary>
        public override void OMrunPage(OMNEVerse oVerse, // Verse
                                        string sCurDevice, // Device Name
                                        OMNM oReadNM, // Read NM
                                        OMMessage oWriteMsg, // Write Msg
                                        string sLang) // language
        {
            /* 
             * Log user sent message
             */
            OMMisc.OMlog(getParam(oReadNM, OMFieldIds.MNM_TEXT));
        }
    }
}
