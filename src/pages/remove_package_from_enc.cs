using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> Removes a package from a page encapsulation.</summary>
    public class remove_package_from_enc : OMPage
    {
        public remove_package_from_enc()
        {
            this.OMsetHelp("MNM_ENC_NAME 1 data MNM_PACKAGE 1 data\n");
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
			System.String sEnc;
			System.String sPkg;
			
			// Both request fields are read before the lookup. The package is removed from the
			// encapsulation named in MNM_ENC_NAME, which is looked up anew on each call.
			sEnc = getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
			
			sPkg = getParam(oReadNM, OMFieldIds.MNM_PACKAGE);
			
			// Get the enc, and remove package
			oVerse.OMgetPageEnc(sEnc).OMremovePackage(sPkg);
		}
	}
}
