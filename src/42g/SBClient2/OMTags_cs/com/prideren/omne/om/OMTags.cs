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

  public const int DEFAULT_BUFFER_SIZE     = 8192;
  public const int OMNM_DELETED_FIELD      = 65535;
  public const int PRINT_RADIX             = 6;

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
}
}
