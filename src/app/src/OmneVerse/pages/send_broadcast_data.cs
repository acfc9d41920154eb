/*
 * Page that takes the MNM_TEXT parameter from the request, converts it to bytes in a new OMMessage
 * and broadcasts that message through the verse.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class send_broadcast_data:OMPage
	{
		public send_broadcast_data()
		{
			OMsetHelp("MNM_TEXT 1 data\n");
		}

		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.String sData = null;
			
			sData = OMPage.getParam(oReadNM, OMFieldIds.MNM_TEXT); // text message field
			
			OMMessage oSendMsg = new OMMessage(OMMisc.OMtoBytes(sData));
			
			oVerse.OMsendBroadcastMessage(oSendMsg);
		}
	}
}
