namespace com.prideren.omne.om
{
	/// <summary> device type codes</summary>
	public static class OMAppCodes
	{
		public const int OM_DEVICE_FIXED_INPUT_TYPE = 2;	// io
		public const int OM_DEVICE_INOUT_TYPE       = 3;	// connector
		public const int OM_DEVICE_EXT_TYPE         = 5;	// external
	}
}
