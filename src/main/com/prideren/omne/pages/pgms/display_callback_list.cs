/*
 * Writes a text listing of encyclopaedias and the pages registered in each, for English requests
 * only. With MNM_ENC_NAME it reports just that encyclopaedia; otherwise it walks the verse's full
 * list. dumpSpecifiedEncInfo formats each entry, and the collected text is sent with appendText.
 */
namespace com.prideren.omne.pages;

using System;
using System.Text;
using System.Collections;
using com.prideren.omne;
using com.prideren.omne.om;
using static com.prideren.omne.om.OMFieldIds;
using System.Collections.Generic;


/*
   displays the callbacks registered in encyclopaedias. 

   MNM_ENC_NAME - Specifies an encyclopaedia name whose callbacks
                  are to be displayed.
*/
public class display_callback_list : OMPage {

    public display_callback_list() {}

    public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, 
				   OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
	StringBuilder sbData = new StringBuilder(8192);
	OMNM oNM = new OMNM();
	string sTarget = "";
	OMEnc oEnc = null;
	IEnumerator enumEncList = null;

	bool bSpecific = false;

	if (sLang.CompareTo(LANG_ENGLISH) != 0) return;

	// An unknown encyclopaedia name throws error 7 before anything is written.
	if (oReadNM.OMgetFieldCount(MNM_ENC_NAME) > 0) {
	    sTarget = getParam(oReadNM, MNM_ENC_NAME);
	    if ((oEnc = oVerse.OMgetEnc(sTarget)) == null) {
                throw OMErrors.OMcreate(7, this, "help");
	    }
	    bSpecific = true;
	}

	if (bSpecific) {
	    dumpSpecifiedEncInfo(oEnc, sbData);
	}
	else {
	    enumEncList = oVerse.OMgetEncList().GetEnumerator();
	    while (enumEncList.MoveNext()) {
		oEnc = (OMEnc)enumEncList.Current;
		dumpSpecifiedEncInfo(oEnc, sbData);
		sbData.Append("\n");
	    }
	}
	appendText(oWriteMsg, oNM, sbData.ToString());
    }

    protected internal virtual  void dumpSpecifiedEncInfo(OMEnc oEnc, StringBuilder oData) {
	// Encyclopaedias that are not of OM_EHR_TYPE add nothing here, yet in list mode the caller
	// still appends a newline for each one, so skipped entries leave blank lines.
	if (oEnc.OMgetType() != OMEnc.OM_EHR_TYPE) return;
	oData.Append(" Encyclopaedia Name : " + oEnc.OMgetName() + "\n");
	oData.Append("        Subscribers : " + oEnc.OMgetRefCount() + "\n");
	oData.Append("\n");
	IEnumerator i;
	if ((i = oEnc.OMgetPageList().GetEnumerator()) != null) {
	    while (i.MoveNext()) {
	        oData.Append("              " + (string)i.Current + "\n");
	    }
	}
    }
}
