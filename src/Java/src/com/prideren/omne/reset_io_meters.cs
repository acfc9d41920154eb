/*
 * Resets the stream meters of either one named device or every device in the verse whose type is
 * 2, then appends a confirmation text to the reply. Requests in any language other than "english"
 * return without resetting anything.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class reset_io_meters : OMPage
	{
		public reset_io_meters()
		{
			OMsetHelp("[MNM_DEVICE_NAME 1 data]\n");
		}

		public override void OMrunPage(com.prideren.omne.om.OMNEVerse oVerse, System.String sDeviceName, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, System.String sLang)
		{

			System.String sName = "";
			OMDeviceInfo oInfo= null;
			OMNM pOutnm = null;
			
			System.Collections.IEnumerator cursor = null;
			bool bSpecified = false;
			
			int iType = 0;
			
			if (sLang.CompareTo("english") != 0)
			{
					/* this is here to show how to handle language changes */
				return ;
			}
			
			if (0 < oReadNM.OMgetFieldCount(OMFieldIds.MNM_DEVICE_NAME))
			{
				
				sName = OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
								
				oInfo = oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);
				if (oInfo == null)
				{
					throw OMErrors.OMcreate(7, this, "reset_io_meters");
				}
				
				bSpecified = true;
				
				iType = oInfo.OMgetType();
				
				// A named device whose type is not 2 is rejected before any meter is touched, so
				// the later cast to OMIODeviceInfo only sees type 2 entries.
				if (iType != 2)
				{
					throw OMErrors.OMcreate(6, this, "display_io_meters");
				}
			}
			
			if (bSpecified)
			{
				resetSpecifiedDeviceMeters((OMIODeviceInfo) oInfo);
			}
			else   /* reset meters for every Io device */
			{
				cursor = oVerse.OMgetDeviceList().GetEnumerator();
				while (cursor.MoveNext())
				{
					oInfo = (OMDeviceInfo) (cursor.Current);
					
					iType = oInfo.OMgetType();
					
					if (iType == 2)
					{
						resetSpecifiedDeviceMeters((OMIODeviceInfo) oInfo);
					}
				}
			}

			// Since every other language returned earlier, this test is always true here.
			if (sLang.CompareTo("english") == 0)
			{
				pOutnm = new OMNM();
				pOutnm.OMaddData(OMFieldIds.MNM_TEXT, "Io meters have been reset.\n");
				oWriteMsg.OMappendMsg(pOutnm.OMwriteMsg());
			}
		}
		
		/// <summary> resetSpecifiedDeviceMeters - uses a guard to not reset a null pointer</summary>
		protected internal virtual void  resetSpecifiedDeviceMeters(OMIODeviceInfo oDvInfo)
		{
			try
			{
				// A device info with no stream meters throws here and is silently skipped, so one
				// such device does not stop the loop over all devices.
				oDvInfo.OMgetStreamMeters().OMreset();
			}
			catch (System.NullReferenceException)
			{
			}
		}
	}
}
