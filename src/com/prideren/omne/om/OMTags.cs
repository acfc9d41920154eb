/*
 * Gathers the values shared across the library: thread priorities, authentication byte markers,
 * integer tags and time-format codes, device-type strings, MML_ setting keys, field ids and error
 * codes. It also holds many second names that are defined from other constants so they always
 * carry the same value. Most members are const, and C# compiles a const's value into each caller,
 * so changing one means rebuilding the code that uses it. The priorities, the byte arrays and the
 * default process and user names are mutable statics instead. The empty constructor is the only
 * instance member.
 */
using System.Runtime;
using System.Threading;


namespace com.prideren.omne.om
{
/**
  <summary>
  This class contains all OmneVerse wide constants.
  </summary>
*/
public class OMTags 
{
  public OMTags()
  {
  }


/// static OmneVerse attributes

  public static ThreadPriority REAPER_PRIORITY    = ThreadPriority.Highest;
  public static ThreadPriority CONNECTOR_PRIORITY = ThreadPriority.Highest;
  public static ThreadPriority CALLOUT_PRIORITY   = ThreadPriority.Highest;
  public static ThreadPriority ADMIN_PRIORITY     = ThreadPriority.AboveNormal;
  public static ThreadPriority SERVER_PRIORITY    = ThreadPriority.Normal;
  public static ThreadPriority DEFAULT_PRIORITY   = ThreadPriority.BelowNormal;

/// public static attributes.

  public static byte[] AUTH_REQUEST           = { 0x52, 0x55 }; //RU
  public static byte[] AUTH_REPLY_YES         = { 0x49, 0x4d }; //IM
  public static byte[] AUTH_REPLY_NO          = { 0x4e, 0x4f }; //NO

  public static string DEFAULT_PROC_NAME      = "OmneVerse.NET18.8.0.0_Proc";
  public static string DEFAULT_USER_NAME      = "OmneVerse.NET18.8.0.0_User";

/// constants

  public const int INPUT_TAG               = 1;
  public const int OUTPUT_TAG              = 2;
  public const int IN_OUT_TAG              = 3;
  public const int DO_NOT_COPY             = 5;
  public const int AUTHENTICATE            = 6;
  public const int AUTHENTICATE_BY_NAME    = 7;
  public const int AUTHENTICATE_BY_NAME_OR_ADDR = 8;
  public const int DO_NOT_AUTHENTICATE     = 9;

  public const int BLOCKING                = 10;
  public const int NON_BLOCKING            = 11;

  public const int LOG_FILE_TYPE           = 12;
  public const int LOG_NET_TYPE            = 13;

  public const int RAW_TYPE                = 14;
  public const int OMNM_TYPE               = 15;
  public const int ENCODED_TYPE            = 16;

  public const int OS_PROTOCOL             = 17;
  public const int HTTP_TNL_PROTOCOL       = 18;

  public const int CANCELLED               = 19;
  public const int SUSPENDED               = 20;
  
  public const int LOCK_WAIT_TIME          = 30000;


  public const string LOG_FILE_TYPE_STRING = "log_file";
  public const string LOG_NET_TYPE_STRING  = "log_net";

  /// <summary>
  /// add_device_int compares request fields to these texts with CompareTo, so a request must carry
  /// exactly this text, e.g. "broadcast_connector", not "broadcast connector".
  /// </summary>
  public const string TIMER_STRING             = "timer";
  public const string QUEUE_STRING             = "queue";
  public const string EXT_STRING               = "external";
  public const string CONNECTOR_STRING         = "connector";
  public const string BROADCAST_CONNECTOR_STRING = "broadcast_connector";
  public const string IO_STRING                = "io";
  public const string CLIENT_STRING            = "client";
  public const string SERVER_STRING            = "server";
  public const string INPUT_FILE_STRING        = "input_file";
  public const string OUTPUT_FILE_STRING       = "output_file";
  public const string BROADCAST_CLIENT_STRING  = "broadcast_client";
  public const string BROADCAST_SERVER_STRING  = "broadcast_server";
  public const string BROADCAST_OUTPUT_FILE_STRING = "broadcast_output_file";

  /// <summary>
  /// Setting keys, each prefixed MML_. The constant name and the key text differ in places, e.g.
  /// CNNCT_CYCLES holds "MML_LIC_CONNECT_CYCLES" and DV_CNNCT_TIMEOUT holds "MML_DV_OPEN_TIMEOUT",
  /// so search for the key text when tracing where a setting is read.
  /// </summary>
  public const string LIC_SRVR_ADDR        = "MML_LIC_SRVR_ADDR";
  public const string DMN_SRVR_ADDR        = "MML_DMN_SRVR_ADDR";
  public const string LOC_BROK_ADDR        = "MML_LOC_BROK_ADDR";
  public const string LOGGER_ADDR          = "MML_LOGGER_ADDR";
  public const string DOMAIN_NAME          = "MML_DOMAIN_NAME";
  public const string UNIQUE_NAME          = "MML_UNIQUE_NAME";
  public const string LOG_TYPE             = "MML_LOG_TYPE";
  public const string LOG_FILE             = "MML_LOG_FILE";
  public const string LOG_FILE_DIR         = "MML_LOG_FILE_DIR";
  public const string CNNCT_CYCLES         = "MML_LIC_CONNECT_CYCLES";
  public const string CYCLE_DELAY          = "MML_LIC_CYCLE_DELAY";
  public const string READ_TIMEOUT         = "MML_LIC_READ_TIMEOUT";
  public const string INPUT_BUFFER_SIZE    = "MML_INIT_INBUF_SIZE";
  public const string OUTPUT_BUFFER_SIZE   = "MML_INIT_OUTBUF_SIZE";
  public const string REP_PROXY_ADDR       = "MML_REP_PROXY_ADDR";
  public const string SSL_CERT_FILE        = "MML_SSL_CLNT_CERT_FILE";
  public const string SSL_CERT_NAME        = "MML_SSL_CERT_NAME";

  public const string LBI_MODE             = "MML_LBI_MODE";
  public const string LBI_TIMEOUT          = "MML_LBI_TIMEOUT";

  public const string DV_CNNCT_TIMEOUT     = "MML_DV_OPEN_TIMEOUT";
  public const string STDOUT_FILE          = "MML_STDOUT_FILE";
  public const string MAX_TRACE_LINES      = "MML_MAX_TRACE_LINES";
  public const string MAX_TRACE_BYTES      = "MML_MAX_TRACE_BYTES";
  public const string LOG_ACTION           = "MML_LOG_ACTION";

  public const string VERSION_NUMBER       = "18.8.0.0";
  public const string DEFAULT_PROC_ID      = "-1";
  public const string DEFAULT_LANGUAGE     = "english";
  public const string DEFAULT_PROCESS_CATEGORY  = "OmneVerse.NET";
  public const string NO_LANGUAGE          = "no_known_language";
  public const string NO_KNOWN_OBJECT      = "no_known_object";

  public const string DEF_PAGES_ENC        = "pages_encyclopaedia";
  public const string PACKAGE_PREFIX       = "com.prideren.omne";

  /// <summary>
  /// The value 8192 also sets OMSTREAM_PROXY_BUFFER_SIZE and the initial StringBuilder capacity in
  /// display_enc_info_int.
  /// </summary>
  public const int DEFAULT_BUFFER_SIZE     = 8192;
  public const int OMNM_DELETED_FIELD      = 65535;
  public const int PRINT_RADIX             = 6;

  /// <summary>
  /// Format codes 1 to 9, each distinct; several get second names below, e.g. FMT_SHORT is 7 and
  /// FMT_YYYYMMDD is 2.
  /// </summary>
  public const int FMT_TIME_CCYYMMDD_DISPLAY        =  1;
  public const int FMT_TIME_CCYYMMDD                =  2;
  public const int FMT_TIME_HHMMSS_DISPLAY          =  3;
  public const int FMT_TIME_HHMMSS                  =  4;
  public const int FMT_TIME_CCYYMMDD_GMT            =  5;
  public const int FMT_TIME_HHMMSS_GMT              =  6;
  public const int FMT_TIME_SECONDS_SINCE_BOE       =  7; 
  public const int FMT_TIME_FULL_DATE               =  8;
  public const int FMT_TIME_FULL_DATE_GMT           =  9;
  
  public const int DEFAULT_CONNECT_CYCLES            =  3;
  public const double DEFAULT_CYCLE_DELAY            =  1.0;
  public const double DEFAULT_READ_TIMEOUT           =  4.0;

/// other names of the time formats, protocols, auth flags and encodings

  public const int TM_FORMAT_TIME          = FMT_TIME_HHMMSS_DISPLAY;
  public const int TM_FORMAT_DATE          = FMT_TIME_CCYYMMDD_DISPLAY;
  public const int FMT_SHORT               = FMT_TIME_SECONDS_SINCE_BOE;
  public const int FMT_YYYYMMDD            = FMT_TIME_CCYYMMDD;
  public const int FMT_TIME_FULLDATETIME   = FMT_TIME_FULL_DATE;
  public const int OM_PROTOCOL_OMSTREAM    = OS_PROTOCOL;
  public const int OM_PROTOCOL_TUNNELSTREAM = HTTP_TNL_PROTOCOL;
  public const int OMSTREAM_RQST_CONN_ONLY = DO_NOT_AUTHENTICATE;
  public const int OMSTREAM_RQST_USER_PWD  = AUTHENTICATE;
  public const int MSG_AUTH_NONE           = DO_NOT_AUTHENTICATE;
  public const int MSG_AUTH_COOKIE         = AUTHENTICATE;
  public const int OM_ENCODING_NONE        = OMStream.NO_ENCODING;
  public const int OM_ENCODING_BASE64      = OMStream.DFL_ENCODING;
  public const int OM_ENCODING_GZIP        = OMStream.LOC_DFL_ENCODING;	// its auth goes through putMsgNoLoc, which needs LOC_DFL
  public const int MSG_ENC_NONE            = OMStream.NO_ENCODING;
  public const int MSG_ENC_GZIP            = OMStream.DFL_ENCODING;
  public const int MSG_ENC_NTIVE           = OMStream.LOC_DFL_ENCODING;
  public const int OMSTREAM_PROXY_BUFFER_SIZE = DEFAULT_BUFFER_SIZE;
  public const int OMLOCK_SUSPEND          = 0;		// rendezvous values
  public const int OMLOCK_DONE             = 1;
  public const int M_CONDITION             = 1;
  /// <summary>
  /// Subtracting this from a DateTime's Ticks gives 100-nanosecond units past that instant.
  /// Dividing by 10,000,000 gives seconds: a Ticks value 864,000,000,000 larger is 86,400 seconds,
  /// one day.
  /// </summary>
  public const long CLR_FIME_TICKS         = 621355968000000000L;	// DateTime ticks of 1970-01-01
  public const int LNM_ADDR                = OMAddress.OS_ADDR_TYPE;	// a.b.c.d:port (OMgetAddress)
  public const int INTERNET_ADDR           = OMAddress.HOST_ADDR_TYPE;	// host:port (OMgetHost)

/// device states

  public const int OM_STATE_OPENING        = OMStatus.DEVICE_OPEN_IN_PROGRESS;
  public const int OM_STATE_OPEN_EXCEPTION = OMStatus.DEVICE_CLOSED;
  public const int OM_STATUS_SEND_DATA     = OMStatus.DEVICE_OPEN;

/// field ids

  public const int MNM_DEVICE_NAME         = OMFieldIds.MNM_DEVICE_NAME;
  public const int MNM_DEVICE_AKA          = OMFieldIds.MNM_DEVICE_AKA;
  public const int MNM_ENC_NAME            = OMFieldIds.MNM_ENC_NAME;
  public const int MNM_TBL_NAME            = OMFieldIds.MNM_TBL_NAME;
  public const int MNM_DEVICE_CATEGORY     = OMFieldIds.MNM_DEVICE_CATEGORY;
  public const int MNM_GROUP_NAME          = OMFieldIds.MNM_GROUP_NAME;
  public const int MNM_TEXT                = OMFieldIds.MNM_TEXT;
  public const int MNM_GENERIC_PARAMETER   = OMFieldIds.MNM_GENERIC_PARAMETER;
  public const int MNM_FILE_NAME           = OMFieldIds.MNM_FILE_NAME;
  public const int DEVICE_NAME             = OMFieldIds.MNM_DEVICE_NAME;
  public const int ENC_NAME                = OMFieldIds.MNM_ENC_NAME;
  public const int SCR_CMD_MSG             = OMFieldIds.MNM_TEXT;
  public const int MNM_SIM_ERROR_MESSAGE   = OMFieldIds.MNM_TEXT;
  public const int MNM_INFO                = OMFieldIds.MNM_TEXT;
  public const int MNM_FMTTD_DATA          = OMFieldIds.MNM_TEXT;
  /// <summary>
  /// display_enc_info_int and reset_device_meters return with no output unless sLang equals this
  /// text, "english".
  /// </summary>
  public const string DEFAULT_LANG         = DEFAULT_LANGUAGE;

  public const int LGR_UNIQUE_NAME         = OMFieldIds.MNM_UNIQUE_NAME;
  public const int TXT_LOG_INFO            = OMFieldIds.MNM_TEXT;
  public const int TXT_PROC_NAME           = OMFieldIds.MNM_PROCESS_NAME;
  public const int INT_PROC_ID             = OMFieldIds.MNM_PROCESS_ID;
  public const int TXT_USER_NAME           = OMFieldIds.MNM_USER;
  public const int TXT_HOST_NAME           = OMFieldIds.MNM_HOSTNAME;
  public const int TME_LOG_TIME            = OMFieldIds.MNM_LOG_MSG_GMT_HHMMSS;
  public const int FMT_LOG_TIME            = OMFieldIds.MNM_LOG_MSG_SECS_SINCE_BOE;
  public const int FMT_LOG_DATE            = OMFieldIds.MNM_LOG_MSG_GMT_CCYYMMDD;
  public const int DAT_LOG_TIMESTAMP       = OMFieldIds.MNM_LOG_MSG_GMT;
  public const int TXT_PRIORITY_LEVEL      = OMFieldIds.MNM_LOG_PRIORITY;
  public const int TXT_OV_VER              = OMFieldIds.MNM_OMNEVERSE_VERSION;

  public const int OM_ACO_NAM              = OMFieldIds.MNM_REQUEST;		// request name
  public const int OM_MY_NAM               = OMFieldIds.MNM_RESPONSE;		// response name
  public const int OM_SAK_NAM              = OMFieldIds.MNM_USER_MSG;
  public const int OM_SND_NAM              = OMFieldIds.MNM_FINGERPRINT;
  /// <summary>
  /// These two ids are literals, not taken from OMFieldIds, so they do not follow changes made
  /// there.
  /// </summary>
  public const int OM_COD_NAM              = 32745;
  public const int OM_ERR_NAM              = 32744;

/// error codes

  public const int OMERR_NULL_POINTER_ARG  = 11;
  public const int OMERR_LIST_INDEX_OOB    = 6;
  public const int OM_ERR_BAD_PARAMETER    = 11;
  public const int OM_ERR_INVALID_PARAMETER = 6;
  public const int OM_ERR_UNABLE_CONNECT   = 1004;
  public const int OM_ERR_STREAM_ERROR     = 1001;
  public const int OM_ERR_SECURITY         = 1003;
  public const int OM_ERR_AUTHENTICATION_FAILED = OMErrors.AUTH_FAILED;
  public const int OM_ERR_INVALID_ADDRESS  = 7;
  public const int OM_ILLEGAL_STATE        = 10;
  public const int OM_ILLEGAL_ARGUMENT     = 6;
  public const int OM_NOT_UNIQUE           = 8;
  public const int OM_INTERNAL_ERROR       = 1010;
  public const int OM_NOT_FOUND            = 7;
  public const int OM_ERROR_HANDLE         = 11;
  public const int OM_INVALID_LENGTH       = 6;
}
}
