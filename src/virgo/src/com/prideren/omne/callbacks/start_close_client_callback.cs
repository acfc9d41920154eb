/*
 * When called for a device, queues a destroy request back to that same device through PRO_oVerse.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
public class start_close_client_callback : OMStdOpenCloseCB
{

	public start_close_client_callback()
	{
	}

	public override void OMcall(string sDeviceName, object oContext)
	{
		PRO_oVerse.OMqueueMessage(sDeviceName, OMMisc.OMcreateDestroyRequest());
	}
}
} // com.prideren.omne.callbacks
