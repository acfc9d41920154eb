namespace com.prideren.omne.pages
{
	using System;
	using com.prideren.omne.om;
	/// <summary>
	/// Summary description for disable_external.
	/// </summary>
	public class disable_external:OMPage
	{
		/// <summary> Constructs a disable_external.
		/// 
		/// </summary>
		/// <exception cref="OMException">Could not write to the default message.
		/// </exception>
		public disable_external():base()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}
		
		/// <summary> Gets the appropriate data from the message being read and disables the
		/// external device.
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
			// The device comes from the message, not from sCurDevice, so one device can disable
			// another. No reply is written.
			oVerse.OMdisableExt(OMPage.getParam(oReadNM, OMTags.DEVICE_NAME));
		}
	}
}
