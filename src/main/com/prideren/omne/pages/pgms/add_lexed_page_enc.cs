/*
 * Adds a lexed-page encyclopaedia, named by the required MNM_ENC_NAME, through the verse. Only
 * English requests get a one-field success message appended to the reply; other languages get no
 * reply text.
 */
namespace com.prideren.omne.pages;

using System;
using com.prideren.omne;
using com.prideren.omne.om;
using static com.prideren.omne.om.OMFieldIds;

/*
  Adds a (lexed) Encyclopaedia:
  Parameters
    o MNM_ENC_NAME 1 data
*/

public class add_lexed_page_enc : OMPage {

    public add_lexed_page_enc() {
	OMsetHelp("MNM_ENC_NAME 1 data\n");
    }

    public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
	string sEncName = null;
	OMNM oWriteNM = null;

	sEncName = getParam(oReadNM, MNM_ENC_NAME);

	oVerse.OMaddLexedPageEnc(sEncName);

	if (sLang.CompareTo(LANG_ENGLISH) == 0) {
	    oWriteNM = new OMNM();
	    oWriteNM.OMaddData(OMMisc.MISC_ID_SUCCESS_MESSAGE,
			       "(Lexed) Encyclopaedia " + sEncName + " has been added.\n");
	    oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
	}
    }
}
