/*
 * Flips the verse's logging state: if logging is enabled it is disabled, otherwise it is enabled.
 * Nothing is written to the reply, and the request fields are ignored.
 */
namespace com.prideren.omne.pages
{
	using OMNEVerse = com.prideren.omne.om.OMNEVerse;
	using OMNM = com.prideren.omne.om.OMNM;
	using OMMessage = om.OMMessage;
	using OMPage = om.OMPage;
	
	/// <summary> Toggles logging on or off.
	/// </summary>
	public class toggle_logging:OMPage
	{
		public toggle_logging()
		{
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, string sCurDevice, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, string sLang)
		{
			if (oVerse.OMloggingEnabled())
				oVerse.OMdisableLogging();
			else
				oVerse.OMenableLogging();
		}
	}
}
