/*
 * Reads the device name from the request and passes it to the verse to enable output recovery.
 */
using com.prideren.omne.om;


namespace com.prideren.omne.pages
{
public class enable_output_recovery : OMPage {
  public enable_output_recovery() {
    OMsetHelp("MNM_DEVICE_NAME 1 data\n");
  }

  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice,
			 OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
    oVerse.OMenableOutputRecovery(getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
  }

} // enable_output_recovery

} // end package 
