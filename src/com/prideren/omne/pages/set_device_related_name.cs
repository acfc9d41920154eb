using System;

using System.Xml.XPath;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

using com.prideren.omne.pages;

namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:set_device_related_name page.
 </summary>
*/
public class set_device_related_name : OMPage
{
  /** constructors **/
  public set_device_related_name()
  {
    // Both the device name and the related name are required.
    OMsetHelp("MNM_DEVICE_NAME 1 data MNM_DEVICE_RELATED_NAME 1 data\n");
  }


  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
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

    string              sDeviceName = "";
    string              sRelatedDevice = "";
    OMDeviceInfo        oDvInfo     = null;

    sDeviceName = getParam(oReadNM, OMNMTags.MNM_DEVICE_NAME);
    sRelatedDevice = getParam(oReadNM, OMNMTags.MNM_DEVICE_RELATED_NAME);

    // Only the device itself is looked up; a failure throws error 7.
    if ((oDvInfo = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false)) == null)
    {
      throw OMErrors.OMcreate(7, this, "set_device_related_name");
    }

    // The related name is stored as given. It is never checked against the device list, so it may
    // name a device not yet present.
    oDvInfo.OMsetRelatedDevice(sRelatedDevice);
  }
}
}
