/*
 * Adds a page reference to a named encoder, taking the encoder name, routine name and lex
 * reference as required parameters and a help format and fully-qualified flag as optional ones. It
 * first asks for a lexed encoder. Only an OMBAD_VALUE error from that lookup makes it fall back to
 * a plain page encoder, which receives just the lex reference and routine name.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class add_page_ref : OMPage
	{
		public add_page_ref()
		{
			OMsetHelp("MNM_ENC_NAME 1 data MNM_PAGE_ROUTINE_NAME 1 data MNM_LEX_REF 1 data [MNM_HELP_FMT 1 data] [MNM_IS_FULLY_QUALIFIED 1 {yes|no}]\n");
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			OMPageEnc encPageEnc = null;
			OMLexedEnc encLexedEnc = null;
			System.String sEncName = "";
			System.String sRoutineName = "";
			System.String sLexRef = "";
			System.String sHelpFmt = "";
			System.String sTmp = "";
			bool bIsLexed = false;
			bool bIsFullyQualified = false;
			
			sEncName = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
			sRoutineName = OMPage.getParam(oReadNM, OMFieldIds.MNM_PAGE_ROUTINE_NAME);
			sLexRef = OMPage.getParam(oReadNM, OMFieldIds.MNM_LEX_REF);
			sHelpFmt = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_HELP_FMT);
			
			// Only "yes" sets the flag; "no" or an absent value clears it, and any other text
			// throws OMBAD_VALUE.
			sTmp = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_IS_FULLY_QUALIFIED);
			if (sTmp.CompareTo("yes") == 0)
				bIsFullyQualified = true;
			else if ((sTmp.CompareTo("no") == 0) || (sTmp.Length == 0))
				bIsFullyQualified = false;
			else
				throw OMErrors.OMcreate(OMErrors.OMBAD_VALUE, this, "add_page_ref");
			
			try
			{
				encLexedEnc = oVerse.OMgetLexedPageEnc(sEncName);
				bIsLexed = true;
			}
			catch (OMException e)
			{
				if (e.OMgetLastError() == OMErrors.OMBAD_VALUE)
				{
					encPageEnc = oVerse.OMgetPageEnc(sEncName);
					bIsLexed = false;
				}
				else
					throw e;
			}
			
			if (bIsLexed)
				encLexedEnc.OMaddPageRef(sLexRef, sRoutineName, sHelpFmt, 0, bIsFullyQualified);
			else
				encPageEnc.OMaddPageRef(sLexRef, sRoutineName);
		}
	}
}
