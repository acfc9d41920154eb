using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.pages
{
    /**
     * OMPage <p>
     * Page_Name: set_trace_rollover_bytes <br>
     * Description: Sets the value of trace file rollover
     * Returns: Nothing.
     */
    public class set_trace_rollover_bytes : OMPage
    {
        public set_trace_rollover_bytes()
            : base()
        {
            /*
             * Multiple parameters are separated by '\n'
             */
            OMsetHelp("MNM_GENERIC_PARAMETER 1 <max bytes(0 for unlimited)>" + "\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, // Verse
                                        string sDeviceName, // Device Name
                                        OMNM oReadNM, // Read NM
                                        OMMessage oWriteMsg, // Write Msg
                                        string sLang) // language
        {
            /* 
             * Set actual trace rollover bytes
             */

            OMMisc.OMsetTraceMaxBytes(getParamInt(oReadNM, 24000));
        }
    }
}
