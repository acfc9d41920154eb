/*
 * Flips the cacheable flag of one encoding, named by the request's encoding-name parameter and
 * looked up in the verse: a set flag is cleared and a clear flag is set, and nothing is written to
 * the reply.
 */
#define DEBUG
#define TRACE

using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/*****************************************
	* toggle_cacheable class
	*
	*****************************************/
	public class toggle_cacheable : OMPage
	{
	/*****************************************
	*
	* CONSTRUCTOR
	*
	*****************************************/
		public toggle_cacheable()
		{ }

	/*****************************************
	*
	* VIRTUAL IMPLEMENTATION
	*
	*****************************************/
		public override void OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.String sEncName = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
			OMEnc oEnc = oVerse.OMgetEnc(sEncName);

			if (oEnc.OMgetCacheable())
			{
				oEnc.OMclearCacheable();
				// Returning here keeps the set call below from undoing the clear.
				return;
			}
			oEnc.OMsetCacheable();
		}
	}
}
