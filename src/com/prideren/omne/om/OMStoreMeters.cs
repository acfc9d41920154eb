namespace com.prideren.omne.om
{
	/// <summary> A holder class for store meters</summary>
    public class OMStoreMeters : OMMeters
	{
		/// <summary>
		/// Counts cleared by OMreset before the base stamps the reset time.
		/// </summary>
		protected internal long PRO_lStores;
		protected internal long PRO_lFetches;
		
		/// <summary> constructor</summary>
        public OMStoreMeters()
		{
			// initOMStoreMeters is virtual, so an override in a subclass would run here, before
			// that subclass's constructor body.
			initOMStoreMeters();
		}
		
		/// <summary> increments the count of stores</summary>
        public virtual void  OMincStores()
		{
			PRO_lStores++;
		}
		
		/// <summary> increments the count of fetches</summary>
        public virtual void  OMincFetches()
		{
			PRO_lFetches++;
		}
		
		/// <summary> retrieves the count of stores</summary>
        public virtual long OMgetStores()
		{
			return PRO_lStores;
		}
		
		/// <summary> retrieves the count of fetches</summary>
        public virtual long OMgetFetches()
		{
			return PRO_lFetches;
		}
		
		/// <summary> resets the meter</summary>
		/// <seealso cref="com.prideren.omne.om.OMMeters.OMreset()">
		///  
		/// </seealso>
        public override void  OMreset()
		{
			// Both counts are cleared before base.OMreset stamps the reset time.
			PRO_lStores = 0;
			PRO_lFetches = 0;
			
			base.OMreset();
		}
		
		/// <summary> internal only</summary>
        protected internal virtual void  initOMStoreMeters()
		{
			PRO_lStores = 0;
			PRO_lFetches = 0;
		}
	}
}
