/*
 * Validates a request to create a device and then registers it with the verse. The required name,
 * type and open routine, plus any optional fields, are read from oReadNM. The type decides which
 * open routines and extra fields are allowed, and the open routine alone then picks which OMadd
 * call creates the device. Once the device is added, it is looked up again so that its group and
 * category, which none of the add calls take, can be set on its info.
 */
namespace com.prideren.omne.pages;

using System;
using com.prideren.omne;
using com.prideren.omne.om;
using static com.prideren.omne.om.OMFieldIds;

/*
  Adds a device:

  This page can be used to add either an OMNE IO, a timer device, queue, or an external device.  
  The parms that should be passed in are the following:

  Mandatory parms for both device types:
    o MNM_DEVICE_NAME 1 data 
    o MNM_DEVICE_TYPE 1 data                       (io, timer, queue, external)
    o MNM_DEVICE_OPEN_ROUTINE_NAME 1 data
  
  Optional parms for both device types:

    o MNM_GROUP_NAME 1 data
    o MNM_DEVICE_CATEGORY 1 data
    o MNM_DEVICE_RELATED_NAME 1 data
    o MNM_PHYSICAL_DEVICE_NAME 1 data
    o MNM_DEVICE_SERVICE_ROUTINE_NAME 1 data
    o MNM_FINISH_OPEN_ROUTINE_NAME 1 data
    o MNM_START_CLOSE_ROUTINE_NAME 1 data
    o MNM_TM_EXEC_FREQUENCY 1 data
    o MNM_DEVICE_RECOVER_FREQUENCY 1 data

*/


public class add_device : OMPage {
    public add_device() {
	// The help text lists the same parameters that OMrunPage reads; bracketed entries are
	// optional.
	OMsetHelp("MNM_DEVICE_NAME 1 data MNM_DEVICE_TYPE 1 data MNM_DEVICE_OPEN_ROUTINE_NAME 1 data [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data] [MNM_DEVICE_RELATED_NAME 1 data] [MNM_PHYSICAL_DEVICE_NAME 1 data] [MNM_DEVICE_SERVICE_ROUTINE_NAME 1 data] [MNM_FINISH_OPEN_ROUTINE_NAME 1 data] [MNM_START_CLOSE_ROUTINE_NAME 1 data] [MNM_TM_EXEC_FREQUENCY 1 data] [MNM_DEVICE_RECOVER_FREQUENCY 1 data] \n");
    }

    /// <summary>
    /// Every validation failure throws before any add call is made, so a rejected request adds
    /// nothing; oWriteMsg is never written, so success produces no reply text.
    /// </summary>
    public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang) {
	OMDeviceInfo oDvInfo = null;

	// data
	string sDevName = null;      
	string sGroup = null;
	string sCategory = null;
	string sRelatedName = null;
	string sPhysicalName = null;
	string sType = null;
	string sOpenFreq = null;
	string sOpenRoutName = null;
	string sSrvRoutName = null;
	string sFodName = null;
	string sScdName = null;
	string sDir = null;
	string sFifo = null;

	// messages
	string sDevMsgDispRout = "connector_callback";
	string sEncName = "callbacks_encyclopaedia";

	// device types
	string sIoType = "io";
	string sTimerType = "timer";
	string sQueueType = "queue";
	string sExternalType = "external";

	// io open types
	string sOpenClient = "open_client";
    string sOpenSslClient = "open_ssl_client";
	string sOpenBroadcastClient = "open_broadcast_client";
	string sOpenConnector = "open_connector";
	string sOpenBroadcastConnector = "open_broadcast_connector";
	string sOpenInputFile = "open_input_file";
	string sOpenOutputFile = "open_output_file";
	string sOpenBroadcastOutputFile = "open_broadcast_output_file";

	// timer open type
	string sOpenTimer = "open_timer";

	// queue open type
	string sOpenQueue = "open_queue";

        string sOpenExt = "open_external";

	// This is the default interval for client devices that give no recover frequency; a timer
	// always replaces it with its own parsed frequency.
	long lExecFreq = OMMisc.TIMER_EXEC_INTERVAL;

	// get required parameters
	sDevName = getParam(oReadNM, MNM_DEVICE_NAME);
	sType = getParam(oReadNM, MNM_DEVICE_TYPE);

	//get optional parameters
	sGroup = getOptParam(oReadNM, MNM_GROUP_NAME);
	sCategory = getOptParam(oReadNM, MNM_DEVICE_CATEGORY);
	sRelatedName = getOptParam(oReadNM, MNM_DEVICE_RELATED_NAME);
	sPhysicalName = getOptParam(oReadNM, MNM_PHYSICAL_DEVICE_NAME);
	// An empty physical name falls back to the device name.
	if (sPhysicalName.Length == 0) sPhysicalName = sDevName;

	sOpenRoutName = getParam(oReadNM, MNM_DEVICE_OPEN_ROUTINE_NAME);
	sSrvRoutName = getOptParam(oReadNM, MNM_DEVICE_SERVICE_ROUTINE_NAME);
	sFodName = getOptParam(oReadNM, MNM_FINISH_OPEN_ROUTINE_NAME);
	sScdName = getOptParam(oReadNM, MNM_START_CLOSE_ROUTINE_NAME);
	// sDir and sFifo come from the first and second occurrences of the generic parameter; only
	// external devices use them, and an external device requires the first to be non-empty.
	sDir = getOptParam(oReadNM, OMFieldIds.MNM_GENERIC_PARAMETER);
	sFifo = getOptParam(oReadNM, OMFieldIds.MNM_GENERIC_PARAMETER, 1);

	//
	// check data for specific types
	//
	if (sType.CompareTo(sTimerType) == 0) {
	    if (sOpenRoutName.CompareTo(sOpenTimer) == 0) {
		if (sSrvRoutName ==  "") {
		    throw OMErrors.OMcreate(7, this, "add_device");
		}
	    }
	    else {
		throw OMErrors.OMcreate(7, this, "add_device");
	    }

	    // The frequency is multiplied by 1000 and truncated to a long. For example, "2.5" gives
	    // 2500, while "0.0004" gives 0.4, which truncates to 0 and is rejected, as are negative
	    // values and text that does not parse.
	    sOpenFreq = getParam(oReadNM, OMFieldIds.MNM_TM_EXEC_FREQUENCY);
	    try {
		lExecFreq = (long)(1000d * double.Parse(sOpenFreq));
	    }
	    catch (FormatException e) {
			throw OMErrors.OMcreate(6, this, "add_device");
	    }
	    if (lExecFreq <= 0) {
		throw OMErrors.OMcreate(6, this, "add_device");
	    }
	}
	else if (sType.CompareTo(sIoType) == 0) {
	    //
	    // the case of io
	    //
	    if (sOpenRoutName.CompareTo(sOpenClient) == 0
            ||  sOpenRoutName.CompareTo(sOpenSslClient) == 0
		||  sOpenRoutName.CompareTo(sOpenBroadcastClient) == 0) {  // client
		if (sSrvRoutName == "") {
		    throw OMErrors.OMcreate(7, this, "add_device");
		}
		// ok if exec freq == null
		sOpenFreq = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_RECOVER_FREQUENCY);
		if (sOpenFreq.Length > 0) {
        	    try {
            		lExecFreq = (long)(1000d * double.Parse(sOpenFreq));
        	    }
        	    catch (FormatException e) {
		        throw OMErrors.OMcreate(6, this, "add_device");
        	    }
        	    if (lExecFreq <= 0) {
		        throw OMErrors.OMcreate(6, this, "add_device");
        	    }
		}
	    }
            else if (sOpenRoutName.CompareTo(sOpenInputFile) == 0) {
		// file opening requires the file name
		if (sSrvRoutName == "") {
		    throw OMErrors.OMcreate(7, this, "add_device");
		}
	    }
	    else if (sOpenRoutName.CompareTo(sOpenConnector) == 0 // ing_open_conn
		     ||  sOpenRoutName.CompareTo(sOpenBroadcastConnector) == 0)  { // ing_open_conn_broadcast
		if (sSrvRoutName == "") {
		    throw OMErrors.OMcreate(7, this, "add_device");
		}
	    }
	    else if (sOpenRoutName.CompareTo(sOpenOutputFile) == 0
		     ||  sOpenRoutName.CompareTo(sOpenBroadcastOutputFile) == 0) {
		//do nothing
	    }
	    else {
		throw OMErrors.OMcreate(7, this, "add_device");
	    }
	}
	else if (sType.CompareTo(sQueueType) == 0) {
	    if (sOpenRoutName.CompareTo(sOpenQueue) == 0) {
		if (sSrvRoutName == "") {
		    throw OMErrors.OMcreate(7, this, "add_device");
		}
	    }
	    else {
		throw OMErrors.OMcreate(7, this, "add_device");
	    }
	}
	else if (sType.CompareTo(sExternalType) == 0) {
            if (sOpenRoutName.CompareTo(sOpenExt) == 0) {
                if (sDir == "") {
                    throw OMErrors.OMcreate(7, this, "add_device");
                }
	    }
            else {
                throw OMErrors.OMcreate(7, this, "add_device");
            }
	}
	else  {
	    throw OMErrors.OMcreate(6, this, "add_device");
	}

	// The creation call is chosen by open routine only. This works because the validation above
	// has already tied each routine to its device type, and every routine that passes validation
	// has its own branch here.
	if (sOpenRoutName.CompareTo(sOpenTimer) == 0) {
	    oVerse.OMaddTimer( sDevName, sRelatedName, lExecFreq, sEncName, sSrvRoutName, sFodName, sScdName, null);
	}
	else if (sOpenRoutName.CompareTo(sOpenConnector) == 0) {
	    // Every add call gets the same callbacks encyclopaedia name; connectors also get
	    // connector_callback as their message dispatch routine.
	    oVerse.OMaddConnector(sDevName, sPhysicalName, sRelatedName, sEncName, null, sDevMsgDispRout, 
				  sSrvRoutName, sFodName, sScdName, null);
	}
	else if (sOpenRoutName.CompareTo(sOpenBroadcastConnector) == 0) {
	    oVerse.OMaddBroadcastConnector( sDevName, sPhysicalName, sRelatedName, sEncName, null, sDevMsgDispRout, sSrvRoutName, sFodName, sScdName, null); 
	}
	else if (sOpenRoutName.CompareTo(sOpenClient) == 0) {
	    // Client types pass lExecFreq, which is either the default or the parsed recover
	    // frequency, together with the verse's salvager.
	    oVerse.OMaddClient(sDevName, sPhysicalName, sRelatedName, null, sEncName, sSrvRoutName,
			       sFodName, sScdName, oVerse.OMgetSalvager(), lExecFreq, null, OMClient.CONN_TCP_INT);
	}
	else if (sOpenRoutName.CompareTo(sOpenSslClient) == 0) {
	    // The SSL client takes its certificate file and certificate name from the values
	    // OMMisc.OMgetEnv returns for MML_SSL_CLNT_CERT_FILE and MML_SSL_CERT_NAME.
	    oVerse.OMaddSslClient(sDevName, sPhysicalName, null, sRelatedName, OMMisc.OMgetEnv("MML_SSL_CLNT_CERT_FILE"),
				  OMMisc.OMgetEnv("MML_SSL_CERT_NAME"), null, sEncName, sSrvRoutName,
			       sFodName, sScdName, null, oVerse.OMgetSalvager(), lExecFreq, null, OMClient.CONN_TCP_INT);
	}
	else if (sOpenRoutName.CompareTo(sOpenBroadcastClient) == 0) {
	    oVerse.OMaddBroadcastClient(sDevName, sPhysicalName, sRelatedName, null, sEncName, sSrvRoutName,
					sFodName, sScdName, oVerse.OMgetSalvager(), lExecFreq, null, OMClient.CONN_TCP_INT);
	}
	else if (sOpenRoutName.CompareTo(sOpenInputFile) == 0) {
	    oVerse.OMaddInputFile(sDevName, sPhysicalName, sRelatedName, null, sEncName, sSrvRoutName,
				  sFodName, sScdName, null, null);
	}
	else if (sOpenRoutName.CompareTo(sOpenOutputFile) == 0) {
	    oVerse.OMaddOutputFile(sDevName, sPhysicalName, sRelatedName, sEncName, sFodName, sScdName);
	}
	else if (sOpenRoutName.CompareTo(sOpenBroadcastOutputFile) == 0) {
	    oVerse.OMaddBroadcastOutputFile(sDevName, sPhysicalName, sRelatedName, sEncName, sFodName, sScdName);
	}
	else if (sOpenRoutName.CompareTo(sOpenQueue) == 0) {
	    oVerse.OMaddQueue(sDevName, sRelatedName, sEncName, sSrvRoutName, sFodName, sScdName, null);
	}
	else if (sOpenRoutName.CompareTo(sOpenExt) == 0) {
	    oVerse.OMaddExt(sDevName, sRelatedName, sEncName, sFodName,
                            sScdName, sDir, sFifo, null);
	}
	else {
	    throw OMErrors.OMcreate(6, this, "add_device");
	}

	// The new device is looked up by name with the two closed-state constants; if no info comes
	// back, error 7 is thrown.
	if ((oDvInfo = oVerse.OMgetDeviceInState(sDevName, OMNEVerse.DV_CLOSED, OMNEVerse.DV_CLOSD, false)) == null) {
	    throw OMErrors.OMcreate(7, this, "add_device");
	}
	// Group and category are set only here, after creation, because none of the add calls accept
	// them.
	oDvInfo.OMsetGroupName(sGroup);
	oDvInfo.OMsetCategory(sCategory);
    }
}
