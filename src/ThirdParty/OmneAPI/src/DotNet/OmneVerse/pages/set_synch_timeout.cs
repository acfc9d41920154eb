using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the set_synch_timeout page.  
  /// Use this page to set the timeout value (in seconds) 
  /// for the OMisSynched function.
  /// This value represents the amount of time 
  /// that OMisSynched will wait for a response.\n\
  /// MNM_TIME 1 data - timeout value (in seconds). 
  /// Negative values are not allowed.\n\
  /// This timeout value is a system-wide value,
  /// it is not specific to any device.
  /// </summary>
  public class set_synch_timeout : OMPage
  {
    /// <summary>
    ///  constructor
    /// </summary>
    public set_synch_timeout()
    {
      OMsetHelp("MNM_TIME 1 data\n");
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
              string sDeviceName,
              OMNM oReadNM,
              OMMessage oWriteMsg,
              string sLang)
    {
      string sValue = "";
      sValue = getParam(oReadNM, FID.MNM_TIME);
      // Parsing happens before the range check. Non-numeric text throws FormatException, and
      // values outside the range of long throw OverflowException. Zero passes.
      long iTimeout = Int64.Parse(sValue);
      if (iTimeout < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA,
                                  this, 
                                  "set_synch_timeout");
      }
      
      // The timeout applies system-wide, not to any one device. No reply is added, whatever sLang
      // holds.
      OMMisc.OMsetSynchTimeOut(iTimeout);
    }
  }
}
