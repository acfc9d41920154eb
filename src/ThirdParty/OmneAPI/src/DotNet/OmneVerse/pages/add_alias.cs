using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the add_alias page.
  /// Use this page to store an an alias in an OmneVerse.  
  /// MNM_GENERIC_PARAMETER 1 data - a string representing the name of an OmneVerse Object.
  /// </summary>
  public class add_alias : OMPage
  {
    /// <summary>
    ///  Constructor
    /// </summary>
    public add_alias()
    {
      OMsetHelp("MNM_GENERIC_PARAMETER 1 data\n");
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
      String sObjectName = null; 
			
      sObjectName = getParam(oReadNM, FID.MNM_GENERIC_PARAMETER);

      // The alias is stored before the language check, so every caller gets it added and only the
      // reply text depends on sLang.
      oVerse.OMaddAlias(sObjectName); 
		
      // Only the exact lowercase "english" matches. A null sLang throws here, after the alias has
      // already been added.
      if(sLang.CompareTo("english") == 0)
      {	
        OMNM oWriteNM = new OMNM();
        oWriteNM.OMaddData(FID.MNM_INFO_MSG, "Alias " + sObjectName + " has been added.\n");
        oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
      }		
    }
  }
}
