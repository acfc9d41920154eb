/*
 * Reads an encoder name and a package from the request and adds the package to that encoder.
 * OMaddPackage raises errors for a null or duplicate package.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
public class add_package_to_enc : OMPage {
  public add_package_to_enc() {
    OMsetHelp("MNM_ENC_NAME 1 data MNM_PACKAGE 1 data\n");
}

  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice,
			 OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
    string sEnc = getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
    string sPKG = getParam(oReadNM, OMFieldIds.MNM_PACKAGE);
    
    oVerse.OMgetEnc(sEnc).OMaddPackage(sPKG);
  }
} // add_package_to_enc

} // end package
