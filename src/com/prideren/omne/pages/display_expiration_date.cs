/*
 * Writes one line to the reply with the expiration date from OMPrimal, formatted by
 * OMMisc.OMgetFmtTime. It ignores the request fields and the language.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class display_expiration_date : OMPage
	{
		public display_expiration_date()
		{
		}

		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			OMNM oNM = new OMNM();
			System.Text.StringBuilder sData = new System.Text.StringBuilder();
            System.DateTime dt = OMPrimal.OMgetExpDate();
			sData.Append("Expiration Date : " + OMMisc.OMgetFmtTime(dt, 1) + "\n");
			OMPage.appendText(oWriteMsg, oNM, sData.ToString());
		} // end public override OMrunPage
	}   // end public class display_expiration_date extends OMPage
} // end namespace com.prideren.omne.pages
