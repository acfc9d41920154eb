using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class drop_queue : OMPage
	{
		public drop_queue()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}

		/// <summary>
		/// Drops the queue of the named device. The device name is required, and no reply text is
		/// written.
		/// </summary>
		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			oVerse.OMdropQueue(OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
		} // end public override OMrunPage
	}   // end public class drop_queue extends OMPage
} // end namespace com.prideren.omne.pages
