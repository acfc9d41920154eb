/*
 * Writes the names of all broadcast devices into the reply. For English requests, each name goes
 * in as a readable line ending in a newline; for other languages it goes in as a device-name
 * field. Every name is gathered into one message and appended once, so an empty list appends a
 * message with no data.
 */
using System;
using System.Collections;

using com.prideren.omne.om;


namespace com.prideren.omne.pages
{
  public class list_broadcast_devices : OMPage
  {
    public list_broadcast_devices()
	{
    }

    public override void OMrunPage(OMNEVerse oVerse, string sDeviceName,
				   OMNM oReadNM, OMMessage oWriteMsg,
				   string sLang)
    {
      IEnumerator oBcastDvListEnum = null;
      OMDeviceInfo oBcastDvInfo = null;
      OMNM oWriteNM = new OMNM();

      oBcastDvListEnum = oVerse.OMgetBroadcastDvList().GetEnumerator();
      
      while(oBcastDvListEnum.MoveNext())
	  {
	    oBcastDvInfo = (OMDeviceInfo)oBcastDvListEnum.Current;
	
	    if (sLang.CompareTo(OMAppNames.OM_APP_NAME_lang_english) == 0)
		{
	      oWriteNM.OMaddData(OMDataCodes.OM_ERROR_MESSAGE_LINE,
				 oBcastDvInfo.OMgetDeviceName() + "\n");
	    }
	    else 
		{
	      oWriteNM.OMaddData(OMFieldIds.MNM_DEVICE_NAME,
				 oBcastDvInfo.OMgetDeviceName());
		}
	  }	  
      oWriteMsg.OMappendMsg(oWriteNM.OMwriteMsg());
    }
  } // list_broadcast_devices
} // com.prideren.omne.pages
