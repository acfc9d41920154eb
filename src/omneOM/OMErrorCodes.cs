namespace com.prideren.omne.om
{
	/// <summary> error codes used by OMQueueDevice and display_device_callbacks</summary>
	public static class OMErrorCodes
	{
		public const int CB_EXCEPTION          = 1009;	// a callback threw
		public const int OPEN_CALLBACK         = 1004;	// the finish-open callback failed
		public const int NULL_PARAM            = 11;
		public const int PAGE_INSTANCE_RUNTIME = 1010;	// internal: a case that should never happen
	}
}
