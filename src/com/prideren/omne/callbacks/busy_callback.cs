/*
 * Reads OMNE_DELAY from the environment on every timer call, using 30 seconds when it is missing
 * or empty. It then blocks the calling thread for that long and logs to the console before and
 * after the pause.
 */
using System;
namespace com.prideren.omne.callbacks
{
	using OMMisc = com.prideren.omne.om.OMMisc;
	
	/// <summary> 
	/// Timer callback that pauses for a configurable delay on each call
	/// </summary>
	
	public class busy_callback:OMStdTimerCB
	{
		public busy_callback()
		{
		}
		
		public override void  OMcall(string sDeviceName, System.Object oContext)
		{
			string sMsg = null;
			string sDelay = OMMisc.OMgetEnv("OMNE_DELAY");
			double dDelay;
			if (sDelay == null || sDelay.Length == 0)
			{
				dDelay = 30;
			}
			else
			{
				dDelay = (System.Double.Parse(sDelay));
			}
			sMsg = " busy callback for device " + sDeviceName + " pausing for  " + dDelay + " seconds...";
			System.Console.Out.WriteLine(sMsg);
			// Fractional seconds are kept: a delay of "2.5" becomes a pause of 2500 milliseconds.
			OMMisc.OMpause((long) (dDelay * 1000));
			sMsg = " busy callback for device " + sDeviceName + " finished service iteration.";
			System.Console.Out.WriteLine(sMsg);
		}
	}
}
