namespace com.prideren.omne.om
{
	/// <summary> the MNM_* field ids some pages read and write</summary>
	public static class OMNMTags
	{
		/// <summary>
		/// Each id is an OMFieldIds value, so OMTags names with the same source reach the same
		/// field.
		/// </summary>
		public const int MNM_DEVICE_NAME         = OMFieldIds.MNM_DEVICE_NAME;
		public const int MNM_DEVICE_TYPE         = OMFieldIds.MNM_DEVICE_TYPE;
		public const int MNM_DEVICE_RELATED_NAME = OMFieldIds.MNM_DEVICE_RELATED_NAME;
		public const int MNM_ENC_NAME            = OMFieldIds.MNM_ENC_NAME;
		public const int MNM_HOST_NAME           = OMFieldIds.MNM_HOSTNAME;			// item 0 host, item 1 port
		/// <summary>
		/// Same id as OMTags.MNM_TEXT and its other names, so reply text and other text are one
		/// field.
		/// </summary>
		public const int MNM_ERR_MESSAGE         = OMFieldIds.MNM_TEXT;				// reply text
		public const int MNM_TIMER_SECONDS       = OMFieldIds.MNM_TM_EXEC_FREQUENCY;
		public const int MNM_CONNECT_TIMEOUT     = OMFieldIds.MNM_DEVICE_RECOVER_FREQUENCY;	// lands in the client's (recover) frequency
		public const int MNM_STREAM_TYPE         = OMFieldIds.MNM_IO_TYPE;
		public const int MNM_FINISH_OPEN_ROUTINE_NAME = OMFieldIds.MNM_FINISH_OPEN_ROUTINE_NAME;
		public const int MNM_START_CLOSE_ROUTINE_NAME = OMFieldIds.MNM_START_CLOSE_ROUTINE_NAME;
	}
}
