using System;
using System.Collections;

using System.Xml.XPath;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

using com.prideren.omne.pages;

namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:reset_device_meters page.
 </summary>
*/
public class reset_device_meters : OMPage
{
  /** constructors **/
  public reset_device_meters()
  {
    // The brackets mark the device name as optional. Without it, the meters of every device are
    // reset.
    OMsetHelp("[MNM_DEVICE_NAME 1 data]\n");
  }


  public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM,
    OMMessage oWriteMsg, String sLang)
  {
    /**
     <summary>
     This method executes the page. It is identified by its sLexRef.
     </summary>
     <param name="oVerse">
     The first parameter is OmneVerse object .
     </param>
     <param name="oReadNM">
     The second parameter is handle on the OMNM to read from. If applicable,
     the function called extracts information from this object.
     </param>
     <param name="oWriteMsg">
     The third parameter is a handle to the OMMessage object where the function
     writes. This object is reset before the function call.
     </param>
     <param name="sLang">
     The fourth parameter is the language selected. OMPageCallback are language
     dependant.
     </param>
     <exception cref="System.Exception">
     Generic thrown exception.
     Thrown when the operation fails.
     </exception>
    */

    string              sName = "";
    OMDeviceInfo        oDvInfo     = null;
    OMNM		oRetNM		= null;
    IEnumerator         oList = null;
    bool                bSpecificDevice = false;  // the device name was passed in

    // Any language other than the default returns at once, with no reset and no reply.
    if (sLang.CompareTo(OMTags.DEFAULT_LANGUAGE) != 0)
    {
      return;
    }

    if (oReadNM.OMgetFieldCount(OMNMTags.MNM_DEVICE_NAME) > 0)
    {
      sName	= getParam(oReadNM,OMNMTags.MNM_DEVICE_NAME);

      // A named device that cannot be found throws error 7, and no meters are reset.
      if ((oDvInfo = oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false)) == null)
      {
        throw  OMErrors.OMcreate(7,this,"reset_device_meters");
      }

      bSpecificDevice = true;
    }

    if (bSpecificDevice)
    {
      resetSpecifiedDeviceMeters(oDvInfo);
    }
    else
    {
      // Without a device name, every device in the device list is reset in turn.
      oList = oVerse.OMgetDeviceList().GetEnumerator();

      while(oList.MoveNext())
      {
	oDvInfo = (OMDeviceInfo)(oList.Current);
        resetSpecifiedDeviceMeters(oDvInfo);
      }
    } 

    if (sLang.CompareTo(OMTags.DEFAULT_LANGUAGE) == 0)
    {
      oRetNM = new OMNM();
      // The confirmation goes in the MNM_ERR_MESSAGE field, not MNM_TEXT.
      oRetNM.OMaddData(OMNMTags.MNM_ERR_MESSAGE, "Meters have been reset.\n");
      oWriteMsg.OMappendMsg(oRetNM.OMwriteMsg());
    }
  }

  /// <summary>
  /// A NullReferenceException is swallowed. This covers a device with no meters, so one such device
  /// does not stop the reset of all the others.
  /// </summary>
  protected internal virtual void resetSpecifiedDeviceMeters(OMDeviceInfo oDvInfo)
  {
    try
    {
      oDvInfo.OMgetDeviceMeters().OMreset();
    }
    catch (NullReferenceException)
    {
      //Do Nothing
    }
  }
}
}
