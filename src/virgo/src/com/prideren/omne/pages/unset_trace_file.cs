/*
 * Ignores the request fields and calls OMMisc.OMunsetTraceFile, sending back no reply content.
 */
using com.prideren.omne.om;



namespace com.prideren.omne.pages
{
public class unset_trace_file : OMPage {
  public unset_trace_file() {
  }

  public override void OMrunPage(OMNEVerse oVerse, string sDeviceName,
			 OMNM oReadNM, OMMessage oWriteMsg, string sLang) {

    OMMisc.OMunsetTraceFile();

  }

} // class unset_trace_file

} // end package
