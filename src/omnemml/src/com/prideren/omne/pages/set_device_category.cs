/*
 * Sets the category of one device to the required category parameter. The device is named by the
 * optional device-name parameter, or else is the current device. For English requests the page
 * also appends a one-line info message to the reply.
 */
#define DEBUG
#define TRACE

using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/*****************************************
	* set_device_category class
	*
	*****************************************/
	public class set_device_category : OMPage
	{
	/*****************************************
	*
	* CONSTRUCTOR
	*
	*****************************************/
		public set_device_category()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] MNM_DEVICE_CATEGORY 1 data\n");
		}

	/*****************************************
	*
	* VIRTUAL IMPLEMENTATION
	*
	*****************************************/
		public override void OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.String sDeviceName = "";
			System.String sCategory = "";
			OMDeviceInfo oDvInfo = null;
	    		OMNM oWriteNM = null;

			// A request carrying any field with id 32767 returns at once, with no change and no
			// reply.
			if (oReadNM.OMgetFieldCount(32767) > 0)
			{
				return;
			}

			sDeviceName = OMPage.getOptParam(oReadNM, OMTags.MNM_DEVICE_NAME);
			if (sDeviceName.Length == 0)
				sDeviceName = sCurDevice;

			sCategory = OMPage.getParam(oReadNM, OMTags.MNM_DEVICE_CATEGORY);

			// If the verse returns no device for this lookup, error 7 is raised before anything is
			// changed.
			if ((oDvInfo = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false)) == null)
				throw OMErrors.OMcreate(7, this, "set_device_category");

			oDvInfo.OMsetCategory(sCategory);

			// Other languages change the category without writing any reply.
			if (sLang.CompareTo("english") == 0)
			{
				oWriteNM = new OMNM();
				oWriteNM.OMaddData(OMTags.MNM_INFO, "The aka for " + sDeviceName + " has been set to " + sCategory + ".\n");
				oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
			}
		}
	}
}
