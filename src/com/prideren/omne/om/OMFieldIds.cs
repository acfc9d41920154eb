namespace com.prideren.omne.om {
    /// <summary>
    /// Flat table of numeric field ids plus the bounds that limit them. Every id must fall within
    /// MNM_MIN_FIELD_ID to MNM_MAX_FIELD_ID, 0 to 65535. The table is not kept in numeric order:
    /// MNM_LOGGER_HOSTNAME (31005) follows MNM_ENVIRONMENT_VALUE (31101), and MNM_ADDRESS (10046)
    /// precedes the 10000 group. So before adding an id, search the whole class for its number
    /// rather than reading neighbours, because the compiler does not reject two constants with
    /// equal values. MNM_BUFFER_LOGICAL_MAX_LEN is a length, not an id, though 31207 falls between
    /// MNM_PROCESS_START_TIME (31204) and MNM_INPUT_BUFFER_BYTES_BEHIND (31210); give no field that
    /// number. These are C# const fields, so their values are copied into every assembly that uses
    /// them at compile time. Changing a value here affects other assemblies only after they are
    /// rebuilt, and both ends of a message must agree on each number.
    /// </summary>
    public class OMFieldIds {

        ////////////

        // Minimum Field Id allowed.
        public const    int             MNM_MIN_FIELD_ID                    = 0;

        // Maximum Field Id allowed.
        public const    int             MNM_MAX_FIELD_ID                    = 65535;

        // Minimum Reserved Field Id allowed.
        public const    int             MNM_RSVD_MNM_MIN                    = 32000;

        /// <summary>
        /// This shares the value 0 with MNM_MIN_FIELD_ID, so the request field sits at the lowest
        /// allowed id, far outside the reserved block it is declared beside. Placement among these
        /// constants says nothing about range. Only the number decides whether an id counts as
        /// reserved, so check MNM_RSVD_MNM_MIN and MNM_RSVD_MNM_MAX, not position, when classifying
        /// a field.
        /// </summary>
        public const    int             MNM_REQUEST                         = 0;

        /// <summary>
        /// 32767 is 2^15 - 1, the largest value a signed 16-bit integer holds, so every reserved id
        /// fits in a short. MNM_RESPONSE takes this top value itself. The reserved block
        /// MNM_RSVD_MNM_MIN through MNM_RSVD_MNM_MAX spans 32767 - 32000 + 1 = 768 ids, of which
        /// this class assigns only the run from MNM_CAPABILITY (32733) up to MNM_RESPONSE (32767).
        /// Many ids in this class lie above this bound, up to 60415 for
        /// MNM_IMPLICIT_REQUESTS_SENT_PER_SEC, so field ids in general do not fit a short. Any code
        /// that stores or compares them needs at least an unsigned 16-bit range, which
        /// MNM_MAX_FIELD_ID fixes at 65535 = 2^16 - 1. A new id placed between 32000 and 32767
        /// lands in the reserved block.
        /// </summary>
        public const    int             MNM_RSVD_MNM_MAX                    = 32767;

        // The reported maximum length of a valid buffer.
        public const    int             MNM_BUFFER_LOGICAL_MAX_LEN          = 31207;

        // The macro defined for the MNM_CAPABILITY field id.
        public const    int             MNM_CAPABILITY                      = 32733;

        // The macro defined for the MNM_PACK field id.
        public const    int             MNM_PACK                            = 32734;

        // The macro defined for the MNM_REQUEST_NODE_INFO field id.
        public const    int             MNM_REQUEST_NODE_INFO               = 32746;

        // The macro defined for the MNM_FINGERPRINT field id.
        public const    int             MNM_FINGERPRINT                     = 32747;

        // The macro defined for the MNM_INFRASTRUCTURE_MSG field id.
        public const    int             MNM_INFRASTRUCTURE_MSG              = 32749;

        // The macro defined for the MNM_NODE_PROCESS field id.
        public const    int             MNM_NODE_PROCESS                    = 32750;

        // The macro defined for the MNM_NEUTRINO field id.
        public const    int             MNM_NEUTRINO                        = 32751;

        // The macro defined for the MNM_TIMESTAMP field id.
        public const    int             MNM_TIMESTAMP                       = 32752;

        // The macro defined for the MNM_REQUEST_TIME field id.
        public const    int             MNM_REQUEST_TIME                    = 32753;

        // The macro defined for the MNM_LINGER field id.
        public const    int             MNM_LINGER                          = 32754;

        // The macro defined for the MNM_SAMPLE_COUNT field id.
        public const    int             MNM_SAMPLE_COUNT                    = 32755;

        // The macro defined for the MNM_HOT_SPARE_GROUP field id.
        public const    int             MNM_HOT_SPARE_GROUP                 = 32756;

        // The macro defined for the MNM_HOP_COUNT field id.
        public const    int             MNM_HOP_COUNT                       = 32757;

        // The macro defined for the MNM_REQUEST_KEY field id.
        public const    int             MNM_REQUEST_KEY                     = 32758;

        // The macro defined for the MNM_USER_MSG field id.
        public const    int             MNM_USER_MSG                        = 32760;

        // The macro defined for the MNM_SYSTEM_MSG field id.
        public const    int             MNM_SYSTEM_MSG                      = 32761;

        // The macro defined for the MNM_FIELD_LIST field id.
        public const    int             MNM_FIELD_LIST                      = 32762;

        // The macro defined for the MNM_REQUEST_HANDLER_RESPONSE_CODE field id.
        public const    int             MNM_REQUEST_HANDLER_RESPONSE_CODE   = 32764;

        // The macro defined for the MNM_RESPONSE_LANG field id.
        public const    int             MNM_RESPONSE_LANG                   = 32765;

        // The macro defined for the MNM_RESPONSE_CODE field id.
        public const    int             MNM_RESPONSE_CODE                   = 32766;

        // The macro defined for the MNM_RESPONSE field id.
        public const    int             MNM_RESPONSE                        = 32767;

        ////////////

        // The macro defined for the MNM_ADDRESS field id.
        public const    int             MNM_ADDRESS                         = 10046;

        // The macro defined for the MNM_HELP field id.
        public const    int             MNM_HELP                            = 20000;

        // The macro defined for the MNM_TEXT field id.
        public const    int             MNM_TEXT                            = 20008;

        ////////////

        // The macro defined for the MNM_DEVICE_NAME field id.
        public const    int             MNM_DEVICE_NAME                     = 10000;

	    // The macro defined for the MNM_DEVICE_TYPE field id.
        public const    int             MNM_DEVICE_TYPE                     = 10001;	

	    // The macro defined for the MNM_DEVICE_AKA field id.
        public const    int             MNM_DEVICE_AKA                      = 10002;

	    // The macro defined for the MNM_DEVICE_RELATED_NAME field id.
        public const    int             MNM_DEVICE_RELATED_NAME             = 10003;

	    // The macro defined for the MNM_DEVICE_RECOVER_FREQUENCY field id.
        public const    int             MNM_DEVICE_RECOVER_FREQUENCY        = 10004;

	    // The macro defined for the MNM_DEVICE_OPEN_ROUTINE_NAME field id.
        public const    int             MNM_DEVICE_OPEN_ROUTINE_NAME        = 10005;

	    // The macro defined for the MNM_DEVICE_SERVICE_ROUTINE_NAME field id.
        public const    int             MNM_DEVICE_SERVICE_ROUTINE_NAME     = 10006;
	
	    // The macro defined for the MNM_IO_EXEC_QUANTUM field id.
        public const        int         MNM_IO_EXEC_QUANTUM                 = 10009;

	    // The macro defined for the MNM_TM_EXEC_FREQUENCY field id.
        public const    int             MNM_TM_EXEC_FREQUENCY               = 10012;

	    // The macro defined for the MNM_ENC_NAME field id.
        public const    int             MNM_ENC_NAME                        = 10013;

	    // The macro defined for the MNM_LEX_REF field id.
        public const    int             MNM_LEX_REF                         = 10016;

	    // The macro defined for the MNM_PAGE_ROUTINE_NAME field id.
        public const    int             MNM_PAGE_ROUTINE_NAME               = 10017;

	    // The macro defined for the MNM_HELP_FMT field id.
        public const    int             MNM_HELP_FMT                        = 10018;

	    // The macro defined for the MNM_PERMISSION_LEVEL field id.
        public const    int             MNM_PERMISSION_LEVEL                = 10019;

	    // The macro defined for the MNM_TBL_NAME field id.
        public const    int             MNM_TBL_NAME                        = 10020;

	    // The macro defined for the MNM_RULE field id.
        public const    int             MNM_RULE                            = 10025;

	    // The macro defined for the MNM_PHYSICAL_DEVICE_NAME field id.
        public const    int             MNM_PHYSICAL_DEVICE_NAME            = 10039;

	    // The macro defined for the MNM_IO_BLOCKING_MODE field id.
        public const    int             MNM_IO_BLOCKING_MODE                = 10044;

	    // The macro defined for the MNM_DOMAIN_NAME field id.
        public const    int             MNM_DOMAIN_NAME                     = 10045;

	    // The macro defined for the MNM_DEVICE_CATEGORY field id.
        public const    int             MNM_DEVICE_CATEGORY                 = 10122;

	    // The macro defined for the MNM_PROCESS_CATEGORY field id.
        public const    int             MNM_PROCESS_CATEGORY                = 10123;

	    // The macro defined for the MNM_FINISH_OPEN_ROUTINE_NAME field id.
        public const    int             MNM_FINISH_OPEN_ROUTINE_NAME        = 10503;

	    // The macro defined for the MNM_START_CLOSE_ROUTINE_NAME field id.
        public const    int             MNM_START_CLOSE_ROUTINE_NAME        = 10504;

	    // The macro defined for the MNM_GROUP_NAME field id.
        public const    int             MNM_GROUP_NAME                      = 10609;

	    // The macro defined for the MNM_DATE field id.
        public const    int             MNM_DATE                            = 10615;

	    // The macro defined for the MNM_TIME field id.
        public const    int             MNM_TIME                            = 10616;

	    // The macro defined for the MNM_DATA_BAR_TYPE field id.
        public const    int             MNM_DATA_BAR_TYPE                   = 19200;

	    // The macro defined for the MNM_DATA_BAR_TRADE_PRICE field id.
        public const    int             MNM_DATA_BAR_TRADE_PRICE            = 19201;

	    // The macro defined for the MNM_DATA_BAR_SSBOE field id.
        public const    int             MNM_DATA_BAR_SSBOE                  = 19202;

	    // The macro defined for the MNM_DATA_BAR_USECS field id.
        public const    int             MNM_DATA_BAR_USECS                  = 19203;

	    // The macro defined for the MNM_DATA_BAR_NUM_TRADES field id.
        public const    int             MNM_DATA_BAR_NUM_TRADES             = 19204;

	    // The macro defined for the MNM_DATA_BAR_TRADE_VOLUME field id.
        public const    int             MNM_DATA_BAR_TRADE_VOLUME           = 19205;
	
	    // The macro defined for the MNM_REPORT_TYPE field id.
        public const    int             MNM_REPORT_TYPE                     = 20001;

	    // The macro defined for the MNM_HOST_ADDRESS field id.
        public const    int             MNM_HOST_ADDRESS                    = 20014;

	    // The macro defined for the MNM_OMNECHANNEL_NAME field id.
        public const    int             MNM_OMNECHANNEL_NAME                = 23000;

	    // The macro defined for the MNM_OMNESTREAMENGINE_NAME field id.
        public const    int             MNM_OMNESTREAMENGINE_NAME           = 23001;

	    // The macro defined for the MNM_OMNECACHE_NAME field id.
        public const    int             MNM_OMNECACHE_NAME                  = 23002;

	    // The macro defined for the MNM_GENERIC_PARAMETER field id.
        public const    int             MNM_GENERIC_PARAMETER               = 24000;

	    // The macro defined for the MNM_BLOCK field id.
        public const    int             MNM_BLOCK                           = 24005;

	    // The macro defined for the MNM_BLOCK_TYPE field id.
        public const    int             MNM_BLOCK_TYPE                      = 24006;

	    // The macro defined for the MNM_OS_DOMAIN_NAME field id.
        public const    int             MNM_OS_DOMAIN_NAME                  = 25007;

	    // The macro defined for the MNM_OS_HOST_NAME field id.
        public const    int             MNM_OS_HOST_NAME                    = 25008;

	    // The macro defined for the MNM_FILE_NAME field id.
        public const    int             MNM_FILE_NAME                       = 30000;

	    // The macro defined for the MNM_APPLICATION_NAME field id.
        public const    int             MNM_APPLICATION_NAME                = 30002;

	    // The macro defined for the MNM_UNIQUE_NAME field id.
        public const    int             MNM_UNIQUE_NAME                     = 30003;

	    // The macro defined for the MNM_ADMIN_NAME field id.
        public const    int             MNM_ADMIN_NAME                      = 30006;

	    // The macro defined for the MNM_PEER_UNIQUE_NAME field id.
        public const    int             MNM_PEER_UNIQUE_NAME                = 30100;

	    // The macro defined for the MNM_PEER_HOST_NAME field id.
        public const    int             MNM_PEER_HOST_NAME                  = 30101;

	    // The macro defined for the MNM_PEER_HOST_ADDRESS field id.
        public const    int             MNM_PEER_HOST_ADDRESS               = 30102;

	    // The macro defined for the MNM_PEER_PROC_NAME field id.
        public const    int             MNM_PEER_PROC_NAME                  = 30103;

	    // The macro defined for the MNM_PEER_LOCAL_ADDRESS field id.
        public const    int             MNM_PEER_LOCAL_ADDRESS              = 30104;

	    // The macro defined for the MNM_PEER_PEER_ADDRESS field id.
        public const    int             MNM_PEER_PEER_ADDRESS               = 30105;

	    // The macro defined for the MNM_PEER_LOCAL_PORT field id.
        public const    int             MNM_PEER_LOCAL_PORT                 = 30106;

	    // The macro defined for the MNM_PEER_PEER_PORT field id.
        public const    int             MNM_PEER_PEER_PORT                  = 30107;

	    // The macro defined for the MNM_PEER_PROCESS_ID field id.
        public const    int             MNM_PEER_PROCESS_ID                 = 30108;

	    // The macro defined for the MNM_PEER_START_TIME field id.
        public const    int             MNM_PEER_START_TIME                 = 30109;

	    // The macro defined for the MNM_PEER_DEVICE_PRIVATE_NAME.
        public const    int             MNM_PEER_DEVICE_PRIVATE_NAME        = 30110;

	    // The macro defined for the MNM_PROCESS_NAME field id. 
        public const    int             MNM_PROCESS_NAME                    = 31001;

	    // The macro defined for the MNM_PROCESS_ID field id.
        public const    int             MNM_PROCESS_ID                      = 31002;

	    // The macro defined for the MNM_USER field id.
        public const    int             MNM_USER                            = 31003;

	    // The macro defined for the MNM_HOSTNAME field id.
        public const    int             MNM_HOSTNAME                        = 31004;

	    // The macro defined for the MNM_ENVIRONMENT_VARIABLE field id.
        public const    int             MNM_ENVIRONMENT_VARIABLE            = 31100;

	    // The macro defined for the MNM_ENVIRONMENT_VALUE field id.
        public const    int             MNM_ENVIRONMENT_VALUE               = 31101;

	    // The macro defined for the MNM_LOGGER_HOSTNAME field id.
        public const    int             MNM_LOGGER_HOSTNAME                 = 31005;

	    // The macro defined for the MNM_LOG_PRIORITY field id.
        public const    int             MNM_LOG_PRIORITY                    = 31006;

	    // The macro defined for the MNM_LOG_MSG_SECS_SINCE_BOE field id.
        public const    int             MNM_LOG_MSG_SECS_SINCE_BOE          = 31007;

	    // The macro defined for the MNM_LOG_MSG_GMT_CCYYMMDD field id.
        public const    int             MNM_LOG_MSG_GMT_CCYYMMDD            = 31008;

	    // The macro defined for the MNM_LOG_MSG_GMT_HHMMSS field id.
        public const    int             MNM_LOG_MSG_GMT_HHMMSS              = 31009;

	    // The macro defined for the MNM_LOG_METER_FREQUENCY field id.
        public const    int             MNM_LOG_METER_FREQUENCY             = 31010;

	    // The macro defined for the MNM_LOG_METER_GMT_CCYYMMDD field id.
        public const    int             MNM_LOG_METER_GMT_CCYYMMDD          = 31011;

	    // The macro defined for the MNM_LOG_METER_GMT_HHMMSS field id.
        public const    int             MNM_LOG_METER_GMT_HHMMSS            = 31012;

	    // The macro defined for the MNM_LOG_MSG_GMT field id.
        public const    int             MNM_LOG_MSG_GMT                     = 31013;

	    // The macro defined for the MNM_PARENT_PROCESS_ID field id.
        public const    int             MNM_PARENT_PROCESS_ID               = 31200;

	    // The macro defined for the MNM_DEVICE_COUNT field id.
        public const    int             MNM_DEVICE_COUNT                    = 31201;

	    // The macro defined for the MNM_ENCYCLOPEDIA_COUNT field id.
        public const    int             MNM_ENCYCLOPEDIA_COUNT              = 31202;

	    // The macro defined for the MNM_PROCESS_START_DATE field id.
        public const    int             MNM_PROCESS_START_DATE              = 31203;

	    // The macro defined for the MNM_PROCESS_START_TIME field id.
        public const    int             MNM_PROCESS_START_TIME              = 31204;

	    // The macro defined for the MNM_INPUT_BUFFER_BYTES_BEHIND field id.
        public const    int             MNM_INPUT_BUFFER_BYTES_BEHIND       = 31210;

	    // The macro defined for the MNM_OUTPUT_BUFFER_BYTES_BEHIND field id.
        public const    int             MNM_OUTPUT_BUFFER_BYTES_BEHIND      = 31211;

	    // The macro defined for the MNM_INPUT_BUFFER_PHYSICAL_LEN field id.
        public const    int             MNM_INPUT_BUFFER_PHYSICAL_LEN       = 31212;

	    // The macro defined for the MNM_OUTPUT_BUFFER_PHYSICAL_LEN field id.
        public const    int             MNM_OUTPUT_BUFFER_PHYSICAL_LEN      = 31213;

	    // The macro defined for the MNM_CONNECT_DATE field id.
        public const    int             MNM_CONNECT_DATE                    = 31220;

	    // The macro defined for the MNM_CONNECT_TIME field id.
        public const    int             MNM_CONNECT_TIME                    = 31221;

	    // The macro defined for the MNM_RESET_TIME_SECS_SINCE_BOE field id.
        public const    int             MNM_RESET_TIME_SECS_SINCE_BOE       = 31222;

	    // The macro defined for the MNM_RESET_TIME_GMT_DATE field id.
        public const    int             MNM_RESET_TIME_GMT_DATE             = 31223;

	    // The macro defined for the MNM_RESET_TIME_GMT_TIME field id.
        public const    int             MNM_RESET_TIME_GMT_TIME             = 31224;

	    // The macro defined for the MNM_READ_TIME field id.
        public const    int             MNM_READ_TIME                       = 31225;

	    // The macro defined for the MNM_WRITE_TIME field id.
        public const    int             MNM_WRITE_TIME                      = 31226;

	    // The macro defined for the MNM_SECONDS_ELAPSED_SINCE_LAST_RESET field id.
        public const    int             MNM_SECONDS_ELAPSED_SINCE_LAST_RESET = 31227;

	    // The macro defined for the MNM_TIMER_STATE field id.
        public const    int             MNM_TIMER_STATE                     = 31300;

	    // The macro defined for the MNM_DEVICE_STATE field id.
        public const    int             MNM_DEVICE_STATE                    = 31301;

	    // The macro defined for the MNM_QUEUE_STATE field id.
        public const    int             MNM_QUEUE_STATE                     = 31302;

	    // The macro defined for the MNM_EXTERNAL_STATE field id.
        public const    int             MNM_EXTERNAL_STATE                  = 31303;

	    // The macro defined for the MNM_IO_TYPE field id.
        public const    int             MNM_IO_TYPE                         = 31400;

	    // The macro defined for the MNM_INPUT_STATE field id.
        public const    int             MNM_INPUT_STATE                     = 31401;

	    // The macro defined for the MNM_OUTPUT_STATE field id.
        public const    int             MNM_OUTPUT_STATE                    = 31402;

	    // The macro defined for the MNM_RECOVERY_INPUT_STATE field id.
        public const    int             MNM_RECOVERY_INPUT_STATE            = 31403;

	    // The macro defined for the MNM_RECOVERY_OUTPUT_STATE field id.
        public const    int             MNM_RECOVERY_OUTPUT_STATE           = 31404;

	    // The macro defined for the MNM_PEER_ADDRESS field id.
        public const    int             MNM_PEER_ADDRESS                    = 31405;

	    // The macro defined for the MNM_LOCAL_ADDRESS field id.
        public const    int             MNM_LOCAL_ADDRESS                   = 31406;

	    // The macro defined for the MNM_SAF_INPUT_MANAGER field id.
        public const    int             MNM_SAF_INPUT_MANAGER               = 31500;

	    // The macro defined for the MNM_SAF_OUTPUT_MANAGER field id.
        public const    int             MNM_SAF_OUTPUT_MANAGER              = 31501;

	    // The macro defined for the MNM_SERVICE_ROUTINE_METER field id.
        public const    int             MNM_SERVICE_ROUTINE_METER           = 31600;

	    // The macro defined for the MNM_UNSERVICE_ROUTINE_METER field id.
        public const    int             MNM_UNSERVICE_ROUTINE_METER         = 31601;

	    // The macro defined for the MNM_EXEC_QUANTUM_METER field id.
        public const    int             MNM_EXEC_QUANTUM_METER              = 31602;

	    // The macro defined for the MNM_NO_DATA_METER field id.
        public const    int             MNM_NO_DATA_METER                   = 31603;

	    // The macro defined for the MNM_TIMER_COUNT_METER field id.
        public const    int             MNM_TIMER_COUNT_METER               = 31604;

	    // The macro defined for the MNM_FLUSHES field id.
        public const    int             MNM_FLUSHES                         = 31700;

	    // The macro defined for the MNM_BYTES_READ field id.
        public const    int             MNM_BYTES_READ                      = 31701;

	    // The macro defined for the MNM_LOGICAL_READS field id.
        public const    int             MNM_LOGICAL_READS                   = 31702;

	    // The macro defined for the MNM_PHYSICAL_READS field id.
        public const    int             MNM_PHYSICAL_READS                  = 31703;

	    // The macro defined for the MNM_BYTES_WRITTEN field id.
        public const    int             MNM_BYTES_WRITTEN                   = 31704;

	    // The macro defined for the MNM_LOGICAL_WRITES field id.
        public const    int             MNM_LOGICAL_WRITES                  = 31705;

	    // The macro defined for the MNM_PHYSICAL_WRITES field id.
        public const    int             MNM_PHYSICAL_WRITES                 = 31706;

	    // The macro defined for the MNM_SUBMITS field id.
        public const    int             MNM_SUBMITS                         = 31707;

	    // The macro defined for the MNM_OMNEVERSE_VERSION field id.
        public const    int             MNM_OMNEVERSE_VERSION               = 31802;

	    // The macro defined for the MNM_COMPONENT_NAME field id.
        public const    int             MNM_COMPONENT_NAME                  = 31808;

	    // The macro defined for the MNM_COMPONENT_VERSION field id.
        public const    int             MNM_COMPONENT_VERSION               = 31809;

	    // The macro defined for the MNM_CALLBACK field id.
        public const    int             MNM_CALLBACK                        = 42000;

	    // The macro defined for the MNM_PACKAGE field id.
        public const    int             MNM_PACKAGE                         = 42001;

	    // The macro defined for the MNM_IS_FULLY_QUALIFIED field id.
        public const    int             MNM_IS_FULLY_QUALIFIED              = 42002;

	    // The macro defined for the MNM_INTERFACE_ADDRESS field id.
        public const    int             MNM_INTERFACE_ADDRESS               = 44108;

	    // The macro defined for the MNM_EXPIRY_YEAR.
        public const    int             MNM_EXPIRY_YEAR                     = 46000;

	    // The macro defined for the MNM_EXPIRY_MONTH.
        public const    int             MNM_EXPIRY_MONTH                    = 46001;

	    // The macro defined for the MNM_EXPIRY_DATE.
        public const    int             MNM_EXPIRY_DATE                     = 46002;

	    // The macro defined for the MNM_CONTINUE_FLAG.
        public const    int             MNM_CONTINUE_FLAG                   = 46003;

	    // The macro defined for the MNM_SECONDS_SINCE_BOE field id.
        public const    int             MNM_SECONDS_SINCE_BOE               = 50100;

	    // The macro defined for the MNM_INDEX_FIELD field id.
        public const    int             MNM_INDEX_FIELD                     = 53005;

	    // The macro defined for the MNM_VALUE field id.
        public const    int             MNM_VALUE                           = 53063;

	    // The macro defined for the MNM_TAG field id.
        public const    int             MNM_TAG                             = 53066;

	    // The macro defined for the MNM_MESSAGES_RECEIVED field id.
        public const    int             MNM_MESSAGES_RECEIVED               = 60100;

	    // The macro defined for the MNM_RESPONSES_RECEIVED field id.
        public const    int             MNM_RESPONSES_RECEIVED              = 60101;

	    // The macro defined for the MNM_GOOD_RESPONSES_RECEIVED field id.
        public const    int             MNM_GOOD_RESPONSES_RECEIVED         = 60102;

	    // The macro defined for the MNM_BAD_RESPONSES_RECEIVED field id.
        public const    int             MNM_BAD_RESPONSES_RECEIVED          = 60103;

	    // The macro defined for the MNM_REQUESTS_RECEIVED field id.
        public const    int             MNM_REQUESTS_RECEIVED               = 60104;

	    // The macro defined for the MNM_GOOD_REQUESTS_RECEIVED field id.
        public const    int             MNM_GOOD_REQUESTS_RECEIVED          = 60105;

	    // The macro defined for the MNM_BAD_REQUESTS_RECEIVED field id.
        public const    int             MNM_BAD_REQUESTS_RECEIVED           = 60106;

	    // The macro defined for the MNM_IMPLICIT_REQUESTS_RECEIVED field id.
        public const    int             MNM_IMPLICIT_REQUESTS_RECEIVED      = 60107;

	    // The macro defined for the MNM_DATA_MESSAGES_RECEIVED field id.
        public const    int             MNM_DATA_MESSAGES_RECEIVED          = 60108;

	    // The macro defined for the MNM_ACKS_RECEIVED field id.
        public const    int             MNM_ACKS_RECEIVED                   = 60109;

	    // The macro defined for the MNM_RESPONSES_LOCAL field id.
        public const    int             MNM_RESPONSES_LOCAL                 = 60110;

	    // The macro defined for the MNM_QUIET_MODE_RESPONSES field id.
        public const    int             MNM_QUIET_MODE_RESPONSES            = 60111;

	    // The macro defined for the MNM_QUIET_MODE_MESSAGES field id.
        public const    int             MNM_QUIET_MODE_MESSAGES             = 60112;

	    // The macro defined for the MNM_BUFFERS_RECEIVED field id.
        public const    int             MNM_BUFFERS_RECEIVED                = 60113;

	    // The macro defined for the MNM_BYTES_RECEIVED field id.
        public const    int             MNM_BYTES_RECEIVED                  = 60114;

	    // The macro defined for the MNM_DATA_MESSAGES_FORWARDED field id.
        public const    int             MNM_DATA_MESSAGES_FORWARDED         = 60115;

	    // The macro defined for the MNM_GOOD_BUFFERS_RECEIVED field id.
        public const    int             MNM_GOOD_BUFFERS_RECEIVED           = 60117;

	    // The macro defined for the MNM_BAD_BUFFERS_RECEIVED field id.
        public const    int             MNM_BAD_BUFFERS_RECEIVED            = 60118;

	    // The macro defined for the MNM_EMPTY_MESSAGES_RECEIVED field id.
        public const    int             MNM_EMPTY_MESSAGES_RECEIVED         = 60119;

	    // The macro defined for the MNM_MESSAGES_CONSUMED field id.
        public const    int             MNM_MESSAGES_CONSUMED               = 60120;

	    // The macro defined for the MNM_BYTES_CONSUMED field id.
        public const    int             MNM_BYTES_CONSUMED                  = 60121;

	    // The macro defined for the MNM_IMPLICIT_REQUESTS_SENT field id.
        public const    int             MNM_IMPLICIT_REQUESTS_SENT          = 60122;

	    // The macro defined for the MNM_MESSAGES_RECEIVED_PER_SEC field id.
        public const    int             MNM_MESSAGES_RECEIVED_PER_SEC       = 60200;

	    // The macro defined for the MNM_RESPONSES_RECEIVED_PER_SEC field id.
        public const    int             MNM_RESPONSES_RECEIVED_PER_SEC      = 60201;

	    // The macro defined for the MNM_GOOD_RESPONSES_RECEIVED_PER_SEC field id.
        public const    int             MNM_GOOD_RESPONSES_RECEIVED_PER_SEC = 60202;

	    // The macro defined for the MNM_BAD_RESPONSES_RECEIVED_PER_SEC field id.
        public const    int             MNM_BAD_RESPONSES_RECEIVED_PER_SEC  = 60203;

	    // The macro defined for the MNM_REQUESTS_RECEIVED_PER_SEC field id.
        public const    int             MNM_REQUESTS_RECEIVED_PER_SEC       = 60204;

	    // The macro defined for the MNM_GOOD_REQUESTS_RECEIVED_PER_SEC field id.
        public const    int             MNM_GOOD_REQUESTS_RECEIVED_PER_SEC  = 60205;

	    // The macro defined for the MNM_BAD_REQUESTS_RECEIVED_PER_SEC field id.
        public const    int             MNM_BAD_REQUESTS_RECEIVED_PER_SEC   = 60206;

	    // The macro defined for the MNM_IMPLICIT_REQUESTS_RECEIVED_PER_SEC field id.
        public const    int             MNM_IMPLICIT_REQUESTS_RECEIVED_PER_SEC = 60207;

	    // The macro defined for the MNM_DATA_MESSAGES_RECEIVED_PER_SEC field id.
        public const    int             MNM_DATA_MESSAGES_RECEIVED_PER_SEC  = 60208;

	    // The macro defined for the MNM_ACKS_RECEIVED_PER_SEC field id.
        public const    int             MNM_ACKS_RECEIVED_PER_SEC           = 60209;

	    // The macro defined for the MNM_RESPONSES_LOCAL_PER_SEC field id.
        public const    int             MNM_RESPONSES_LOCAL_PER_SEC         = 60210;

	    // The macro defined for the MNM_QUIET_MODE_RESPONSES_PER_SEC field id.
        public const    int             MNM_QUIET_MODE_RESPONSES_PER_SEC    = 60211;

	    // The macro defined for the MNM_QUIET_MODE_MESSAGES_PER_SEC field id.
        public const    int             MNM_QUIET_MODE_MESSAGES_PER_SEC     = 60212;

	    // The macro defined for the MNM_BUFFERS_RECEIVED_PER_SEC field id.
        public const    int             MNM_BUFFERS_RECEIVED_PER_SEC        = 60213;

	    // The macro defined for the MNM_BYTES_RECEIVED_PER_SEC field id.
        public const    int             MNM_BYTES_RECEIVED_PER_SEC          = 60214;

	    // The macro defined for the MNM_GOOD_BUFFERS_RECEIVED_PER_SEC field id.
        public const    int             MNM_GOOD_BUFFERS_RECEIVED_PER_SEC   = 60215;

	    // The macro defined for the MNM_BAD_BUFFERS_RECEIVED_PER_SEC field id.
        public const    int             MNM_BAD_BUFFERS_RECEIVED_PER_SEC    = 60216;

	    // The macro defined for the MNM_EMPTY_MESSAGES_RECEIVED_PER_SEC field id.
        public const    int             MNM_EMPTY_MESSAGES_RECEIVED_PER_SEC = 60217;

	    // The macro defined for the MNM_BUFFERS_SENT field id.
        public const    int             MNM_BUFFERS_SENT                    = 60300;

	    // The macro defined for the MNM_MESSAGES_SENT field id.
        public const    int             MNM_MESSAGES_SENT                   = 60301;

	    // The macro defined for the MNM_KEY_MESSAGES_RECEIVED field id.
        public const    int             MNM_KEY_MESSAGES_RECEIVED           = 60302;

	    // The macro defined for the MNM_GOOD_KEY_MESSAGES_RECEIVED field id.
        public const    int             MNM_GOOD_KEY_MESSAGES_RECEIVED      = 60303;

	    // The macro defined for the MNM_BAD_KEY_MESSAGES_RECEIVED field id.
        public const    int             MNM_BAD_KEY_MESSAGES_RECEIVED       = 60304;

	    // The macro defined for the MNM_MESSAGES_IGNORED field id.
        public const    int             MNM_MESSAGES_IGNORED                = 60305;

	    // The macro defined for the MNM_MESSAGES_PER_BUFFER field id.
        public const    int             MNM_MESSAGES_PER_BUFFER             = 60306;

	    // The macro defined for the MNM_MESSAGES_SENT_PER_BUFFER field id.
        public const    int             MNM_MESSAGES_SENT_PER_BUFFER        = 60307;

	    // The macro defined for the MNM_RESPONSES_SENT field id.
        public const    int             MNM_RESPONSES_SENT                  = 60308;

	    // The macro defined for the MNM_GOOD_RESPONSES_SENT field id.
        public const    int             MNM_GOOD_RESPONSES_SENT             = 60309;

	    // The macro defined for the MNM_BAD_RESPONSES_SENT field id.
        public const    int             MNM_BAD_RESPONSES_SENT              = 60310;

	    // The macro defined for the MNM_REQUESTS_SENT field id.
        public const    int             MNM_REQUESTS_SENT                   = 60311;

	    // The macro defined for the MNM_GOOD_REQUESTS_SENT field id.
        public const    int             MNM_GOOD_REQUESTS_SENT              = 60312;

	    // The macro defined for the MNM_BAD_REQUESTS_SENT field id.
        public const    int             MNM_BAD_REQUESTS_SENT               = 60313;

	    // The macro defined for the MNM_BYTES_SENT field id.
        public const    int             MNM_BYTES_SENT                      = 60314;

	    // The macro defined for the MNM_EMPTY_MESSAGES_SENT field id.
        public const    int             MNM_EMPTY_MESSAGES_SENT             = 60315;

	    // The macro defined for the MNM_DATA_MESSAGES_SENT field id.
        public const    int             MNM_DATA_MESSAGES_SENT              = 60316;

	    // The macro defined for the MNM_BUFFERS_SENT_PER_SEC field id.
        public const    int             MNM_BUFFERS_SENT_PER_SEC            = 60400;

	    // The macro defined for the MNM_MESSAGES_SENT_PER_SEC field id.
        public const    int             MNM_MESSAGES_SENT_PER_SEC           = 60401;

	    // The macro defined for the MNM_KEY_MESSAGES_RECEIVED_PER_SEC field id.
        public const    int             MNM_KEY_MESSAGES_RECEIVED_PER_SEC   = 60402;

	    // The macro defined for the MNM_GOOD_KEY_MESSAGES_RECEIVED_PER_SEC field id.
        public const    int             MNM_GOOD_KEY_MESSAGES_RECEIVED_PER_SEC = 60403;

	    // The macro defined for the MNM_BAD_KEY_MESSAGES_RECEIVED_PER_SEC field id.
        public const    int             MNM_BAD_KEY_MESSAGES_RECEIVED_PER_SEC = 60404;

	    // The macro defined for the MNM_MESSAGES_IGNORED_PER_SEC field id.
        public const    int             MNM_MESSAGES_IGNORED_PER_SEC        = 60405;

	    // The macro defined for the MNM_RESPONSES_SENT_PER_SEC field id.
        public const    int             MNM_RESPONSES_SENT_PER_SEC          = 60406;

	    // The macro defined for the MNM_GOOD_RESPONSES_SENT_PER_SEC field id.
        public const    int             MNM_GOOD_RESPONSES_SENT_PER_SEC     = 60407;

	    // The macro defined for the MNM_BAD_RESPONSES_SENT_PER_SEC field id.
        public const    int             MNM_BAD_RESPONSES_SENT_PER_SEC      = 60408;

	    // The macro defined for the MNM_REQUESTS_SENT_PER_SEC field id.
        public const    int             MNM_REQUESTS_SENT_PER_SEC           = 60409;

	    // The macro defined for the MNM_GOOD_REQUESTS_SENT_PER_SEC field id.
        public const    int             MNM_GOOD_REQUESTS_SENT_PER_SEC      = 60410;

	    // The macro defined for the MNM_BAD_REQUESTS_SENT_PER_SEC field id.
        public const    int             MNM_BAD_REQUESTS_SENT_PER_SEC       = 60411;

	    // The macro defined for the MNM_BYTES_SENT_PER_SEC field id.
        public const    int             MNM_BYTES_SENT_PER_SEC              = 60412;

	    // The macro defined for the MNM_EMPTY_MESSAGES_SENT_PER_SEC field id.
        public const    int             MNM_EMPTY_MESSAGES_SENT_PER_SEC     = 60413;

	    // The macro defined for the MNM_DATA_MESSAGES_SENT_PER_SEC field id.
        public const    int             MNM_DATA_MESSAGES_SENT_PER_SEC      = 60414;

	    // The macro defined for the MNM_IMPLICIT_REQUESTS_SENT_PER_SEC field id.
        public const    int             MNM_IMPLICIT_REQUESTS_SENT_PER_SEC  = 60415;

        ////////////
    }
} 
