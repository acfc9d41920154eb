using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class queue_data : OMPage
	{
		public queue_data()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data MNM_TEXT 1 data\n");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			string name = OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
			string text = OMPage.getParam(oReadNM, OMFieldIds.MNM_TEXT);
			
			// check and make sure that this device exists
			if (oVerse.OMgetDeviceInState(name, OMStatus.DEVICE_OPEN, OMDeviceInfo.IO, false) == null)
			{
				throw OMErrors.OMcreate(11, this, "queue_data");
			}

			// The text is turned into bytes by OMMisc.OMtoBytes and queued as a new message for
			// that device.
			oVerse.OMqueueMessage(name, new OMMessage(OMMisc.OMtoBytes(text)));
		} // end public override OMrunPage
	}   // end public class queue_data extends OMPage
} // end namespace com.prideren.omne.pages
