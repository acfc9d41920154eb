using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the set_device_aka page.
  /// Use this page to set the Aka string held in a device.
  /// The Aka allows the client to use a "user-friendly" name
  /// for a device that is actually identified by a
  /// device name in OmneVerse.\n\   
  /// [MNM_DEVICE_NAME 1 data] - Omne device name 
  /// (may be different than the name sent to the device) 
  /// - defaults to the current device\n\   		
  /// MNM_DEVICE_AKA 1 data - device aka.
  /// </summary>
  /// 
  public class set_device_aka : OMPage
  {
    /// <summary> 
    /// constructor
    /// </summary>
    public set_device_aka()
    {
      OMsetHelp
        ("[MNM_DEVICE_NAME 1 data] MNM_DEVICE_AKA 1 data\n");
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
                string sCurDevice,
                OMNM oReadNM,
                OMMessage oWriteMsg,
                string sLang)
    {
      String sDevice = "";
      String sDeviceAka = "";
      OMDeviceInfo oDevice = null;
			
      // If the incoming message already carries an error, the page returns before reading any
      // parameter, so nothing changes and no reply is sent.
      if( oReadNM.OMgetFieldCount(FID.MNM_ERROR_MSG) > 0) return;
      
      sDevice = getOptParam(oReadNM, FID.MNM_DEVICE_NAME);
      // A device name that is absent or blank falls back to the device the current message came
      // from.
      if (sDevice.Length==0)
      {
        sDevice = sCurDevice;
      }
      sDeviceAka = getParam(oReadNM, FID.MNM_DEVICE_AKA);

      // The device must already be open. Closed or unknown devices come back null and throw
      // not-found, leaving the aka unchanged.
      oDevice = oVerse.OMgetDeviceInState(sDevice,
                                          OMDeviceInfo.OM_STATE_OPEN, 
                                          OM_DEVICE_MODE_RW, 
                                          false);
      if (oDevice==null)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND, 
                                this, "set_device_aka");
      }
      oDevice.OMsetAka (sDeviceAka);
			
      if(sLang.CompareTo("english") == 0)
      {
        OMNM oWriteNM = new OMNM();
        // The reply names the resolved device, which is the current device when no name was given.
        oWriteNM.OMaddData(FID.MNM_INFO_MSG, "The aka for " + sDevice + " has been set to " + sDeviceAka + ".\n");
        oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
      }
    }
  }
}
