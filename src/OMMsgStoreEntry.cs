namespace com.prideren.omne.om {
	/// <summary>
	/// Pairs a byte buffer with a record number, both fixed after construction.
	/// </summary>
	public class OMMsgStoreEntry : OMPrimal {
		private OMByteBuffer PRI_oBuf = null; 
		private long         PRI_lRec = 0; 
		/// <summary>
		/// Keeps the given buffer reference; nothing is copied or checked.
		/// </summary>
		protected internal OMMsgStoreEntry( OMByteBuffer oBuf, long lRec) {
			PRI_oBuf = oBuf; 
			PRI_lRec = lRec; 
		}
		public OMByteBuffer OMgetBuf() {
			return PRI_oBuf; 
		}
		public long OMgetRecNum() {
			return PRI_lRec; 
		}
	}
}
