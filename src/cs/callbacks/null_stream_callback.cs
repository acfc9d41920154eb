/*
 * A stream callback that accepts every message read and does nothing with it.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	public class null_stream_callback : OMStdStreamCB 
	{
		public null_stream_callback()
		{
		}
	
		public override void OMcall(string sDeviceName, OMMessage oReadMsg, object oContext)
		{
		}
	}
}
