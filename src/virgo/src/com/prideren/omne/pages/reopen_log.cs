/*
 * Closes the current log and installs a new default logger. Only English requests receive a
 * confirmation line; other languages get no reply content.
 */
using System;

using com.prideren.omne.om;


namespace com.prideren.omne.pages
{
public class reopen_log : OMPage {
  public reopen_log() {
  }

  public override void OMrunPage(OMNEVerse oVerse, string sDeviceName,
			 OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
    OMNM oWriteNM = null;

    // close the current log and reopen the default
    OMMisc.OMcloseLog();
    OMMisc.OMsetLogger(new OMLogger());
	
    if (sLang.CompareTo(OMAppNames.OM_APP_NAME_lang_english) == 0) {
      oWriteNM = new OMNM();
      oWriteNM.OMaddData(OMDataCodes.OM_ERROR_MESSAGE_LINE,
			 "The log has been reopened.\n");
      oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
    }
  }

} // reopen_log

} // com.prideren.omne.pages
