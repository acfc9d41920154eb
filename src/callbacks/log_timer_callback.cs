/*
 * On every timer tick, OMcall runs eleven logging passes in a fixed order. The first builds one
 * process-wide record. The other ten each walk the verse's whole device list and hand every entry
 * to a per-device builder. Each builder creates a fresh OMNM, stamps it with PRO_oVerse's unique
 * name (field 30003) and the process category (field 10123), usually adds the device name and a
 * type string (field 10001), then adds its own fields and passes the message to OMMisc.OMlogNet.
 * Builders return without logging when a device's type or state doesn't qualify, so the log is
 * grouped by pass rather than by device.
 */
using System;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;
namespace com.prideren.omne.callbacks
{
	/// <summary> Timer callback that collects information about the running process
	/// and its devices and sends this information to the logging devices.
	/// </summary>
	public class log_timer_callback:OMStdTimerCB
	{
		public log_timer_callback() : base()
		{
		}
		
		/// <summary>
		/// sDeviceName and oContext are not read. There is no catch anywhere in the chain, so an
		/// exception thrown in one pass skips every pass after it on that tick. The call order also
		/// fixes the order of messages: all configuration records come out before any meter
		/// records.
		/// </summary>
		public override void  OMcall(System.String sDeviceName, System.Object oContext)
		{
			logProcInfo();
			logDeviceInfo();
			logBufferInfo();
			logTimerInfo();
			logIOInfo();
			logQueueInfo();
			logExtInfo();
			logDvMeters();
			logIOMeters();
			logQueueMeters();
			logTimerMeters();
		}

		 /// <summary>
		 /// Emits exactly one message per tick with no device fields. It carries the device count
		 /// and encapsulation count as decimal strings, and the start time formatted twice with
		 /// format codes 3 and 1. display_uptime labels those same codes as the start time and the
		 /// start date.
		 /// </summary>
		 protected internal virtual void  logProcInfo()
        {
		 
				//NetMessage
				OMNM oNM = new OMNM();
				oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
				oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
				oNM.OMaddData(31201, System.Convert.ToString(PRO_oVerse.OMgetDeviceCount()));
				oNM.OMaddData(31202, System.Convert.ToString(PRO_oVerse.OMgetEncCount()));
				oNM.OMaddData(31204, OMMisc.OMgetFmtTime(PRO_oVerse.OMgetStartTime(), 3));
				oNM.OMaddData(31203, OMMisc.OMgetFmtTime(PRO_oVerse.OMgetStartTime(), 1));
				oNM.OMaddData(31802, "18.8.0.0");
				// Field 31200 is always the constant string "-1".
				oNM.OMaddData(31200, "-1");
				OMMisc.OMlogNet(oNM);
		 
        }

		 /// <summary>
		 /// This loop and the nine like it each call OMgetDeviceList again rather than sharing one
		 /// enumeration. Every element is cast to OMDeviceInfo, so an element of any other type
		 /// would throw InvalidCastException and end the tick.
		 /// </summary>
		 protected internal virtual void  logDeviceInfo()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedDeviceInfo(oDvInfo);
			}
		}

		 /// <summary>
		 /// Passes every device; logSpecifiedBufferInfo itself keeps only open IO devices of client
		 /// or server type.
		 /// </summary>
		 protected internal virtual void  logBufferInfo()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedBufferInfo(oDvInfo);
			}
		}

		 /// <summary>
		 /// Passes every device; only timer devices produce a message, in any state.
		 /// </summary>
		 protected internal virtual void  logTimerInfo()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedTimerInfo(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Passes every device; only types 2 and 3 produce a message.
		 /// </summary>
		 protected internal virtual void  logIOInfo()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedIOInfo(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Passes every device; only queue devices are logged, whatever their state.
		 /// </summary>
		 protected internal virtual void  logQueueInfo()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedQueueInfo(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Passes every device; only external devices are logged.
		 /// </summary>
		 protected internal virtual void  logExtInfo()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedExtInfo(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// No filtering here or in logSpecifiedDvMeters, so every device gets a meters record.
		 /// </summary>
		 protected internal virtual void  logDvMeters()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedDvMeters(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Only open devices of type 2 produce a message.
		 /// </summary>
		 protected internal virtual void  logIOMeters()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedIOMeters(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Only open queue devices produce a message.
		 /// </summary>
		 protected internal virtual void  logQueueMeters()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedQueueMeters(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Only open timer devices produce a message.
		 /// </summary>
		 protected internal virtual void  logTimerMeters()
		{
			
			// Loop through Device List
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator iList = null;
			iList = PRO_oVerse.OMgetDeviceList().GetEnumerator();
			while (iList.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iList.Current;
				logSpecifiedTimerMeters(oDvInfo);
			}
		}
		
		 /// <summary>
		 /// Builds one record for every device, whatever its type or state. Each optional value
		 /// that is null is written with OMaddField instead of OMaddData, so every record carries
		 /// the same set of field ids.
		 /// </summary>
		 protected internal virtual void  logSpecifiedDeviceInfo(OMDeviceInfo oDvInfo)
		{
			OMNM oNM = new OMNM();
			System.String sDeviceType = null;
			System.String sDeviceState = null;
			OMStdCB oCallback = null;
			OMPageEnc oPgEnc = null;
			System.String sPgEncName = null;
			long lRecoverFrequency = 0;
			
			// DEVICE_NAME
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			
			// DEVICE_TYPE
			switch (oDvInfo.OMgetType())
			{
				
				case 1: 
					sDeviceType = "timer";
					break;
				
				case 4: 
					sDeviceType = "queue";
					break;
				
				// Type 2 is the only case that casts to OMIODeviceInfo and reads a recover
				// frequency. All other types leave lRecoverFrequency at 0.
				case 2: 
					sDeviceType = "io";
					lRecoverFrequency = ((OMIODeviceInfo) oDvInfo).OMgetRecoverFrequency();
					break;
				// Type 3 is reported as "io" here, but as "connector" in logSpecifiedDvMeters.
				case 3: 
					sDeviceType = "io";
					break;
				
				case 5: 
					sDeviceType = "external";
					break;
				
				default: 
					sDeviceType = "unknown";
					break;
				
			}
			oNM.OMaddData(10001, sDeviceType);
			
			// State and History
			switch (oDvInfo.OMgetState())
			{
				
				case 2: 
					sDeviceState = "closed";
					break;
				
				case 3: 
					sDeviceState = "open pending";
					break;
				
				case 5: 
					sDeviceState = "open";
					break;
				
				case 7: 
					sDeviceState = "close pending";
					break;
				
				// Any state code other than 2, 3, 5 or 7 is reported as "unknown".
				default: 
					sDeviceState = "unknown";
					break;
				
			}
			oNM.OMaddData(31301, sDeviceState);
			
			// Callback
			oCallback = (OMStdCB) oDvInfo.OMgetCallback();
			if (oCallback != null)
			{
				oPgEnc = oCallback.OMgetPageEnc();
				if (oPgEnc != null)
				{
					sPgEncName = oPgEnc.OMgetName();
					if (sPgEncName != null)
						oNM.OMaddData(OMFieldIds.MNM_ENC_NAME, sPgEncName);
					else
						oNM.OMaddField(OMFieldIds.MNM_ENC_NAME);
				}
				else
					oNM.OMaddField(OMFieldIds.MNM_ENC_NAME);
			}
			else
				oNM.OMaddField(OMFieldIds.MNM_ENC_NAME);
			
			// Scoreboard
			if (oDvInfo.OMgetRelatedDevice() != null)
				oNM.OMaddData(OMFieldIds.MNM_DEVICE_RELATED_NAME, oDvInfo.OMgetRelatedDevice());
			else
				oNM.OMaddField(OMFieldIds.MNM_DEVICE_RELATED_NAME);
			
			// Physical Name
			if (oDvInfo.OMgetPhysicalName() != null)
				oNM.OMaddData(OMFieldIds.MNM_PHYSICAL_DEVICE_NAME, oDvInfo.OMgetPhysicalName());
			else
				oNM.OMaddField(OMFieldIds.MNM_PHYSICAL_DEVICE_NAME);
			
			// AKA
			if (oDvInfo.OMgetAka() != null)
				oNM.OMaddData(OMFieldIds.MNM_DEVICE_AKA, oDvInfo.OMgetAka());
			else
				oNM.OMaddField(OMFieldIds.MNM_DEVICE_AKA);
			
			// RECOVERY_FREQ
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_RECOVER_FREQUENCY, OMMisc.OMfmtDbl((double) lRecoverFrequency / 1000.0, 
					6));
			
			// Debug
			oNM.OMaddField(OMFieldIds.MNM_DEVICE_CATEGORY);
			
			// PACKAGE NAMES
			oNM.OMaddField(31500);
			// Fields 31500 and 31501 are always added without data.
			oNM.OMaddField(31501);
			
			OMMisc.OMlogNet(oNM);
		}
		 /// <summary>
		 /// Has three guards in order: the device must be IO type, must be in DEVICE_OPEN state,
		 /// and must be client or server IO type. Any device failing a guard gets no buffer record.
		 /// </summary>
		 protected internal virtual void  logSpecifiedBufferInfo(OMDeviceInfo oDvInfo)
		{
			
			OMIODeviceInfo oIODeviceInfo;
			OMNM oNM = new OMNM();
			OMByteBuffer oInputBuffer = null;
			OMByteBuffer oOutputBuffer = null;
			
			// Send buffer information
			if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
				return ;
			
			if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
				return ;
			
			// This cast relies on the IO type check above.
			oIODeviceInfo = (OMIODeviceInfo) oDvInfo;
			
			if (oIODeviceInfo.OMgetIOType() != OMIODeviceInfo.CLIENT_TYPE && oIODeviceInfo.OMgetIOType() != OMIODeviceInfo.SERVER_TYPE)
				return ;

			// Both buffers are fetched before any field is added. An OMException from either
			// getter therefore drops the whole record for this device, with no partial message.
			try
			{
				
				oInputBuffer = oIODeviceInfo.OMgetIODevice().OMgetInputBuffer();
				oOutputBuffer = oIODeviceInfo.OMgetIODevice().OMgetOutputBuffer();
			}
			catch (OMException)
			{
				return ;
			}
			
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			
			oNM.OMaddData(10001, "io");
			
			// Current and physical lengths of the input and output buffers are sent as decimal
			// strings.
			oNM.OMaddData(31210, System.Convert.ToString(oInputBuffer.OMgetCurLen()));
			oNM.OMaddData(31212, System.Convert.ToString(oInputBuffer.OMgetPhysLen()));
			oNM.OMaddData(31211, System.Convert.ToString(oOutputBuffer.OMgetCurLen()));
			oNM.OMaddData(31213, System.Convert.ToString(oOutputBuffer.OMgetPhysLen()));
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Logs timers in any state, unlike logSpecifiedTimerMeters, which requires an open timer.
		 /// </summary>
		 protected internal virtual void  logSpecifiedTimerInfo(OMDeviceInfo oDvInfo)
		{
			OMTimerDeviceInfo oTimerInfo = null;
			OMNM oNM = new OMNM();
			long lFreq = 0;
			OMStatus oMon = null;
			
			// Only do timers
			if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
				return ;
			
			oTimerInfo = (OMTimerDeviceInfo) oDvInfo;
			oMon = oTimerInfo.OMgetStatus();

			lFreq = oTimerInfo.OMgetFrequency();

            oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "timer");
			
			// A missing status object is reported the same as a disabled one.
			if (oMon != null)
			{
				if (oMon.OMisEnabled())
					oNM.OMaddData(31300, "enabled");
				else
					oNM.OMaddData(31300, "disabled");
			}
			else
				oNM.OMaddData(31300, "disabled");
			
			// The frequency is divided by 1000 before formatting. For example, 60000 is formatted
			// from 60.0 with the same precision argument, 6, used for the recover frequency.
			oNM.OMaddData(OMFieldIds.MNM_TM_EXEC_FREQUENCY, OMMisc.OMfmtDbl((double) lFreq / 1000.0, 
					6));
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Handles only device types 2 and 3 and returns early for all others. Recovery flags are
		 /// read whatever the state, while the IO type, addresses and statuses depend on the device
		 /// being in state 5, which logSpecifiedDeviceInfo reports as "open".
		 /// </summary>
		 protected internal virtual void  logSpecifiedIOInfo(OMDeviceInfo oDvInfo)
		{
			OMIODeviceInfo oIODeviceInfo = null;
			OMConnectorInfo oConnectorInfo = null;
			OMStatus oInStatus = null;
			OMStatus oOutStatus = null;
			OMAddress oLocalAddr = null;
			OMAddress oPeerAddr = null;
			OMNM oNM = new OMNM();
			System.String sInRcvry = null;
			System.String sOutRcvry = null;
			System.Text.StringBuilder sLocalAddr = null;
			System.Text.StringBuilder sPeerAddr = null;
			System.String sInEnabled = null;
			System.String sOutEnabled = null;
			System.String sIOType = null;
			
			int iDevType = oDvInfo.OMgetType();
			int iDevState = oDvInfo.OMgetState();
			if (iDevType == 2)
			{
				oIODeviceInfo = (OMIODeviceInfo) oDvInfo;
				
				if (oIODeviceInfo.OMgetInputRcvry() == true)
					sInRcvry = "enabled";
				else
					sInRcvry = "disabled";
				
				if (oIODeviceInfo.OMgetOutputRcvry() == true)
					sOutRcvry = "enabled";
				else
					sOutRcvry = "disabled";
			}
			else if (iDevType == 3)
			{
				// Connectors have only one recovery flag; their output recovery is always reported
				// as "disabled".
				oConnectorInfo = (OMConnectorInfo) oDvInfo;
				
				if (oConnectorInfo.OMgetEnableStateRcvry() == true)
					sInRcvry = "enabled";
				else
					sInRcvry = "disabled";
				
				sOutRcvry = "disabled";
			}
			else
				return ;
			
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "io");
			
			if (iDevType == 2)
			{
				// For a type 2 device that is not open, the IO type is empty and no addresses or
				// statuses are read. Both enabled fields then come out as "disabled" and both
				// addresses as empty.
				if (iDevState == 5)
				{
					switch (oIODeviceInfo.OMgetIOType())
					{
						
						// Socket client and socket server read both addresses and both statuses.
						case 1: 
							sIOType = "socket client";
							oLocalAddr = oIODeviceInfo.OMgetStreamMeters().OMgetLocalAddress();
							oPeerAddr = oIODeviceInfo.OMgetStreamMeters().OMgetPeerAddress();
							oInStatus = oIODeviceInfo.OMgetInputStatus();
							oOutStatus = oIODeviceInfo.OMgetOutputStatus();
							break;
						
						case 2: 
							sIOType = "socket server";
							oLocalAddr = oIODeviceInfo.OMgetStreamMeters().OMgetLocalAddress();
							oPeerAddr = oIODeviceInfo.OMgetStreamMeters().OMgetPeerAddress();
							oInStatus = oIODeviceInfo.OMgetInputStatus();
							oOutStatus = oIODeviceInfo.OMgetOutputStatus();
							break;
						
						// File devices read only the status for their own direction and no
						// addresses.
						case 3: 
							sIOType = "input file";
							oInStatus = oIODeviceInfo.OMgetInputStatus();
							break;
						
						case 4: 
							sIOType = "output file";
							oOutStatus = oIODeviceInfo.OMgetOutputStatus();
							break;
						}
				}
				else
					sIOType = "";
			}
			else if (iDevType == 3)
			{
				// Unlike type 2, a connector's local address and status are read even when it
				// isn't open. A connector never has a peer address or an output status.
				if (iDevState != 5)
				{
					sIOType = "";
				}
				else
					sIOType = "socket connector";
				
				// The device meters are cast to OMConnectorMeters to reach the local address.
				oLocalAddr = ((OMConnectorMeters) oConnectorInfo.OMgetDeviceMeters()).OMgetLocalAddress();
				oInStatus = oConnectorInfo.OMgetStatus();
			}
			
			// Addresses are rendered as host(address):port, for example H(A):P, and as an empty
			// string when absent.
			if (oLocalAddr != null)
				sLocalAddr = new System.Text.StringBuilder(oLocalAddr.OMgetHost() + "(" + oLocalAddr.OMgetAddress() + "):" + oLocalAddr.OMgetPort());
			else
				sLocalAddr = new System.Text.StringBuilder("");
			
			if (oPeerAddr != null)
				sPeerAddr = new System.Text.StringBuilder(oPeerAddr.OMgetHost() + "(" + oPeerAddr.OMgetAddress() + "):" + oPeerAddr.OMgetPort());
			else
				sPeerAddr = new System.Text.StringBuilder("");
			
			if (oInStatus != null)
			{
				if (oInStatus.OMisEnabled())
					sInEnabled = "enabled";
				else
					sInEnabled = "disabled";
			}
			else
				sInEnabled = "disabled";
			
			if (oOutStatus != null)
			{
				if (oOutStatus.OMisEnabled())
					sOutEnabled = "enabled";
				else
					sOutEnabled = "disabled";
			}
			else
				sOutEnabled = "disabled";
			
			// Every record gets all ten fields. Fields 10044 and 10009 are always added without
			// data, and the local address goes in 31406 while the peer address goes in 31405.
			oNM.OMaddData(31400, sIOType);
			oNM.OMaddData(31401, sInEnabled);
			oNM.OMaddData(31402, sOutEnabled);
			oNM.OMaddData(31403, sInRcvry);
			oNM.OMaddData(31404, sOutRcvry);
			oNM.OMaddField(10044);
			oNM.OMaddField(10009);
			oNM.OMaddData(31406, sLocalAddr.ToString());
			oNM.OMaddData(31405, sPeerAddr.ToString());
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Logs queues in any state; a missing status counts as "disabled".
		 /// </summary>
		 protected internal virtual void  logSpecifiedQueueInfo(OMDeviceInfo oDvInfo)
		{
			OMQueueDeviceInfo oQueueInfo = null;
			OMNM oNM = new OMNM();
			OMStatus oMon = null;
			
			if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
				return ;
			
			oQueueInfo = (OMQueueDeviceInfo) oDvInfo;
			
			oMon = oQueueInfo.OMgetStatus();
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "queue");
			
			if (oMon != null)
			{
				if (oMon.OMisEnabled())
					oNM.OMaddData(31302, "enabled");
				else
					oNM.OMaddData(31302, "disabled");
			}
			else
				oNM.OMaddData(31302, "disabled");
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Logs external devices in any state, with the same null-means-disabled rule as queues.
		 /// </summary>
		 protected internal virtual void  logSpecifiedExtInfo(OMDeviceInfo oDvInfo)
		{
			OMExtDeviceInfo oExtInfo = null;
			OMNM oNM = new OMNM();
			OMStatus oMon = null;
			
			if (oDvInfo.OMgetType() != OMDeviceInfo.EXTERNAL)
				return ;
			
			oExtInfo = (OMExtDeviceInfo) oDvInfo;
			
			oMon = oExtInfo.OMgetStatus();
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "external");
			
			if (oMon != null)
			{
				if (oMon.OMisEnabled())
					oNM.OMaddData(31303, "enabled");
				else
					oNM.OMaddData(31303, "disabled");
			}
			else
				oNM.OMaddData(31303, "disabled");
			
			OMMisc.OMlogNet(oNM);
		}
		 /// <summary>
		 /// Runs for every device. If OMgetDeviceMeters returns null, fields 31600 and 31601 are
		 /// added without data.
		 /// </summary>
		 protected internal virtual void  logSpecifiedDvMeters(OMDeviceInfo oDvInfo)
		{
			OMDeviceMeters oMeters = null;
			OMNM oNM = new OMNM();
			System.String sDeviceType = null;
			bool bMtrS = false;
			
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			
			// DEVICE_TYPE
			switch (oDvInfo.OMgetType())
			{
				
				case 1: 
					sDeviceType = "timer";
					break;
				
				case 4: 
					sDeviceType = "queue";
					break;
				
				// Types 2 and 3 set bMtrS, which appends fields 31602 and 31603 without data.
				case 2: 
					sDeviceType = "io";
					bMtrS = true;
					break;
				case 3: 
					sDeviceType = "connector";
					bMtrS = true;
					break;
				
				case 5: 
					sDeviceType = "external";
					break;
				
				default: 
					sDeviceType = "unknown";
					break;
				
			}
			oNM.OMaddData(10001, sDeviceType);
			
			if ((oMeters = oDvInfo.OMgetDeviceMeters()) != null)
			{
				oNM.OMaddData(31600, System.Convert.ToString(oMeters.OMgetSrvcCount()));
				oNM.OMaddData(31601, System.Convert.ToString(oMeters.OMgetUnsrvcCount()));
			}
			else
			{
				oNM.OMaddField(31600);
				oNM.OMaddField(31601);
			}
			
			if (bMtrS)
			{
				oNM.OMaddField(31602);
				oNM.OMaddField(31603);
			}
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Only open devices of type 2 pass the two guards below; connectors (type 3) are skipped.
		 /// Within IO types, 1 and 2 set bStreamDvc, while 3 and 4 read the same stream meters
		 /// without it.
		 /// </summary>
		 protected internal virtual void  logSpecifiedIOMeters(OMDeviceInfo oDvInfo)
		{
			OMIODeviceInfo oIODvInfo;
			OMStreamMeters oMeters = null;
			OMNM oNM = new OMNM();
			int iDevType;
			int iIOType;
			int iDevState;
			bool bStreamDvc = false;
			
			iDevType = oDvInfo.OMgetType();
			iDevState = oDvInfo.OMgetState();
			// Only append active IO Device meters
			if (iDevState != 5)
				return ;
			
			if (iDevType == 2)
			{
				oIODvInfo = (OMIODeviceInfo) oDvInfo;
				iIOType = oIODvInfo.OMgetIOType();
				
				switch (iIOType)
				{
					
					case 1: 
					case 2: 
						oMeters = oIODvInfo.OMgetStreamMeters();
						bStreamDvc = true;
						break;
					
					case 3: 
					case 4: 
						oMeters = oIODvInfo.OMgetStreamMeters();
						break;
					}
			}
			else
				return ;
			
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "io");
			
			// Field 31700 is added, as "0", only for socket types. Field 31707 is always "0".
			if (bStreamDvc)
				oNM.OMaddData(31700, System.Convert.ToString(0));
			
			oNM.OMaddData(31701, System.Convert.ToString(oMeters.OMgetBytesRecv()));
			oNM.OMaddData(31702, System.Convert.ToString(oMeters.OMgetLogicalReads()));
			oNM.OMaddData(31703, System.Convert.ToString(oMeters.OMgetPhysicalReads()));
			oNM.OMaddData(31704, System.Convert.ToString(oMeters.OMgetBytesSent()));
			
			oNM.OMaddData(31707, System.Convert.ToString(0));
			
			oNM.OMaddData(31705, System.Convert.ToString(oMeters.OMgetLogicalWrites()));
			oNM.OMaddData(31706, System.Convert.ToString(oMeters.OMgetPhysicalWrites()));
			// The same reset time is written three ways, using format codes 7, 6 and 5.
			oNM.OMaddData(31222, 
			              OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 7));
			oNM.OMaddData(31224, OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 6));
			oNM.OMaddData(31223, OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 5));
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Logs queue meters only for queues in DEVICE_OPEN state.
		 /// </summary>
		 protected internal virtual void  logSpecifiedQueueMeters(OMDeviceInfo oDvInfo)
		{
			OMQueueDeviceInfo oQueueInfo = null;
			OMQueueMeters oMeters = null;
			OMNM oNM = new OMNM();
			
			if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
				return ;
			
			// Only append Queue meters if active
			if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
				return ;
			
			oQueueInfo = (OMQueueDeviceInfo) oDvInfo;
			oMeters = oQueueInfo.OMgetQueueMeters();
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "queue");
            
			oNM.OMaddData(60120, System.Convert.ToString(oMeters.OMgetConsumed()));
			oNM.OMaddData(60121, System.Convert.ToString(oMeters.OMgetBytesConsumed()));
			oNM.OMaddData(60100, System.Convert.ToString(oMeters.OMgetQueued()));
			// Field id 31701 also carries bytes received in IO meter records. Only the type string
			// in field 10001 tells the two apart.
			oNM.OMaddData(31701, System.Convert.ToString(oMeters.OMgetBytesQueued()));
			oNM.OMaddData(31222, 
			              OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 7));
			oNM.OMaddData(31224, OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 6));
			oNM.OMaddData(31223, OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 5));
			
			OMMisc.OMlogNet(oNM);
		}
		
		 /// <summary>
		 /// Logs meters only for open timers. The service count goes in field 31604, not the 31600
		 /// used by logSpecifiedDvMeters.
		 /// </summary>
		 protected internal virtual void  logSpecifiedTimerMeters(OMDeviceInfo oDvInfo)
		{
			OMTimerDeviceInfo oTimer;
			OMDeviceMeters oMeters;
			OMNM oNM = new OMNM();
			
			if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
				return ;
			
			// Only append Timer meters if active
			if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
				return ;
			
			oTimer = (OMTimerDeviceInfo) oDvInfo;
			oMeters = oTimer.OMgetDeviceMeters();
			
			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME, oDvInfo.OMgetDeviceName());
			oNM.OMaddData(10001, "timer");
			oNM.OMaddData(31604, System.Convert.ToString(oMeters.OMgetSrvcCount()));
			oNM.OMaddData(31222, 
			              OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 7));
			oNM.OMaddData(31224, OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 6));
			oNM.OMaddData(31223, OMMisc.OMgetFmtTime(oMeters.OMgetResetTime(), 5));
			
			OMMisc.OMlogNet(oNM);
		}
	}
}
