namespace com.prideren.omne.pages
{
	using System;
	using com.prideren.omne.om;
	/// <summary>
	/// Summary description for remove_enc.
	/// </summary>
	public class remove_enc:OMPage
	{
		
		/// <summary> Constructs a remove_enc.
		/// 
		/// </summary>
		/// <exception cref="OMException">Could not write to the default message.
		/// </exception>
		public remove_enc():base()
		{
			OMsetHelp("MNM_ENC_NAME 1 data\n");
		}
		
		/// <summary> Gets the encyclopaedia name from the message being read, removes
		/// that encyclopaedia and, for english, appends a confirmation to the message being written.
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
		/// <exception cref="OMException">The encyclopaedia is still referenced.
		/// </exception>
		public override void  OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			string sName = "";
			OMEnc oEnc = null;
			OMNM oMessage = null;
			
			sName = OMPage.getParam(oReadNM, OMTags.ENC_NAME);
			
			oEnc = oVerse.OMgetEnc(sName);
			
			// Removal is refused with OM_DEVREF while anything still references the encyclopaedia,
			// and nothing is removed in that case.
			if (oEnc.OMgetRefCount() > 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_DEVREF, this, "remove_enc");
			}
			
			oVerse.OMremoveEnc(sName);
			
			// Only the "english" language gets a confirmation; any other value removes the
			// encyclopaedia silently.
			if (sLang.CompareTo("english") == 0)
			{
				oMessage = new OMNM();
				oMessage.OMaddData(OMTags.SCR_CMD_MSG, "Encyclopaedia " + sName + " has been removed.\n");
				oWriteMsg.OMappendMsg(oMessage.OMwriteMsg());
			}
		}
	}
}
