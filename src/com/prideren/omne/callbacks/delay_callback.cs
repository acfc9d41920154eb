/*
 * Blocks the calling thread during a device open or close for a set number of seconds. It prints
 * and logs a message before and after the pause.
 */
using System;
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	public class delay_callback : OMStdOpenCloseCB
	{
		public delay_callback()
		{
		}

		public override void OMcall(string sDeviceName, object oContext)
		{
			string sMsg;
			// An unset or empty OMNE_DELAY means 30 seconds. Otherwise the value may be
			// fractional, so "2.5" pauses for 2500 milliseconds.
			string delay = OMMisc.OMgetEnv("OMNE_DELAY");
			double dDelay;
			if (String.ReferenceEquals(delay, null) || delay.Length == 0)
			{
				dDelay = 30;
			}
			else
			{
				dDelay = System.Double.Parse(delay);
			}
			sMsg = " open/close callback for device " + sDeviceName + " delaying for  " + dDelay + " seconds...";
			System.Console.Out.WriteLine(sMsg);
			OMMisc.OMlog(sMsg);
			OMMisc.OMpause((long)(dDelay * 1000));
			sMsg = " open/close callback for device " + sDeviceName + " finished.";
			System.Console.Out.WriteLine(sMsg);
			OMMisc.OMlog(sMsg);
		}
	} // end class
}
