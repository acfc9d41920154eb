namespace com.prideren.omne.om
{
	/// <summary> names used by the resolver</summary>
	public static class OMACConstants
	{
		/// <summary> stream name of the resolver's connections to the MLB / domain server</summary>
		public const string RESOLVER_NAME = "location broker";
	}
}
