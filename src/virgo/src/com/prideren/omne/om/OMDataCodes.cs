namespace com.prideren.omne.om
{
	/// <summary> reply field ids</summary>
	public static class OMDataCodes
	{
		public const int OM_ERROR_MESSAGE_LINE = OMFieldIds.MNM_TEXT;
	}
}
