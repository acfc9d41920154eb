using System;
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class unset_device_category : OMPage
	{
		public unset_device_category()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data]\n");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			string name = "";
			OMDeviceInfo oDvInfo = null;
			OMNM oNM;

			// get parms
			name = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
			if (name.Length == 0)
			{
				name = sCurDevice;
			}

			// check and make sure that this device exists and is runnig
			oDvInfo = oVerse.OMgetDeviceInState(name, OMDeviceInfo.ANY, 6, false);
			if (oDvInfo == null)
			{
				throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "unset_device_category");
			}

			// Null clears the category. Running this on a device with no category gives the same
			// message.
			oDvInfo.OMsetCategory(null);


			// display results
			if (sLang.CompareTo("english") == 0)
			{
				oNM = new OMNM();
				oNM.OMaddData(OMFieldIds.MNM_TEXT, "The category for " + name + " has been unset.\n");
				oWriteMsg.OMappendMsg(oNM.OMwriteMsg());
			}
		} // end public override OMrunPage
	}   // end public class unset_device_category extends OMPage
} // end namespace com.prideren.omne.pages
