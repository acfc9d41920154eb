/*
 * This class provides numerous methods for converting number types to and from
 * byte arrays, for getting current date time in various forms, etc..
 */


using System;
using System.Collections;
using System.Security.Cryptography ;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.NetworkInformation;

namespace com.prideren.omne.om
{
  public class OMMisc
  {
    /// <summary>
    /// Each line of the file read by OMinitRemote is split at the first occurrence of this
    /// character, so a value may itself contain '=' and only the text before the first one is the
    /// tag.
    /// </summary>
    public const char CFG_ENTRY_SEPARATOR = '=';
    /// <summary>
    /// Tags recognised in the configuration file read by OMinitRemote; comparison is exact and
    /// case-sensitive, with no trimming, so "read_timeout = 2" yields the tag "read_timeout " and
    /// is ignored.
    /// </summary>
    public const string CFG_ENTRY_LIC_SRVR = "license_server";
    public const string CFG_ENTRY_CFG_SRVR = "configuration_server";
    public const string CFG_READ_TIMEOUT = "read_timeout";
    public const string CFG_CONNECT_CYCLES = "connect_cycles";
    public const string CFG_CYCLE_DELAY = "cycle_delay";
    public const string CFG_PROXY_ADDRESS = "proxy_address";
    public const string CFG_ENCODING = "encoding";
    public const string CFG_ENCRYPTED = "encrypted";
    public const string CFG_UNENCRYPTED = "unencrypted";
    public const string CFG_ENTRY_APP_NAME = "application_name";
    /// <summary>
    /// Holds the same text as CFG_ENTRY_CFG_SRVR but is used differently: connectRemote passes it
    /// to the stream constructors rather than matching it against file tags.
    /// </summary>
    public const string CFG_SRVR_NAME = "configuration_server";
    /// <summary>
    /// Sent in field 0 of the request NM by converseRemote; the keys below it are the instructions
    /// converseRemote reads back from the configuration server's response.
    /// </summary>
    public const string CFG_RQ = "configuration_request";
    public const string CFG_CERT_FILE = "configuration_certificate_file";
    public const string CFG_KEY_FILE = "configuration_private_key_file";
    public const string CFG_CERT_NAME = "configuration_certificate_name";
    public const string CFG_AUTH_FILE = "configuration_certificate_authority_file";
    public const string CFG_RQ_COPY_LCL_ENV = "copy_local_environment";
    public const string CFG_RQ_CLR_ENV = "clear_environment";
    public const string CFG_RQ_SET_ENV = "set_environment";
    public const string CFG_RQ_UNSET_ENV = "unset_environment";
    public const string CFG_RQ_OVERRIDE_LCL = "override_local_env";
    public const string CFG_RQ_OVERRIDE_RMT = "override_remote_env";
    /// <summary>
    /// Milliseconds: 1800 * 1000 = 1,800,000 ms, which is 30 minutes; getBlackListTimeOut falls
    /// back to it when MML_BLACK_LIST_TIMEOUT is unset or negative.
    /// </summary>
    public const long DEF_BLACK_HOST_TIMEOUT = 1800 * 1000;
    public const int OMDATE = OMTags.FMT_TIME_CCYYMMDD_DISPLAY;
    public const int OMTIME = OMTags.FMT_TIME_HHMMSS_DISPLAY;
    public const long TIMER_EXEC_INTERVAL = 4000;
    public const int MISC_ID_SUCCESS_MESSAGE = OMFieldIds.MNM_TEXT;

    /// <summary>
    /// Guards every read and write of PRI_oProcGroup, including the reference swap in
    /// OMsetProcGroup.
    /// </summary>
    internal static object PRI_oLockObj;	//a lock object.
    /// <summary>
    /// Holds Thread objects added by OMaddToProcGroup; OMgetProcGroup hands out copies taken under
    /// PRI_oLockObj rather than this list itself.
    /// </summary>
    internal static ArrayList PRI_oProcGroup;
    internal static string PRI_sProcName;
    internal static string PRI_sCategory;
    internal static string PRI_sUserName;
    internal static string PRI_sProcId;
    /// <summary>
    /// Sentinel value: OMgetEnv returns null when a stored value equals this text, so storing it
    /// with OMsetEnv hides a variable while its key stays in the map.
    /// </summary>
    internal static string PRI_sUnsetEnvVal;
    internal static OMLogger PRI_oLogger;

    /**
     * This member holds the ArrayList of names of software components.
     **/
    internal static ArrayList PRI_sComponentList;
    
    /**
     * This member holds the ArrayList of versions of the components 
     * contained in PRI_sComponentList. The versions at any index 'i'
     * corresponds to the component at index 'i' in PRI_sComponentList.
     **/
    internal static ArrayList PRI_sVersionList;
    
    /// <summary>
    /// Milliseconds. The static constructor sets it from MML_SYNCH_TIMEOUT, given in seconds, or
    /// defaults it to 30000; OMsetSynchTimeOut can change it later.
    /// </summary>
    internal static long PRI_lSynchTimeOut;
    /// <summary>
    /// Cached entry for the local host name; OMgetHostAddress re-resolves and overwrites it on
    /// every call.
    /// </summary>
    internal static IPHostEntry PRI_oHostEntry;
    /// <summary>
    /// Default configuration file name used by the two-argument OMinitRemote; being relative, it
    /// resolves against the process's current directory.
    /// </summary>
    internal static string PRI_sCfgFile;
    /// <summary>
    /// In-memory environment: a copy of the process environment plus any overrides. It is also its
    /// own lock object, so every read and write locks on the map.
    /// </summary>
    internal static IDictionary PRI_oEnvMap;
    /// <summary>
    /// UTF-8, shared by OMtoBytes and OMtoString, and so by the name decoding in
    /// OMverifyAuthRequest.
    /// </summary>
    internal static System.Text.Encoding PRI_oEncoding;
    /// <summary>
    /// Starts at 0; OMnextSeqNum returns the current value and then increments it.
    /// </summary>
    internal static long PRI_lSeqNum;
    /// <summary>
    /// Set by loadEnv. Each environment accessor checks it first, so the process environment is
    /// copied into PRI_oEnvMap only once; a second copy would fail on duplicate keys.
    /// </summary>
    internal static bool PRI_bEnvLoaded;
    /// <summary>
    /// Holds OMBlackHost entries, at most one per host name; the list object also serves as the
    /// lock for all black-list methods.
    /// </summary>
    internal static ArrayList PRI_oHostsBlackList;
    /// <summary>
    /// When null, OMtrace writes to the console instead of a file.
    /// </summary>
    internal static TextWriter PRI_oTraceWriter;
    /// <summary>
    /// Full name of the file being written, the prefix plus ".cur.txt"; PRI_sTraceFilePfx keeps the
    /// bare prefix so rollOver can derive the ".old.txt" name and reopen.
    /// </summary>
    internal static string PRI_sTraceFile;
    internal static string PRI_sTraceFilePfx;
    /// <summary>
    /// Roll-over limits. A value of zero or less turns that limit off, because rollOver only tests
    /// limits greater than 0.
    /// </summary>
    internal static long PRI_iTraceMaxLines;
    internal static long PRI_iTraceMaxBytes;
    /// <summary>
    /// Counters for the current trace file. setTraceFileCurSize sets them from any existing
    /// content, and OMtrace adds one line and the header's character count per call.
    /// </summary>
    internal static long PRI_iTraceLines;
    internal static long PRI_iTraceBytes;
    /// <summary>
    /// Incremented by rollOver each time the current file is moved aside; never reset here.
    /// </summary>
    internal static int PRI_iTraceRollOvers;
    /// <summary>
    /// Serialises OMtrace, so counter updates, the file write and any roll-over happen as one step
    /// per trace line.
    /// </summary>
    internal static object PRI_oTraceLock;

    /// <summary>
    /// Runs once, before the first use of any member. sStage records the last step reached, so a
    /// failure is rethrown as "state = got USER, exception = ..." and shows where start-up stopped;
    /// as a type initializer failure, it reaches callers wrapped in a TypeInitializationException.
    /// </summary>
    static OMMisc ()
    {
      string [] asCommandLine;
      string sStage = "unset";
      string sStdOutFile;
      
      try
      {
        sStage = "init";
        
        PRI_lSeqNum = 0;
        // Defaults to the real process id as text; OMsetProcId can replace what OMgetProcId
        // returns.
        PRI_sProcId = System.Diagnostics.Process.GetCurrentProcess().Id.ToString ();
        PRI_oLogger = null;

        PRI_oLockObj = new object ();
        PRI_oTraceLock = new Object ();

        PRI_oProcGroup = new ArrayList ();
        PRI_sComponentList = new ArrayList ();
        
        PRI_sVersionList = new ArrayList ();

        PRI_oHostsBlackList = new ArrayList ();
        // A Hashtable compares keys case-sensitively by default, so "Path" and "PATH" would be
        // separate entries in this map.
        PRI_oEnvMap = new Hashtable ();
        sStage = "got lists and env hash";

        PRI_oEncoding = new System.Text.UTF8Encoding ();
        sStage = "got encoding";

        PRI_sCfgFile = "omne_config_file";
        PRI_sUnsetEnvVal = "This represents an empty environment variable value.";

        //could raise SecurityException or ArgumentException
        {
          // The value is in seconds and may be fractional: "2.5" becomes 2500 ms. float.Parse
          // follows the current culture, and non-numeric text throws, which the outer catch turns
          // into a stage-tagged exception.
          string sSynchTimeOut = Environment.GetEnvironmentVariable ("MML_SYNCH_TIMEOUT");
          sStage = "got MML_SYNCH_TIMEOUT";

          if (sSynchTimeOut != null)
          {
            float fSynchTimeOut = float.Parse (sSynchTimeOut);

            PRI_lSynchTimeOut = (long) (fSynchTimeOut * 1000F) ;

            // A small positive value can also land here: "0.0004" gives 0.4 ms, which truncates to
            // 0.
            if (PRI_lSynchTimeOut <= 0)
            {
              Console.Out.WriteLine ("The MML_SYNCH_TIMEOUT property was set to the invalid value " +
                                     sSynchTimeOut + ".\n" +
                                     "Please contact appropriate personnel or contact Prideren Technologies Inc., at www.prideren.example."
                                    );
              System.Diagnostics.Process.GetCurrentProcess().Close();
            }
          }
          else
          {
            // Default of 30 seconds, in milliseconds, when MML_SYNCH_TIMEOUT is not set.
            PRI_lSynchTimeOut = 30 * 1000;
          }

          asCommandLine = Environment.GetCommandLineArgs();
          // The first element of the command-line array; OMsetProcName replaces it, including when
          // OMinitRemote meets an application_name entry.
          PRI_sProcName = asCommandLine [0];
          sStage = "got command line";

          //could raise SecurityException or ArgumentException
          PRI_sCategory = Environment.GetEnvironmentVariable ("MML_PROCESS_CATEGORY");
          sStage = "got MML_PROCESS_CATEGORY";

          // Unset and empty values are treated alike and both fall back to the fixed category.
          if (PRI_sCategory == null || PRI_sCategory == "")
          {
            PRI_sCategory = "OmneVerse.NET";
          }

          //could raise SecurityException or ArgumentException.
          PRI_sUserName = Environment.GetEnvironmentVariable ("USER");
          sStage = "got USER";

          // Tries three sources in order: the USER variable, then Environment.UserName, then
          // OMtags.DEFAULT_USER_NAME, moving on whenever the current result is null or empty.
          if (PRI_sUserName == null || PRI_sUserName == "")
          {
            PRI_sUserName = Environment.UserName;
            if (PRI_sUserName == null || PRI_sUserName == "")
            {
              PRI_sUserName = OMTags.DEFAULT_USER_NAME;
            }
          }
          
          // Only SocketException is caught here; any other failure reaches the outer catch.
          // OMgetHostName calls OMisEnvYes, which goes through OMgetEnv, so the environment map is
          // already loaded by the time this call returns.
          try
          {
            //could raise UnknownHostException or SecurityException
            PRI_oHostEntry = OMgetHostEntry (OMgetHostName ());
          }
          catch (System.Net.Sockets.SocketException ioEx)
          {
            System.Diagnostics.Process.GetCurrentProcess().Close();
          }
          
          sStage = "got entry for hostname";


          //try and load properties from file
          //could raise OMException
          if (! PRI_bEnvLoaded)
          {
            loadEnv ();
          }
          sStage = "loaded env";
          
          // MML_STDOUT_FILE gives a prefix, not a full name: the prefix "logs/app" sends tracing
          // to "logs/app.cur.txt".
          sStdOutFile = OMgetEnv ("MML_STDOUT_FILE");
          sStage = "got MML_STDOUT_FILE";
          
          if (sStdOutFile != null)
          {
            OMsetTraceFile (sStdOutFile);
          }
          
          {
            // Convert.ToInt64 throws on non-numeric text, which the outer catch reports with the
            // stage. If the variable is unset the limit stays at its default of 0, which means no
            // line limit.
            string sLines = OMgetEnv ("MML_MAX_TRACE_LINES");

            if (sLines != null)
            {
              PRI_iTraceMaxLines = Convert.ToInt64 (sLines);
            }

            if (PRI_iTraceMaxLines < 0)
            {
              System.Diagnostics.Process.GetCurrentProcess().Close();
            }
          }
          
          {
            // Same handling as the line limit; left at 0, size-based roll-over is off.
            string sBytes = OMgetEnv ("MML_MAX_TRACE_BYTES");
            
            if (sBytes != null)
            {
              PRI_iTraceMaxBytes = Convert.ToInt64 (sBytes);
            }
            
            if (PRI_iTraceMaxBytes < 0)
            {
              System.Diagnostics.Process.GetCurrentProcess().Close();
            }
          }

          sStage = "done";
        }
      }
      catch (Exception e)
      {
        // Only the inner exception's message is carried over; its type and stack trace are not
        // part of the new exception.
        throw new System.Exception ("state = " + sStage + ", exception = " + e.Message);
      }
    }


    /// <summary>
    /// Any open trace file is closed first, after writing "trace finished." to it. The counters are
    /// then set from the target file's existing content, so limits cover what is already there, and
    /// the file is opened for appending. It takes no lock of its own; when reached from OMtrace
    /// through rollOver, the trace lock is already held.
    /// </summary>
    public static void OMsetTraceFile (string sFilePfx)
    {
      // For the prefix "trace/app" this gives "trace/app.cur.txt".
      string sFile = sFilePfx + ".cur.txt";

      if (PRI_oTraceWriter != null)
      {
        OMunsetTraceFile ();
      }

      // Counting happens before the writer opens the file and before the start marker is written,
      // so the counters reflect only earlier content.
      setTraceFileCurSize (sFile);
      
      //append and flush.
      PRI_oTraceWriter = File.AppendText (sFile);
      PRI_sTraceFile = sFile;
      PRI_sTraceFilePfx = sFilePfx;

      // This marker line is not added to PRI_iTraceLines or PRI_iTraceBytes, so it does not count
      // toward the roll-over limits.
      PRI_oTraceWriter.WriteLine (formatTrace ("trace started."));
      PRI_oTraceWriter.Flush ();
    }


    /// <summary>
    /// Writes a finish marker and closes the writer, then clears the names so that OMtraceFile
    /// returns null and OMtrace falls back to the console. The line and byte counters keep their
    /// last values.
    /// </summary>
    public static void OMunsetTraceFile ()
    {
      if (PRI_oTraceWriter != null)
      {
        PRI_oTraceWriter.WriteLine (formatTrace ("trace finished."));
        PRI_oTraceWriter.Flush ();
        PRI_oTraceWriter.Close ();
      }
      
      PRI_sTraceFile = null;
      PRI_sTraceFilePfx = null;
      PRI_oTraceWriter = null;
    }


    /// <summary>
    /// Returns the full ".cur.txt" name, not the prefix, or null while tracing goes to the console.
    /// </summary>
    public static string OMtraceFile ()
    {
      return PRI_sTraceFile;
    }


    /// <summary>
    /// No range check is made: 0 or any negative value turns the size limit off, and a new positive
    /// limit is first tested on the next file write.
    /// </summary>
    public static void OMsetTraceMaxBytes (long iBytes)
    {
      PRI_iTraceMaxBytes = iBytes;
    }


    public static long OMtraceMaxBytes ()
    {
      return PRI_iTraceMaxBytes;
    }


    /// <summary>
    /// As with the byte limit, 0 or a negative value turns the line limit off.
    /// </summary>
    public static void OMsetTraceMaxLines (long iLines)
    {
      PRI_iTraceMaxLines = iLines;
    }

    
    public static long OMtraceMaxLines ()
    {
      return PRI_iTraceMaxLines;
    }


    /// <summary>
    /// Starts as the existing file's length in bytes, then grows by each header's length in
    /// characters, without the line terminator, so it approximates the file size rather than
    /// matching it exactly.
    /// </summary>
    public static long OMtraceBytes ()
    {
      return PRI_iTraceBytes;
    }

    
    public static long OMtraceLines ()
    {
      return PRI_iTraceLines;
    }


    public static int OMtraceRollOvers ()
    {
      return PRI_iTraceRollOvers;
    }


    /// <summary>
    /// OMtrace calls this after each file write. When either enabled limit is reached, the current
    /// file is renamed to prefix ".old.txt", replacing any earlier old file, and a fresh ".cur.txt"
    /// is opened. Example: with a 1000-line limit, the 1000th counted line triggers the rename. The
    /// new file does not exist yet, so the counters restart at 0 and only one old generation is
    /// kept.
    /// </summary>
    private static void rollOver ()
    {
      string
        sCurFile,
        sFilePfx,
        sOldFile;
      
      bool bRollOver = false;
      
      // A limit takes part only when it is above zero; reaching it exactly is enough, because the
      // comparison is >=.
      if (! bRollOver && PRI_iTraceMaxBytes > 0 && PRI_iTraceBytes >= PRI_iTraceMaxBytes)
      {
        bRollOver = true;
      }

      if (! bRollOver && PRI_iTraceMaxLines > 0 && PRI_iTraceLines >= PRI_iTraceMaxLines)
      {
        bRollOver = true;
      }
      
      if (bRollOver)
      {
        // The names are captured first, because OMunsetTraceFile sets both fields to null.
        sCurFile = PRI_sTraceFile;
        sFilePfx = PRI_sTraceFilePfx;
        
        // The writer is closed before the file is moved, so the move does not run against a file
        // this process still holds open for writing.
        OMunsetTraceFile ();
        
        try
        {
          sOldFile = sFilePfx + ".old.txt";
          // File.Delete does not throw when the file is absent, while File.Move fails if the
          // destination exists, so the old file is removed first.
          File.Delete (sOldFile);
          File.Move (sCurFile, sOldFile);
        }
        catch (IOException ioEx)
        {
          // If the move fails, the trace file stays unset, so later OMtrace calls go to the
          // console, and the error reaches whoever called OMtrace.
          throw OMErrors.OMcreate (OMErrors.OM_OBJECT_OP_ERROR, "OMMisc", "rollOver");
        }
        catch (System.UnauthorizedAccessException suaEx)
        {
          throw OMErrors.OMcreate (13, "OMMisc", "rollOver");
        }
        
        // The counter is only incremented after the move succeeds.
        PRI_iTraceRollOvers++;
        OMsetTraceFile (sFilePfx);
      }
    }


    /// <summary>
    /// Sets PRI_iTraceBytes to the file's length and PRI_iTraceLines to the number of ReadLine
    /// results. Example: an existing 3-line file of 120 bytes gives 3 and 120. A missing file
    /// leaves both at 0.
    /// </summary>
    private static void setTraceFileCurSize (string sFile)
    {
      string sLine;
      FileStream oFile;

      PRI_iTraceBytes = 0;
      PRI_iTraceLines = 0;

      try
      {
        // FileShare.ReadWrite lets the file be opened for counting even when another handle has it
        // open for writing.
        oFile = new FileStream (sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      }
      catch (FileNotFoundException fnfEx)
      {
        return;
      }

      StreamReader oReader = new StreamReader (oFile);

      PRI_iTraceBytes = oFile.Length;

      while ((sLine = oReader.ReadLine ()) != null)
      {
        PRI_iTraceLines++;
      }

      oReader.Close ();
      oFile.Close ();
    }


    /// <summary>
    /// Copies every process environment variable into PRI_oEnvMap. Add throws on a key that is
    /// already present, which is why each caller checks PRI_bEnvLoaded first and the copy happens
    /// at most once.
    /// </summary>
    private static void loadEnv ()
    {
      IDictionaryEnumerator enumerator;

      //could raise SecurityException
      enumerator = Environment.GetEnvironmentVariables().GetEnumerator();
      
      while (enumerator.MoveNext())
      {
        PRI_oEnvMap.Add (enumerator.Key, enumerator.Value);
      }
        
      PRI_bEnvLoaded = true;
    }


    /// <summary>
    /// Uses PRI_sCfgFile, "omne_config_file", resolved relative to the current directory.
    /// </summary>
    public static void OMinitRemote (string [] asTags, string [] asValues)
    {
      OMinitRemote (asTags, asValues, PRI_sCfgFile);
    }


    /// <summary>
    /// Reads the configuration file to collect license servers, configuration servers and
    /// connection settings. It then runs the license check, opens a stream to the first
    /// configuration server that accepts a connection, sends the asTags/asValues pairs, and merges
    /// the environment that comes back into PRI_oEnvMap. Repeated server tags accumulate in file
    /// order; for any other repeated tag the last value wins, and unknown tags are ignored.
    /// </summary>
    public static void OMinitRemote (string [] asTags, string [] asValues, string sCfgFile)
    {
      string
        sProxyAddr = null,
        sCertFile = null,
        sCertName = null;
      
      int
        iCycleNum = 0;

      double
        dCycleDelay = 0,
        dReadTimeOut = 0;

      bool
        bEncrypted = true;

      IList
        oLicSrvrs = new ArrayList (),
        oCfgSrvrs = new ArrayList ();

      // All three arguments must be non-null; empty arrays are allowed, and a request with no
      // pairs is then sent.
      if (asTags == null || asValues == null || sCfgFile == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMinitRemote");
      }
      
      // The arrays are parallel: asTags[i] pairs with asValues[i] when converseRemote builds the
      // request.
      if (asTags.Length != asValues.Length)
      {
        throw OMErrors.OMcreate (6, "OMMisc", "OMinitRemote");
      }

      TextReader
        oReader;

      //could raise FileNotFoundException
      try
      {
        oReader = new System.IO.StreamReader (sCfgFile);
      }
      catch (System.IO.FileNotFoundException fnfEx)
      {
        throw OMErrors.OMcreate (OMErrors.OM_FILE_ERROR, "OMMisc", "OMinitRemote");
      }

      //could raise IOException
      try
      {
        string
          sLine,
          sTag,
          sValue;

        int
          iLen,
          iDelim;
        
        // Lines are read one at a time until end of file; lines with no '=' or with an empty tag
        // fall through without effect.
        while ((sLine = oReader.ReadLine ()) != null)
        {
          //ignore empty lines
          if (sLine.Length == 0)
          {
            continue;
          }

          iLen = sLine.Length;
          iDelim = sLine.IndexOf (CFG_ENTRY_SEPARATOR);                                

          sTag = null;
          sValue = null;

          if (iDelim != -1)
          {
            // An index of 0 means the line starts with '=', which gives an empty tag, so the line
            // is ignored.
            if (iDelim > 0)
            {
              sTag = sLine.Substring (0, iDelim);
            }

            if (sTag != null)
            {
              // Example: "cycle_delay=1.5" has the '=' at index 11 and length 15, so the value is
              // Substring(12, 3), giving "1.5". When '=' is the last character, as in "encoding=",
              // the value becomes the empty string.
              if (iDelim < iLen - 1)
              {
                sValue = sLine.Substring (iDelim + 1, iLen - iDelim - 1);
              }
              else
              {
                sValue = "";
              }
            
              if (sTag.CompareTo (CFG_ENTRY_LIC_SRVR) == 0)
              {
                oLicSrvrs.Add (sValue);
              }
              else if (sTag.CompareTo (CFG_ENTRY_CFG_SRVR) == 0)
              {
                oCfgSrvrs.Add (sValue);                
              }
              else if (sTag.CompareTo (CFG_ENTRY_APP_NAME) == 0)
              {
                // Applied at once, so the process name changes even if the license check or the
                // connection later fails.
                OMsetProcName (sValue);
              }
              else if (sTag.CompareTo (CFG_PROXY_ADDRESS) == 0)
              {
                sProxyAddr = sValue;
              }
              else if (sTag.CompareTo (CFG_CONNECT_CYCLES) == 0)
              {
                iCycleNum = Convert.ToInt32 (sValue);                
              }
              else if (sTag.CompareTo (CFG_CYCLE_DELAY) == 0)
              {
                dCycleDelay = Convert.ToDouble (sValue);                
              }
              else if (sTag.CompareTo (CFG_READ_TIMEOUT) == 0)
              {
                dReadTimeOut = Convert.ToDouble (sValue);
              }
              else if (sTag.CompareTo (CFG_ENCODING) == 0)
              {
                // Only the two exact words change the flag; any other value keeps the previous
                // setting, which starts as encrypted.
                if (sValue.CompareTo (CFG_ENCRYPTED) == 0)
                {
                  bEncrypted = true;
                }
                else if (sValue.CompareTo (CFG_UNENCRYPTED) == 0)
                {
                  bEncrypted = false;
                }
              }
              else if (sTag.CompareTo (CFG_CERT_FILE) == 0)
              {
                sCertFile = sValue;
              }
              else if (sTag.CompareTo (CFG_CERT_NAME) == 0)
              {
                sCertName = sValue;
              }
            }
          }
        }
      }
      catch (System.IO.IOException ioEx)
      {
        throw OMErrors.OMcreate (OMErrors.OM_OBJECT_OP_ERROR, "OMMisc", "OMinitRemote");
      }
      finally
      {
        // The finally block closes the reader on every path out of the read loop, including parse
        // failures.
        oReader.Close ();
      }
      
      // checkLicense runs first, with the collected license servers and connection settings; the
      // configuration servers are contacted only if it returns without throwing.
      OMPrimal.checkLicense (oLicSrvrs, sProxyAddr, iCycleNum, dCycleDelay, dReadTimeOut);
      // connectRemote returns the first stream it can open; converseRemote uses that stream and
      // closes it once the remote environment has been applied.
      converseRemote (connectRemote (oCfgSrvrs, sProxyAddr, bEncrypted, sCertFile, sCertName), asTags, asValues);
    }

    /// <summary>
    /// Big-endian: the most significant byte goes to index 0. Example: 0x01020304 gives {1, 2, 3,
    /// 4}, and -1 gives {0xFF, 0xFF, 0xFF, 0xFF}; the sign-extending shift does no harm because
    /// only the low byte is kept at each step.
    /// </summary>
    public static byte [] OMconvertIntToBytes (int iIn)
    {
      byte [] ayRack = new byte [4];

      ayRack [3] = (byte) (iIn & 0xFF);
      iIn = iIn >> 8;

      ayRack [2] = (byte) (iIn & 0xFF);
      iIn = iIn >> 8;

      ayRack [1] = (byte) (iIn & 0xFF);
      iIn = iIn >> 8;

      ayRack [0] = (byte) (iIn & 0xFF);

      return ayRack;
    }

    /// <summary>
    /// Takes a long so that unsigned 32-bit values fit. Example: 3000000000 = 0xB2D05E00 gives
    /// {0xB2, 0xD0, 0x5E, 0x00}. Only the low 32 bits are kept, so 4294967296 gives four zero
    /// bytes.
    /// </summary>
    public static byte [] OMconvertUIntToBytes (long lIn)
    {
      byte [] ayRack = new byte [4];

      ayRack [3] = (byte) (lIn & 0xFF);
      lIn = lIn >>8;

      ayRack [2] = (byte) (lIn & 0xFF);
      lIn = lIn >>8;

      ayRack [1] = (byte) (lIn & 0xFF);
      lIn = lIn >>8;

      ayRack [0] = (byte) (lIn & 0xFF);
      
      return ayRack;
    }

    /// <summary>
    /// Same big-endian layout as the byte version, with each char holding one byte value from 0 to
    /// 255.
    /// </summary>
    public static char [] OMconvertUIntToChars (long lIn)
    {
      char [] acRack = new char [4];

      acRack [3] = (char) (lIn & 0xFF);
      lIn = lIn >>8;

      acRack [2] = (char) (lIn & 0xFF);
      lIn = lIn >>8;

      acRack [1] = (char) (lIn & 0xFF);
      lIn = lIn >>8;
      
      acRack [0] = (char) (lIn & 0xFF);
      
      return acRack;
    }

    /// <summary>
    /// Writes positions iOffSet to iOffSet + 3 of the caller's array; an array too short for that
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static void OMconvertUIntToBytes (byte [] ayRack, int iOffSet, long lIn)
    {
      ayRack [iOffSet + 3] = (byte) (lIn & 0xFF);
      lIn = (lIn >>8);

      ayRack [iOffSet + 2] = (byte) (lIn & 0xFF);
      lIn = (lIn >>8);

      ayRack [iOffSet + 1] = (byte) (lIn & 0xFF);
      lIn = (lIn >>8);

      ayRack [iOffSet] = (byte) (lIn & 0xFF);
    }

    public static void OMconvertUIntToChars (char [] acRack, int iOffSet, long lIn)
    {
      acRack [iOffSet + 3] = (char) (lIn & 0xFF);
      lIn = lIn >> 8;

      acRack [iOffSet + 2] = (char) (lIn & 0xFF);
      lIn = lIn >> 8;

      acRack [iOffSet + 1] = (char) (lIn & 0xFF);
      lIn = lIn >> 8;

      acRack [iOffSet] = (char) (lIn & 0xFF);
    }

    /// <summary>
    /// Big-endian two bytes. Example: 0x1234 gives {0x12, 0x34}, and -2 gives {0xFF, 0xFE}.
    /// </summary>
    public static byte [] OMconvertShortToBytes (short hIn)
    {
      byte [] hRack = new byte [2];

      hRack [1] = (byte) (hIn & 0xFF);
      hIn = (short) (hIn >> 8);

      hRack [0] = (byte) (hIn  & 0xFF);

      return  hRack;
    }

    public static void OMconvertShortToBytes (byte [] ayRack, int iOffSet, short hIn)
    {
      ayRack [iOffSet + 1] = (byte) (hIn & 0xFF);
      hIn = (short) (hIn >> 8);

      ayRack [iOffSet] = (byte) (hIn  & 0xFF);
    }

    /// <summary>
    /// Keeps only the low 16 bits of the int. Example: 65535 gives {0xFF, 0xFF}, and 65536 gives
    /// {0, 0}. The short cast after the shift does not change the byte taken by the mask.
    /// </summary>
    public static byte [] OMconvertUShortToBytes (int iIn)
    {
      byte [] hRack = new byte[2];
      
      hRack[1] = (byte) (iIn & 0xFF);
      
      iIn = (short)(iIn >> 8); 
      hRack[0] = (byte)(iIn & 0xFF);
      
      return (hRack);
    }

    public static void OMconvertUShortToBytes (byte [] ayRack, int iOffSet, int iIn)
    {
      ayRack [iOffSet + 1] = (byte) (iIn & 0xFF);
      
      iIn = (short)(iIn >> 8); 
      ayRack [iOffSet] = (byte)(iIn & 0xFF);
    }


    /// <summary>
    /// Reads from offset 0; the overload below does the bounds check and the decoding.
    /// </summary>
    public static int OMconvertBytesToInt (byte [] ayIn)
    {
      return OMconvertBytesToInt (ayIn, 0);
    }

    public static long OMconvertBytesToUInt (byte [] ayIn)
    {
      return OMconvertBytesToUInt (ayIn, 0);
    }


    /// <summary>
    /// Big-endian decode of four bytes into a non-negative long from 0 to 4294967295. Since C#
    /// bytes are already 0 to 255, the "+ 256) % 256" leaves each value unchanged. Example: {0xFF,
    /// 0xFF, 0xFF, 0xFF} gives 4294967295. Fewer than 4 bytes from iOffset raises error 6.
    /// </summary>
    public static long OMconvertBytesToUInt (byte [] ayIn, int iOffset)
    {
      long lReturn = 0;

      if (ayIn.Length < 4 + iOffset)
      {
        throw OMErrors.OMcreate (6, null, "OMconvertBytesToUInt");
      }

      // The cast to long comes before the shift, so a top byte of 0x80 or more does not turn the
      // result negative.
      lReturn += (long) (((ayIn [0 + iOffset]) + 256) % 256) << 24;
      lReturn += (long) (((ayIn [1 + iOffset]) + 256) % 256) << 16;
      lReturn += (long) (((ayIn [2 + iOffset]) + 256) % 256) << 8;
      lReturn += ((ayIn [3 + iOffset]) + 256) % 256;

      return lReturn;
    }

    /// <summary>
    /// Same layout decoded in int arithmetic, so the top byte lands in the sign bit. Example:
    /// {0xFF, 0xFF, 0xFF, 0xFF} gives -1 and {0x80, 0, 0, 0} gives int.MinValue; this inverts
    /// OMconvertIntToBytes.
    /// </summary>
    public static int OMconvertBytesToInt (byte [] ayIn, int iOffset)
    {
      int iReturn = 0;
      
      if (ayIn.Length < 4 + iOffset)
      {
        throw OMErrors.OMcreate (6, null, "OMconvertBytesToInt");
      }

      iReturn += ((ayIn [0 + iOffset]) + 256) % 256 << 24;
      iReturn += ((ayIn [1 + iOffset]) + 256) % 256 << 16;
      iReturn += ((ayIn [2 + iOffset]) + 256) % 256 << 8;

      iReturn += ((ayIn [3 + iOffset]) + 256) % 256;

      return iReturn;
    }

    public static short OMconvertBytesToShort (byte [] ayIn)
    {
      return OMconvertBytesToShort (ayIn, 0);
    }

    public static int OMconvertBytesToUShort (byte [] ayIn)
    {
      return OMconvertBytesToUShort (ayIn, 0);
    }

    /// <summary>
    /// Example: {0xFF, 0xFE} gives (short)0xFF00 = -256, then adding 254 gives -2, which inverts
    /// OMconvertShortToBytes(-2).
    /// </summary>
    public static short OMconvertBytesToShort (byte [] ayIn, int iOffset)
    {
      short hReturn = 0;
      
      if (ayIn.Length < 2)
      {
        throw OMErrors.OMcreate (6, null, "OMconvertBytesToShort");
      }

      hReturn += (short) ((((ayIn [0 + iOffset]) + 256) % 256) << 8);
      hReturn += (short) (((ayIn [1 + iOffset]) + 256) % 256);
      
      return hReturn;
    }

    /// <summary>
    /// Unsigned counterpart: {0xFF, 0xFE} gives 65534. OMverifyAuthRequest uses it to read the name
    /// length at offset 2.
    /// </summary>
    public static int OMconvertBytesToUShort (byte [] ayIn, int iOffset)
    {
      int iReturn = 0;
      
      if (ayIn.Length < 2 + iOffset)
      {
        throw OMErrors.OMcreate (6, null, "OMconvertBytesToUShort");
      }

      iReturn += ((ayIn [0 + iOffset]) + 256) % 256 << 8;
      iReturn += ((ayIn [1 + iOffset]) + 256) % 256;
      
      return iReturn;
    }


    /// <summary>
    /// Field ids must lie from 0 to 65535, otherwise error 6 is raised. Id 0 and ids 32000 to 32767
    /// count as reserved: 0 and 32000 give true, 31999 and 40000 give false, and 70000 throws.
    /// </summary>
    public static bool OMisReservedField (int iField)
    {
      if (iField < 0 || (iField > 65535))
      {
        throw OMErrors.OMcreate (6, null, "OMisReservedField");
      }
      
      if (iField == 0)
      {
        return true;
      }
      
      if (iField >= 32000 && iField <= 32767)
      {
        return true;
      }

      return false;
    }


    /// <summary>
    /// Milliseconds, the same unit the static constructor uses; zero is accepted, and only negative
    /// values are rejected.
    /// </summary>
    public static void OMsetSynchTimeOut (long lTimeOut)
    {
      if (lTimeOut < 0)
      {
        throw OMErrors.OMcreate (6, "OMMisc", "OMsetSynchTimeOut");
      }
      
      PRI_lSynchTimeOut = lTimeOut;
    }


    /// <summary>
    /// Adds fields describing this process and the given device to a caller's NM: names, category,
    /// domain, host, the first IPv4 address, and the verse start time as whole seconds since
    /// 1970-01-01. The related-device, category and aka fields are added only when non-null. Each
    /// registered component then adds a 31808/31809 pair in registration order.
    /// </summary>
    public static void OMaddNodeInfo (OMNEVerse oVerse, string sDevice, OMNM oNm)
    {
      OMDeviceInfo oDeviceInfo;

      DateTime oStart = new DateTime (1970, 1, 1, 0, 0, 0);
      int iSecs;
      DateTime oDate;

      oDate = oVerse.OMgetStartTime ();
      // The start time is converted to UTC before 1970-01-01 00:00 is subtracted, so a start of
      // one day after that instant gives 86400; the fractional part is dropped by the int cast.
      iSecs = (int) (oDate.ToUniversalTime().Subtract (oStart)).TotalSeconds;      

      //could raise OMException
      oDeviceInfo = oVerse.OMgetDeviceInState (sDevice, OMDeviceInfo.ANY, 6, false);
      
      oNm.OMaddData (30003, oVerse.OMgetUniqueName ());
      oNm.OMaddData (10123, OMgetProcCategory ());
      oNm.OMaddData (10045, OMgetEnv ("MML_DOMAIN_NAME"));
      oNm.OMaddData (25008, OMgetHostName ());
      oNm.OMaddData (20014, OMgetHostAddress ());
      oNm.OMaddData (30006, oVerse.OMgetAdminName ());
      oNm.OMaddData (OMFieldIds.MNM_DEVICE_NAME, sDevice);

      if (oDeviceInfo.OMgetRelatedDevice() != null)
      {
        oNm.OMaddData (OMFieldIds.MNM_DEVICE_RELATED_NAME, oDeviceInfo.OMgetRelatedDevice());
      }

      if (oDeviceInfo.OMgetCategory() != null)
      {
        oNm.OMaddData (OMFieldIds.MNM_DEVICE_CATEGORY, oDeviceInfo.OMgetCategory());

      }

      if (oDeviceInfo.OMgetAka () != null)
      {
        oNm.OMaddData (OMFieldIds.MNM_DEVICE_AKA, oDeviceInfo.OMgetAka());
      }

      oNm.OMaddData (31204, 
                     iSecs.ToString());

      // The loop indexes both lists with the same counter, relying on OMappendVersion keeping them
      // the same length and aligned.
      for (int iInd = 0; iInd < PRI_sVersionList.Count; iInd++)
      {
        oNm.OMaddData (31808, (string) PRI_sComponentList [iInd]);
        oNm.OMaddData (31809, (string) PRI_sVersionList [iInd]);
      }
    }



    //could raise OMException
    public static OMMessage OMcreateDeviceInfoRequest (OMNEVerse oVerse, string sDevice)
    {
      // Builds one message by appending four NMs in order, each naming its command in field 0:
      // set_device_aka, set_device_category, set_device_capability, and set_io_device_remote_info.
      // The last one carries this process's identity and both ends of the device's stream.
      // Argument errors are checked before anything is built.
      OMIODeviceInfo oDeviceInfo;
      OMAddress
        oLocalAddr,
        oPeerAddr;
      
      OMNM
        oNm = null;
      
      OMMessage
        oMsg = null;

      string
        sAka = null;

      DateTime oStart = new DateTime (1970, 1, 1, 0, 0, 0);
      int iSecs;
      DateTime oDate;
      
      
      if (oVerse == null || sDevice == null || sDevice.Length == 0)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMcreateDeviceInfoRequest");
      }

      //could raise OMException
      oDeviceInfo = (OMIODeviceInfo) oVerse.OMgetDeviceInState (sDevice, OMDeviceInfo.ANY, OMDeviceInfo.IO, false);

      // The device must exist in the verse; if the lookup returns null, error 6 is raised.
      if (oDeviceInfo == null)
      {
        throw OMErrors.OMcreate (6, "OMMisc", "OMcreateDeviceInfoRequest");
      }
      
      oDate = oVerse.OMgetStartTime (); 
      iSecs = (int) (oDate.ToUniversalTime().Subtract (oStart)).TotalSeconds;      
      
      oLocalAddr = oDeviceInfo.OMgetStreamMeters().OMgetLocalAddress();
      oPeerAddr = oDeviceInfo.OMgetStreamMeters().OMgetPeerAddress();

      // Both stream ends are needed for the address and port fields below, otherwise error 7 is
      // raised.
      if (oLocalAddr == null || oPeerAddr == null)
      {
        throw OMErrors.OMcreate (7, "OMMisc", "OMcreateDeviceInfoRequest");
      }
      
      //we are about to send out device info.
      //the structure is adminname@domain.
      sAka = oVerse.OMgetAdminName () + "@" + OMgetEnv ("MML_DOMAIN_NAME");

      oNm = new OMNM ();

      oNm.OMaddData (0, "set_device_aka");
      oNm.OMaddData (OMFieldIds.MNM_DEVICE_AKA, sAka);
      
      // The first NM becomes the message; each later NM is appended to it, so the receiver sees
      // the commands in this order.
      oMsg = oNm.OMwriteMsg ();
      
      oNm = new OMNM ();

      oNm.OMaddData (0, "set_device_category");
      oNm.OMaddData (OMFieldIds.MNM_DEVICE_CATEGORY, OMgetProcCategory ());
      
      oMsg.OMappendMsg (oNm.OMwriteMsg ());

      oNm = new OMNM ();

      oNm.OMaddData (0, "set_device_capability");
      // The same field id is added twice, giving two values of one field in a single NM.
      oNm.OMaddData (32733, "packing");
      oNm.OMaddData (32733, "flow control");
     
      oMsg.OMappendMsg (oNm.OMwriteMsg ());

      oNm = new OMNM ();

      oNm.OMaddData (0, "set_io_device_remote_info");

      oNm.OMaddData (30100, oVerse.OMgetUniqueName ());
      oNm.OMaddData (30103, OMgetProcName ());
      oNm.OMaddData (30110, sDevice);
      oNm.OMaddData (30101, OMgetHostName ());
      oNm.OMaddData (30102, OMgetHostAddress ());
      // Uses the live process id rather than PRI_sProcId, so OMsetProcId does not change this
      // field.
      oNm.OMaddData (30108, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
      oNm.OMaddData (30109, iSecs.ToString ());
      oNm.OMaddData (30104, oLocalAddr.OMgetAddress ());
      oNm.OMaddData (30105, oPeerAddr.OMgetAddress ());
      oNm.OMaddData (30106, oLocalAddr.OMgetPort ().ToString ());
      oNm.OMaddData (30107, oPeerAddr.OMgetPort ().ToString ());
      
      oMsg.OMappendMsg (oNm.OMwriteMsg ());
      
      return oMsg;
    }


    /// <summary>
    /// A single NM whose only content is the command "destroy_device" in field 0.
    /// </summary>
    public static OMMessage OMcreateDestroyRequest ()
    {
      OMNM oNm;

      oNm = new OMNM ();
      
      oNm.OMaddData (0, "destroy_device");
      
      return oNm.OMwriteMsg ();
    }
    
    public static long OMgetSynchTimeOut ()
    {
      return PRI_lSynchTimeOut;
    }


    public static string OMgetProcName ()
    {
      return PRI_sProcName;
    }
    
    public static string OMgetProcCategory ()
    {
      return PRI_sCategory;
    }
    
    public static string OMgetUserName ()
    {
      return PRI_sUserName;
    }

    public static string OMgetProcId ()
    {
      return PRI_sProcId;
    }


    /// <summary>
    /// Returns a snapshot copy taken under the lock; threads added or removed afterwards do not
    /// appear in it.
    /// </summary>
    public static IList OMgetProcGroup ()
    {
      IList v;
      lock (PRI_oLockObj)
      {
        v = new ArrayList (PRI_oProcGroup);
      }
      return v;
    }
    
    /// <summary>
    /// Lists every interface whose physical address text is exactly 12 characters, formatted by
    /// convertMac as colon-separated upper-case pairs. Other lengths, including the empty string,
    /// are skipped. Any exception in the scan becomes OM_NET_ERROR.
    /// </summary>
    public static IList OMgetMacAddrList ()
    {
      IList oList = new ArrayList ();
      
      try
      {
        NetworkInterface [] oInterfaces = NetworkInterface.GetAllNetworkInterfaces ();
        int i;
        
        for (i = 0; i < oInterfaces.Length; i++)
	{
          oInterfaces[i].GetIPProperties ();
          PhysicalAddress oMacAddr = oInterfaces[i].GetPhysicalAddress ();
          
          if (oMacAddr == null)
	  {
            continue;
	  }
          
	  {
	    string sMac;
	    sMac = oMacAddr.ToString ();
	    
	    if (sMac != null && sMac.Length == 12)
	    {
	      oList.Add (convertMac (sMac));
	    }
	  }
	}
      }
      
      catch (Exception e)
      {
	throw OMErrors.OMcreate (OMErrors.OM_NET_ERROR, "OMMisc", "OMgetMacAddrList");
      }
      return oList;
    }


    public static string OMgetMacAddress (string sMachine)
    {
      if (sMachine == null || sMachine.Length == 0)
      {
	throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMgetMacAddress");
      }

      NetworkInterface [] oInterfaces;
      IPInterfaceProperties oProperties;
      UnicastIPAddressInformationCollection oColl;
      PhysicalAddress oMacAddr;
      int i;
      string sAddr;
      
      try
      {
	oInterfaces = NetworkInterface.GetAllNetworkInterfaces ();
	
	//match IP address with machine, then
	//return the MAC address of the interface.
	
	for (i = 0; i < oInterfaces.Length; i++)
	{
	  oProperties = oInterfaces[i].GetIPProperties ();
	  oMacAddr = oInterfaces[i].GetPhysicalAddress ();
	  oColl = oProperties.UnicastAddresses;
	  
	  foreach (UnicastIPAddressInformation oInfo in oColl)
	  {
	    if ((oInfo.Address.ToString ()).CompareTo (sMachine) == 0)
	    {
	      sAddr = convertMac (oMacAddr.ToString ());
	      return sAddr;
	    }
	  }
	}
      }
    catch (Exception e)
      {
	throw OMErrors.OMcreate (OMErrors.OM_NET_ERROR, "OMMisc", "OMgetMacAddress");
      }
    
      return null;
    }


    /// <summary>
    /// Example: "001a2b3c4d5e" becomes "00:1A:2B:3C:4D:5E". Strings that are not 12 characters long
    /// are returned unchanged.
    /// </summary>
    private static string convertMac (string sMac)
    {
      int iLen = sMac.Length;
      char [] aChars;

      if (iLen != 12)
      {
	return sMac;
      }

      aChars = sMac.ToUpper().ToCharArray();
	
      return new string (aChars, 0, 2)
                + ":"
                + new string (aChars, 2, 2)
                + ":"
                + new string (aChars, 4, 2)
                + ":"
                + new string (aChars, 6, 2)
                + ":"
                + new string (aChars, 8, 2)
                + ":"
                + new string (aChars, 10, 2);
    }


    /// <summary>
    /// One line per component, in registration order, with the name right-aligned to 24 columns.
    /// Example: "core" gets 20 spaces, giving "core : 1.2" on a newline-terminated line. Longer
    /// names are not cut, and with no components the result is empty.
    /// </summary>
    public static string OMgetVersion ()
    {
      System.Text.StringBuilder oTxt = new System.Text.StringBuilder();
      
      int iPad = 24;
      string sName;

      for (int iInd = 0; iInd < PRI_sComponentList.Count; iInd++)
      {
        sName = (string) PRI_sComponentList [iInd];
        
        if (sName.Length < iPad)
        {
          for (int iIndx = 0; iIndx < (iPad - sName.Length); iIndx++)
          {
            oTxt.Append (" ");
          }
        }
        
        oTxt.Append (sName);
        oTxt.Append (" : ");
        oTxt.Append ((string) PRI_sVersionList [iInd]);
        oTxt.Append ("\n");
      }
      
      return oTxt.ToString();
    }


    /// <summary>
    /// Both values must be non-empty. If the component is already listed, its version is replaced
    /// at the same index; otherwise both lists grow by one, keeping PRI_sComponentList and
    /// PRI_sVersionList aligned index for index.
    /// </summary>
    public static void OMappendVersion (string sComponent, string sVersion)
    {
      if (sComponent == null ||
	  sComponent.Length == 0 ||
	  sVersion == null ||
	  sVersion.Length == 0)
      {
	throw OMErrors.OMcreate (6, null, "OMappendVersion");
      }
      
      for (int i = 0; i < PRI_sComponentList.Count; i++)
      {
	if ((((string) PRI_sComponentList[i]).CompareTo (sComponent)) == 0)
	{
	  // Removing and then inserting at i replaces the version in place, so no other index shifts.
	  PRI_sVersionList.RemoveAt (i);
	  PRI_sVersionList.Insert (i, sVersion);
	  return;
	}
      }
    
      //we didn't find any match.
      PRI_sComponentList.Add (sComponent);
      PRI_sVersionList.Add (sVersion);
    }


    /// <summary>
    /// Formats oDate according to iFmt. The plain formats use the date as given, while the _GMT
    /// formats call ToUniversalTime first, which treats an Unspecified kind as local time. An iFmt
    /// that matches no case returns the empty string.
    /// </summary>
    public static string OMgetFmtTime (DateTime oDate, int iFmt)
    {
      DateTime oUniversalDate;
      
      System.Text.StringBuilder
        oTime = new System.Text.StringBuilder ();
      
      System.Globalization.GregorianCalendar
        oCal = null;
      
      String
        sDay = null,
        sDayOfMonth = null,
        sMon = null,
        sHour = null,
        sMin = null,
        sSec = null;
      
      int iVal = 0;

      switch (iFmt)
      {
        // Gives CCYY-MM-DD, with month and day padded to two digits; the year is written as-is, so
        // month 3, day 7 gives "Y-03-07" for year Y.
        case OMTags.FMT_TIME_CCYYMMDD_DISPLAY:
          iVal = oDate.Year;
          oTime.Append (iVal);
          oTime.Append ("-");

          iVal = (oDate.Month);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }

          oTime.Append (iVal);
          oTime.Append ("-");

          iVal = oDate.Day;
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          break;
          
        // Same fields as above with no separators, for example "Y0307".
        case OMTags.FMT_TIME_CCYYMMDD:
          iVal = oDate.Year;
          oTime.Append (iVal);
          
          iVal = (oDate.Month);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          iVal = oDate.Day;
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          break;

          // 24-hour HH:MM:SS with each part padded to two digits, for example 9:05:03 gives
          // "09:05:03"; the HHMMSS case below omits the colons.
          case OMTags.FMT_TIME_HHMMSS_DISPLAY:
          iVal = (oDate.Hour);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          oTime.Append (":");
          
          iVal = (oDate.Minute);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          oTime.Append (":");
          
          iVal = (oDate.Second);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          break;
          
      case OMTags.FMT_TIME_HHMMSS:
          iVal = (oDate.Hour);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);

          iVal = (oDate.Minute);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);

          iVal = (oDate.Second);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);

          break;

        // Converts to UTC first, so near midnight the date can differ from the local-date format.
        case OMTags.FMT_TIME_CCYYMMDD_GMT:
          
          oUniversalDate = oDate.ToUniversalTime ();
          
          iVal = oUniversalDate.Year;
          oTime.Append (iVal);
          
          iVal = (oUniversalDate.Month);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          iVal = oUniversalDate.Day;
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);
          
          break;
          
        case OMTags.FMT_TIME_HHMMSS_GMT:
          oUniversalDate = oDate.ToUniversalTime ();
          
          iVal = (oUniversalDate.Hour);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);

          iVal = (oUniversalDate.Minute);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);

          iVal = (oUniversalDate.Second);
          
          if (iVal < 10)
          {
            oTime.Append ("0");
          }
          
          oTime.Append (iVal);

          break;

          // Whole seconds since 1970-01-01, as ticks divided by 10,000,000 with the fraction
          // dropped. The epoch value has no time-zone kind, so the subtraction compares raw ticks
          // against a UTC time.
          case OMTags.FMT_TIME_SECONDS_SINCE_BOE:
          {
            //compute delta between 1.1.1970 and date
            System.DateTime
              oUnixBegin;

            string
              sTemp;

            oUnixBegin = new System.DateTime (1970, 1, 1, 0, 0, 0);
            decimal oDelta = oDate.ToUniversalTime ().Subtract (oUnixBegin).Ticks / 10000000;

            sTemp = System.Convert.ToString (oDelta);
            oTime.Append (sTemp);
          }
          break;
          
        // Gives "Ddd Mon DD HH:MM:SS YYYY", for example "Sun Jan 04 09:05:03 Y". DayOfWeek numbers
        // Sunday as 0 through Saturday as 6, which the cases below follow; setting CalendarType
        // leaves these numbers unchanged.
        case OMTags.FMT_TIME_FULL_DATE:
          oCal = new System.Globalization.GregorianCalendar ();
          oCal.CalendarType = System.Globalization.GregorianCalendarTypes.USEnglish;

          switch ((int) oCal.GetDayOfWeek (oDate))
          {
            case 1:
              sDay = "Mon";
              break;
            case 2:
              sDay = "Tue";
              break;
            case 3:
              sDay = "Wed";
              break;
            case 4:
              sDay = "Thu";
              break;
            case 5:
              sDay = "Fri";
              break;
            case 6:
              sDay = "Sat";
              break;
            case 0:
              sDay = "Sun";
              break;
          }
          
          switch (oCal.GetMonth (oDate))
          {
            case 1:
              sMon = "Jan";
              break;
            case 2:
              sMon = "Feb";
              break;
            case 3:
              sMon = "Mar";
              break;
            case 4:
              sMon = "Apr";
              break;
            case 5:
              sMon = "May";
              break;  
            case 6:
              sMon = "Jun";
              break;
            case 7:
              sMon = "Jul"; 
              break;
            case 8:
              sMon = "Aug"; 
              break;
            case 9:
              sMon = "Sep";
              break;
            case 10:
              sMon = "Oct";
              break;
            case 11:
              sMon = "Nov"; 
              break;
            case 12:
              sMon = "Dec"; 
              break;
          }

          // Day, hour, minute and second are padded to two digits each; the year is appended
          // unpadded at the end.
          sDayOfMonth = System.Convert.ToString (oCal.GetDayOfMonth (oDate));
          
          //pad with initial 0
          if (sDayOfMonth.Length == 1)
          {
            sDayOfMonth = "0" + sDayOfMonth;
          }
          
          sHour = System.Convert.ToString (oCal.GetHour (oDate));
          
          //pad with initial 0
          if (sHour.Length == 1)
          {
            sHour = "0" + sHour;
          }

          sMin = System.Convert.ToString (oCal.GetMinute (oDate));
          
          //pad with initial 0
          if (sMin.Length == 1)
          {
            sMin = "0" + sMin;
          }

          sSec = System.Convert.ToString (oCal.GetSecond (oDate));
          
          //pad with initial 0
          if (sSec.Length == 1)
          {
            sSec = "0" + sSec;
          }

          oTime.Append (sDay + " " +
                        sMon + " " + 
                        sDayOfMonth + " " + 
                        sHour + ":" + sMin + ":" + sSec + " " + 
                        oCal.GetYear (oDate));
          break;
          
        // Same layout as the full-date case, computed from the UTC conversion of oDate.
        case OMTags.FMT_TIME_FULL_DATE_GMT:
          oUniversalDate = oDate.ToUniversalTime ();
          oCal = new System.Globalization.GregorianCalendar ();
          oCal.CalendarType = System.Globalization.GregorianCalendarTypes.USEnglish;

          switch ((int) oCal.GetDayOfWeek (oUniversalDate))
          {
            case 1:
              sDay = "Mon";
              break;
            case 2:
              sDay = "Tue";
              break;
            case 3:
              sDay = "Wed";
              break;
            case 4:
              sDay = "Thu";
              break;
            case 5:
              sDay = "Fri";
              break;
            case 6:
              sDay = "Sat";
              break;
            case 0:
              sDay = "Sun";
              break;
          }
          
          switch (oCal.GetMonth (oUniversalDate))
          {
            case 1:
              sMon = "Jan";
              break;
            case 2:
              sMon = "Feb";
              break;
            case 3:
              sMon = "Mar";
              break;
            case 4:
              sMon = "Apr";
              break;
            case 5:
              sMon = "May";
              break;  
            case 6:
              sMon = "Jun";
              break;
            case 7:
              sMon = "Jul"; 
              break;
            case 8:
              sMon = "Aug"; 
              break;
            case 9:
              sMon = "Sep";
              break;
            case 10:
              sMon = "Oct";
              break;
            case 11:
              sMon = "Nov"; 
              break;
            case 12:
              sMon = "Dec"; 
              break;
          }

          sDayOfMonth = System.Convert.ToString (oCal.GetDayOfMonth (oUniversalDate));
          
          //pad with initial 0
          if (sDayOfMonth.Length == 1)
          {
            sDayOfMonth = "0" + sDayOfMonth;
          }
          
          sHour = System.Convert.ToString (oCal.GetHour (oUniversalDate));
          
          //pad with initial 0
          if (sHour.Length == 1)
          {
            sHour = "0" + sHour;
          }

          sMin = System.Convert.ToString (oCal.GetMinute (oUniversalDate));
          
          //pad with initial 0
          if (sMin.Length == 1)
          {
            sMin = "0" + sMin;
          }

          sSec = System.Convert.ToString (oCal.GetSecond (oUniversalDate));
          
          //pad with initial 0
          if (sSec.Length == 1)
          {
            sSec = "0" + sSec;
          }

          oTime.Append (sDay + " " +
                        sMon + " " + 
                        sDayOfMonth + " " + 
                        sHour + ":" + sMin + ":" + sSec + " " + 
                        oCal.GetYear (oUniversalDate));
          break;
      }
      
      return oTime.ToString ();
    }

    /// <summary>
    /// Replaces the name taken from the command line; OMinitRemote also calls this for an
    /// application_name entry.
    /// </summary>
    public static void OMsetProcName (string sProcName)
    {
      if (sProcName == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMsetProcName");
      }

      PRI_sProcName = sProcName;
    }

    public static void OMsetProcCategory (string sCategory)
    {
      if (sCategory == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMsetProcCategory");
      }
      
      PRI_sCategory = sCategory;
    }

    /** 
     * The user name is set to the USER environment variable by default.
     * Calling this function would cause that to be overriden.
     **/
    //could raise OMException.
    public static void OMsetUserName (string sUserName)
    {
      if (sUserName == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMsetUserName");
      }

      PRI_sUserName = sUserName;
    }


    /// <summary>
    /// Changes only what OMgetProcId returns; OMcreateDeviceInfoRequest still reads the live
    /// process id.
    /// </summary>
    public static void OMsetProcId (string sProcId)
    {
      if (sProcId == null)
      {
        throw OMErrors.OMcreate (7, "OMMisc", "OMsetProcId");
      }

      PRI_sProcId = sProcId;
    }

    /// <summary>
    /// Stores the caller's list itself, not a copy, so the caller still shares it after this call.
    /// </summary>
    public static void OMsetProcGroup (ArrayList oProcGroup)
    {
      if (oProcGroup == null)
      {
	throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMsetProcGroup");
      }
      
      lock (PRI_oLockObj)
      {
	PRI_oProcGroup = oProcGroup;
      }
    }

    /// <summary>
    /// Duplicates are allowed, and ArrayList.Remove below drops only the first matching entry and
    /// does nothing when the thread is absent.
    /// </summary>
    public static void OMaddToProcGroup (Thread oThread)
    {
      lock (PRI_oLockObj)
      {
        PRI_oProcGroup.Add (oThread);
      }
    }

    public static void OMremoveFromProcGroup (Thread oThread)
    {
      lock (PRI_oLockObj)
      {
        PRI_oProcGroup.Remove (oThread);
      }
    }

    //could raise OMException
    public static void OMsetEnv (string sEnvName, string sEnvValue)
    {
      // Changes only the in-memory map, not the real process environment. The map is loaded first
      // so the later copy of the process environment cannot clash with this key, and an existing
      // value is replaced. Passing PRI_sUnsetEnvVal makes OMgetEnv return null for the name.
      if (sEnvName == null || sEnvValue == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMsetEnv");
      }

      lock (PRI_oEnvMap)
      {
        if (! PRI_bEnvLoaded)
        {
          loadEnv ();
        }
        
        if (PRI_oEnvMap.Contains (sEnvName))
        {
          PRI_oEnvMap.Remove (sEnvName);
        }
        
        PRI_oEnvMap.Add (sEnvName, sEnvValue);
      }
    }

    /// <summary>
    /// Removes the name from the in-memory map. A name that is absent, or stored with a null value,
    /// raises error 7 instead of being ignored.
    /// </summary>
    public static void OMunsetEnv (string sEnvName)
    {
      if (sEnvName == null)
      {
	throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMunsetEnv");
      }

      lock (PRI_oEnvMap)
      {
        if (! PRI_bEnvLoaded)
        {
          loadEnv ();
        }
        
	if (PRI_oEnvMap [sEnvName] != null)
	{
	  PRI_oEnvMap.Remove (sEnvName);
	}
	else
	{
	  throw OMErrors.OMcreate (7, "OMMisc", "OMunsetEnv");
	}
      }
    }


    /// <summary>
    /// Reads from the in-memory map, loading it on first use. Returns null both for a missing name
    /// and for one stored with the PRI_sUnsetEnvVal sentinel. Lookups are case-sensitive.
    /// </summary>
    public static string OMgetEnv (string sEnvName)
    {
      string
        sEnvVal = null,
        sEnvValue = null;
      
      if (sEnvName == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMgetEnv");
      }
      
      lock (PRI_oEnvMap)
      {
        if (! PRI_bEnvLoaded)
        {
          loadEnv ();
        }
        
        try
        {
          // The Hashtable indexer yields null for a missing key rather than throwing.
          sEnvVal = (string) PRI_oEnvMap [sEnvName];
          
          if (sEnvVal != null && sEnvVal.CompareTo (PRI_sUnsetEnvVal) == 0)
          {
            sEnvValue = null;
          }
          else
          {
            sEnvValue = sEnvVal;
          }
        }
        catch (System.Security.SecurityException sEx)
        {
          throw OMErrors.OMcreate (OMErrors.OM_PRIVILEGE_ERROR, "OMMisc", "OMgetEnv");
        }
        catch (System.ArgumentException aEx)
        {
          throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMgetEnv");
        }
      }

      return sEnvValue;
    }

    /// <summary>
    /// Wraps Dns.GetHostName, tracing before and after the call when MML_TRACE_HOSTNAME is exactly
    /// "yes".
    /// </summary>
    public static string OMgetHostName ()
    {
      string hostName = null;

      if (OMisEnvYes ("MML_TRACE_HOSTNAME"))
      {
        OMtrace ("DNS GetHostName -> ");
      }
      //could raise SocketException or SecurityException
      hostName = Dns.GetHostName ();
      
      if (OMisEnvYes ("MML_TRACE_HOSTNAME"))
      {
        OMtrace ("DNS GetHostName <- " + hostName);
      }

      return hostName;
    }

    /// <summary>
    /// Resolves the host name on every call, refreshing PRI_oHostEntry, and returns the first IPv4
    /// address in the entry's order, or null if only other families are listed.
    /// </summary>
    public static string OMgetHostAddress ()
    {
      PRI_oHostEntry = OMgetHostEntry (OMgetHostName ());
      
      for (int Counter = 0; Counter < PRI_oHostEntry.AddressList.Length; Counter ++)
      {
	if (PRI_oHostEntry.AddressList[Counter].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
	{
	  return PRI_oHostEntry.AddressList[Counter].ToString (); 
	}
      }

      return null;
    }

    /// <summary>
    /// Does nothing while no logger is set; any exception from the logger is swallowed, so logging
    /// never throws into the caller.
    /// </summary>
    public static void OMlog (string sLogMessage)
    {
      if (PRI_oLogger != null)
      {
	try
	{
	  PRI_oLogger.OMlog (sLogMessage);
	}
	catch (Exception e)
	{
	}
      }
    }

    /// <summary>
    /// The logger reference is cleared even if closing it raised an OMException.
    /// </summary>
    public static void OMcloseLog ()
    {
      if (PRI_oLogger != null)
      {
        try
        {
          PRI_oLogger.OMclose ();
        }
        catch (OMException e)
        {}
      }
      
      PRI_oLogger = null;
    }

    //could raise OMException
    public static void OMlogNet (OMNM oLogNM)
    {
      // Forwards the NM only while a logger is set; an OMException from the logger is discarded.
      if (PRI_oLogger != null)
      {
        try
        {
          PRI_oLogger.OMlogNet (oLogNM);
        }
        catch (OMException e)
        {}
      }
    }


    public static void OMsetLogger (OMLogger oLogger)
    {
      PRI_oLogger = oLogger;
    }
    
    public static OMLogger OMgetLogger ()
    {
      return PRI_oLogger;
    }
    
    //could raise OMException
    public static OMMessage OMcreateAuthRequest (string sAuthName)
    {
      // Layout: the two AUTH_REQUEST bytes, then the name length as a big-endian unsigned short,
      // then the name with each char cast to a byte, keeping its low 8 bits. Example: the name
      // "abc" gives 7 bytes: marker, marker, 0x00, 0x03, 'a', 'b', 'c'. The name comes from the
      // resolved address, not directly from sAuthName.
      OMAddress oAddr = OMResolver.OMresolveAddrType (sAuthName);
      byte [] ayData;
      byte [] ayLen;
      int iInd;
      string sName = oAddr.OMgetName ();

      ayLen = OMconvertUShortToBytes (sName.Length);
      ayData = new byte [4 + sName.Length];

      ayData [0] = OMTags.AUTH_REQUEST [0];
      ayData [1] = OMTags.AUTH_REQUEST [1];
      ayData [2] = ayLen [0];
      ayData [3] = ayLen [1];

      for (iInd = 0; iInd < sName.Length; iInd++)
      {
        ayData [4 + iInd] = (byte) sName [iInd];
      }

      return new OMMessage (ayData);
    }

    //could raise OMException
    public static bool OMverifyAuthResponse (OMMessage oMsg)
    {
      // Returns true only for a message exactly 2 bytes long that equals AUTH_REPLY_YES; a NO
      // reply and any other content both give false.
      if (oMsg == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_OBJECT_OP_ERROR, "OMMisc", "OMverifyAuthResponse");
      }

      byte [] ayData = oMsg.OMgetData ();

      if (oMsg.OMgetMsgLen () == 2 &&
          ayData [0] == OMTags.AUTH_REPLY_YES [0] &&
          ayData [1] == OMTags.AUTH_REPLY_YES [1])
      {
        return true;
      }

      return false;
    }

    //could raise OMException
    public static bool OMverifyAuthRequest (OMMessage oMsg, string [] asAuthNames)
    {
      // After checking the two marker bytes, reads the name length at offset 2 and decodes the
      // name from offset 4 as UTF-8, doing so only for candidates of that same length. Example:
      // with candidates {"x", "abc"} and the request built above, "x" is skipped on length and
      // "abc" matches, giving true.
      if (oMsg == null)
      {
        throw OMErrors.OMcreate (OMErrors.OM_OBJECT_OP_ERROR, "OMMisc", "OMverifyAuthRequest");
      }

      byte [] ayData = oMsg.OMgetData ();

      if (ayData [0] != OMTags.AUTH_REQUEST [0] || ayData [1] != OMTags.AUTH_REQUEST [1])
      {
        return false;
      }

      string sName;
      int iLen = OMconvertBytesToUShort (ayData, 2);

      for (int iInd = 0; iInd < asAuthNames.Length; iInd++)
      {
        if (iLen == asAuthNames [iInd].Length)
        {
          sName = OMtoString (ayData, 4, iLen);

          if (sName.CompareTo (asAuthNames [iInd]) == 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    public static OMMessage OMcreateAuthResponse (bool bVerified)
    {
      // The reply is always exactly two bytes, the form OMverifyAuthResponse checks for.
      byte [] ayData = new byte [2];

      if (bVerified)
      {
        ayData [0] = OMTags.AUTH_REPLY_YES [0];
        ayData [1] = OMTags.AUTH_REPLY_YES [1];
      }
      else
      {
        ayData [0] = OMTags.AUTH_REPLY_NO [0];
        ayData [1] = OMTags.AUTH_REPLY_NO [1];
      }

      return new OMMessage (ayData);
    }

    public static void OMaddToHostsBlackList (string sHost)
    {
      // Adds at most one entry per host: if the host is already listed, its existing entry and add
      // time are kept unchanged.
      lock (PRI_oHostsBlackList)
      {
	//look it up.
	//if you find it, leave it.
	//otherwise add it.
	
	OMBlackHost oBlackHost;
	for (int iInd = 0, iCount = PRI_oHostsBlackList.Count; iInd < iCount; iInd++)
	{
	  oBlackHost = (OMBlackHost) PRI_oHostsBlackList [iInd];
	  
	  if (oBlackHost.OMgetHost().CompareTo (sHost) == 0)
	  {
	    return;
	  }
	}
	
        if (OMisEnvYes ("MML_TRACE_BLACK_LISTING"))
        {
          OMtrace ("adding " + sHost + " to black list");
        }

	PRI_oHostsBlackList.Add (new OMBlackHost (sHost));
      }
    }

    //bPurge = true, when we purge hosts with expired timeouts.
    public static void OMdeleteFromHostsBlackList (string sHost, bool bPurge)
    {
      // Removes the first entry for the host and returns at once, so the cached iCount never goes
      // stale. bPurge only changes the trace wording. Locks in C# are re-entrant, so
      // OMisInHostsBlackList can call this while it already holds the list's lock.
      lock (PRI_oHostsBlackList)
      {
	//look it up.
	//if you find it, remove it.
	
	OMBlackHost oBlackHost;

        for (int iInd = 0, iCount = PRI_oHostsBlackList.Count; iInd < iCount; iInd++)
        {
          oBlackHost = (OMBlackHost) PRI_oHostsBlackList [iInd];
	  
          if (oBlackHost.OMgetHost().CompareTo (sHost) == 0)
          {
            if (OMisEnvYes ("MML_TRACE_BLACK_LISTING"))
            {
              if (bPurge)
              {
                OMtrace ("purging " + sHost + " from black list");
              }
              else
              {
                OMtrace ("deleting " + sHost + " from black list");
              }
            }
            
	    PRI_oHostsBlackList.Remove (oBlackHost);
            return;
          }
        }
      }
    }

    public static bool OMisInHostsBlackList (string sHost)
    {
      // For a listed host, the entry's age is now minus OMgetAddMillis, in milliseconds. While the
      // age is below the timeout the entry's counter is incremented and true is returned;
      // otherwise the entry is purged and false returned. Example with the default 1,800,000 ms:
      // an age of 1,000,000 gives true, and exactly 1,800,000 gives false.
      lock (PRI_oHostsBlackList)
      {
        DateTime oDate;
        long lNowTmsMillis;
        long lBlackListTimeOut;
        long lDelta;

	OMBlackHost oBlackHost;

        for (int iInd = 0, iCount = PRI_oHostsBlackList.Count; iInd < iCount; iInd++)
        {
          oBlackHost = (OMBlackHost) PRI_oHostsBlackList [iInd];
          
          if (oBlackHost.OMgetHost().CompareTo (sHost) == 0)
          {
            oDate = DateTime.Now;
            // DateTime ticks are 100 ns each, so dividing the tick difference by 10,000 gives
            // milliseconds.
            lNowTmsMillis = (oDate.ToUniversalTime ().Ticks - OMTags.CLR_FIME_TICKS) / 10000;
            
            lBlackListTimeOut = getBlackListTimeOut ();
            lDelta = lNowTmsMillis - oBlackHost.OMgetAddMillis ();
            
            if (lDelta < lBlackListTimeOut)
            {
              oBlackHost.OMinc();
              return true;
            }
            
            //otherwise purge entry
            OMdeleteFromHostsBlackList (sHost, true);
            return false;
          }
        }
      }
      
      return false;
    }


    /// <summary>
    /// Read again on every black-list check, so changing MML_BLACK_LIST_TIMEOUT takes effect at
    /// once. The value is in milliseconds; Convert.ToInt32 throws on non-numeric text or values
    /// above int.MaxValue. Negative values fall back to the default, and 0 makes every entry count
    /// as expired.
    /// </summary>
    private static long getBlackListTimeOut ()
    {
      string sTimeOut;
      long lTimeOut;

      //try and get timeout.
      if ((sTimeOut = OMgetEnv ("MML_BLACK_LIST_TIMEOUT")) != null)
      {
        lTimeOut = Convert.ToInt32 (sTimeOut);
        if (lTimeOut < 0)
        {
          lTimeOut = DEF_BLACK_HOST_TIMEOUT;
        }
      }
      else
      {
        lTimeOut = DEF_BLACK_HOST_TIMEOUT;
      }
      
      return lTimeOut;
    }


    public static void OMclearHostsBlackList ()
    {
      //empty the list.
      lock (PRI_oHostsBlackList)
      {
        PRI_oHostsBlackList.Clear ();
      }
    }

    /// <summary>
    /// A snapshot of the list; it holds the same OMBlackHost objects, not copies.
    /// </summary>
    public static IList OMgetHostsBlackList ()
    {
      IList vList;
      
      lock (PRI_oHostsBlackList)
      {
	vList = new ArrayList (PRI_oHostsBlackList);
      }
      
      return vList;
    }
    
    //could raise OMException
    public static void OMpause (long lMillis)
    {
      // TimeSpan counts 10,000 ticks per millisecond, so lMillis = 250 gives 2,500,000 ticks,
      // which is 250 ms. An interrupt ends the wait early and is only logged.
      try
      {
        Thread.Sleep (new System.TimeSpan (10000 * lMillis));
      }
      catch (System.Threading.ThreadInterruptedException tiEx)
      {
        OMlog ("OMMisc InterruptedException : " + tiEx);
      }
    }

    /// <summary>
    /// Pads with leading spaces to iWidth, so "ab" with a width of 5 gives "   ab"; input longer
    /// than iWidth is returned unchanged, not cut.
    /// </summary>
    public static string OMrightAdjust (string sInput, int iWidth)
    {
      if (sInput.Length > iWidth)
      {
        return sInput;
      }

      System.Text.StringBuilder oStr = new System.Text.StringBuilder ();
      
      for (int iGap = iWidth; iGap > sInput.Length; iGap--)
      {
        oStr.Append (" ");
      }
      oStr.Append (sInput);
      return oStr.ToString ();
    }
    
    /// <summary>
    /// Fixed-point text with iRadix decimals, truncated rather than rounded. Example: 3.14159 with
    /// radix 2 gives iPow 100, lCache 314, integer part 3 and remainder 14, which the digit loop
    /// turns into "3.14". A radix of 0 gives the integer part with no decimal point.
    /// </summary>
    public static string OMfmtDbl (double dFreq, int iRadix)
    {
      if (iRadix < 0)
      {
	throw OMErrors.OMcreate (6, "OMMisc", "OMfmtDbl");
      }
      
      System.Text.StringBuilder oStr;
      long
        lCache;
      
      int 
	iPow,
	iCurrInd,
	iNum,
        iAbsNum;
      
      iPow = 1;

      for (iCurrInd = 0; iCurrInd < iRadix; iCurrInd++)
      {
	iPow = 10 * iPow;
      }
      
      oStr = new System.Text.StringBuilder ();
      
      lCache = (long) (dFreq * iPow);
      
      iAbsNum = (int) (lCache % iPow);
      iNum = (int) ((lCache - iAbsNum) / iPow ) ;
      
      oStr.Append (iNum);

      for (iCurrInd = 0; iCurrInd < iRadix; iCurrInd++)
      {
	if (iCurrInd == 0)
	{
	  oStr.Append (".");
	}

	// Each pass divides iPow by 10 and takes the next decimal digit from the remainder; the
	// digit's sign is dropped so that a negative number shows its minus only once, in the integer
	// part.
	iPow = iPow / 10 ;

	iNum = iAbsNum / iPow;
	
	iAbsNum = iAbsNum - iNum * iPow;
	
        if (iNum < 0)
        {
          oStr.Append (Convert.ToInt32 (-iNum));
        }
        else
        {
          oStr.Append (Convert.ToInt32 (iNum));
        }
      }
      
      return oStr.ToString ();
    }

    /// <summary>
    /// Splits a count of seconds into days, hours, minutes and seconds, skipping zero parts and
    /// using singular forms for 1. Example: 90061 gives "1 day, 1 hour, 1 minute, 1 second.". An
    /// input of 0 gives just ".".
    /// </summary>
    public static string OMelapsed (long lSecs)
    {
      System.Text.StringBuilder oStr = new System.Text.StringBuilder ();
      long lDays;
      long lHrs;
      long lMins;
      long lCache;
      int iCount = 0;

      lCache = lSecs;
      
      //days
      lDays = lCache / (24 * 60 * 60);      
      lCache = lCache - lDays * (24 * 60 * 60);

      //hrs
      lHrs = lCache / (60 * 60);
      lCache = lCache - lHrs * (60 * 60);

      //mins
      lMins = lCache / 60;
      lCache = lCache - lMins * 60;
      
      if (lDays == 1)
      {
        oStr.Append (lDays + " day") ;
        iCount ++;
      }
      else if (lDays > 1)
      {
        oStr.Append (lDays + " days") ;
        iCount ++;
      }
      
      if (lHrs > 0)
      {
        if (iCount > 0)
        {
          oStr.Append (", ");
        }

        if (lHrs == 1)
        {
          oStr.Append (lHrs + " hour");
          iCount ++;
        }
        else
        {
          oStr.Append (lHrs + " hours");
          iCount ++;
        }
      }
      
      if (lMins > 0)
      {
        if (iCount > 0)
        {
          oStr.Append (", ");
        }
        
        if (lMins == 1)
        {
          oStr.Append (lMins + " minute");
          iCount ++;
        }
        else
        {
          oStr.Append (lMins + " minutes");
          iCount ++;
        }
      }

      if (lCache > 0)
      {
        if (iCount > 0)
        {
          oStr.Append (", ");
        }
        
        if (lCache == 1)
        {
          oStr.Append (lCache + " second");
          iCount ++;
        }
        else
        {
          oStr.Append (lCache + " seconds");
          iCount ++;
        }
      }

      oStr.Append (".");
      return oStr.ToString ();
    }


    /// <summary>
    /// Encodes with the shared UTF-8 encoding; OMtoString decodes iLen bytes starting at iOffSet
    /// with the same encoding.
    /// </summary>
    public static byte [] OMtoBytes (string sData)
    {
      return PRI_oEncoding.GetBytes (sData);
    }

    public static string OMtoString (byte [] ayData, int iOffSet, int iLen)
    {
      char [] acChars = PRI_oEncoding.GetChars (ayData, iOffSet, iLen);
      
      return new string (acChars);
    }


    /// <summary>
    /// Merges the given entries into PRI_oEnvMap under its lock, replacing existing keys; a null
    /// map is ignored. It does not call loadEnv itself.
    /// </summary>
    public static void OMinitEnv (IDictionary oMap)
    {
      if (oMap == null)
      {
        return;
      }

      IDictionaryEnumerator enumerator;

      lock (PRI_oEnvMap)
      {
        enumerator = oMap.GetEnumerator();
      
        while (enumerator.MoveNext())
        {
          if (PRI_oEnvMap.Contains (enumerator.Key))
          {
            PRI_oEnvMap.Remove (enumerator.Key);
          }
          
          PRI_oEnvMap.Add (enumerator.Key, enumerator.Value);
        }
      }
    }

    //returns a copy.
    //could raise OMException
    public static IDictionary OMgetEnvSet ()
    {
      // A shallow copy taken under the lock, so later changes to the map do not show in the
      // result.
      IDictionary oMap;
      
      lock (PRI_oEnvMap)
      {
        oMap = new Hashtable (PRI_oEnvMap);
      }
      
      return oMap;
    }


    //could raise OMException.
    private static void converseRemote (OMStream oStream, string [] asTags, string [] asValues)
    {
      //sends out properties to configuration server.
      //retrieves configuration server's properties
      
      OMNM oNm = new OMNM ();
      // Sends the configuration request with the tag/value pairs, then feeds every NM received to
      // an OMRequest until it reports done or the stream yields null. A response must exist,
      // otherwise error ARGS_UNDEFINED is raised, and its code must be 0. The response's
      // instructions are applied in order to oRmtEnv, which is then merged into PRI_oEnvMap before
      // the stream is closed.
      OMMessage oMsg;
      OMRequest oRequest;
      OMResponse oResponse;

      string
        sTag,
        sValue,
        sData;

      int
        iCount;

      IList
        oMsgs;

      IDictionary oRmtEnv = new Hashtable ();

      oNm.OMaddData (0, CFG_RQ);
      
      // Fields 53066 and 53063 alternate, so the server pairs each tag with the value that follows
      // it.
      for (int iIndx = 0, iLen = asTags.Length; iIndx < iLen; iIndx++)
      {
        oNm.OMaddData (53066, asTags [iIndx]);
        oNm.OMaddData (53063, asValues [iIndx]);
      }

      oStream.OMputMessage (oNm.OMwriteMsg());
      
      //this is a request.
      oRequest = new OMRequest (oNm, false, true, false, null);
      
      System.Collections.IDictionaryEnumerator iEnum;

      bool bTooFar;
      
      bTooFar = false;
      while (! bTooFar)
      {
        //could raise OMException
        if (((oMsg = oStream.OMgetMessage ()) == null))
        {
          break;
        }
        
        oNm = new OMNM (oMsg);
        
        //could raise OMException
        if (oNm.OMfirst ())
        {
          do
          {
            if (oRequest.OMconsume (oNm) && oRequest.OMisDone ())
            {
              bTooFar = true;
              break;
            }
          } while (oNm.OMnext ());
        }
      }

      //we ought to have a response.
      if (oRequest.OMgetRpCount() <= 0)
      {
        throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "converseRemote");
      }

      oResponse = oRequest.OMgetRp (0);

      // A nonzero response code is itself raised as the error code.
      if ((iCount = oResponse.OMgetRpCode()) != 0)
      {
        throw OMErrors.OMcreate (iCount, "OMMisc", "converseRemote");
      }
      

      //read env property instructions.
      oMsgs = oResponse.OMgetRpMsgs();
      for (int iIndx = 0; iIndx < oMsgs.Count; iIndx++)
      {
        oNm = (OMNM) oMsgs [iIndx];
        
        //could raise OMException
        if (oNm.OMfirst ())
        {
          do
          {
            // Each NM names its instruction under MNM_REQUEST_KEY; an NM without one is skipped.
            // Order matters: clear_environment wipes anything copied or set before it.
            sValue = oNm.OMgetDataString (OMFieldIds.MNM_REQUEST_KEY, 0);
            
            if (sValue != null)
            {
              if (sValue.CompareTo (CFG_RQ_COPY_LCL_ENV) == 0)
              {
                //could raise SecurityException
                IDictionary oEnvSet = Environment.GetEnvironmentVariables();
                iEnum = oEnvSet.GetEnumerator();

                while (iEnum.MoveNext())
                {
                  // Hashtable.Add throws if a key is already present, so this copy succeeds only
                  // while none of the local names are in oRmtEnv yet.
                  oRmtEnv.Add (iEnum.Key, iEnum.Value);
                }
              }
              else if (sValue.CompareTo (CFG_RQ_CLR_ENV) == 0)
              {
                //just clean out, we assume that we would be updating or
                //else if there's no update, we would be using local defaults.
                oRmtEnv.Clear ();
              }
              else if (sValue.CompareTo (CFG_RQ_OVERRIDE_LCL) == 0)
              {
                // Remote values win: each variable/value pair is taken by matching index and
                // replaces any entry of the same name.
                iCount = oNm.OMgetFieldCount (OMFieldIds.MNM_ENVIRONMENT_VARIABLE);
                
                for (int iInd = 0; iInd < iCount; iInd++)
                {
                  sTag = oNm.OMgetDataString (OMFieldIds.MNM_ENVIRONMENT_VARIABLE, iInd);
                  sData = oNm.OMgetDataString (OMFieldIds.MNM_ENVIRONMENT_VALUE, iInd);
                  
                  if (oRmtEnv.Contains (sTag))
                  {
                    oRmtEnv.Remove (sTag);
                  }
                  
                  //new values.
                  oRmtEnv.Add (sTag, sData);
                }
              }
              else if (sValue.CompareTo (CFG_RQ_OVERRIDE_RMT) == 0)
              {
                //could raise SecurityException
                IDictionary oEnvSet = Environment.GetEnvironmentVariables();
                
                // Local values win: a variable already set in the process environment keeps its
                // local value, and only names absent locally take the remote value.
                iCount = oNm.OMgetFieldCount (OMFieldIds.MNM_ENVIRONMENT_VARIABLE);
                
                for (int iInd = 0; iInd < iCount; iInd++)
                {
                  sTag = oNm.OMgetDataString (OMFieldIds.MNM_ENVIRONMENT_VARIABLE, iInd);
                  sData = oNm.OMgetDataString (OMFieldIds.MNM_ENVIRONMENT_VALUE, iInd);
                  
                  if (oRmtEnv.Contains (sTag))
                  {
                    oRmtEnv.Remove (sTag);
                  }
                  
                  if (! oEnvSet.Contains (sTag))
                  {
                    oRmtEnv.Add (sTag, sData);
                  }
                  else
                  {
                    oRmtEnv.Add (sTag, oEnvSet [sTag]);
                  }
                }
              }
              else if (sValue.CompareTo (CFG_RQ_UNSET_ENV) == 0)
              {
                // Removes the listed names from the remote set only; names absent from it are
                // ignored.
                iCount = oNm.OMgetFieldCount (OMFieldIds.MNM_ENVIRONMENT_VARIABLE);
                
                for (int iInd = 0; iInd < iCount; iInd++)
                {
                  sTag = oNm.OMgetDataString (OMFieldIds.MNM_ENVIRONMENT_VARIABLE, iInd);

                  if (oRmtEnv.Contains (sTag))
                  {
                    oRmtEnv.Remove (sTag);
                  }
                }
              }
            }
          } while (oNm.OMnext ());
        }
      }
      
      //could raise OMException
      OMinitEnv (oRmtEnv);
      oStream.OMcloseStream ();
    }

    //could raise OMException
    private static OMStream connectRemote (IList oCfgSrvrs,
	                                   string sProxyAddr,
	                                   bool bEncrypted,
	                                   string sCertFile,
	                                   string sCertName)
    {
      // The proxy and each configuration server address are reduced to a host and port, preferring
      // the numeric address over the name. Servers are tried in file order, and the first whose
      // stream constructor does not throw OMException is returned. An empty list, or failure on
      // every server, raises ARGS_UNDEFINED.
      OMStream oStream;
      
      OMAddress
        oCfgSrvr, oProxySrvr; 
        
      string
        sCfgHost = null,
        sProxyHost = null,
        sCfgAddr;

      int
        iCfgPort,
        iProxyPort;

      // Without a proxy, the streams receive a null proxy host and port 0.
      if (sProxyAddr != null)
      {
	oProxySrvr = OMResolver.OMresolveAddrType (sProxyAddr);

	if (oProxySrvr.OMgetAddress() == null)
	{
	  sProxyHost = oProxySrvr.OMgetHost ();
	  iProxyPort = oProxySrvr.OMgetPort ();
	}
	else
	{
	  sProxyHost = oProxySrvr.OMgetAddress ();
	  iProxyPort = oProxySrvr.OMgetPort ();
	}
      }
      else
      {
	sProxyHost = null;
	iProxyPort = 0;
      }

      for (int iInd = 0, iCount = oCfgSrvrs.Count; iInd < iCount	; iInd++)
      {
	sCfgAddr = (string) oCfgSrvrs [iInd];
	oCfgSrvr = OMResolver.OMresolveAddrType (sCfgAddr);

	if (oCfgSrvr.OMgetAddress() == null)
	{
	  sCfgHost = oCfgSrvr.OMgetHost ();
	  iCfgPort = oCfgSrvr.OMgetPort ();
	}
	else
	{
	  sCfgHost = oCfgSrvr.OMgetAddress ();
	  iCfgPort = oCfgSrvr.OMgetPort ();
	}

        try
        {
          // The encoding setting from the configuration file picks the stream type; only the SSL
          // stream receives the certificate file and certificate name.
          if (bEncrypted)
          {
            oStream = new OMSslClientStream (sCfgHost, iCfgPort, sProxyHost, iProxyPort, "ephemeral", CFG_SRVR_NAME, 6, 1, sCertFile, sCertName);
          }
          else
          {
            oStream = new OMClientStream (sCfgHost, iCfgPort, sProxyHost, iProxyPort, "ephemeral", CFG_SRVR_NAME, 6, 1);
          }
        }
        catch (OMException oEx)
        {
          continue;
        }

	return oStream;
      }

      throw OMErrors.OMcreate (OMErrors.OM_ARGS_UNDEFINED, "OMMisc", "OMconnectRemote");
    }


    public static long OMnextSeqNum ()
    {
      // Post-increment: the first call returns 0, the next returns 1.
      return PRI_lSeqNum++;
    }
    
    public static IPHostEntry OMgetHostEntry (string sHost)
    {
      IPHostEntry oEntry = null;
      //could raise SocketException or SecurityException
      
      if (OMisEnvYes ("MML_TRACE_DNS"))
      {
	OMtrace ("DNS GetHostEntry for " + sHost + " ->");
      }

      oEntry = Dns.GetHostEntry (sHost);

      if (OMisEnvYes ("MML_TRACE_DNS"))
      {
	OMtrace ("DNS GetHostEntry for " + sHost + " <-");
      }
      
      return oEntry;
    }

    public static IPHostEntry OMgetHostByAddress (IPAddress oAddr)
    {
      IPHostEntry oEntry = null;
      
      if (OMisEnvYes ("MML_TRACE_DNS"))
      {
	OMtrace ("DNS GetHostByAddress for " + oAddr + " ->");
      }

      oEntry = Dns.GetHostByAddress (oAddr);
      
      if (OMisEnvYes ("MML_TRACE_DNS"))
      {
        OMtrace ("DNS GetHostByAddress for " + oAddr + " <- " + oEntry);
      }
      
      return oEntry;
    }
    
    public static IPHostEntry OMresolve (string sHost)
    {
      IPHostEntry oEntry = null;
      
      if (OMisEnvYes ("MML_TRACE_DNS"))
      {
	OMtrace ("DNS Resolve for " + sHost + " ->");
      }

      oEntry = Dns.Resolve (sHost);

      if (OMisEnvYes ("MML_TRACE_DNS"))
      {
	OMtrace ("DNS Resolve for " + sHost + " <-");
      }
      
      return oEntry;
    }
    
    /// <summary>
    /// Matches only the exact, case-sensitive text "yes", so "Yes" gives false; an OMException from
    /// the lookup also gives false.
    /// </summary>
    public static bool OMisEnvYes (string sEnv)
    {
      try
      {
	string sYes = OMgetEnv (sEnv);
	
	if (sYes != null && sYes.CompareTo ("yes") == 0)
	{
	  return true;
	}
      }
      catch (OMException oEx)
      {
      }
      
      return false;
    }

    /// <summary>
    /// The mirror of OMisEnvYes for "no"; an unset variable gives false from both methods.
    /// </summary>
    public static bool OMisEnvNo (string sEnv)
    {
      try
      {
        string sNo = OMgetEnv (sEnv);

        if (sNo != null && sNo.CompareTo ("no") == 0)
        {
          return true;
        }
      }
      catch (OMException oEx)
      {
      }

      return false;
    }
    
    public static void OMtrace (string sText)
    {
      // The header is formatted outside the lock, so its timestamp can be slightly earlier than
      // the order in which lines are written.
      string sHeader = formatTrace (sText);
      int iSize = sHeader.Length;
      
      lock (PRI_oTraceLock)
      {
        PRI_iTraceBytes += iSize;	// counted in the file it goes to, before the roll over check
        PRI_iTraceLines++;

        // Roll-over is checked only after a file write; console output grows the counters but
        // never triggers a roll-over.
        if (PRI_oTraceWriter != null)
        {
          PRI_oTraceWriter.WriteLine (sHeader);
          PRI_oTraceWriter.Flush ();
          rollOver ();
        }
        else
        {
          Console.Out.WriteLine (sHeader);
          Console.Out.Flush ();
        }
      }
    }

    
    /// <summary>
    /// Builds "[seconds.millis] &lt;thread hash&gt; text". The seconds are counted from
    /// OMTags.CLR_FIME_TICKS in UTC, the milliseconds are padded to 3 digits, and the thread hash
    /// code to at least 3. Example: seconds 12345, millisecond 7 and hash 12 give "[12345.007]
    /// &lt;012&gt; text".
    /// </summary>
    private static string formatTrace (string sText)
    {
      //current millis and current thread ID
      DateTime oDate = System.DateTime.Now;
      DateTime oNowDate;
      long lSecs;
      long lNowMillis;
      int iHC;
      string sHeader;
      
      oDate = DateTime.Now;
      oNowDate = oDate.ToUniversalTime ();

      lSecs = (oNowDate.Ticks - OMTags.CLR_FIME_TICKS) / 10000000;
      lNowMillis = oNowDate.Millisecond;
      
      iHC = Thread.CurrentThread.GetHashCode ();
      
      sHeader = "[" + lSecs.ToString () + 
        "." + 
        lNowMillis.ToString ("000") +
        "] " + 
        "<" +
        iHC.ToString ("000") +
        "> " +
        sText;
      
      return sHeader;
    }
  }
}
