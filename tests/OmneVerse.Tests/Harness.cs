using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> the verse keeps process-wide state (licence flag, environment map, logger): every test class
  /// joins this one collection, so tests run one at a time, and the stand-ins stop when the run ends</summary>
  [CollectionDefinition("verse")]
  public sealed class Stands : ICollectionFixture<Stands>, IDisposable
  {
    /// <summary>
    /// Runs once, after every test in the collection.
    /// </summary>
    public void Dispose()
    {
      Harness.Stop();
    }
  }

  /// <summary> a program of this repository run as its own process</summary>
  public sealed class Proc : IDisposable
  {
    public readonly Process oProc;
    public int iPort;

    /// <summary> a stand-in of stubs/ on an ephemeral loopback port (read from its first line)</summary>
    public static Proc Stub(string sName)
    {
      // Port "0" is passed; the program reports the port it got on its first output line.
      Proc oStub = new Proc(Harness.Dll("stubs/" + sName, sName), "0", null);
      string sLine = oStub.oProc.StandardOutput.ReadLine();
      // For a line ending ":54321" this gives 54321. ReadLine blocks until that line is printed.
      oStub.iPort = int.Parse(sLine.Substring(sLine.LastIndexOf(':') + 1));
      return oStub;
    }

    public Proc(string sDll, string sArgs, IDictionary<string, string> oEnv)
    {
      // The dll path is quoted so a path with spaces stays one argument.
      ProcessStartInfo oInfo = new ProcessStartInfo("dotnet", "\"" + sDll + "\" " + sArgs);
      oInfo.RedirectStandardOutput = true;
      oInfo.RedirectStandardError = true;
      // Must be false for stdout redirection and the Environment entries to take effect.
      oInfo.UseShellExecute = false;
      // Entries override the inherited environment of the test process.
      if (oEnv != null) foreach (KeyValuePair<string, string> oKv in oEnv) oInfo.Environment[oKv.Key] = oKv.Value;
      oProc = Process.Start(oInfo);
    }

    public void Dispose()
    {
      // Kills the whole process tree. Exceptions are swallowed so disposal never throws.
      try { oProc.Kill(true); } catch (Exception) { }
    }
  }

  /// <summary> what the tests share: the broker stand-in, verses pointed at it, an admin client</summary>
  public static class Harness
  {
    public const string DOMAIN = "test";
    public static readonly string sRoot = FindRoot();
    public static readonly string sTmp = Directory.CreateTempSubdirectory("omne").FullName;
    private static Proc PRI_oBroker;
    private static OMNEVerse PRI_oVerse;

    private static string FindRoot()
    {
      DirectoryInfo oDir = new DirectoryInfo(AppContext.BaseDirectory);
      while (!File.Exists(Path.Combine(oDir.FullName, "OmneVerse.slnx"))) oDir = oDir.Parent;
      return oDir.FullName;
    }

    /// <summary> the built program of a project folder, in the configuration the tests run in</summary>
    public static string Dll(string sProject, string sName)
    {
      // The trailing '/' is trimmed so that for ".../bin/Debug/<framework>/" Name is the framework
      // folder and Parent is Debug.
      DirectoryInfo oTfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
      return Path.Combine(sRoot, sProject, "bin", oTfm.Parent.Name, oTfm.Name, sName + ".dll");
    }

    public static string BrokerAddr
    {
      get
      {
        // One lock for broker and verse, so concurrent first uses start only one of each.
        lock (typeof(Harness))
        {
          if (PRI_oBroker == null)
          {
            PRI_oBroker = Proc.Stub("Broker");
          }
          return "127.0.0.1:" + PRI_oBroker.iPort;
        }
      }
    }

    /// <summary> the MML_* settings that point a verse at the stand-ins on this machine</summary>
    public static Dictionary<string, string> Env()
    {
      Dictionary<string, string> oEnv = new Dictionary<string, string>();
      // The domain server and the local broker are the same process.
      oEnv["MML_LOC_BROK_ADDR"] = BrokerAddr;
      oEnv["MML_DMN_SRVR_ADDR"] = BrokerAddr;
      oEnv["MML_LOGGER_ADDR"] = "127.0.0.1:9";
      oEnv["MML_DOMAIN_NAME"] = DOMAIN;
      oEnv["MML_LOG_TYPE"] = "log_file";
      oEnv["MML_LOG_FILE"] = "omne.log";
      oEnv["MML_LOG_FILE_DIR"] = sTmp;
      return oEnv;
    }

    /// <summary> the licensed state, set by the test's own call</summary>
    public static void License()
    {
      // A static flag: it holds for the whole process.
      OMPrimal.PRO_bLicensed = true;
    }

    /// <summary> a new verse pointed at the stand-ins</summary>
    public static OMNEVerse NewVerse(string sAdmin, bool bReaper)
    {
      License();
      Dictionary<string, string> oEnv = Env();
      // The same values as Env(), so the verse and processes started with Env() agree.
      return new OMNEVerse(sAdmin, oEnv["MML_DMN_SRVR_ADDR"], oEnv["MML_LOC_BROK_ADDR"], oEnv["MML_LOGGER_ADDR"],
                           DOMAIN, "log_file", "omne.log", sTmp, null, null, null, null,
                           bReaper, true, false, false, false);
    }

    /// <summary> the verse the admin page tests talk to</summary>
    public static OMNEVerse Verse
    {
      get
      {
        lock (typeof(Harness))
        {
          // Created once with admin name "admin", which AdminClient("admin") resolves.
          if (PRI_oVerse == null) PRI_oVerse = NewVerse("admin", false);
          return PRI_oVerse;
        }
      }
    }

    public static void Stop()
    {
      // The verse is shut down before the broker it is registered with.
      if (PRI_oVerse != null) PRI_oVerse.OMshutdown();
      if (PRI_oBroker != null) PRI_oBroker.Dispose();
    }

    /// <summary> waits until bDone holds, at most iMillis</summary>
    public static bool Until(Func<bool> oDone, int iMillis = 5000)
    {
      Stopwatch oWatch = Stopwatch.StartNew();
      // A condition already true returns at once. The limit is only checked between 20 ms polls.
      while (!oDone())
      {
        if (oWatch.ElapsedMilliseconds > iMillis) return false;
        System.Threading.Thread.Sleep(20);
      }
      return true;
    }
  }

  /// <summary> an admin tool: resolves a verse's admin name at the broker, connects with the RU/IM handshake, runs pages</summary>
  public sealed class AdminClient : IDisposable
  {
    public readonly OMClientStream oStream;

    public AdminClient(string sAdmin)
    {
      // Points the resolver below at the broker process.
      OMMisc.OMsetEnv("MML_LOC_BROK_ADDR", Harness.BrokerAddr);
      OMAddress oAddr = new OMResolver().OMresolveAddr(sAdmin);
      // Falls back to the host when no address was resolved.
      oStream = new OMClientStream(oAddr.OMgetAddress() ?? oAddr.OMgetHost(), oAddr.OMgetPort(), null, 0, "admin_tool", sAdmin,
                                   OMTags.OMSTREAM_RQST_USER_PWD, OMStream.NO_ENCODING);
    }

    /// <summary> sends page sPage with (field id, value) argument pairs; returns the reply NMs up to the one with 32766</summary>
    public List<OMNM> Run(string sPage, params object[] aoArgs)
    {
      OMNM oNM = new OMNM();
      oNM.OMaddData(0, sPage);
      oNM.OMaddData(32765, "english");
      // Arguments must alternate int id and string value. An odd count or wrong types throw here.
      for (int i = 0; i < aoArgs.Length; i += 2) oNM.OMaddData((int)aoArgs[i], (string)aoArgs[i + 1]);
      oStream.OMputMessage(oNM.OMwriteMsg());
      List<OMNM> oReply = new List<OMNM>();
      // Blocks until an NM carrying field 32766 arrives; one message may hold several NMs.
      while (oReply.Count == 0 || oReply[oReply.Count - 1].OMgetFieldCount(32766) == 0)
      {
        OMNM oRead = new OMNM(oStream.OMgetMessage());
        for (bool b = oRead.OMfirst(); b; b = oRead.OMnext()) oReply.Add(oRead.OMcopy());
      }
      return oReply;
    }

    /// <summary> the error code a reply ends with (0 = success)</summary>
    public static int Code(List<OMNM> oReply)
    {
      string sCode = oReply[oReply.Count - 1].OMgetDataString(32766, 0);
      // A missing or empty code counts as success. A non-numeric one throws.
      return string.IsNullOrEmpty(sCode) ? 0 : int.Parse(sCode);
    }

    /// <summary> all the text (20008) of a reply</summary>
    public static string Text(List<OMNM> oReply)
    {
      StringBuilder oText = new StringBuilder();
      foreach (OMNM oNM in oReply)
        for (int i = 0; i < oNM.OMgetFieldCount(20008); i++) oText.Append(oNM.OMgetDataString(20008, i));
      return oText.ToString();
    }

    /// <summary> runs a page that must succeed; returns its text</summary>
    public string Ok(string sPage, params object[] aoArgs)
    {
      List<OMNM> oReply = Run(sPage, aoArgs);
      Assert.True(Code(oReply) == 0, sPage + " failed: " + oReply[oReply.Count - 1].OMgetDataString(32766, 1));
      return Text(oReply);
    }

    public void Dispose()
    {
      oStream.OMcloseStream();
    }
  }
}
