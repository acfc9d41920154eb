using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of the unset_device_aka page.
  /// Use this page to clear the Aka string held in a device.\n\
  /// [MNM_DEVICE_NAME 1 data] - Omne device name
  /// - defaults to the current device
  /// </summary>
  public class unset_device_aka : OMPage
  {
    /// <summary> constructor</summary>
    public unset_device_aka()
    {
      OMsetHelp("[MNM_DEVICE_NAME 1 data]\n");
    }

    /// <summary> execute the page (see set_device_aka)</summary>
    public override void
      OMrunPage(OMNEVerse oVerse,
                string sCurDevice,
                OMNM oReadNM,
                OMMessage oWriteMsg,
                string sLang)
    {
      String sDevice = getOptParam(oReadNM, FID.MNM_DEVICE_NAME);
      OMDeviceInfo oDevice = null;

      if (sDevice.Length==0)
      {
        sDevice = sCurDevice;
      }
      oDevice = oVerse.OMgetDeviceInState(sDevice,
                                          OMDeviceInfo.OM_STATE_OPEN,
                                          OM_DEVICE_MODE_RW,
                                          false);
      if (oDevice==null)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "unset_device_aka");
      }
      oDevice.OMsetAka(null);

      if(sLang.CompareTo("english") == 0)
      {
        OMNM oWriteNM = new OMNM();
        oWriteNM.OMaddData(FID.MNM_INFO_MSG, "The aka for " + sDevice + " has been unset.\n");
        oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
      }
    }
  }
}
