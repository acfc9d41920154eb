/*
 * Turns input on for a named device. The device must be found open in both the verse API state and
 * the app state, otherwise the page throws code 7. A fixed-input device gets OMenableInput and an
 * in/out device gets OMenableConnector; any other device type throws code 6.
 */
using com.prideren.omne.om;


namespace com.prideren.omne.pages
{
public class enable_input : OMPage {
  public enable_input() {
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
      throw OMErrors.OMcreate(7, this, "enable_input");
    }

    switch(oDvInfo.OMgetType()) {

    case OMAppCodes.OM_DEVICE_FIXED_INPUT_TYPE :
      oVerse.OMenableInput(sDeviceName);
      break;
    case OMAppCodes.OM_DEVICE_INOUT_TYPE :
      oVerse.OMenableConnector(sDeviceName);
      break;
      
    default :
      throw OMErrors.OMcreate(6, this, "enable_input");
    }
  }

} // enable_input

} // end package
