using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	/// <summary> This callback runs after an admin client is opened.  It queues a
	/// device info request to the admin client and then a "register" message for
	/// each alias of the verse.
	/// 
	/// </summary>
	/// <seealso cref="OMStdOpenCloseCB">
	/// </seealso>
	public class admin_client_finish_open_callback : OMStdOpenCloseCB
	{

		public admin_client_finish_open_callback()
		{

		}

		public override void  OMcall(System.String sDeviceName, System.Object oContext)
		{

			/* Note:  this is called after the device is opened, so it is safe to send messages to the admin client */
			OMNM oOutNM = new OMNM();
			// One message gathers the register records for all aliases, so they are queued
			// together as a single message.
			OMMessage oOutMsg = new OMMessage();		
	
			System.Collections.IEnumerator cursor = PRO_oVerse.OMgetAliases().GetEnumerator();
			
			// The device info request is queued before the register message, so it is sent first.
			PRO_oVerse.OMqueueMessage(sDeviceName, (OMMisc.OMcreateDeviceInfoRequest(PRO_oVerse, sDeviceName)));
			
			// the following is used in lieu of "active_list" since a clueless admin client user
			// doesn't know to send "register MNM_ANY_RTR {MNM_ANY_RTR}" or "listen MNM_ANY_RTR {}"
			
			if (PRO_oVerse.OMgetAliases().Count > 0)
			{	
				while (cursor.MoveNext())
				{	
					// A new OMNM for each alias, so no record carries the previous alias's data.
					oOutNM = new OMNM();
					System.String sAlias = ((System.String) cursor.Current);	
					
					oOutNM.OMaddData(0, "register");
					oOutNM.OMaddData(0, sAlias);
				
					oOutMsg.OMappendMsg(oOutNM.OMwriteMsg());
				}
				
				// Queued only when there is at least one alias. With no aliases, only the device
				// info request is sent.
				PRO_oVerse.OMqueueMessage(sDeviceName, oOutMsg);
			}
		}
	}
}
