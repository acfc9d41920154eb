namespace com.prideren.omne.om
{
	/// <summary> Holder class for Queue Meters
	/// 
	/// </summary>
	public class OMQueueMeters : OMDeviceMeters
	{
		/// <summary>
		/// Private, so subclasses can change these only through the methods below.
		/// </summary>
		private long PRI_lQueued;
		private long PRI_lConsumed;
		private long PRI_lBytesConsumed;
		private long PRI_lBytesQueued;
		
		/// <summary> Constructor</summary>
        public OMQueueMeters()
		{
			PRI_lQueued = 0;
			PRI_lConsumed = 0;
			PRI_lBytesConsumed = 0;
			PRI_lBytesQueued = 0;
		}
		
		/// <summary> increments the count of messages queued</summary>
        public virtual void  OMincQueued()
		{
			PRI_lQueued++;
		}
		
		/// <summary> adds the passed in number of bytes to the count of queued bytes
		/// 
		/// </summary>
		/// <param name="lBytes">the number of bytes to increment by
		/// </param>
		public virtual void  OMincBytesQueued(long lBytes)
		{
			PRI_lBytesQueued += lBytes;
		}
		
		/// <summary> increments the count of messages consumed</summary>
        public virtual void  OMincConsumed()
		{
			PRI_lConsumed++;
		}
		
		/// <summary> adds the number of bytes to the count of bytes consumed
		/// 
		/// </summary>
		/// <param name="lBytes">the number of bytes to increment by
		/// </param>
		public virtual void  OMincBytesConsumed(long lBytes)
		{
			PRI_lBytesConsumed += lBytes;
		}
		
		/// <summary> returns the number of messages that have been queued</summary>
        public virtual long OMgetQueued()
		{
			return PRI_lQueued;
		}
		
		/// <summary> returns the number of bytes that have been queued</summary>
        public virtual long OMgetBytesQueued()
		{
			return PRI_lBytesQueued;
		}
		
		/// <summary> returns the number of messages that have been consumed</summary>
        public virtual long OMgetConsumed()
		{
			return PRI_lConsumed;
		}
		
		/// <summary> returns the number of bytes that have been consumed</summary>
        public virtual long OMgetBytesConsumed()
		{
			return PRI_lBytesConsumed;
		}
		
		/// <summary>
		/// Nothing stops the count going below zero: a decrement right after OMreset gives -1.
		/// </summary>
		public void OMdecQueued() {
			PRI_lQueued--;
		}
		
		/// <summary>
		/// Not floored: subtracting more bytes than were queued leaves a negative total.
		/// </summary>
		public void OMdecBytesQueued(long lBytes) {
			PRI_lBytesQueued -= lBytes;
		}
		/// <summary> Resets the meter
		/// 
		/// </summary>
		/// <seealso cref="com.prideren.omne.om.OMDeviceMeters.OMreset()">
		/// </seealso>
		public override void  OMreset()
		{
			// Clears the queue counts, then OMDeviceMeters clears its counts and stamps the reset
			// time.
			PRI_lQueued = 0;
			PRI_lConsumed = 0;
			PRI_lBytesQueued = 0;
			PRI_lBytesConsumed = 0;
			base.OMreset();
		}
	}
}
