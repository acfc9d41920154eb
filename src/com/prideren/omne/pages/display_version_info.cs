/*
 * Answers a request with the version string from OMMisc.OMgetVersion, appended as text to the
 * outgoing message. The request fields, device name and language are not read.
 */
namespace com.prideren.omne.pages
{
	using OMMessage = om.OMMessage;
	using OMNEVerse = om.OMNEVerse;
	using OMNM = om.OMNM;
	using OMPage = om.OMPage;
	using OMMisc = om.OMMisc;
	
	
	/// <summary> Handles the OMNM structure for poll_version command</summary>
	public class display_version_info:OMPage
	{
		public display_version_info()
		{
			
		}
		public override void  OMrunPage(OMNEVerse oVerse, string sDeviceName, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, string sLang)
		{
			OMNM oNMLocal;
			System.Text.StringBuilder sbData;
			string sData;
			oNMLocal = new OMNM();			
			sbData = new System.Text.StringBuilder();
			sbData.Append(OMMisc.OMgetVersion());
			sData = sbData.ToString();
			// A new, empty OMNM is passed to appendText together with the version text.
			appendText(oWriteMsg, oNMLocal, sData);
		}
	}
}
