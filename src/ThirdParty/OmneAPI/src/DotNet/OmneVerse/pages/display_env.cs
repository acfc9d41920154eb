using System;
using System.Collections;
using System.Text;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the
  /// display_env page.
  /// It retrieves the contents of all environment
  /// variables the calling agent can see or
  /// if a name is specfied, just the contents of that variable.\n\  
  /// [MNM_ENVIRONMENT_VARIABLE 1 data]
  /// </summary>
  public class display_env : OMPage
  {
    /// <summary>
    /// constructor
    /// </summary>
    public display_env()
    {
      OMsetHelp("[MNM_ENVIRONMENT_VARIABLE 1 data]\n");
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
    /// <param name="sLang">The page does nothing unless this is "english".</param>
    public override void
    OMrunPage(OMNEVerse oVerse,
              String sDeviceName,
              OMNM oReadNM,
              OMMessage oWriteMsg,
              String sLang)
    {
      StringBuilder oResult = new StringBuilder(8192);
      OMNM oNm = new OMNM();
      IDictionary oEnv = null;
      IDictionaryEnumerator oIter = null;
      String sVarName = "";
      String sVarValue = "";
      // Checked before the parameter is read, so for other languages an unknown variable raises no
      // error and no reply is sent.
      if(sLang.CompareTo("english") != 0)
        return;
      if(oReadNM.OMgetFieldCount(FID.MNM_ENVIRONMENT_VARIABLE) > 0)
      {
        sVarName = getParam(oReadNM, FID.MNM_ENVIRONMENT_VARIABLE);
        sVarValue = OMMisc.OMgetEnv(sVarName);
        // A null value means the variable is not set, and this is reported as not found rather
        // than as an empty reply.
        if(sVarValue == null)
        {
          throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                  this, 
                                  "display_env");
        }
        // A single variable is written as "name value", while the full listing below uses
        // "name=value".
        oResult.Append(sVarName + " " + sVarValue + "\n");
      }
      else
      {
        oEnv = OMMisc.OMgetEnvSet();
        oIter = oEnv.GetEnumerator();
        while (oIter.MoveNext())
        {
          // The casts assume string keys and values. Any other entry type throws
          // InvalidCastException partway through the listing.
          sVarName = (String)oIter.Key;
          sVarValue = (String)oIter.Value;
          oResult.Append(sVarName + "=" + sVarValue + "\n");
        }
      }
      appendText(oWriteMsg, oNm, oResult.ToString());
    }
  }
}
