/*
 * Flips the recovery flag of the device named in the request. The reply is a text line saying
 * whether the flag was set or cleared.
 */
namespace com.prideren.omne.pages
{
	using OMDeviceInfo = om.OMDeviceInfo;
	using OMErrors = om.OMErrors;
	using OMMessage = om.OMMessage;
	using OMNEVerse = om.OMNEVerse;
	using OMException = om.OMException;
	using OMFieldIds = om.OMFieldIds;
	using OMNM = om.OMNM;
	using OMPage = om.OMPage;
	
	public class toggle_recovery:OMPage
	{
		public toggle_recovery()
		{
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, string sCurDevice, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, string sLang)
		{
			string sDevice = "";
			OMDeviceInfo oDevice = null;
			OMNM oNMLocal = new OMNM();
			
			sDevice = getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
			// If no matching device is found, error 7 is thrown before the try block, so
			// OMunlockState is not called in that case.
			if ((oDevice = oVerse.OMgetDeviceInState(sDevice, OMDeviceInfo.ANY, 6, true)) == null)
			{
				throw OMErrors.OMcreate(7, this, "toggle_recovery");
			}
			
			try
			{
				if (oDevice.OMgetEnableRecovery() == false)
				{
					oDevice.OMsetEnableRecovery();
					oNMLocal.OMaddData(OMFieldIds.MNM_TEXT, "Recovery flag has been set.\n");
				}
				else
				{
					oDevice.OMclearEnableRecovery();
					oNMLocal.OMaddData(OMFieldIds.MNM_TEXT, "Recovery flag has been cleared.\n");
				}
			}
			catch (OMException ex)
			{
				throw ex;
			}
			finally
			{
				// Runs whether the toggle succeeds or throws, for any device that was found.
				oDevice.OMunlockState();
			}
			
			// The reply is appended only after OMunlockState has run.
			oWriteMsg.OMappendMsg(oNMLocal.OMwriteMsg());
			
			return ;
		}
	}
}
