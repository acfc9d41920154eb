namespace com.prideren.omne.pages
{
	using System;
	using com.prideren.omne.om;
	/// <summary>
	/// Summary description for insert_into_broadcast_list.
	/// </summary>
	public class insert_into_broadcast_list:OMPage
	{
		/// <summary> Constructs an insert_into_broadcast_list.
		/// 
		/// </summary>
		public insert_into_broadcast_list():base()
		{
			// The help text names the one field this page reads, the device name.
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}
		
		/// <summary> Gets the device name from the message being read and inserts
		/// that device into the broadcast list.
		/// 
		/// </summary>
		/// <param name="oVerse">Callback Object.
		/// </param>
		/// <param name="sCurDevice">The name of the current device.
		/// </param>
		/// <param name="oReadNM">The message read in the callback.
		/// </param>
		/// <param name="oWriteMsg">The message to be written.
		/// </param>
		/// <param name="sLang">The language to be used when sending messages.
		/// </param>
		public override void  OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			// The device comes from the message, not from sCurDevice, so one device can add
			// another. Nothing is written to oWriteMsg.
			oVerse.OMinsertIntoBroadcastList(OMPage.getParam(oReadNM, OMTags.DEVICE_NAME));
		}
	}
}
