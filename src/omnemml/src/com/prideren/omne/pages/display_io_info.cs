/*
 * Writes a plain-text report on devices of type 2 or 3 into the reply, and only for English
 * requests. The request may filter by device name, aka, group name or category, and only the first
 * non-empty one in that order is used. OMrunPage walks the verse's device list and hands each
 * match to dumpSpecifiedDeviceInfo. That method appends one block of labelled lines to a shared
 * StringBuilder, which is sent as a single text field at the end.
 */
#define TRACE
#define DEBUG

using System;
using System.Collections;
using System.Text;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/*****************************************
	* display_io_info class
	*
	*****************************************/
	public class display_io_info : OMPage
	{
	/*****************************************
	*
	* CONSTRUCTOR
	*
	*****************************************/
		public display_io_info()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data] [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
		}

	/*****************************************
	*
	* VIRTUAL IMPLEMENTATION
	*
	*****************************************/
		public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			StringBuilder oData = new StringBuilder(8192);
			OMNM oWriteNM = new OMNM();

			OMDeviceInfo oDvInfo = null;
			IEnumerator iter = null;
			System.String sField = "";
			System.String sParam = null;
			System.Int32 iType = 0;
			int iParam = -1;
			bool bParam = false;
			bool bMatch = false;
			bool bPrint = false;
			bool bDone = false;

			// Any language other than "english" gets no reply text at all.
			if (sLang.CompareTo("english") != 0)
			{
				return;
			}

			if (!bParam)
			{
				// The device name is checked first and is the only filter that sets bDone, so the
				// scan stops at the first device with that name.
				sField = OMPage.getOptParam(oReadNM, OMTags.MNM_DEVICE_NAME);
				if (sField.Length != 0)
				{
					iParam = OMTags.MNM_DEVICE_NAME;
					bDone = true;
					bParam = true;
				}
			}

			if (!bParam)
			{
				// Aka, group and category are tried only while no earlier parameter has been
				// found, and with these the scan lists every match. For example, a request with
				// only group "g1" dumps each type 2 or 3 device whose group is "g1".
				sField = OMPage.getOptParam(oReadNM, OMTags.MNM_DEVICE_AKA);
				if (sField.Length != 0)
				{
					iParam = OMTags.MNM_DEVICE_AKA;
					bDone = false;
					bParam = true;
				}
			}

			if (!bParam)
			{
				sField = OMPage.getOptParam(oReadNM, OMTags.MNM_GROUP_NAME);
				if (sField.Length != 0)
				{
					iParam = OMTags.MNM_GROUP_NAME;
					bDone = false;
					bParam = true;
				}
			}

			if (!bParam)
			{
				sField = OMPage.getOptParam(oReadNM, OMTags.MNM_DEVICE_CATEGORY);
				if (sField.Length != 0)
				{
					iParam = OMTags.MNM_DEVICE_CATEGORY;
					bDone = false;
					bParam = true;
				}
			}

			iter = oVerse.OMgetDeviceList().GetEnumerator();
			// bPrint ends the loop once a device-name match has been reached.
			while (!bPrint && iter.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) iter.Current;

				if (bParam)
				{
					switch(iParam)
					{
					case (OMTags.MNM_DEVICE_NAME):
						sParam = oDvInfo.OMgetDeviceName();
						break;
					case (OMTags.MNM_DEVICE_AKA):
						sParam = oDvInfo.OMgetAka();
						break;
					case (OMTags.MNM_GROUP_NAME):
						sParam = oDvInfo.OMgetGroupName();
						break;
					case (OMTags.MNM_DEVICE_CATEGORY):
						sParam = oDvInfo.OMgetCategory();
						break;
					default:
						throw OMErrors.OMcreate(7, this, "display_io_info");
					}

					// String.CompareTo returns a nonzero value for a null argument, so a device
					// lacking the property never matches.
					if (sField.CompareTo(sParam) == 0)
						bMatch = true;
					else
						bMatch = false;
				}
				else
				{
					// With no filter parameter, every device matches.
					bMatch = true;
				}

				if (bMatch)
				{
					iType = oDvInfo.OMgetType();
					if (iType == 2 || iType == 3)
						dumpSpecifiedDeviceInfo(oDvInfo, oData);
					// A device-name match ends the scan even when its type is neither 2 nor 3, and
					// then the report is empty.
					if (bDone)
						bPrint = true;
				}
			}

			// The text field is appended even when no device was dumped.
			OMPage.appendText(oWriteMsg, oWriteNM, oData.ToString());
		}

	/*****************************************
	*
	* PROTECTED HELPERS
	*
	*****************************************/
		protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, StringBuilder oData)
		{
			int iType = 0;
			int iIOType = 0;
			int iState = 0;

			OMConnectorInfo oCnInfo = null;
			OMIODeviceInfo oIOInfo = null;

			OMStatus oInStatus = null;
			OMStatus oOutStatus = null;
			OMAddress localAdr = null;
			OMAddress peerAdr = null;

			System.String sIn = null;
			System.String sOut = null;
			System.String sRecIn = null;
			System.String sRecOut = null;
			System.String sAka = null;
			System.String sIOType = null;
			// sWrap stays "n/a" unless a branch below reads the device's wrap-on-send setting.
			System.String sWrap = "n/a";

			oData.Append(" Device name : " + oDvInfo.OMgetDeviceName());

			if ((sAka = oDvInfo.OMgetAka()) != null && sAka.Length != 0)
				oData.Append(" (" + sAka + ")\n");
			else
				oData.Append("\n");

			iType = oDvInfo.OMgetType();
			iState = oDvInfo.OMgetState();

			// Only types 2 and 3 have cases; any other type leaves every value unset, so its lines
			// print blank or "disabled".
			switch(iType)
			{
				case 2:
					oIOInfo = (OMIODeviceInfo) oDvInfo;
					iIOType = oIOInfo.OMgetIOType();

					if (oIOInfo.OMgetInputRcvry())
						sRecIn = "enabled";
					else
						sRecIn = "disabled";

					if (oIOInfo.OMgetOutputRcvry())
						sRecOut = "enabled";
					else
						sRecOut = "disabled";
					
					// In state 2 or 3 the I/O type is blank and no address or status is read, so
					// those lines print empty or "disabled".
					if (iState == 2 || iState == 3)
					{
						sIOType = "";
					}
					else
					{
						// Socket client and server read both addresses, both statuses and the wrap
						// flag. An input file reads only the input status, and an output file
						// reads only the output status and the wrap flag. An I/O type outside 1 to
						// 4 leaves sIOType null, which concatenates as an empty string.
						switch(iIOType)
						{
							case 1:
								sIOType = "socket client";
								localAdr = oIOInfo.OMgetStreamMeters().OMgetLocalAddress();
								peerAdr = oIOInfo.OMgetStreamMeters().OMgetPeerAddress();
								oInStatus = oIOInfo.OMgetInputStatus();
								oOutStatus = oIOInfo.OMgetOutputStatus();
								if (oIOInfo.OMgetIODevice().OMwrapOnSend())
									sWrap = "yes";
								else
									sWrap = "no";
								break;

							case 2:
								sIOType = "socket server";
								localAdr = oIOInfo.OMgetStreamMeters().OMgetLocalAddress();
								peerAdr = oIOInfo.OMgetStreamMeters().OMgetPeerAddress();
								oInStatus = oIOInfo.OMgetInputStatus();
								oOutStatus = oIOInfo.OMgetOutputStatus();
								if (oIOInfo.OMgetIODevice().OMwrapOnSend())
									sWrap = "yes";
								else
									sWrap = "no";
								break;

							case 3:
								sIOType = "input file";
								oInStatus = oIOInfo.OMgetInputStatus();
								break;

							case 4:
								sIOType = "output file";
								oOutStatus = oIOInfo.OMgetOutputStatus();
								if (oIOInfo.OMgetIODevice().OMwrapOnSend())
									sWrap = "yes";
								else
									sWrap = "no";
								break;
						}
					}
					break;

				case 3:
					// A connector has no output recovery and no peer address, and its single
					// status fills the input line.
					oCnInfo = (OMConnectorInfo) oDvInfo;

					if (oCnInfo.OMgetEnableStateRcvry())
						sRecIn = "enabled";
					else
						sRecIn = "disabled";

					sRecOut = "disabled";

					if (iState == 2 || iState == 3)
					{
						sIOType = "";
					}
					else
					{
						sIOType = "socket connector";
						localAdr = ((OMConnectorMeters) oCnInfo.OMgetDeviceMeters()).OMgetLocalAddress();
						oInStatus = oCnInfo.OMgetStatus();
					}
					break;
			}

			oData.Append("               Io Type : " + sIOType + "\n");

			if (localAdr != null)
				oData.Append("         Local Address : " + localAdr.OMgetHost() + "(" + localAdr.OMgetAddress() + "):" + localAdr.OMgetPort() + "\n");
			else
				oData.Append("         Local Address :\n");

			if (peerAdr != null)
				oData.Append("          Peer Address : " + peerAdr.OMgetHost() + "(" + peerAdr.OMgetAddress() + "):" + peerAdr.OMgetPort() + "\n");
			else
				oData.Append("          Peer Address :\n");

			// A missing status prints as "disabled", the same as a disabled one.
			if (oInStatus != null)
			{
				if (oInStatus.OMisEnabled())
					sIn = "enabled";
				else
					sIn = "disabled";
			}
			else
			{
				sIn = "disabled";
			}

			if (oOutStatus != null)
			{
				if (oOutStatus.OMisEnabled())
					sOut = "enabled";
				else
					sOut = "disabled";
			}
			else
			{
				sOut = "disabled";
			}

			oData.Append("           Input State : " + sIn + "\n");
			oData.Append("          Output State : " + sOut + "\n");
			oData.Append("  Recovery Input State : " + sRecIn + "\n");
			oData.Append(" Recovery Output State : " + sRecOut + "\n");
			// Blocking mode and execution quantum are always printed as "n/a".
			oData.Append("         Blocking Mode : " + "n/a" + "\n");
			oData.Append("     Execution Quantum : " + "n/a" + "\n");
			oData.Append("          Wrap On Send : " + sWrap + "\n");
			oData.Append("\n");
		}
	}
}
