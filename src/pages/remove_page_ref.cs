using System;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;
namespace com.prideren.omne.pages
{
	/// <summary> Removes a page reference from a page encapsulation.</summary>
    public class remove_page_ref : OMPage
    {
        public remove_page_ref()
        {

            this.OMsetHelp(
                                "MNM_ENC_NAME          1 data "
                                + "MNM_PAGE_ROUTINE_NAME  1 data "
                                + "MNM_LEX_REF            1 data "
                                + "[MNM_HELP_FMT 1 data] "
                                + "[MNM_IS_FULLY_QUALIFIED 1 {yes|no}]\n"
                );
        }
		/// <param name="oVerse">OMNEVerse object of caller.
		/// </param>
		/// <param name="sCurDevice">device originating call
		/// </param>
		/// <param name="oReadNM">netMessage caller.
		/// </param>
		/// <param name="oWriteMsg">OMMessage calling.
		/// </param>
		/// <param name="sLang">Lang
		/// </param>
		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			OMPageEnc oEnc;
			// These empty defaults are always overwritten by getParam before use.
			System.String sEncName = "";
			System.String sPage = "";
			
			sEncName = getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
			
			// The reference to remove is identified by MNM_LEX_REF and taken from the
			// encapsulation named in MNM_ENC_NAME, which is looked up anew on each call.
			sPage = getParam(oReadNM, OMFieldIds.MNM_LEX_REF);
			
			// Get the enc
			oEnc = oVerse.OMgetPageEnc(sEncName);
			
			// Remove the reference
			oEnc.OMremovePageRef(sPage);
		}
	}
}
