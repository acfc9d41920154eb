namespace com.prideren.omne.om
{
	/// <summary> resolver stream settings</summary>
	public static class OMLim
	{
		/// <summary> auth flag of the resolver's client streams: connect only</summary>
		public const int OM_TIMEOUT = OMTags.DO_NOT_AUTHENTICATE;
	}
}
