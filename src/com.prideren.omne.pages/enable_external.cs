/*
 * Takes the device name parameter from the request and hands it to OMenableExt. Nothing is written
 * to the reply.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class enable_external : OMPage
	{
		public enable_external()
			{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
			}
		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
			OMMessage oWriteMsg, string sLang)
			{
			oVerse.OMenableExt(getParam(oReadNM, OMTags.MNM_DEVICE_NAME));
			}
		}
}
