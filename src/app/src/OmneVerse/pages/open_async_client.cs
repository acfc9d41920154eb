/*
 * Page that reads MNM_DEVICE_NAME from the request and asks the verse to open that client
 * asynchronously, as its help text describes.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class open_async_client:OMPage
	{
		public open_async_client()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			oVerse.OMopenClientAsync(OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME)); // device name field
		}
	}
}
