/*
 * Builds OmneVerse exceptions and names their numeric codes, with many names sharing one code, so
 * a handler must compare numbers and not names. OMcreate starts a chain and OMappend adds a link
 * that wraps the previous one. Each link's message text comes from OMgetErrorDesc through
 * OMException. sourceName turns the source argument into the label shown in that text.
 */
namespace com.prideren.omne.om
{
	/// <summary> error factory and the named error codes (most are other names of the literal codes 1..24, 1001..1011)</summary>
	public static class OMErrors
	{
		/// <summary> codes used by the OMVerse sample code</summary>
		public static class Verse_Error_Codes
		{
			/// <summary>
			/// ERR_MSG_TRUNCATED and ERR_BAD_DEVICE_NAME both carry 7, the same code as object not
			/// found, so a check on the code alone cannot tell these three apart.
			/// </summary>
			public const int ERR_MSG_TRUNCATED   = 7;
			public const int ERR_BAD_PARM        = 10;
			public const int ERR_BAD_DEVICE_NAME = 7;
		}

		public const int OM_FILE_ERROR            = 1;

		/// <summary>
		/// Every name in this group is code 6, "invalid argument value"; OMPage.getParamInt throws
		/// the literal 6 for a parameter that does not parse as a number.
		/// </summary>
		public const int OM_INVALID_MESSAGE       = 6;
		public const int IO_BAD_TYPE              = 6;
		public const int OM_ISE_INT_RANGE         = 6;
		public const int OME_INVALID_DATA         = 6;
		public const int GENERAL_ARGUMENT_ERROR   = 6;
		public const int OMBAD_VALUE              = 6;
		public const int OM_NO_SUCH_ENCODING      = 6;
		public const int OM_INVALID_ARG           = 6;
		public const int OM_ILLPARM               = 6;
		public const int OM_INVALID_DATA          = 6;

		/// <summary>
		/// Code 7, "object not found"; unset_device_aka throws OME_OMNE_OBJECT_NOT_FOUND when no
		/// open device matches the name.
		/// </summary>
		public const int OME_OMNE_OBJECT_NOT_FOUND = 7;
		public const int OM_OBJECT_NOT_FOUND      = 7;
		public const int OM_BADOEBJREF            = 7;
		public const int OMNOTFOUND               = 7;
		public const int DEVICE_IS_CLOSED         = 7;
		public const int EOF_RECORD_NOT_FOUND     = 7;	// what OMStore.getRec throws past the last record

		public const int OM_ISE_FILE_EXISTS       = 8;
		public const int OMINUSE                  = 8;
		public const int IO_EXISTS                = 8;

		public const int IO_NONOPEN               = 10;

		/// <summary>
		/// Code 11, "null or missing argument", is also thrown as a literal by OMPage.getParam and
		/// by the OMIODevice argument checks.
		/// </summary>
		public const int OM_NULL_POINTER          = 11;
		public const int OM_ARGS_UNDEFINED        = 11;
		public const int BAD_ARGUMENT             = 11;
		public const int OM_ISE_NULL_PARAMETER    = 11;
		public const int OM_NULL_ARG              = 11;
		public const int OMBAD_ARG                = 11;
		public const int IO_BAD_NAME              = 11;
		public const int INVALID_PARAMETER        = 11;
		public const int OME_NULL_OBJECT          = 11;

		public const int OM_INVALID_ENV_VAR_VALUE = 24;

		public const int IO_BADFILE               = 1001;
		public const int STREAM_ERROR             = 1001;
		public const int OM_ISE_IO_ERROR          = 1001;
		public const int OM_OBJECT_OP_ERROR       = 1001;
		public const int OM_NET_ERROR             = 1001;

		public const int IO_SECURITY              = 1003;
		public const int OM_ISE_SECURITY_MANAGER  = 1003;
		public const int OM_PRIVILEGE_ERROR       = 1003;

		/// <summary>
		/// OMIODevice.OMopenIO and openStreamIO append 1004 on top of whatever made an open fail.
		/// </summary>
		public const int CONNECT_FAILED           = 1004;
		public const int I_OM_CREATE              = 1004;
		public const int OPEN_FAILED              = 1004;
		public const int ON_CONNECT_FAILURE       = 1004;
		public const int OM_OPENCLOSEEXC          = 1004;
		public const int OM_CONSTRUCTOR_FAILED    = 1004;

		public const int OM_LENGTH_TOO_LARGE      = 1005;

		/// <summary>
		/// OMopenIO and OMcloseIO wrap any non-OMException thrown by a callback in 1009.
		/// </summary>
		public const int OM_CALLBACKEXC           = 1009;
		public const int EXOPEN_FAILED            = 1009;
		public const int EXCLOSE_FAILED           = 1009;

		public const int OM_INTERNAL_ERROR        = 1010;
		public const int OMMAJOR                  = 1010;

		/// <summary>
		/// Codes from 1012 up have no literal case in OMgetErrorDesc and are matched there through
		/// these constants.
		/// </summary>
		public const int OM_EMPTY_MESSAGE         = 1012;
		public const int OM_MEM_ALLOC             = 1013;
		public const int IO_MAIMED                = 1014;
		public const int BAD_CORRUPTION           = 1015;
		public const int AUTH_FAILED              = 1016;
		public const int OM_AUTH_NO_MATCH         = 1017;
		public const int OM_NOTIMEOUT             = 1018;
		public const int OM_NOMORE                = 1019;
		public const int I_OM_RECREATE            = 1020;
		public const int OM_DEVREF                = 1021;
		public const int IO_NODATA                = 1022;

		/// <summary> a new chain: error iError raised by oSource (an object or a class name) in sMethod</summary>
		public static OMException OMcreate(int iError, object oSource, string sMethod)
		{
			// With no previous link this is the innermost link, so OMgetFirstError and
			// OMgetLastError both return iError.
			return new OMException(null, iError, sourceName(oSource), sMethod);
		}

		/// <summary> oPrev with error iError put on as its last link (the first error stays first)</summary>
		public static OMException OMappend(OMException oPrev, int iError, object oSource, string sMethod)
		{
			// OMcreate(1009, ...) followed by OMappend(that, 1004, ...) gives a chain whose first
			// error is 1009 and last is 1004; OMgetErrorText prints the 1009 line before the 1004
			// line.
			return new OMException(oPrev, iError, sourceName(oSource), sMethod);
		}

		/// <summary> short English description of an error code</summary>
		public static string OMgetErrorDesc(int iError)
		{
			// This text ends up in every link's message, so changing a description changes what
			// OMgetErrorText prints.
			switch (iError)
			{
				case 0:    return "success";
				case 1:    return "file or server socket not found";
				case 6:    return "invalid argument value";
				case 7:    return "object not found";
				case 8:    return "already exists or already in that state";
				case 9:    return "device not closed";
				case 10:   return "device in wrong state";
				case 11:   return "null or missing argument";
				case 12:   return "device disabled";
				case 13:   return "not licensed / access denied";
				case 14:   return "page object cannot be loaded";
				case 24:   return "invalid environment variable value";
				case 1001: return "I/O or socket error";
				case 1002: return "unauthorized file access";
				case 1003: return "security exception";
				case 1004: return "open or connect failed";
				case 1005: return "message longer than maximum";
				case 1007: return "bad reply from resolver";
				case 1008: return "device status lock failed";
				case 1009: return "exception thrown by a callback";
				case 1010: return "internal error";
				case 1011: return "close or cleanup failed";
				case OM_EMPTY_MESSAGE: return "empty message";
				case OM_MEM_ALLOC:     return "message building failed";
				case IO_MAIMED:        return "truncated store record";
				case BAD_CORRUPTION:   return "corrupt store header";
				case AUTH_FAILED:      return "authentication rejected";
				case OM_AUTH_NO_MATCH: return "authentication names do not match";
				case OM_NOTIMEOUT:     return "accept timed out";
				case OM_NOMORE:        return "end of input";
				case I_OM_RECREATE:    return "store recreation failed";
				case OM_DEVREF:        return "object still referenced";
				case IO_NODATA:        return "no data";
				// Codes without a case, such as 2 to 5 or 1006, fall through to this text, so a
				// new code needs its own case to get a description.
				default:   return "unknown error " + iError;
			}
		}

		private static string sourceName(object oSource)
		{
			// Null gives "?". A string is used as given, as with "OMPrimal" from checkLicense. Any
			// other object gives its runtime type name, so `this` passed from an OMIODevice method
			// on a server device reads "OMIOServerDevice".
			return oSource == null ? "?" : oSource as string ?? oSource.GetType().Name;
		}
	}
}
