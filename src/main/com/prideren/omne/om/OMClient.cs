namespace com.prideren.omne.om
{
	/// <summary> client settings used by add_device</summary>
	public static class OMClient
	{
		/// <summary> encoding of the clients add_device makes: plain TCP, no encoding</summary>
		public const int CONN_TCP_INT = OMStream.NO_ENCODING;
	}
}
