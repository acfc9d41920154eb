using System;
using com.prideren.omne.om;
using System.Text;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the 
  /// display_log_info page. Use this page to dump the debug cache.
  /// </summary>
  public class display_log_info : OMPage
  {
    /// <summary>
    /// constructor 
    /// </summary>
    public display_log_info()
    {
    }

    /// <summary> 
    /// execute the page 
    /// </summary>
    /// 
    /// <param name="oVerse">The OmneVerse that is running this page</param>
    /// <param name="sDeviceName">The device from which the calling agent 
    /// retrieved the current message</param>
    /// <param name="oReadNM">The contents of the current message</param>
    /// <param name="oWriteMsg">The message to be sent on the device
    /// upon completion of this page</param>
    /// <param name="sLang">This parameter is ignored by this page.</param>

    public override void
      OMrunPage(OMNEVerse oVerse,
                String sDeviceName,
                OMNM oReadNM,
                OMMessage oWriteMsg,
                String sLang)
    {
      /* This page is called when the user requests debug info. */

      OMNM oWriteNM = new OMNM();
      StringBuilder oResult = new StringBuilder();
      
      // The logger writes its cache straight into oResult. No parameters are read and sLang is
      // ignored, so every caller gets the same dump.
      OMMisc.OMgetLogger().OMdump(oResult);
      // The dump goes back as plain text on the reply message.
      appendText(oWriteMsg, oWriteNM, oResult.ToString());
    }
  }
}
