using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Text;

namespace com.prideren.omne.om
{

/// <summary> 
/// Programmable logger operation interface. This is the external interface to
/// the programmable logger. It is used to create connections to the 
/// programmable logger and to log messages.    
/// 
/// Client Status: Public
/// Server Status: Public
/// </summary>    
public class OMLogger : OMPrimal
{
    /// <summary>
    /// Every header sent by addLogHdr carries this one priority level.
    /// </summary>
    private const   String SOLE_PRIORITY = "alert";
    private const   String LOGGER_ADDR_SEP = "~";
    
    protected internal OMClientPacketStream PRO_oSocket = null;
    protected internal OMAddress PRO_oAddr = null;
    protected internal OMLogMeters PRO_oMeters = null;
    protected internal FileStream PRO_oFile = null;
    protected internal String PRO_sAddr = null;
    protected internal String PRO_sFile = null;
    protected internal String PRO_sUniqueName = null;
    protected internal int PRO_iType = 0;
    protected internal bool PRO_bClosed = false;
    
    private bool PRI_bTrace = false;
    
    /// <summary>
    /// Default constructor. Loads the logger envronment variables MML_LOGGER_ADDR, and 
    /// MML_LOG_TYPE. If these environment variables are not setup appropriately,
    /// the logger instance will not be created and a runtime exception will be 
    /// thrown.
    /// </summary>
    /// <exception cref="OMLogException">
    ///     Due to a server or network problem. 
    /// </exception> 
    public OMLogger()
    {
        initLogger(null);
    }

    /// <summary>
    /// A constructor. Create a logger uniquely identified.
    /// </summary>
    public OMLogger(System.String sUniqueName)
    {
        initLogger(sUniqueName);
    }
    
    /// <summary>
    /// Log a net message
    /// </summary>
    /// <param name="oWriteNM">Net message to log. 
    /// </param>
    /// <exception cref="OMIllegalVal">
    ///  If the NM is null or is already closed. 
    /// </exception>
    public virtual void OMlogNet(OMNM oWriteNM)
    {
        // OMlog calls this while already holding the same lock; C# locks are re-entrant, so this
        // does not deadlock.
        lock (this)
        {
            if (oWriteNM == null || PRO_bClosed)
                throw OMErrors.OMcreate(OMExceptionT.OM_ILLEGAL_VALUE, this, "OMlogNet");

            addLogHdr(oWriteNM);
            sendSocket(oWriteNM.OMwriteMsg());
            // Counted only after the send returns, so a failed send does not raise the count.
            PRO_oMeters.OMincLogNetCalls();
        }
    }

    /// <summary>
    /// Log a String.
    /// </summary>
    /// <param name="sMsg">String to log.
    /// </param>
    /// <exception cref="OMIllegalVal">
    ///  If the String is null or if the logger is already closed.
    /// </exception>
    public virtual void OMlog(System.String sMsg)
    {
        lock (this)
        {
            if (sMsg == null || PRO_bClosed)
                throw OMErrors.OMcreate(OMExceptionT.OM_ILLEGAL_VALUE, this, "OMlog");

            // File loggers write only to the file; otherwise the text goes through OMlogNet, which
            // raises the net-call counter as well as the log-call counter below.
            if (PRO_iType == OMTags.LOG_FILE_TYPE)
            {
                sendFile(createLogMsg(sMsg));
            }
            else
                OMlogNet(createLogNM(sMsg));

            PRO_oMeters.OMincLogCalls();
        }
    }

    /// <summary>
    /// Close logger and all its connections.
    /// You should not have to use this method - garbage collection should close the
    /// socket for you. If you are batch oriented, however, you may not be garbage 
    /// collected.
    /// </summary>
    /// <exception cref="OMLogException">
    /// Due to a server or network problem or if the socket is already closed
    /// </exception>
    public virtual void OMclose()
    {
        lock (this)
        {
            if (PRO_bClosed)
                throw OMErrors.OMcreate(OMExceptionT.OM_ALREADY_CLOSED, this, "OMclose");

            // Exceptions are swallowed so the logger is always marked closed, even if the closing
            // message cannot be sent.
            try
            {
                // Must run before PRO_bClosed is set, because Finalizer returns at once when the
                // logger is already closed.
                Finalizer();
            }
            catch (Exception)
            {
            }
            PRO_bClosed = true;
        }       
    }
    
    /// <summary>
    /// Get logger meters
    /// </summary>
    /// <returns>
    /// OMLoggerMeters object.  Contains information about the logger call
    /// </returns>
    public virtual OMLogMeters OMgetMeters()
    {
        return PRO_oMeters;
    }
    
    /// <summary> 
    /// Reset all of the logger meters.
    /// </summary>
    public virtual void OMresetMeters()
    {
        PRO_oMeters.OMreset();
    }
    
    /// <summary>    
    /// Dump the current state of this facility.  This is a debugging method
    /// </summary>
    public virtual void OMdump()
    {
        StringBuilder                oErr = new StringBuilder();

        OMdump(oErr);
		System.Console.Out.WriteLine(System.Convert.ToString(oErr));
    }

    /// <summary>
    /// Dump the current state of the node into the given String Builder
    /// object.
    ///
    /// @param
    ///   oBuf The String builder to fill
    /// </summary>
    public virtual void OMdump(StringBuilder oBuf)
    {
        // The hash code tells logger instances apart when several are dumped.
        oBuf.Append("<OMLogger> (" + GetHashCode().ToString() +")\n\n");
        switch(PRO_iType)
        {
        case OMTags.LOG_FILE_TYPE:
            oBuf.Append("      Log Type : log_file\n");
            break;
        case OMTags.LOG_NET_TYPE:
            oBuf.Append("      Log Type : log_net\n");
            break;
        default:
            oBuf.Append("      Log Type : unknown\n");
        break;
        }
        oBuf.Append("    Log Server : " + PRO_sAddr + "\n");
        // PRO_sFile is set only for file loggers, so the line is left out otherwise.
        if (PRO_sFile != null)
        {
            oBuf.Append("      Log File : " + PRO_sFile + "\n");
        }
    
        oBuf.Append("\n");
        oBuf.Append("Log Start Date : " + PRO_oMeters.OMgetFmtCreationDate() + "\n");
        oBuf.Append("Log Start Time : " + PRO_oMeters.OMgetFmtCreationTime() + "\n");
        oBuf.Append("\n");
        System.String sStat = System.Convert.ToString(PRO_oMeters.OMgetLogCalls());
        oBuf.Append("     Log calls : " + OMMisc.OMrightAdjust(sStat, 12) + "\n");
        sStat = System.Convert.ToString(PRO_oMeters.OMgetLogNetCalls());
        oBuf.Append(" Log Net calls : " + OMMisc.OMrightAdjust(sStat, 12) + "\n");
    }
 
    /// <summary>
    /// Parse list of logger addresses
    /// </summary>    
    /// <param name="sAddrList">
    ///      A string of logger addresses separated by "~".
    /// </param>
    /// <returns>
    /// List of address strings
    /// </returns>    
    private IList getSrvrList(String sAddrList)
    {
        String[]               aySrvrs = null;
        IList                  oLoggerList = new ArrayList();
        
        // "a~b~c" gives three entries. Split always returns at least one element, so an empty
        // setting gives one empty entry rather than an empty list.
        aySrvrs = sAddrList.Split(LOGGER_ADDR_SEP.ToCharArray());
        for (int iX = 0; iX < aySrvrs.Length; iX++)
        {
            oLoggerList.Add(aySrvrs[iX]);
        }
        return oLoggerList;
    }
    
    /// <summary>
    /// Initialize the logger connection to the log server
    /// </summary>    
    /// <param name="sUniqueName">
    ///     unique name for this logger. 
    /// </param>
    /// <exception cref="OMLogException">
    ///     Due to a server or network problem.
    /// </exception> 
    protected void initLogger(System.String sUniqueName) 
    {
        String                   sAddrList = null;
        String                   sType = null;
        String                   sFile = null;
        String                   sTrace = null;
        IList                    oLoggerList = null;

        sAddrList = OMMisc.OMgetEnv("MML_LOGGER_ADDR");
        sType = OMMisc.OMgetEnv("MML_LOG_TYPE");

        // All environment settings are checked before any connection is attempted, so a bad
        // setting never leaves sockets open.
        if (sAddrList == null || sType == null) {
            throw OMErrors.OMcreate(OMExceptionT.OM_INVALID_ENV_VARIABLE, 
                                    this, "OMLogger");
        }

        if (sType.CompareTo("log_file") == 0) {
            PRO_iType = OMTags.LOG_FILE_TYPE;
        } else if (sType.CompareTo("log_net") == 0) {
            PRO_iType = OMTags.LOG_NET_TYPE;
        } else {
            throw OMErrors.OMcreate(OMExceptionT.OM_INVALID_ENV_VARIABLE, 
                                    this, "OMLogger");
        }

        // Only "yes" or "no" are accepted; any other value stops construction.
        sTrace = OMMisc.OMgetEnv("MML_TRACE_LOGGER");
        if (sTrace == null) 
        {
            PRI_bTrace = false;
        } 
        else 
        {
            if (sTrace.CompareTo("yes") == 0) 
            {
                PRI_bTrace = true;
            } 
            else if (sTrace.CompareTo("no") == 0) 
            {
                PRI_bTrace = false;
            } 
            else 
            {
                throw OMErrors.OMcreate(OMExceptionT.OM_INVALID_ENV_VARIABLE, 
                                        this, "OMLogger");
            }
        }

        PRO_oMeters = new OMLogMeters();
        PRO_sFile = null;
        PRO_sAddr = null;
        PRO_sUniqueName = sUniqueName;

        oLoggerList = getSrvrList(sAddrList);
        // Leaves PRO_oSocket null when no server could be reached, which the next check turns into
        // an exception.
        openSocket(oLoggerList);              
                                        
        if (PRO_oSocket == null) 
        {
            throw OMErrors.OMcreate(OMExceptionT.OM_ILLEGAL_VALUE, 
                                    this, "OMLogger");
        }

        // Runs for file loggers too, so a file logger still needs a reachable log server.
        initSocket();

        // MML_LOG_FILE is required only for file loggers; MML_LOG_FILE_DIR may be absent.
        if (PRO_iType != OMTags.LOG_NET_TYPE) 
        {
            sFile = OMMisc.OMgetEnv("MML_LOG_FILE");
            if (sFile == null || sFile.Length == 0) {
                throw OMErrors.OMcreate(OMExceptionT.OM_INVALID_ENV_VARIABLE, 
                                        this, "OMLogger");
            }
            initFile(sFile, OMMisc.OMgetEnv("MML_LOG_FILE_DIR"));   
        }
        // Set last, so the logger counts as open only after every step above has succeeded.
        PRO_bClosed = false;
    }

    internal bool isTraced()
    {
        return PRI_bTrace;
    }

    private void openSocket(IList oLoggerList)
    {
        LoggerInfo[]           ayInfo;
        OMRendezvous           oRvd = null;
        OMAddress              oAddr;
        Object                 oLock = new Object();
        String                 sAddr = null;
        int                    iSize;
        bool                   bFound = false;
        
        // No addresses means no socket; the caller reports this through the null check on
        // PRO_oSocket.
        if (oLoggerList.Count == 0)
            return;
            
    // Make sure all addresses are valid
        for (int iI = 0; iI < oLoggerList.Count; iI++)
        {                   
            sAddr = (String) oLoggerList[iI];
            oAddr = OMResolver.OMresolveAddrType(sAddr);
            if (oAddr.OMgetType() != OMTags.LNM_ADDR &&
                oAddr.OMgetType() != OMTags.INTERNET_ADDR)
                throw OMErrors.OMcreate(OMExceptionT.OM_INVALID_ADDR, this, "openSocket");
        }

        ayInfo = new LoggerInfo[oLoggerList.Count];
        oRvd = new OMRendezvous();

    // Create the subtasks to open the sockets to the loggers
        for (int iI = 0; iI < oLoggerList.Count; iI++)
        {
            sAddr = (string) oLoggerList[iI];
            ayInfo[iI] = new LoggerInfo(sAddr, oRvd, oLock, isTraced());
            Thread t = new Thread(new ThreadStart(ayInfo[iI].Run));
            t.Name = "logger";
            OMMisc.OMaddToProcGroup(t);
            t.Priority = OMTags.DEFAULT_PRIORITY;
            t.IsBackground = true;
            t.Start();
        }

        iSize = oLoggerList.Count;
        // Loops until a socket is found or no task is still running; iSize counts unfinished
        // tasks.
        while (iSize>0)
        {
        // Wait for signal from any subtask
            oRvd.OMsignalAndReset(1, false);
        
            // Same lock the tasks hold while setting oSock and bDone, so each task's result is
            // seen whole.
            lock (oLock)
            {   
                if (isTraced())
                    OMMisc.OMtrace("logger signalled");
            
                iSize = 0;
                // Takes the first success in list order among the tasks done so far, not
                // necessarily the first to connect.
                for (int iI = 0; iI < oLoggerList.Count; iI++)
                {   
                // Test for success
                    if (ayInfo[iI].oSock != null)
                    {
                        PRO_oAddr = ayInfo[iI].oAddr;
                        PRO_oSocket = ayInfo[iI].oSock;
                        bFound = true;
                        break;
                    }
                    else if (! ayInfo[iI].bDone)
                        iSize++;
                }
            
                if (isTraced())
                {
                    OMMisc.OMtrace("logger tasks"
                        + " : left=" + iSize + ", found=" + bFound); 
                }
                
            // Test for first success or the last
                if (bFound)
                    break;
            }
        }
    }

    /// <summary>
    /// Send the message to the log server
    /// Defined virtual to allow overrides
    /// </summary>
    /// <exception cref="OMLogException">
    /// Due to a server or network problem 
    /// </exception>    
    protected internal virtual void sendSocket(OMMessage oMsg)
    {
        // Throws if no socket was opened; initLogger stops before this point in that case.
        PRO_oSocket.OMputMessage(oMsg);
    }
    
    /// <summary>
    /// Log a message to the file
    /// </summary>
    /// <param name="sMsg">
    ///      To write.
    /// </param>
    /// <exception cref="OMLogException">
    ///  Due to a network problem  
    /// </exception>
    protected internal virtual void sendFile(System.String sMsg)
    {
        try
        {
            byte[] ayMsg = OMMisc.OMtoBytes(sMsg);
            PRO_oFile.Write(ayMsg, 0, ayMsg.Length);
            // Flushed after every message so each line reaches the file at once rather than
            // sitting in the stream buffer.
            PRO_oFile.Flush();
        }
        catch (System.IO.IOException)
        {
            throw OMErrors.OMcreate(OMExceptionT.OM_LOG_EXC, this, "OMLogger");
        }
    }
    
    /// <summary>
    /// InitFile
    /// </summary>    
    /// <param name="sFileName">
    ///     File path to open.
    /// </param>
    /// <param name="sDirName">
    ///     Directory path to open file.
    /// </param>
    /// <exception cref="OMLogException">
    /// Due to a network problem  
    /// </exception>
    protected internal virtual void initFile(String sFileName, String sDirName) 
    {
        if (sFileName == null)
            throw OMErrors.OMcreate(OMExceptionT.OM_ILLEGAL_VALUE, 
                                    this, "OMLogger");
        
        // With no directory the name is used as given, relative to the current directory.
        if (sDirName == null || sDirName.Length == 0)
            PRO_sFile = sFileName;
        else
            PRO_sFile = Path.Combine(sDirName, sFileName);

        try 
        {
            // Append creates the file if needed and writes at its end; .NET accepts Append only
            // with write access.
            PRO_oFile = new FileStream(PRO_sFile, System.IO.FileMode.Append, 
                                       System.IO.FileAccess.Write);
        } 
        catch (System.IO.FileNotFoundException) 
        {
            throw OMErrors.OMcreate(OMExceptionT.OM_LOG_EXC, 
                                    this, "OMLogger");
        }
		catch (System.Security.SecurityException)
		{
			throw OMErrors.OMcreate(OMExceptionT.OM_SECURITY_EXC, 
                                    this, "OMLogger");
		}
        // The file gets an "opened" line at once, like the one initSocket sends to the server.
        sendFile(createLogMsg(OMMisc.OMgetProcName() + " has been opened."));
    }

    /// <summary>
    /// Initializes logger connection.
    /// </summary>
    /// <exception cref="OMLogException">
    /// Due to a server or network problem  
    /// </exception>
    protected internal void initSocket() 
    {
        OMNM                        oNm = null;
        String                      sHost = null;
        String                      sMsg = null;
        
        // Same address-type rule as in openSocket; PRO_sAddr becomes "host:port" and is shown by
        // OMdump.
        if (PRO_oAddr.OMgetType() == OMTags.LNM_ADDR)
            sHost = PRO_oAddr.OMgetAddress();
        else if (PRO_oAddr.OMgetType() == OMTags.INTERNET_ADDR)
            sHost = PRO_oAddr.OMgetHost();
        else
            throw OMErrors.OMcreate(OMExceptionT.OM_INVALID_ADDR, 
                                    this, "initSocket");
         
        PRO_sAddr = (sHost + ":" + PRO_oAddr.OMgetPort());

        sMsg = OMMisc.OMgetProcName() + " has been opened.";
        // Only this opening message and the closing one carry the unique name; messages from OMlog
        // do not.
        oNm = createLogNM(PRO_sUniqueName, sMsg);
        addLogHdr(oNm);
        sendSocket(oNm.OMwriteMsg());
    }
  
    /// <summary>
    /// Create a logger message string.
    /// </summary>
    /// <param name="sText">
    ///     Msg.
    /// </param>
    /// <returns>
    /// Created Msg string.
    /// </returns>
    protected internal virtual String createLogMsg(String sText)
    {
        String                   sMsg = null;

        sMsg = "" 
            + OMMisc.OMgetFmtTime(DateTime.Now, OMTags.FMT_TIME_HHMMSS) + " "
            + OMMisc.OMgetHostName() + " " + getUserName() + " "            
            + OMMisc.OMgetProcName() + "[" + OMMisc.OMgetProcId() + "] : "
            + sText + "\n";
        return sMsg;
    }

    /// <summary>
    /// Create a logger NM.
    /// </summary>
    /// <param name="sText">
    ///     Msg.
    /// </param>
    /// <returns>
    /// Created NM.
    /// </returns>
    protected internal virtual OMNM createLogNM(String sText)
    {
        return createLogNM(null, sText);
    }
    
    /// <summary>
    /// Create a logger NM.
    /// </summary>
    /// <param name="sUniqueName">
    ///     Logger name.
    /// </param>
    /// <param name="sText">
    ///     Msg.
    /// </param>
    /// <returns>
    /// Created NM.
    /// </returns>
    protected internal virtual OMNM createLogNM(String sUniqueName, String sText)
    {
        OMNM                        oNm = new OMNM();

        if (sUniqueName != null)
            oNm.OMaddData(OMTags.LGR_UNIQUE_NAME, sUniqueName);
        oNm.OMaddData(OMTags.TXT_LOG_INFO, sText);
        return oNm;
    }
    
    /// <summary>
    /// Add the header part to a logger NM.
    /// </summary>
    /// <param name="oNM">
    /// The OMNM object which will receive the logger header.
    /// </param>
    protected internal virtual void addLogHdr(OMNM oNM)
    {
        oNM.OMaddData(OMTags.TXT_PROC_NAME,
            OMMisc.OMgetProcName());
        oNM.OMaddData(OMTags.INT_PROC_ID,
            OMMisc.OMgetProcId());
        oNM.OMaddData(OMTags.TXT_USER_NAME,
            getUserName());
        oNM.OMaddData(OMTags.TXT_HOST_NAME,
            OMMisc.OMgetHostName());
        oNM.OMaddData(OMTags.TME_LOG_TIME, 
            OMMisc.OMgetFmtTime(DateTime.Now, OMTags.FMT_TIME_HHMMSS));
        oNM.OMaddData(OMTags.FMT_LOG_TIME, 
            OMMisc.OMgetFmtTime(DateTime.Now, OMTags.FMT_SHORT));
        oNM.OMaddData(OMTags.FMT_LOG_DATE, 
            OMMisc.OMgetFmtTime(DateTime.Now, OMTags.FMT_YYYYMMDD));
        oNM.OMaddData(OMTags.DAT_LOG_TIMESTAMP, 
            OMMisc.OMgetFmtTime(DateTime.Now, OMTags.FMT_TIME_FULLDATETIME));
        oNM.OMaddData(OMTags.TXT_PRIORITY_LEVEL, SOLE_PRIORITY);
        oNM.OMaddData(OMTags.TXT_OV_VER, "18.8.0.0");
    }

    /// <summary>
    /// Get the user name from the environment, or from the process
    /// information if none was found.
    /// </summary>
    /// <returns>
    /// The user name string.
    /// </returns>
    protected internal virtual String getUserName()
    {
        String                      sUserName = Environment.UserName;

        // Falls back to the library lookup when the platform gives no name.
        if (sUserName == null || sUserName == "")
            sUserName = OMMisc.OMgetUserName();

        return sUserName;
    }

    /// <summary>
    /// Finalize the object by closing all OMAPI connections
    /// </summary>
    ~OMLogger() 
    {
        // Also reached after OMclose, in which case Finalizer returns at once because PRO_bClosed
        // is set.
        Finalizer();
    }

    protected virtual void Finalizer()
    {
        OMNM                    oNm;
        String                  sMsg = OMMisc.OMgetProcName() + " has been closed.";

        // Keeps the closing messages from being sent twice when OMclose has already run.
        if (PRO_bClosed)
            return;

        try
        {       
            // log the closing of the stream
            oNm = createLogNM(PRO_sUniqueName, sMsg);
            addLogHdr(oNm);
            sendSocket(oNm.OMwriteMsg());
            PRO_oSocket.OMclosePacketStream();
            if (PRO_oFile != null)
            {
                sendFile(createLogMsg(OMMisc.OMgetProcName() + " has been closed."));
                PRO_oFile.Close();
            }
        }
        catch (ObjectDisposedException) 
        { } // it's ok
        catch (Exception)
        { }
    }
}

/// <summary>
/// Per-address connection task used by openSocket; its result fields are read by the waiting thread
/// under oLock.
/// </summary>
internal class LoggerInfo
{
    internal LoggerInfo(String sAddr, OMRendezvous oRvd, Object oLock, 
                        bool bTrace) 
    {
        this.oRvd = oRvd;
        this.oLock = oLock;
        this.sAddr = sAddr;
        this.bTrace = bTrace;
    }
    
    public void Run() 
    {
        OMClientPacketStream        oSocket = null;
        OMAddress                   oAddr = null;
        String                      sHost = null;
        
        if (bTrace)
        {
            OMMisc.OMtrace("logger task " +sAddr);
        }

        try {
            try
            {
                oAddr = OMResolver.OMresolveAddrType(sAddr);
                if (oAddr.OMgetType() == OMTags.LNM_ADDR)
                    sHost = oAddr.OMgetAddress();
                else if (oAddr.OMgetType() == OMTags.INTERNET_ADDR)
                    sHost = oAddr.OMgetHost();
                else
                    return;
                
                oSocket = new OMClientPacketStream(sHost, oAddr.OMgetPort(), "log");
      
                if (bTrace) {
                    OMMisc.OMtrace("logger address " + sAddr + " : success");
                }
            
                // Result and bDone are set together under the shared lock before signalling, so
                // the waiter never sees a socket without its address.
                lock (oLock)
                {   
                    this.oSock = oSocket;
                    this.oAddr = oAddr;
                    this.bDone = true;
                    oRvd.OMsignal(0, OMTags.M_CONDITION, true);
                }
            }
            catch (Exception) 
            {
                if (bTrace) {
                    OMMisc.OMtrace("logger address " + sAddr + " : failure");
                }
            
                // A failed task still marks itself done and signals, so the waiting loop can stop
                // once every address has failed.
                lock (oLock)
                {   
                    this.bDone = true;
                    oRvd.OMsignal(0, OMTags.M_CONDITION, true);
                }   
            }
        }
        finally {
            // Runs on every path, including the early return, so no finished thread stays in the
            // process group.
            OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
        }  
    }

    internal OMRendezvous         oRvd;
    internal OMClientPacketStream oSock;
    internal OMAddress            oAddr;
    internal String               sAddr;
    internal Object               oLock;
    internal bool                 bDone;
    internal bool                 bTrace;
}
}
