/*
 * Handles an admin request that sets a named timer device's execution frequency. The text
 * parameter is turned into a millisecond count and checked, then stored on the device's info
 * record. When the device is not closed, the value is also pushed to the live timer object.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/// <summary> Admin client page to change the timer frequency of a timer device.</summary>
	public class change_timer_frequency : OMPage
	{
		public change_timer_frequency()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data MNM_TM_EXEC_FREQUENCY 1 data\n");
		}

		public override void OMrunPage(com.prideren.omne.om.OMNEVerse oVerse, System.String sCurDevice, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, System.String sLang)
		{
			System.String sName = "";
			System.String sFreq = "";
			OMDeviceInfo oDevInfo = null;
			OMTimerDeviceInfo tmDevInfo = null;
			OMTimerDevice pTimerDev = null;
			long lFreq = 0;
			
			sName = OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);
			sFreq = OMPage.getParam(oReadNM, OMFieldIds.MNM_TM_EXEC_FREQUENCY);
			
			try
			{
				// The input is read as seconds with fractions and scaled to whole milliseconds,
				// truncating: "2.5" gives 2500, while "0.0004" gives 0 and is rejected below.
				lFreq = (long) (1000 * System.Double.Parse(sFreq));
			}
			catch (System.FormatException)
			{
				throw OMErrors.OMcreate(6, this, "change_timer_frequency");
			}

			if (lFreq <= 0)
			{
				throw OMErrors.OMcreate(6, this, "change_timer_frequency");
			}
			
			oDevInfo = oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, OMDeviceInfo.TIMER, false);
			if (oDevInfo == null)
			{
				throw OMErrors.OMcreate(7, this, "change_timer_frequency");
			}
			
			tmDevInfo = (OMTimerDeviceInfo) oDevInfo;
			tmDevInfo.OMsetFrequency(lFreq);
			
			// The info record already holds the new value here; only a device that is not closed
			// also has its running timer updated.
			if (tmDevInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
			{
				pTimerDev = (OMTimerDevice) tmDevInfo.OMgetDevice();

				if (pTimerDev != null)
				{
					pTimerDev.OMsetTimerFreq(lFreq);
				}
			}
			else
			{
				throw OMErrors.OMcreate(11, this, "change_timer_frequency");
			}
		}
	}
}
