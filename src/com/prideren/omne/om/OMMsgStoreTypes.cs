namespace com.prideren.omne.om
{
	/// <summary> OMMsgStore open types (handed on to its OMStore files)</summary>
	public static class OMMsgStoreTypes
	{
		/// <summary>
		/// Values come from OMPrimal so they pass unchanged to the OMStore files.
		/// </summary>
		public const int READ_ONLY  = OMPrimal.RD;
		public const int READ_WRITE = OMPrimal.RW;
		public const int TEMP_LAST  = OMPrimal.RC;
	}
}
