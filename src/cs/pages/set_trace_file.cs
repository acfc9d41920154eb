/*
 * Two command pages. set_trace_file sends tracing to the file named by MNM_FILE_NAME.
 * send_device_data sends MNM_TEXT as bytes to the device named by MNM_DEVICE_NAME.
 */
using com.prideren.omne.om;
using com.prideren.omne.pages;

namespace com.prideren.omne.pages
{
	public class set_trace_file : OMPage
	{
		public set_trace_file()
		{
			OMsetHelp("set_trace_file MNM_FILE_NAME 1 <file>");					
		}
		
		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName,
			OMNM oReadNM, OMMessage oWriteMsg,	string sLang)
		{
			OMMisc.OMsetTraceFile(OMPage.getParam(oReadNM, OMTags.MNM_FILE_NAME));
		}
	}
	
	public class send_device_data : OMPage
	{
		public send_device_data()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data MNM_TEXT 1 data\n");
		}
		
		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice,
			OMNM oReadNM, OMMessage oWriteMsg,	string sLang)
		{
			string sDeviceName = OMPage.getParam(oReadNM, OMTags.MNM_DEVICE_NAME);
			string sText = OMPage.getParam(oReadNM, OMTags.MNM_TEXT);
			
			// A null result means the device is missing or not in OM_STATUS_SEND_DATA; either case
			// is rejected as a bad parameter before anything is sent.
			if (oVerse.OMgetDeviceInState(sDeviceName, OMTags.OM_STATUS_SEND_DATA, OMDeviceInfo.IO, false) == null)
			{
				throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this, "send_device_data");
			}

		    oVerse.OMsendMessage(sDeviceName, new OMMessage(OMMisc.OMtoBytes(sText)));
		}
	}
}
