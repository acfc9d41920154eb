/*
 * Error codes for OMLogger, held as plain integers.
 */
namespace com.prideren.omne.om
{
	/// <summary> error codes used by OMLogger</summary>
	public static class OMExceptionT
	{
		public const int OM_ALREADY_CLOSED       = 8;
		/// <summary>
		/// Shares the value 6 with OM_INVALID_ADDR, so the number alone cannot tell the two apart.
		/// </summary>
		public const int OM_ILLEGAL_VALUE        = 6;
		public const int OM_INVALID_ADDR         = 6;
		public const int OM_INVALID_ENV_VARIABLE = 24;
		public const int OM_LOG_EXC              = 1001;
		public const int OM_SECURITY_EXC         = 1003;
	}
}
