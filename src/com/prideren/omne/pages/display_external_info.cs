/*
 * Answers a page request with a text block about external devices. It takes the first selector
 * present in the read NM, in the order name, aka, group, category, then walks the verse's device
 * list comparing that field and dumps state, object and parameter for each matching device of type
 * EXTERNAL. A name match stops at the first hit, while the other selectors collect every match.
 * The text goes into the write message in one new NM.
 */
using System;
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/// <summary> external devices: state, object and parameter (selected as in display_timer_info)</summary>
	public class display_external_info : OMPage
	{
		public display_external_info()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data] [MNM_DEVICE_AKA 1 data]" + " [MNM_GROUP_NAME 1 data] [MNM_DEVICE_CATEGORY 1 data]");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			System.Text.StringBuilder sData = new System.Text.StringBuilder(8192);
			string name = "";
			int iMode = -1;

			if (sLang.CompareTo("english") != 0)
			{
				return;
			}
			// the first selector given: name (first match only), aka, group or category
			foreach (int iId in new int[] { OMFieldIds.MNM_DEVICE_NAME, OMFieldIds.MNM_DEVICE_AKA, OMFieldIds.MNM_GROUP_NAME, OMFieldIds.MNM_DEVICE_CATEGORY })
			{
				// Short-circuiting keeps name at the first non-empty value; with no selector
				// given, name ends as the last, empty lookup and iMode stays -1.
				if (iMode == -1 && (name = OMPage.getOptParam(oReadNM, iId)).Length != 0)
				{
					iMode = iId;
				}
			}
			foreach (OMDeviceInfo oDeviceInfo in oVerse.OMgetDeviceList())
			{
				// With iMode -1, cmpstr is name itself, so every device matches and all external
				// devices are listed.
				string cmpstr = iMode == OMFieldIds.MNM_DEVICE_NAME ? oDeviceInfo.OMgetDeviceName()
					: iMode == OMFieldIds.MNM_DEVICE_AKA ? oDeviceInfo.OMgetAka()
					: iMode == OMFieldIds.MNM_GROUP_NAME ? oDeviceInfo.OMgetGroupName()
					: iMode == OMFieldIds.MNM_DEVICE_CATEGORY ? oDeviceInfo.OMgetCategory() : name;
				if (name.CompareTo(cmpstr) == 0)
				{
					if (oDeviceInfo.OMgetType() == OMDeviceInfo.EXTERNAL)
					{
						dumpSpecifiedDeviceInfo(oDeviceInfo, sData);
					}
					if (iMode == OMFieldIds.MNM_DEVICE_NAME)
					{
						break;
					}
				}
			}
			OMPage.appendText(oWriteMsg, new OMNM(), sData.ToString());
		}

		protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, System.Text.StringBuilder oData)
		{
			// The cast holds because OMrunPage calls this only for devices typed EXTERNAL.
			OMExtDeviceInfo oExtInfo = (OMExtDeviceInfo) oDvInfo;
			OMStatus iState = oExtInfo.OMgetStatus();

			oData.Append(" Device name : " + oDvInfo.OMgetDeviceName() + "\n");
			oData.Append("                   State : " + ((iState != null && iState.OMisEnabled()) ? "enabled" : "disabled") + "\n");
			oData.Append("                  Object : " + oExtInfo.OMgetExtObject() + "\n");
			oData.Append("               Parameter : " + oExtInfo.OMgetExtParam() + "\n");
			oData.Append("\n");
		}
	}   // end public class display_external_info extends OMPage
} // end namespace com.prideren.omne.pages
