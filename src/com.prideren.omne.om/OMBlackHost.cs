using System;

namespace com.prideren.omne.om
{
	/// <summary>
	///  Holds the bookkeeping information about a host for the black list.
	///  <para>
	///  This API is internal to OMNE. It is not guaranteed to remain
	///  intact in future versions.
	/// </para>
	/// </summary>
	public class OMBlackHost
		{
		private String PRI_sName;
		private DateTime PRI_oAddTime;
		private DateTime PRI_oLastTime;
		private int    PRI_iEncounters;

		/// <summary>
		/// Creation counts as the first encounter, so the counter starts at 1 and both times are
		/// the same moment.
		/// </summary>
		public OMBlackHost(String sName)
			{
			PRI_sName = sName;
			PRI_oAddTime = DateTime.Now;
			PRI_oLastTime = DateTime.Now;
			PRI_iEncounters = 1;
			}
		public String OMgetHost()
			{
			return PRI_sName;
			}
		public long OMgetAddMillis()
			{
			// A tick is 100 ns, so dividing by 10000 gives milliseconds counted from
			// OMTags.CLR_FIME_TICKS. For example, 25,000,000 ticks past it gives 2500.
			return (PRI_oAddTime.ToUniversalTime().Ticks - OMTags.CLR_FIME_TICKS) / 10000;
			}
		public long OMgetLastMillis()
			{
			return (PRI_oLastTime.ToUniversalTime().Ticks - OMTags.CLR_FIME_TICKS) / 10000;
			}
		public int OMgetEncounters()
			{
			return PRI_iEncounters;
			}
		/// <summary>
		/// Records a repeat encounter. The add time is never changed after construction.
		/// </summary>
		public void OMinc()
			{
			PRI_oLastTime = DateTime.Now;
			PRI_iEncounters++;
			}
		}
}
