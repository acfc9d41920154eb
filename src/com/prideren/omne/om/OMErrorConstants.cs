namespace com.prideren.omne.om
{
	/// <summary> error code used by the PRO_oVerseCS pages</summary>
	public static class OMErrorConstants
	{
		/// <summary>
		/// The literal 7 passed to OMErrors.OMcreate elsewhere is this same code.
		/// </summary>
		public const int INVALID_OBJECT = 7;	// device / encyclopaedia not found
	}
}
