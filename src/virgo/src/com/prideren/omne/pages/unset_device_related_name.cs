/*
 * Clears the related-device name of an open device. A device not found open in both states throws
 * code 7. If no related device is set, the page throws code 8 and leaves the device unchanged.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
public class unset_device_related_name : OMPage {
  public unset_device_related_name() {
    OMsetHelp("MNM_DEVICE_NAME 1 data\n");
  }

  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice,
			 OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
    
    string sDeviceName = getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);

    OMDeviceInfo oDvInfo;

    if ((oDvInfo = oVerse.OMgetDeviceInState(
			  sDeviceName,
			OMAppStates.OMverseAPIstate.OM_STATE_OPEN,
			OMAppStates.OMappState.OM_STATE_OPEN, false)) == null) {
      throw OMErrors.OMcreate(7, this, "unset_device_related_name");
    }

    if (oDvInfo.OMgetRelatedDevice() == null) {
      throw OMErrors.OMcreate(8, this, "unset_device_related_name");

    }
      
    oDvInfo.OMsetRelatedDevice(null);
  }

} // class unset_device_related_name


} // end package
