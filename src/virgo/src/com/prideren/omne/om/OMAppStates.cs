namespace com.prideren.omne.om
{
	/// <summary> state codes handed to OMNEVerse.OMgetDeviceInState</summary>
	public static class OMAppStates
	{
		/// <summary> device states</summary>
		public static class OMverseAPIstate
		{
			public const int OM_STATE_OPEN = OMStatus.DEVICE_OPEN;
		}

		/// <summary> used in the type slot: any type</summary>
		public static class OMappState
		{
			public const int OM_STATE_OPEN = 6;
		}
	}
}
