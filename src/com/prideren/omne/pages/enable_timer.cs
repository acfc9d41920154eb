using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class enable_timer : OMPage
	{
		public enable_timer()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			// Enables the timer of the named device. The device name is required, and this page
			// writes no reply text.
			oVerse.OMenableTimer(OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
		} // end public override OMrunPage
	}   // end public class enable_timer extends OMPage
} // end namespace com.prideren.omne.pages
