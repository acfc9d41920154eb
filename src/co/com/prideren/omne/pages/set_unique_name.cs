namespace com.prideren.omne.pages
{
	using System;
	using com.prideren.omne.om;
	/// <summary>
	/// Summary description for set_unique_name.
	/// </summary>
	public class set_unique_name:OMPage
	{
		/// <summary> Constructs a set_unique_name.
		/// 
		/// </summary>
		/// <exception cref="OMException">Could not write to the default message.
		/// </exception>
		public set_unique_name():base()
		{
			OMsetHelp("MNM_UNIQUE_NAME 1 data\n");
		}
		
		/// <summary> Gets the unique name from the message being read and sets it
		/// on the verse.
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
			string sName = "";
			
			// Unlike the other pages, this uses getOptParam with a field id. Whatever it returns
			// for a missing field is passed straight to OMsetUniqueName.
			sName = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_UNIQUE_NAME);
			
			oVerse.OMsetUniqueName(sName);
		}
	}
}
