/*
 * Page that reads the MNM_ENC_NAME parameter from the request, fetches that OMEnc from the verse
 * and flushes its cache.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class flush_cache:OMPage
	{
		public flush_cache()
		{
		}

		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.String sEncName = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
			
			OMEnc oFileEnc = oVerse.OMgetEnc(sEncName);
			oFileEnc.OMflushCache();
		}
	}
}
