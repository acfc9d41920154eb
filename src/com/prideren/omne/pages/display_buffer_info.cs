/*
 * Reports input and output buffer lengths for open client and server devices. OMrunPage picks at
 * most one filter from the request and walks the verse's device list. For each matching open
 * client or server IO device, dumpSpecifiedDeviceInfo appends a name line and two aligned rows to
 * a shared StringBuilder. That text, followed by two column caption lines, is appended to the
 * reply as one block, and only for an "english" request.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class display_buffer_info : OMPage
	{
		public display_buffer_info()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data]" + " [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			System.Text.StringBuilder sData = new System.Text.StringBuilder(8192);

			OMNM oNM = new OMNM();
			OMDeviceInfo oDeviceInfo = null;

			System.Collections.IEnumerator e = null;

			string name = "";
			string cmpstr = null;

			int iIOType = 0;

			int iMode = -1;
			bool bFound = false;
			bool bMatch = false;
			bool bDone = false;
			bool bSingleEntry = false;

			// Any other sLang skips all the work, so nothing is added to oWriteMsg.
			if (sLang.CompareTo("english") == 0)
			{
				{
					// step 0: figure out comparison mode and comparison string

					// if name is specified, must get an exact match...
					if (!bFound)
					{
						// Filters are tried in a fixed order: name, aka, group, category. Only the
						// first non-empty one is used, and only the name filter limits the scan to
						// one device.
						name = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
						if (name.Length != 0)
						{
							iMode = OMFieldIds.MNM_DEVICE_NAME;
							bSingleEntry = true;
							bFound = true;
						}
					}
					// if aka is passed, get all that match /cmpstr/
					if (!bFound)
					{
						name = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA);
						if (name.Length != 0)
						{
							iMode = OMFieldIds.MNM_DEVICE_AKA;
							bSingleEntry = false;
							bFound = true;
						}
					}
					// if group is passed, get all that match /cmpstr/
					if (!bFound)
					{
						name = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_GROUP_NAME);
						if (name.Length != 0)
						{
							iMode = OMFieldIds.MNM_GROUP_NAME;
							bSingleEntry = false;
							bFound = true;
						}
					}
					// if category is passed, get all that match /cmpstr/
					if (!bFound)
					{
						name = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_CATEGORY);
						if (name.Length != 0)
						{
							iMode = OMFieldIds.MNM_DEVICE_CATEGORY;
							bSingleEntry = false;
							bFound = true;
						}
					}

					// step 1: dump standard device information
					e = oVerse.OMgetDeviceList().GetEnumerator();
					// With no filter, every device matches. bDone becomes true only in name mode,
					// which ends the loop at the named device even if it is not an open client or
					// server.
					while (!bDone && e.MoveNext())
					{
						oDeviceInfo = (OMDeviceInfo) e.Current;
						//
						// See if we have a match
						//
						if (bFound)
						{
							switch (iMode)
							{
								case OMFieldIds.MNM_DEVICE_NAME:
									cmpstr = oDeviceInfo.OMgetDeviceName();
									break;

								case OMFieldIds.MNM_DEVICE_AKA:
									cmpstr = oDeviceInfo.OMgetAka();
									break;

								case OMFieldIds.MNM_GROUP_NAME:
									cmpstr = oDeviceInfo.OMgetGroupName();
									break;

								case OMFieldIds.MNM_DEVICE_CATEGORY:
									cmpstr = oDeviceInfo.OMgetCategory();
									break;

								default:
									throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "display_buffer_info");
							}
							// cmpstr is null for a device without an aka, group or category.
							// String.CompareTo(null) returns a positive value, so such a device
							// never matches.
							if (name.CompareTo(cmpstr) == 0)
							{
								bMatch = true;
							}
							else
							{
								bMatch = false;
							}
						}
						else
						{
							bMatch = true;
						}

						if (bMatch)
						{
							if (oDeviceInfo.OMgetType() == OMDeviceInfo.IO)
							{
								iIOType = ((OMIODeviceInfo) oDeviceInfo).OMgetIOType();

								if (iIOType == OMIODevice.CLIENT || iIOType == OMIODevice.SERVER)
								{
									if (oDeviceInfo.OMgetState() == OMStatus.DEVICE_OPEN)
									{
										dumpSpecifiedDeviceInfo((OMIODeviceInfo) oDeviceInfo, sData);
									}
								}
							}
							if (bSingleEntry)
							{
								bDone = true;
							}
						}
					}
					sData.Append("                     bytes              physical\n");
					sData.Append("                    behind                length\n");
					OMPage.appendText(oWriteMsg, oNM, sData.ToString());
				}
			}
			// will not continue if error occurs...
		}

		/// <summary>
		/// Appends the device name, with its aka in parentheses when non-empty. Then it adds an
		/// input row and an output row, each with the current and physical lengths right-aligned in
		/// 11- and 22-character fields.
		/// </summary>
		protected internal virtual void dumpSpecifiedDeviceInfo(OMIODeviceInfo oDvInfo, System.Text.StringBuilder oData)
		{
			OMByteBuffer oInput = null;
			OMByteBuffer oOutput = null;
			String tmpstr = null;
			String sAKA;
			int i;

			//
			// STEP 1 - SETUP
			//
			try
			{
				// An OMException from either getter skips the device entirely, name line included,
				// so a partial entry is never written.
				oInput = oDvInfo.OMgetIODevice().OMgetInputBuffer();
				oOutput = oDvInfo.OMgetIODevice().OMgetOutputBuffer();
			}
			catch (OMException)
			{
				// not running !
				return;
			}

			//
			// STEP 2 - PROCESS INFO
			//

			oData.Append(oDvInfo.OMgetDeviceName());
			tmpstr = oDvInfo.OMgetAka();
			sAKA = tmpstr;
			if (tmpstr != null && sAKA.Length != 0)
			{
				oData.Append(" (" + sAKA + ")\n");
			}
			else
			{
				oData.Append("\n");
			}

			// some buffer info...
			oData.Append("          input");
			tmpstr = System.Convert.ToString(oInput.OMgetCurLen());
			// The loop adds one space for each position from 11 down to the text's length, so
			// "512" gets 8 spaces. Values of 11 or more digits get no padding.
			for (i = 11; i > tmpstr.Length; i--)
			{
				oData.Append(" ");
			}
			oData.Append(tmpstr);
			tmpstr = System.Convert.ToString(oInput.OMgetPhysLen());
			for (i = 22; i > tmpstr.Length; i--)
			{
				oData.Append(" ");
			}
			oData.Append(tmpstr);
			oData.Append("\n");
			oData.Append("         output");
			tmpstr = System.Convert.ToString(oOutput.OMgetCurLen());
			for (i = 11; i > tmpstr.Length; i--)
			{
				oData.Append(" ");
			}
			oData.Append(tmpstr);
			tmpstr = System.Convert.ToString(oOutput.OMgetPhysLen());
			for (i = 22; i > tmpstr.Length; i--)
			{
				oData.Append(" ");
			}
			oData.Append(tmpstr);
			oData.Append("\n");
			oData.Append("\n");
		}
	}   // end public class display_buffer_info extends OMPage
} // end namespace com.prideren.omne.pages
