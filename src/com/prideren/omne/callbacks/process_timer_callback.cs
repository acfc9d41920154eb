/*
 * On each timer call, builds a fresh name/value message about the running process and sends it to
 * the network log with OMlogNet. The message holds its unique name, category, start time in two
 * formats, and its device and encyclopaedia counts.
 */
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	public class process_timer_callback : OMStdTimerCB
	{
		public process_timer_callback()
		{
		}

		public override void OMcall(string sDeviceName, object oContext)
		{
			OMNM oNM = new OMNM();

			oNM.OMaddData(30003, PRO_oVerse.OMgetUniqueName());
			oNM.OMaddData(10123, OMMisc.OMgetProcCategory());
			oNM.OMaddData(31204, OMMisc.OMgetFmtTime(PRO_oVerse.OMgetStartTime(), 3));
			oNM.OMaddData(31203, OMMisc.OMgetFmtTime(PRO_oVerse.OMgetStartTime(), 1));
			
			oNM.OMaddData(31200, "-1");
			oNM.OMaddData(31201, PRO_oVerse.OMgetDeviceCount().ToString());
			oNM.OMaddData(31202, PRO_oVerse.OMgetEncCount().ToString());
			oNM.OMaddData(31802, "18.8.0.0");
			OMMisc.OMlogNet(oNM);
		}
	}
}
