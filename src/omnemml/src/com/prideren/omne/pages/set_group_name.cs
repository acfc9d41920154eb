/*
 * Sets the group name of one device to the required group parameter. The device is named by the
 * optional device-name parameter, or else is the current device. English requests also get a
 * one-line info message appended to the reply.
 */
#define DEBUG
#define TRACE

using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/*****************************************
	* set_group_name class
	*
	*****************************************/
	public class set_group_name : OMPage
	{
	/*****************************************
	*
	* CONSTRUCTOR
	*
	*****************************************/
		public set_group_name()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] MNM_GROUP_NAME 1 data\n");
		}

	/*****************************************
	*
	* VIRTUAL IMPLEMENTATION
	*
	*****************************************/
		public override void OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.String sDeviceName = "";
			System.String sGroup = "";
			OMDeviceInfo oDvInfo = null;
	    		OMNM oWriteNM = null;

			sDeviceName = OMPage.getOptParam(oReadNM, OMTags.MNM_DEVICE_NAME);
			// An empty or absent device-name parameter falls back to the device the request came
			// through.
			if (sDeviceName.Length == 0)
				sDeviceName = sCurDevice;

			sGroup = OMPage.getParam(oReadNM, OMTags.MNM_GROUP_NAME);

			// If the verse returns no device for this lookup, error 7 is raised before the group
			// is changed.
			if ((oDvInfo = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false)) == null)
				throw OMErrors.OMcreate(7, this, "set_group_name");

			oDvInfo.OMsetGroupName(sGroup);

			// Other languages change the group without writing any reply.
			if (sLang.CompareTo("english") == 0)
			{
				oWriteNM = new OMNM();
				oWriteNM.OMaddData(OMTags.MNM_INFO, "The aka for " + sDeviceName + " has been set to " + sGroup + ".\n");
				oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
			}
		}
	}
}
