/*
 * Keeps one process-wide set of connection, logging and admin-client settings in static fields and
 * builds OMNEVerse instances from them. The static constructor sets the boolean defaults, then
 * calls OMMisc.OMgetLogger and fills most string settings from MML_* environment variables through
 * OMMisc.OMgetEnv. Callers can override any setting with the static setters. create reads every
 * field when it is called and passes them all to the OMNEVerse constructor, so overrides must come
 * first to reach that instance. Because the state is static, every caller in the process shares
 * it.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.om
{
public class OMNEVerseGenerator
{
    internal static string PRI_sDmnSrvrAddr;
    internal static string PRI_sLocBrokAddr;
    internal static string PRI_sLoggerAddr;
    internal static string PRI_sDomainName;
    internal static string PRI_sLogType;
    internal static string PRI_sLogFile;
    internal static string PRI_sLogDir;
    /// <summary>
    /// Not read from the environment, so it stays null until setAdminClnt is called.
    /// </summary>
    internal static string PRI_sAdminClnt;
    internal static string PRI_sAdminCertFile;
    internal static string PRI_sAdminCertName;
    /// <summary>
    /// Stays null unless setCaller supplies an object; create passes the reference along as given.
    /// </summary>
    internal static object PRI_oCaller;
    internal static bool PRI_bStartReaper;
    internal static bool PRI_bOpenCnnctrs;
    internal static bool PRI_bOpenAdminClnt;
    internal static bool PRI_bEncryptedAdminClnt;
    internal static bool PRI_bUseLexedEnc;
    internal static bool PRI_bDeviceLogging;

    /// <summary>
    /// Runs once, before the first use of the class, so the environment is read only then; later
    /// environment changes reach create only through the setters.
    /// </summary>
    static OMNEVerseGenerator() {
        PRI_oCaller = null;
        PRI_bStartReaper = true;
        PRI_bOpenCnnctrs = true;
        PRI_bOpenAdminClnt = false;
        PRI_bEncryptedAdminClnt = false;
        PRI_bUseLexedEnc = false;
        PRI_bDeviceLogging = false;

        // An OMException from the logger or any lookup is swallowed: fields assigned before it
        // keep their values, the remaining strings stay null and the flags keep the defaults set
        // above.
        try {
            // Called first, so if it throws none of the environment values below are read.
            OMMisc.OMgetLogger();
            PRI_sDmnSrvrAddr = OMMisc.OMgetEnv("MML_DMN_SRVR_ADDR");
            PRI_sLocBrokAddr = OMMisc.OMgetEnv("MML_LOC_BROK_ADDR");
            PRI_sLoggerAddr = OMMisc.OMgetEnv("MML_LOGGER_ADDR");
            PRI_sDomainName = OMMisc.OMgetEnv("MML_DOMAIN_NAME");
            PRI_sLogType = OMMisc.OMgetEnv("MML_LOG_TYPE");
            PRI_sLogFile = OMMisc.OMgetEnv("MML_LOG_FILE");
            PRI_sLogDir = OMMisc.OMgetEnv("MML_LOG_FILE_DIR");
            PRI_sAdminCertFile = OMMisc.OMgetEnv("MML_SSL_CLNT_CERT_FILE");
            PRI_sAdminCertName = OMMisc.OMgetEnv("MML_SSL_CERT_NAME");
        }
        catch (OMException) {
        }
    }

    /// <summary>
    /// Every setting is read at call time, so a setter called afterwards does not change the
    /// arguments already passed here.
    /// </summary>
    public static OMNEVerse create(string sAdminName) {
        return new OMNEVerse(sAdminName, PRI_sDmnSrvrAddr, PRI_sLocBrokAddr, PRI_sLoggerAddr,
            PRI_sDomainName, PRI_sLogType, PRI_sLogFile, PRI_sLogDir, PRI_sAdminClnt,
            PRI_sAdminCertFile, PRI_sAdminCertName, PRI_oCaller, PRI_bStartReaper,
            PRI_bOpenCnnctrs, PRI_bOpenAdminClnt, PRI_bEncryptedAdminClnt, PRI_bUseLexedEnc, PRI_bDeviceLogging);
    }

    public static void setDmnSrvrAddr(string sDmnSrvrAddr) {
        PRI_sDmnSrvrAddr = sDmnSrvrAddr;
    }

    public static string getDmnSrvrAddr() {
        return PRI_sDmnSrvrAddr;
    }

    public static void setLocBrokAddr(string sLocBrokAddr) {
        PRI_sLocBrokAddr = sLocBrokAddr;
    }

    public static string getLocBrokAddr() {
        return PRI_sLocBrokAddr;
    }

    public static void setLoggerAddr(string sLoggerAddr) {
        PRI_sLoggerAddr = sLoggerAddr;
    }

    public static string getLoggerAddr() {
        return PRI_sLoggerAddr;
    }

    public static void setLogType(string sLogType) {
        PRI_sLogType = sLogType;
    }

    public static string getLogType() {
        return PRI_sLogType;
    }

    public static void setLogFile(string sLogFile) {
        PRI_sLogFile = sLogFile;
    }

    public static string getLogFile() {
        return PRI_sLogFile;
    }
    
    public static void setLogDir(string sLogDir) {
        PRI_sLogDir = sLogDir;
    }

    public static string getLogDir() {
        return PRI_sLogDir;
    }
    
    public static void setAdminClnt(string sAdminClnt) {
        PRI_sAdminClnt = sAdminClnt;
    }

    public static string getAdminClnt() {
        return PRI_sAdminClnt;
    }
    
    public static void setAdminCertFile(string sAdminCertFile) {
        PRI_sAdminCertFile = sAdminCertFile;
    }

    public static string getAdminCertFile() {
        return PRI_sAdminCertFile;
    }
    
    public static void setAdminCertName(string sAdminCertName) {
        PRI_sAdminCertName = sAdminCertName;
    }

    public static string getAdminCertName() {
        return PRI_sAdminCertName;
    }
    
    public static void setCaller(Object oCaller) {
        PRI_oCaller = oCaller;
    }

    public static Object getCaller() {
        return PRI_oCaller;
    }

    /// <summary>
    /// Only records the flag for the next create call; nothing is started here.
    /// </summary>
    public static void startReaper(bool bStartReaper) {
        PRI_bStartReaper = bStartReaper;
    }

    public static bool getReaperFlag() {
        return PRI_bStartReaper;
    }

    /// <summary>
    /// Stores the flag only; openAdminClnt, encryptAdminClnt, useLexedEnc and enableDeviceLogging
    /// likewise act only through create.
    /// </summary>
    public static void openConnectors(bool bOpenCnnctrs) {
        PRI_bOpenCnnctrs = bOpenCnnctrs;
    }

    public static bool getOpenConnectorsFlag() {
        return PRI_bOpenCnnctrs;
    }

    public static void openAdminClnt(bool bOpenAdminClnt) {
        PRI_bOpenAdminClnt = bOpenAdminClnt;
    }

    public static bool getOpenAdminClntFlag() {
        return PRI_bOpenAdminClnt;
    }

    public static void encryptAdminClnt(bool bEncryptedAdminClnt) {
        PRI_bEncryptedAdminClnt = bEncryptedAdminClnt;
    }

    public static bool getEncryptedAdminClntFlag() {
        return PRI_bEncryptedAdminClnt;
    }

    public static void useLexedEnc(bool bUseLexedEnc) {
        PRI_bUseLexedEnc = bUseLexedEnc;
    }

    public static bool getUseLexedEncFlag() {
        return PRI_bUseLexedEnc;
    }

    public static void enableDeviceLogging(bool bDeviceLogging) {
        PRI_bDeviceLogging = bDeviceLogging;
    }

    public static bool getDeviceLogging() {
        return PRI_bDeviceLogging;
    }
}
}
