using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the add_enc page.
  /// This page adds an Encyclopaedia to an OmneVerse's decoder(s)
  /// for a given OMPage language.
  /// The last MNM field in the Encyclopaedia is MNM_LANG
  /// and should contain the OMPage language.\n\
  /// MNM_ENC_NAME 1 data - the name of the encyclopaedia (e.g. example)
  /// </summary>
  public class add_enc : OMPage
  {
    /// <summary>
    /// constructor
    /// </summary>
    public add_enc()
    {
      OMsetHelp("MNM_ENC_NAME 1 data\n");
    }
    
    /// <summary>
    /// execute the page
    /// </summary>
    /// 
    /// <param name="oVerse">The OmneVerse that is running this page</param>
    /// <param name="sCurDevice">The device from which the calling agent 
    /// retrieved the current message</param>
    /// <param name="oReadNM">The contents of the current message</param>
    /// <param name="oWriteMsg">The message to be sent on the device
    /// upon completion of this page</param>
    /// <param name="sLang">An informational reply is added only
    /// when this is "english".</param>
    public override void
      OMrunPage(OMNEVerse oVerse,
                String sCurDevice,
                OMNM oReadNM,
                OMMessage oWriteMsg,
                String sLang)
    {
      String sEncName = null; 
			
      sEncName = getParam(oReadNM, FID.MNM_ENC_NAME);

      // The encyclopaedia is added before the language check, so callers using any other language
      // still get it added, with no confirmation.
      oVerse.OMaddLexedPageEnc(sEncName); 
		
      // Only the exact lowercase "english" gets the info message. A null sLang throws here, after
      // the add has already happened.
      if(sLang.CompareTo("english") == 0)
      {	
        OMNM oWriteNM = new OMNM();
        oWriteNM.OMaddData(FID.MNM_INFO_MSG, "Encyclopaedia " + sEncName + " has been added.\n");
        oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
      }		
    }
  }
}
