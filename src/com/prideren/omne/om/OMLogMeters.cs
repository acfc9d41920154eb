/*
 * Keeps two counters that start at zero, one for log calls and one for network log calls. Each
 * increment method adds one to its counter. OMreset zeroes both counters and then runs the base
 * reset.
 */
namespace com.prideren.omne.om
{
	/// <summary> Class to hold the logging meters (used when logging is enabled)</summary>
	
	public class OMLogMeters : OMMeters
	{
		private long PRI_lLogCalls;
		
		private long PRI_lLogNetCalls;
		
		
		public OMLogMeters()
		{
			PRI_lLogCalls = 0;
			PRI_lLogNetCalls = 0;
		}

		public virtual void OMincLogCalls()
		{
			PRI_lLogCalls++;
		}
		
		public virtual void OMincLogNetCalls()
		{
			PRI_lLogNetCalls++;
		}
		
		public virtual long OMgetLogCalls()
		{
			return PRI_lLogCalls;
		}
		
		public virtual long OMgetLogNetCalls()
		{
			return PRI_lLogNetCalls;
		}
		
		public override void  OMreset()
		{
			PRI_lLogCalls = 0;
			PRI_lLogNetCalls = 0;
			base.OMreset();
		}
	}
}
