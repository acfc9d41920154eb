namespace com.prideren.omne.om
{
	/// <summary> A holder class for MessageStore meters</summary>
    public class OMMsgStoreMeters : OMStoreMeters
	{
		/// <summary>
		/// Adds deletions to the store and fetch counts of OMStoreMeters.
		/// </summary>
		protected internal long PRO_lDeletions;
		
		/// <summary>constructor</summary>
        public OMMsgStoreMeters()
		{
			initMsgStoreMeters();
		}
		
		/// <summary> increments the count of deletions</summary>
        public virtual void  OMincDeletions()
		{
			PRO_lDeletions++;
		}
		
		/// <summary> retrieves the count of deletions</summary>
        public virtual long OMgetDeletions()
		{
			return PRO_lDeletions;
		}
		
		/// <summary> resets the meter</summary>
		/// <seealso cref="com.prideren.omne.om.OMMeters.OMreset()">
		///  
		/// </seealso>
        public override void  OMreset()
		{
			// Clears deletions, then OMStoreMeters clears stores and fetches and stamps the reset
			// time.
			PRO_lDeletions = 0;
			base.OMreset();
		}
		
		/// <summary> internal only</summary>
        protected internal virtual void  initMsgStoreMeters()
		{
			PRO_lDeletions = 0;
		}
	}
}
