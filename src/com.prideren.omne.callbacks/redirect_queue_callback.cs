/*
 * Forwards each message read on a running physical device to the queue of its related virtual
 * device, but only while that virtual device is open and enabled.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	public class redirect_queue_callback : OMStdStreamCB
	{
		public redirect_queue_callback()
			{}

		public override void OMcall(string sDeviceName, OMMessage oReadMsg, object oContext)
			{
			OMDeviceInfo oCnctrDevInfo = null; // physical device
			OMDeviceInfo oExtDevInfo = null;   // virtual device
			
			// A reading device that is not open and running is treated as a bad call and raises
			// INVALID_PARAMETER.
			if((oCnctrDevInfo =
				PRO_oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.STATE_OPEN,
				OMDeviceInfo.SUBSTATE_OPEN_RUNNING, false)) == null)
				{
				throw OMErrors.OMcreate(OMErrors.INVALID_PARAMETER, this, "redirect_queue_callback");
				}
			// If the related device is closed or not enabled, the message is dropped without
			// error.
			if((oExtDevInfo = PRO_oVerse.OMgetDeviceInState(oCnctrDevInfo.OMgetRelatedDevice(),
				OMDeviceInfo.STATE_OPEN,
				OMDeviceInfo.SUBSTATE_OPEN_ENABLED, false)) != null)
				{
				PRO_oVerse.OMaddToQueue(oExtDevInfo.OMgetDeviceName(), oReadMsg);
				}
			}
		}
}
