/*
 * Disables a named device from a request page. It looks the device up and then picks the disable
 * call by the device type. Types other than input and connector raise GENERAL_ARGUMENT_ERROR.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class disable_input : OMPage
	{
		public disable_input()
			{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
			}
		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
			OMMessage oWriteMsg, string sLang)
			{
			String sDeviceName = getParam(oReadNM, OMTags.MNM_DEVICE_NAME);
			OMDeviceInfo oDI;
			
			// A null lookup means no device of that name was found in the requested state. That
			// case is reported as DEVICE_IS_CLOSED.
			if((oDI = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false)) == null)
				{
				throw OMErrors.OMcreate(OMErrors.DEVICE_IS_CLOSED, this,
					"enable_input");
				}
			switch(oDI.OMgetType())
				{
				case OMDevice.INPUT_MASK:
					oVerse.OMdisableInput(sDeviceName);
					break;
				case OMDevice.CONNECTOR_MASK :
					oVerse.OMdisableConnector(sDeviceName);
					break;
				default :
					throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR,
						this, "enable_input");
				}
			}
		}
}
