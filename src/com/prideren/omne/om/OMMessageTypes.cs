/*
 * Gives three OMMessage type codes names that map straight onto OMTags values.
 */
namespace com.prideren.omne.om
{
	/// <summary> OMMessage types</summary>
	public static class OMMessageTypes
	{
		public const int RAW     = OMTags.RAW_TYPE;
		public const int CANCEL  = OMTags.CANCELLED;
		public const int SUSPEND = OMTags.SUSPENDED;
	}
}
