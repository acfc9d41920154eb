/*
 * Reports open and close counts for devices, for English requests only. The first non-empty
 * filter, checked in the order device name, aka, group, category, picks which device field is
 * compared against the given value. With no filter, every device is reported. A device-name filter
 * stops after the first match, while the other filters report every match.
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
   dumps the device counters. 

   MNM_DEVICE_NAME - Specifies a specific device whose counter is to be dumped.
   MNM_DEVICE_AKA  - Specifies a name other than the device name.
   MNM_GROUP_NAME  - Specifies the group name.
   MNM_DEVICE_CATEGORY - Specifies the category name.
*/
public class display_device_counts : OMPage {

    public display_device_counts() {
	OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data] [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
    }

    public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, 
				   OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
	StringBuilder sbData = new StringBuilder(8192);

	OMNM oNM = new OMNM();
	string sParam = "";
	string sCmp = null;
	OMDeviceInfo oDvInfo = null;
	IEnumerator enumList = null;
	
	// iKey records which filter won. The aka branch uses the literal 10002 both when it is set and
	// in the switch below, so the two must stay equal.
	int iKey = -1;
	bool bFlag = false;
	bool bMatch = false;
	bool bBreakLoop = false;

	bool bSpecific = false;

	if (sLang.CompareTo(LANG_ENGLISH) != 0) return;

	// MNM_DEVICE_NAME
	if (!bFlag) {
	    sParam = getOptParam(oReadNM, MNM_DEVICE_NAME);
	    if (sParam.Length != 0) {
		iKey = MNM_DEVICE_NAME;
		bSpecific = true;
		bFlag = true;
	    }
	}

	// MNM_DEVICE_AKA
	if (!bFlag) {
	    sParam = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA);
	    if (sParam.Length != 0) {
		iKey = 10002;
		bSpecific = false;
		bFlag = true;
	    }
	}
	
	// MNM_GROUP_NAME
	if (!bFlag) {
	    sParam = getOptParam(oReadNM, MNM_GROUP_NAME);
	    if (sParam.Length != 0) {
		iKey = MNM_GROUP_NAME;
		bSpecific = false;
		bFlag = true;
	    }
	}

	// MNM_DEVICE_CATEGORY
	if (!bFlag) {
	    sParam = getOptParam(oReadNM, MNM_DEVICE_CATEGORY);
	    if (sParam.Length != 0) {
		iKey = MNM_DEVICE_CATEGORY;
		bSpecific = false;
    		bFlag = true;
	    }
	}
    
        enumList = oVerse.OMgetDeviceList().GetEnumerator();
	// bBreakLoop ends the walk after the first match, but only when filtering by device name.
	while (!bBreakLoop && enumList.MoveNext()) {
	    oDvInfo = (OMDeviceInfo)enumList.Current;
	    if (bFlag) {
		switch (iKey) {
		  case MNM_DEVICE_NAME:
		    sCmp = oDvInfo.OMgetDeviceName();
		    break;
		  case 10002:
		    sCmp = oDvInfo.OMgetAka();
		    break;
		  case MNM_GROUP_NAME:
		    sCmp = oDvInfo.OMgetGroupName();
		    break;
		  case MNM_DEVICE_CATEGORY:
		    sCmp = oDvInfo.OMgetCategory();
		    break;
		  default:
		    throw OMErrors.OMcreate(7, this, "display_device_counts");
		}
		// A null field value never matches, because CompareTo ranks null below any non-empty
		// string.
		bMatch = (sParam.CompareTo(sCmp) == 0) ? true : false;
	    }
	    else bMatch = true;

	    if (bMatch) {
		dumpSpecifiedDeviceCounts(oDvInfo, sbData);
		if (bSpecific) bBreakLoop = true;
	    }
	}
	appendText(oWriteMsg, oNM, sbData.ToString());
    }

    /// <summary>
    /// Each count is right-aligned in a 10-character column. For example, an open count of 42 has
    /// two digits and gets eight leading blanks, while a count wider than 10 digits gets no
    /// padding.
    /// </summary>
    protected internal virtual  void dumpSpecifiedDeviceCounts(OMDeviceInfo oDvInfo, StringBuilder oData) {
	string sAka = null;

	oData.Append(" Device name : " + oDvInfo.OMgetDeviceName());
	// The aka is shown in parentheses only when it is non-null and non-empty.
	if ((sAka = oDvInfo.OMgetAka()) != null && sAka.Length != 0) {
	    oData.Append(" (" + sAka + ")");
	}
	oData.Append("\n  Open count : ");
	string data = System.Convert.ToString(oDvInfo.OMgetOpenCount());
	int blanks = 10 - data.Length;
	while (blanks > 0) {
	    oData.Append(" ");
	    blanks--;
	}
	oData.Append(data);
	oData.Append("\n");
	oData.Append(" Close count : ");
	data = System.Convert.ToString(oDvInfo.OMgetCloseCount());
	blanks = 10 - data.Length;
	while (blanks > 0) {
	    oData.Append(" ");
	    blanks--;
	}
	oData.Append(data);
	oData.Append("\n\n");
    }
}
