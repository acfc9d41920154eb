/*
 * Page that adds an encyclopaedia to the verse by the name in MNM_ENC_NAME and confirms it in
 * English.
 */
namespace com.prideren.omne.pages;

using System;
using com.prideren.omne;
using com.prideren.omne.om;
using static com.prideren.omne.om.OMFieldIds;

/*
  Adds a page Encyclopaedia (no packages until add_package_to_enc):
  Parameters
    o MNM_ENC_NAME 1 data
*/

public class add_page_enc : OMPage {

    public add_page_enc() {
	OMsetHelp("MNM_ENC_NAME 1 data\n");
    }

    public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
	string sEncName = getParam(oReadNM, MNM_ENC_NAME);

	oVerse.OMaddPageEnc(sEncName);

	// Only an English request gets a confirmation; any other language adds the encyclopaedia but
	// writes no reply text.
	if (sLang.CompareTo(LANG_ENGLISH) == 0) {
	    appendText(oWriteMsg, new OMNM(), "Encyclopaedia " + sEncName + " has been added.\n");
	}
    }
}
