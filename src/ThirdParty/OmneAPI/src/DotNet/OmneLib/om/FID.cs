namespace com.prideren.omne.om
{
	/// <summary> field ids used by the OmneAPI pages</summary>
	public static class FID
	{
		public const int MNM_DEVICE_NAME          = OMFieldIds.MNM_DEVICE_NAME;
		public const int MNM_DEVICE_AKA           = OMFieldIds.MNM_DEVICE_AKA;
		public const int MNM_ENC_NAME             = OMFieldIds.MNM_ENC_NAME;
		public const int MNM_TIME                 = OMFieldIds.MNM_TIME;
		public const int MNM_GENERIC_PARAMETER    = OMFieldIds.MNM_GENERIC_PARAMETER;
		public const int MNM_ENVIRONMENT_VARIABLE = OMFieldIds.MNM_ENVIRONMENT_VARIABLE;
		public const int MNM_INFO_MSG             = OMFieldIds.MNM_TEXT;			// reply text
		public const int MNM_ERROR_MSG            = OMFieldIds.MNM_RESPONSE_CODE;	// a reply carrying an error: not a request
	}
}
