/*
 * Builds a text report of stream meters for IO devices and appends it to the reply as one MNM_TEXT
 * NM. With MNM_DEVICE_NAME given, only that device is reported; otherwise every IO device in the
 * verse's device list is reported, in list order. Each device gets its name, six counters and a
 * blank line.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/// <summary> the stream meters of one io device, or of every io device (see reset_io_meters)</summary>
	public class display_io_meters : OMPage
	{
		public display_io_meters()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data]\n");
		}
		
		public override void OMrunPage(com.prideren.omne.om.OMNEVerse oVerse, System.String sDeviceName, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, System.String sLang)
		{
			System.Text.StringBuilder oData = new System.Text.StringBuilder(8192);
			OMDeviceInfo oInfo = null;
			
			// Any language other than "english" returns before anything is appended, so the reply
			// gets no NM.
			if (sLang.CompareTo("english") != 0)
			{
				return ;
			}
			
			if (0 < oReadNM.OMgetFieldCount(OMFieldIds.MNM_DEVICE_NAME))
			{
				// ANY accepts every state and 6 in the type slot accepts any type, so the type
				// check below does the filtering.
				oInfo = oVerse.OMgetDeviceInState(OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME), OMDeviceInfo.ANY, 6, false);
				if (oInfo == null)
				{
					throw OMErrors.OMcreate(7, this, "display_io_meters");
				}
				if (oInfo.OMgetType() != OMDeviceInfo.IO)
				{
					throw OMErrors.OMcreate(6, this, "display_io_meters");
				}
				dumpSpecifiedDeviceMeters((OMIODeviceInfo) oInfo, oData);
			}
			else   /* meters of every Io device */
			{
				foreach (OMDeviceInfo oDvInfo in oVerse.OMgetDeviceList())
				{
					if (oDvInfo.OMgetType() == OMDeviceInfo.IO)
					{
						dumpSpecifiedDeviceMeters((OMIODeviceInfo) oDvInfo, oData);
					}
				}
			}
			// With no IO devices the NM is still appended, with empty text.
			OMPage.appendText(oWriteMsg, new OMNM(), oData.ToString());
		}
		
		protected internal virtual void dumpSpecifiedDeviceMeters(OMIODeviceInfo oDvInfo, System.Text.StringBuilder oData)
		{
			OMStreamMeters oMeters = oDvInfo.OMgetStreamMeters();
			
			oData.Append(" Device name : " + oDvInfo.OMgetDeviceName() + "\n");
			// Without stream meters only the name line and the blank line are written.
			if (oMeters != null)
			{
				oData.Append("          Bytes received : " + oMeters.OMgetBytesRecv() + "\n");
				oData.Append("           Logical reads : " + oMeters.OMgetLogicalReads() + "\n");
				oData.Append("          Physical reads : " + oMeters.OMgetPhysicalReads() + "\n");
				oData.Append("              Bytes sent : " + oMeters.OMgetBytesSent() + "\n");
				oData.Append("          Logical writes : " + oMeters.OMgetLogicalWrites() + "\n");
				oData.Append("         Physical writes : " + oMeters.OMgetPhysicalWrites() + "\n");
			}
			oData.Append("\n");
		}
	}
}
