/*
 * Writes a text report of queue devices, for the english language only; any other language returns
 * without writing anything. OMrunPage picks at most one filter, the first non-empty one among
 * device name, aka, group name and category. It walks the device list comparing that attribute
 * with the filter value, and passes each qualifying queue-type device to dumpSpecifiedDeviceInfo,
 * which appends its state and counters to a shared buffer. The finished buffer is appended to the
 * reply message in one piece.
 */
using System;
using System.Text;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class display_queue_info : OMPage
	{
		
		
		public display_queue_info()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data] [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.Text.StringBuilder oData = new System.Text.StringBuilder(8192);
			OMNM oWriteNM = new OMNM();
			System.String sArgData = "";
			System.String sInfoData;
			OMDeviceInfo oDvInfo = null;
			System.Collections.IEnumerator itr = null;
			int iInfoId = -1;
			bool bHasOption = false;
			bool bIsQualified = false;
			bool bStopSearch = false;
			// Set only for the device-name filter; the scan then ends at the first device whose
			// name matches, even when that device is not a queue and so nothing is dumped.
			bool bStopAfterFirstMatch = false;
			
			if (sLang.CompareTo("english") != 0)
				return ;
			
			// go through the options
			if (!bHasOption)
			{
				sArgData = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
				
				if (sArgData.Length != 0)
				{
					iInfoId = OMFieldIds.MNM_DEVICE_NAME;
					bStopAfterFirstMatch = true;
					bHasOption = true;
				}
			}
			
			// Each later option is read only if no earlier one was given, so when both a name and
			// a group are supplied only the name filter applies.
			if (!bHasOption)
			{
				sArgData = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA);
				
				if (sArgData.Length != 0)
				{
					iInfoId = OMFieldIds.MNM_DEVICE_AKA;
					bStopAfterFirstMatch = false;
					bHasOption = true;
				}
			}
			
			if (!bHasOption)
			{
				sArgData = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_GROUP_NAME);
				
				if (sArgData.Length != 0)
				{
					iInfoId = OMFieldIds.MNM_GROUP_NAME;
					bStopAfterFirstMatch = false;
					bHasOption = true;
				}
			}
			
			if (!bHasOption)
			{
				sArgData = OMPage.getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_CATEGORY);
				
				if (sArgData.Length != 0)
				{
					iInfoId = OMFieldIds.MNM_DEVICE_CATEGORY;
					bStopAfterFirstMatch = false;
					bHasOption = true;
				}
			}
			
			// get all the information related to the section
			itr = oVerse.OMgetDeviceList().GetEnumerator();
			while (!bStopSearch && itr.MoveNext())
			{
				oDvInfo = (OMDeviceInfo) itr.Current;

				// With no filter every device qualifies, so the report covers every queue device
				// in the list.
				if (bHasOption)
				{
					switch (iInfoId)
					{
						case OMFieldIds.MNM_DEVICE_NAME:
						    sInfoData = oDvInfo.OMgetDeviceName();
							break;
						
						case OMFieldIds.MNM_DEVICE_AKA:
						    sInfoData = oDvInfo.OMgetAka();
							break;
						
						case OMFieldIds.MNM_GROUP_NAME:
						    sInfoData = oDvInfo.OMgetGroupName();
							break;
						
						case OMFieldIds.MNM_DEVICE_CATEGORY:
						    sInfoData = oDvInfo.OMgetCategory();
							break;
						
						default:
							throw OMErrors.OMcreate(OMErrors.OMNOTFOUND, this, "display_queue_info");
										
					}

					// Needs CompareTo to return 0; a device whose attribute differs in any
					// character is skipped.
					if (sArgData.CompareTo(sInfoData) == 0)
						bIsQualified = true;
					else
						bIsQualified = false;
				}
				else
				    bIsQualified = true;
				
				// dump the information
				if (bIsQualified)
				{
					// Non-queue devices can qualify but are never dumped, which keeps the cast in
					// dumpSpecifiedDeviceInfo valid.
					if (oDvInfo.OMgetType() == OMDeviceInfo.OM_QUEUE)
						dumpSpecifiedDeviceInfo(oDvInfo, oData);
					
					if (bStopAfterFirstMatch)
						bStopSearch = true;
				}
			}
			
			OMPage.appendText(oWriteMsg, oWriteNM, oData.ToString());
		}
	
		/// <summary>
		/// Must receive an OMQueueDeviceInfo, since it casts without checking. A missing status is
		/// shown as disabled, and when meters exist six counts follow, each right-adjusted to 12
		/// characters.
		/// </summary>
		protected internal virtual void  dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, System.Text.StringBuilder oData)
		{
			OMQueueDeviceInfo oQueueDvInfo = null;
			OMQueueMeters oQueueMeters = null;
			OMStatus oDvStatus = null;

			oData.Append(" Device name : " + oDvInfo.OMgetDeviceName() + "\n");
			
			oQueueDvInfo = (OMQueueDeviceInfo) oDvInfo;
			
			// state - yes/no
			oDvStatus = oQueueDvInfo.OMgetStatus();
			if (oDvStatus != null)
			{
				if (oDvStatus.OMisEnabled())
					oData.Append("                   State : enabled\n");
				else
					oData.Append("                   State : disabled\n");
			}
			else
				oData.Append("                   State : disabled\n");
			
			// queue information
			oQueueMeters = oQueueDvInfo.OMgetQueueMeters();
			if (oQueueMeters != null)
			{
				// messages
				oData.Append("   Total messages queued : ");
				System.String sData = System.Convert.ToString(oQueueMeters.OMgetQueued());
				oData.Append(OMMisc.OMrightAdjust(sData, 12));
				oData.Append("\n");

				oData.Append(" Total messages consumed : ");
				sData = System.Convert.ToString(oQueueMeters.OMgetConsumed());
				oData.Append(OMMisc.OMrightAdjust(sData, 12));
				oData.Append("\n");
				
				oData.Append("       Messages in queue : ");
				// Current depth is queued minus consumed; for example 120 queued and 100 consumed
				// gives 20 in the queue.
				sData = System.Convert.ToString(oQueueMeters.OMgetQueued() - oQueueMeters.OMgetConsumed());
				oData.Append(OMMisc.OMrightAdjust(sData, 12));
				oData.Append("\n"); 
				oData.Append("\n");
				
				// bytes
				oData.Append("      Total bytes queued : ");
				sData = System.Convert.ToString(oQueueMeters.OMgetBytesQueued());
				oData.Append(OMMisc.OMrightAdjust(sData, 12));
				oData.Append("\n");
				
				oData.Append("    Total bytes consumed : ");
				sData = System.Convert.ToString(oQueueMeters.OMgetBytesConsumed());
				oData.Append(OMMisc.OMrightAdjust(sData, 12));
				oData.Append("\n");
				
				oData.Append("          Bytes in queue : ");
				// Bytes still queued, derived the same way from the byte totals.
				sData = System.Convert.ToString(oQueueMeters.OMgetBytesQueued() - oQueueMeters.OMgetBytesConsumed());
				oData.Append(OMMisc.OMrightAdjust(sData, 12));
				oData.Append("\n");
			}
			
			// A blank line separates devices in the report.
			oData.Append("\n");
		}
	}
}
