namespace com.prideren.omne.om
{
	/// <summary> LBI task codes and NM field ids of the resolver (MLB / domain server) protocol</summary>
	public static class OMNMConst
	{
		public const int LBI_RESOLVE    = 2;
		public const int LBI_LB_UPDATE  = 3;
		public const int LBI_LB_DELETE  = 4;
		public const int LBI_MRV_INFO   = 5;
		public const int NM_REQ         = OMFieldIds.MNM_REQUEST;		// 0: request name
		public const int NM_RSP         = 0;							// success code in ERROR_CODE_TAG
		public const int DEV_TAG        = OMFieldIds.MNM_DEVICE_NAME;
		public const int NHOST_TAG      = OMFieldIds.MNM_ADDRESS;
		public const int RDMN_TAG       = OMFieldIds.MNM_DOMAIN_NAME;
		public const int ERROR_CODE_TAG = OMFieldIds.MNM_RESPONSE_CODE;
	}
}
