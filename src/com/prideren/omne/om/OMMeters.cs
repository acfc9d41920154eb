using System;
namespace com.prideren.omne.om
{
	/// <summary> Holder class for meter collection
	/// 
	/// </summary>
	public class OMMeters : OMPrimal
	{
		/// <summary>
		/// Base meter state. Subclasses clear their own counts in OMreset, then call this OMreset
		/// to stamp the time.
		/// </summary>
		protected internal DateTime PRO_oCreationTime;
		protected internal DateTime PRO_oResetTime;
		protected internal long PRO_lResetCount;
		
		/// <summary> constructor</summary>
        public OMMeters()
		{
			// Two separate reads of the clock, so creation and reset times may differ slightly.
			PRO_oCreationTime = DateTime.Now;
			PRO_oResetTime = DateTime.Now;
			PRO_lResetCount = 0;
		}
		
		/// <summary> retrieves the creation time
		/// 
		/// </summary>
        public virtual DateTime OMgetCreationTime()
		{
			return PRO_oCreationTime;
		}
		
		/// <summary> retrieves the reset time
		/// 
		/// </summary>
        public virtual DateTime OMgetResetTime()
		{
			return PRO_oResetTime;
		}

		/// <summary> retrieves the creation time, formatted
		/// 
		/// </summary>
        public virtual string OMgetFmtCreationTime()
		{
			return OMMisc.OMgetFmtTime(PRO_oCreationTime, 3);
		}
		
		/// <summary> retrieves the reset time, formatted
		/// 
		/// </summary>
        public virtual string OMgetFmtResetTime()
		{
			return OMMisc.OMgetFmtTime(PRO_oResetTime, 3);
		}
		
		/// <summary> retrieves the creation date, formatted
		/// 
		/// </summary>
        public virtual string OMgetFmtCreationDate()
		{
			return OMMisc.OMgetFmtTime(PRO_oCreationTime, 1);
		}
		
		/// <summary> retrieves the reset date, formatted
		/// 
		/// </summary>
        public virtual string OMgetFmtResetDate()
		{
			return OMMisc.OMgetFmtTime(PRO_oResetTime, 1);
		}
		
		/// <summary> resets the meter</summary>
        public virtual void  OMreset()
		{
			// The creation time is never changed. The reset count counts calls and is never
			// cleared.
			PRO_oResetTime = DateTime.Now;
			PRO_lResetCount++;
		}
		
		/// <summary> retrieves the count of how many times the meter has been reset
		/// 
		/// </summary>
        public long OMgetResetCount()
		{
			return PRO_lResetCount;
		}
		
		/// <summary> retrieves how long, in seconds, it has been since the collection has
		/// been reset
		/// 
		/// </summary>
        public double OMelapsedSinceReset()
		{
			// Elapsed milliseconds over 1000: 1500 ms gives 1.5.
			return ((double) DateTime.Now.Subtract(PRO_oResetTime).TotalMilliseconds / 1000.0);
		}
		
		/// <summary> retrieves how long, in seconds, it has been since the collection was
		/// created
		/// 
		/// </summary>
        public double OMelapsedSinceCreation()
		{
			return ((double) DateTime.Now.Subtract(PRO_oCreationTime).TotalMilliseconds / 1000.0);
		}
	}
}
