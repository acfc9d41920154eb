/*
 * Reports the enabled state and execution frequency of timer devices. OMrunPage picks at most one
 * filter from the request and walks the verse's device list. Each matching timer goes to
 * dumpSpecifiedDeviceInfo, which appends a short block to a shared StringBuilder. The collected
 * text goes into the reply as one block, and only for an "english" request.
 */
using System;
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class display_timer_info : OMPage
	{
		public display_timer_info()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data]" + " [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			System.Text.StringBuilder sData = new System.Text.StringBuilder(8192);

			OMNM oNM = new OMNM();

			string name = "";
			string cmpstr = null;
			OMDeviceInfo oDeviceInfo = null;

			System.Collections.IEnumerator e = null;

			int iMode = -1;
			bool bFound = false;
			bool bMatch = false;
			bool bDone = false;
			bool bSingleEntry = false;

			if (sLang.CompareTo("english") == 0)
			{
				{
					// if name is specified, must get an exact match...
					if (!bFound)
					{
						// Precedence is name, then aka, group and category. The first non-empty
						// field wins, and only the name filter limits the result to one device.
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
					// bDone is set once the named device is met. In name mode the scan stops there
					// even if that device is not a timer, so nothing is printed.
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
									throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "display_timer_info");
							}
							// A device whose aka, group or category is null never matches, because
							// String.CompareTo(null) returns a positive value.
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
							// Timers are listed whatever their state; matching devices of other
							// types add nothing.
							if (oDeviceInfo.OMgetType() == OMDeviceInfo.TIMER)
							{
								dumpSpecifiedDeviceInfo(oDeviceInfo, sData);
							}
							if (bSingleEntry)
							{
								bDone = true;
							}
						}
					}
					OMPage.appendText(oWriteMsg, oNM, sData.ToString());
				}
			}
			// will not continue if error occurs...
		}

		protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, System.Text.StringBuilder oData)
		{
			long n;
			OMTimerDeviceInfo oTimerInfo;
			OMStatus iState;

			//
			// STEP 1 - INFO
			//
			oData.Append(" Device name : " + oDvInfo.OMgetDeviceName() + "\n");

			//
			// STEP 2 - PROCESS INFO
			//
			oTimerInfo = (OMTimerDeviceInfo) oDvInfo;
			// OMrunPage passes only TIMER devices, which the cast above relies on. A null status
			// is shown as disabled, the same as a status that is not enabled.
			iState = oTimerInfo.OMgetStatus();
			n = oTimerInfo.OMgetFrequency();

			if (iState != null)
			{
				if (iState.OMisEnabled())
				{
					oData.Append("                   State : enabled\n");

				}
				else
				{
					oData.Append("                   State : disabled\n");
				}
			}
			else
			{
				oData.Append("                   State : disabled\n");
			}

			// The frequency is divided by 1000 before OMfmtDbl formats it, so a stored 2500
			// becomes 2.5.
			oData.Append("     Execution Frequency : " + OMMisc.OMfmtDbl(((double) n) / 1000.0, 6) + "\n");
			oData.Append("\n");
		}
	}   // end public class display_timer_info extends OMPage
} // end namespace com.prideren.omne.pages
