/*
 * Drives the admin pages through an AdminClient on the shared test verse and checks each page in
 * two ways: by its reply text or code, and directly on the verse or on the static OMMisc state.
 * Code runs a page and keeps only its reply code, while Ok hands back the reply text. The tests
 * put back what they change, by removing it in finally blocks or by toggling a flag twice. They
 * must, because the tests of the "verse" collection share one verse and process-wide settings, and
 * xUnit runs that collection's tests one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> the admin pages of encyclopaedias, environment, trace and log, and process, run over the admin connector</summary>
  [Collection("verse")]
  public class AdminPageTests
  {
    /// <summary>
    /// Keys that tag each argument value in the page calls below, which pass key and value pairs,
    /// for example ENC followed by an encyclopaedia name.
    /// </summary>
    private const int ENC = 10013, PAGE = 10017, LEX = 10016, PKG = 42001, TBL = 10020, VAR = 31100, VAL = 31101,
                      TEXT = 20008, FILE = 30000, PARM = 24000, TIME = 10616, HOST = 31004;
    /// <summary>
    /// The package that holds page classes such as display_uptime, which a page enc can resolve
    /// once the package has been added to it.
    /// </summary>
    private const string PKG_PAGES = "com.prideren.omne.pages";

    /// <summary> a file the verse may still hold open</summary>
    private static string Read(string sFile)
    {
      // FileShare.ReadWrite lets the test open a trace or log file that the verse still holds open
      // for writing; a narrower share mode would fail to open it.
      using (StreamReader oRd = new StreamReader(new FileStream(sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        return oRd.ReadToEnd();
    }

    /// <summary>
    /// Runs a page and reduces its reply to the code, so refusals can be asserted without parsing
    /// the reply text.
    /// </summary>
    private static int Code(AdminClient oAdmin, string sPage, params object[] aoArgs)
    {
      return AdminClient.Code(oAdmin.Run(sPage, aoArgs));
    }

    [Fact]
    public void EncyclopaediaPagesAddFillListAndRemoveEncs()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        // add_enc creates pg_lex as a lexed enc; the same call again answers 8, and with no
        // arguments it answers 11.
        Assert.Contains("pg_lex has been added", oAdmin.Ok("add_enc", ENC, "pg_lex"));
        Assert.IsType<OMLexedEnc>(oVerse.OMgetEnc("pg_lex"));
        Assert.Equal(8, Code(oAdmin, "add_enc", ENC, "pg_lex"));
        Assert.Equal(11, Code(oAdmin, "add_enc"));
        Assert.Contains("pg_enc has been added", oAdmin.Ok("add_page_enc", ENC, "pg_enc"));
        oAdmin.Ok("add_callback_enc", ENC, "pg_cb");
        Assert.Equal(OMEnc.CALLBACK_TYPE, oVerse.OMgetCallbackEnc("pg_cb").OMgetType());

        // a plain page enc: a package, then a lex ref mapped to a page routine
        OMPageEnc oEnc = oVerse.OMgetPageEnc("pg_enc");
        // Adding the package is what lets add_page_ref resolve display_uptime to a class. Fetching
        // the object through OMgetObject leaves one entry in the cache, which flush_cache empties.
        oAdmin.Ok("add_package_to_enc", ENC, "pg_enc", PKG, PKG_PAGES);
        Assert.True(oEnc.OMgetPackageList().Contains(PKG_PAGES));
        oAdmin.Ok("add_page_ref", ENC, "pg_enc", PAGE, "display_uptime", LEX, "pg_up");
        Assert.IsType<com.prideren.omne.pages.display_uptime>(oEnc.OMgetObject("pg_up"));
        Assert.Equal(1, oEnc.OMgetCacheSize());
        oAdmin.Ok("flush_cache", ENC, "pg_enc");
        Assert.Equal(0, oEnc.OMgetCacheSize());
        // toggle_cacheable flips the flag, so two calls leave it as it was.
        oAdmin.Ok("toggle_cacheable", ENC, "pg_enc");
        Assert.False(oEnc.OMgetCacheable());
        oAdmin.Ok("toggle_cacheable", ENC, "pg_enc");
        Assert.True(oEnc.OMgetCacheable());
        // Removing a package or page ref the enc does not hold answers 7, here for an unknown
        // package and below for a ref already removed.
        Assert.Equal(7, Code(oAdmin, "remove_package_from_enc", ENC, "pg_enc", PKG, "pg.none"));
        oAdmin.Ok("remove_package_from_enc", ENC, "pg_enc", PKG, PKG_PAGES);
        Assert.Empty(oEnc.OMgetPackageList());
        oAdmin.Ok("remove_page_ref", ENC, "pg_enc", LEX, "pg_up");
        Assert.Empty(oEnc.OMgetPageList());
        Assert.Equal(7, Code(oAdmin, "remove_page_ref", ENC, "pg_enc", LEX, "pg_up"));

        // a lexed enc loaded from a table file: lex ref, page, help, permission, fully qualified
        OMTbl oTbl = new OMTbl();
        // Row 0 fills all five columns. Row 1 gives only the lex ref and the page, so its help
        // comes from the page class itself, as the pg_tbl_env assertion checks.
        string[] asRow = { "pg_tbl_up", "display_uptime", "pg help fmt", "3", "no" };
        for (int i = 0; i < asRow.Length; i++) oTbl.OMupdateItem(0, i, asRow[i]);
        oTbl.OMupdateItem(1, 0, "pg_tbl_env");
        oTbl.OMupdateItem(1, 1, "display_env");
        string sTbl = Path.Combine(Harness.sTmp, "pg_pages.tbl");
        oTbl.OMwriteTbl(sTbl);
        oAdmin.Ok("add_page_tbl", ENC, "pg_lex", TBL, sTbl);
        OMLexedEnc oLex = oVerse.OMgetLexedPageEnc("pg_lex");
        OMLexRefEntry oRef = oLex.OMgetPageRef("pg_tbl_up");
        Assert.Equal("display_uptime", oRef.OMgetPage());
        Assert.Equal(3, oRef.OMgetPermissionLevel());
        Assert.Equal(new com.prideren.omne.pages.display_env().OMgetHelp(), oLex.OMgetPageRef("pg_tbl_env").OMgetHelp());
        // The same table file is refused by pages_encyclopaedia with code 6.
        Assert.Equal(6, Code(oAdmin, "add_page_tbl", ENC, "pages_encyclopaedia", TBL, sTbl));
        // Optional pairs after the lex ref set the help text and the fully qualified flag; "yes"
        // is accepted, while "maybe" is refused with 6.
        oAdmin.Ok("add_page_ref", ENC, "pg_lex", PAGE, "display_env", LEX, "pg_lex_env", 10018, "pg env fmt", 42002, "yes");
        oRef = oLex.OMgetPageRef("pg_lex_env");
        Assert.Equal("display_env", oRef.OMgetPage());
        Assert.Equal("pg env fmt", oRef.OMgetHelp());
        Assert.True(oRef.OMisFullyQualified());
        Assert.Equal(6, Code(oAdmin, "add_page_ref", ENC, "pg_lex", PAGE, "display_env", LEX, "pg_x", 42002, "maybe"));
        string sInfo = oAdmin.Ok("display_enc_page_info", ENC, "pg_lex");
        Assert.Contains("Page : pg_tbl_up", sInfo);
        Assert.Contains("Permission Level : 3", sInfo);
        Assert.Contains("Page Help Fmt : pg help fmt", sInfo);
        Assert.Contains("Page Routine : add_page_ref", sInfo);

        // displays
        string sList = oAdmin.Ok("list_enc");
        // Each name is on its own line, so the trailing newline stops a match on a mere prefix of
        // another name; callback encs are left out of the list.
        Assert.Contains("pages_encyclopaedia\n", sList);
        Assert.Contains("pg_lex\n", sList);
        Assert.DoesNotContain("pg_cb", sList);
        string sHelp = oAdmin.Ok("help");
        // Help without arguments includes pages from more than one enc, pg_tbl_up from pg_lex
        // among them, each as a space, the name and a newline. Restricted to pages_encyclopaedia,
        // it leaves that ref out.
        foreach (string sName in new[] { "add_page_enc", "trace_msg", "clear_hosts_black_list", "pg_tbl_up" })
          Assert.Contains(" " + sName + "\n", sHelp);
        Assert.DoesNotContain("pg_tbl_up", oAdmin.Ok("help", ENC, "pages_encyclopaedia"));
        string sCbs = oAdmin.Ok("display_callback_list", ENC, "callbacks_encyclopaedia");
        Assert.Contains(" broadcast_stream_callback\n", sCbs);
        Assert.Contains(" standard_admin_nm_callback\n", sCbs);
        // Without an enc argument the callback listing also covers pg_cb.
        Assert.Contains("Encyclopaedia Name : pg_cb", oAdmin.Ok("display_callback_list"));

        // the NM twin of the admin callback answers a request NM on this connection's server device
        OMEnc oCbEnc = oVerse.OMgetCallbackEnc("callbacks_encyclopaedia");
        Assert.Equal(3, ((com.prideren.omne.callbacks.OMStdCB)oCbEnc.OMgetObject("broadcast_stream_callback")).OMgetType());
        com.prideren.omne.callbacks.OMStdNmCB oNmCB = (com.prideren.omne.callbacks.OMStdNmCB)oCbEnc.OMgetObject("standard_admin_nm_callback");
        // The callback is given its verse and page enc before OMcall runs the list_enc page and
        // sends the reply to the device named in the first argument.
        oNmCB.OMsetController(oVerse);
        oNmCB.OMsetPageEnc(oVerse.OMgetPageEnc("pages_encyclopaedia"));
        // The aka lets the loop below find this admin connection's server device by a known name,
        // so the reply arrives on the admin client's own stream.
        oAdmin.Ok("set_device_aka", 10002, "pg_me");
        string sDev = null;
        foreach (OMDeviceInfo oInfo in new ArrayList(oVerse.OMgetDeviceList())) if (oInfo.OMgetAka() == "pg_me") sDev = oInfo.OMgetDeviceName();
        OMNM oRq = new OMNM();
        oRq.OMaddData(0, "list_enc");
        oRq.OMaddData(32765, "english");
        oNmCB.OMcall(sDev, oRq, null);
        OMMessage oMsg = null;
        // OMgetMessage blocks, so it runs on a thread of its own and Join bounds the wait to five
        // seconds instead of hanging the test.
        System.Threading.Thread oGet = new System.Threading.Thread(() => oMsg = oAdmin.oStream.OMgetMessage());
        oGet.Start();
        Assert.True(oGet.Join(5000), "no reply from standard_admin_nm_callback");
        OMNM oRead = new OMNM(oMsg);
        List<OMNM> oReply = new List<OMNM>();
        // Each NM is copied because OMnext moves the same reader on to the next one.
        for (bool b = oRead.OMfirst(); b; b = oRead.OMnext()) oReply.Add(oRead.OMcopy());
        // The last NM carries the page name in field 32767; the code and the text are taken from
        // the whole list.
        Assert.Equal("list_enc", oReply[oReply.Count - 1].OMgetDataString(32767, 0));
        Assert.Equal(0, AdminClient.Code(oReply));
        Assert.Contains("pg_lex\n", AdminClient.Text(oReply));

        // a page not registered in pages_encyclopaedia, reached once add_page_ref maps it
        Assert.Equal(14, Code(oAdmin, "display_enc_info_int"));
        oAdmin.Ok("add_page_ref", ENC, "pages_encyclopaedia", PAGE, "display_enc_info_int", LEX, "display_enc_info_int");
        try
        {
          string sEncInfo = oAdmin.Ok("display_enc_info_int", ENC, "pg_enc");
          Assert.Contains("Encyclopaedia : pg_enc", sEncInfo);
          Assert.Contains("Type          : page", sEncInfo);
          Assert.Contains("Cacheable     : True", sEncInfo);
        }
        finally
        {
          oAdmin.Ok("remove_page_ref", ENC, "pages_encyclopaedia", LEX, "display_enc_info_int");
        }
        Assert.Equal(14, Code(oAdmin, "display_enc_info_int"));

        // meters: successes and failures per page, and the unknown pages
        IDictionary oFail = oVerse.OMgetPageEnc("pages_encyclopaedia").OMgetFailureMeters();
        // Earlier calls may already have raised the unknown-page count, so the expected text uses
        // the current value, read before display_enc_page_meters runs.
        int iUnknown = oFail.Contains("no_known_object") ? (int)oFail["no_known_object"] : 0;
        string sMeters = oAdmin.Ok("display_enc_page_meters", ENC, "pages_encyclopaedia");
        Assert.Contains("Unknown Pages : " + iUnknown + "\n", sMeters);
        // The first column counts successes and the second failures. add_enc failed earlier with 8
        // and 11, so its second column is at least 1. list_enc succeeded, so its first column is
        // at least 1.
        Assert.Matches(@"\s+\d+\s+[1-9]\d*      add_enc\n", sMeters);
        Assert.Matches(@"\s+[1-9]\d*\s+\d+      list_enc\n", sMeters);

        // remove: refused while referenced, then gone
        Assert.Equal(OMErrors.OM_DEVREF, Code(oAdmin, "remove_enc", ENC, "pages_encyclopaedia"));
        foreach (string sEnc in new[] { "pg_lex", "pg_enc", "pg_cb" })
        {
          Assert.Contains(sEnc + " has been removed", oAdmin.Ok("remove_enc", ENC, sEnc));
          Assert.Throws<OMException>(() => oVerse.OMgetEnc(sEnc));
        }
        Assert.Equal(7, Code(oAdmin, "remove_enc", ENC, "pg_cb"));
      }
    }

    [Fact]
    public void EnvironmentPagesSetShowAndUnsetAVariable()
    {
      Assert.NotNull(Harness.Verse);
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        // set_env changes the process environment, which is read back through OMMisc. Without its
        // VAL pair set_env answers 11, and once the variable is unset, both display_env and
        // unset_env answer 7 for it.
        oAdmin.Ok("set_env", VAR, "PG_VAR", VAL, "pg one");
        Assert.Equal("pg one", OMMisc.OMgetEnv("PG_VAR"));
        Assert.EndsWith("\nPG_VAR pg one\n", oAdmin.Ok("display_env", VAR, "PG_VAR"));
        Assert.Contains("PG_VAR=pg one\n", oAdmin.Ok("display_env"));
        Assert.Equal(11, Code(oAdmin, "set_env", VAR, "PG_VAR"));
        oAdmin.Ok("unset_env", VAR, "PG_VAR");
        Assert.Null(OMMisc.OMgetEnv("PG_VAR"));
        Assert.Equal(7, Code(oAdmin, "display_env", VAR, "PG_VAR"));
        Assert.Equal(7, Code(oAdmin, "unset_env", VAR, "PG_VAR"));
      }
    }

    [Fact]
    public void TraceAndLogPagesWriteWhereTheySay()
    {
      OMNEVerse oVerse = Harness.Verse;
      // The page takes a prefix: the live trace file is the prefix plus .cur.txt, and a
      // rolled-over file is the prefix plus .old.txt.
      string sPfx = Path.Combine(Harness.sTmp, "pg_trace");
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        try
        {
          oAdmin.Ok("set_trace_file", FILE, sPfx);
          Assert.Equal(sPfx + ".cur.txt", OMMisc.OMtraceFile());
          oAdmin.Ok("trace_msg", TEXT, "pg traced line");
          Assert.Contains("pg traced line", Read(sPfx + ".cur.txt"));

          // three lines a file: the fourth rolls the file over to .old.txt
          oAdmin.Ok("set_trace_rollover_lines", PARM, "3");
          Assert.Equal(3, OMMisc.OMtraceMaxLines());
          // The rollover counter is process-wide, so it is compared with its value read just
          // before the three lines are traced.
          int iRolls = OMMisc.OMtraceRollOvers();
          for (int i = 0; i < 3; i++) oAdmin.Ok("trace_msg", TEXT, "pg line " + i);
          Assert.True(OMMisc.OMtraceRollOvers() > iRolls);
          iRolls = OMMisc.OMtraceRollOvers();
          Assert.True(File.Exists(sPfx + ".old.txt"));
          // The line limit is switched off before a byte limit of 1 is set. The next trace line
          // alone then exceeds the limit, the file rolls over exactly once, and the line is found
          // in .old.txt.
          oAdmin.Ok("set_trace_rollover_lines", PARM, "0");
          oAdmin.Ok("set_trace_rollover_bytes", PARM, "1");
          Assert.Equal(1, OMMisc.OMtraceMaxBytes());
          oAdmin.Ok("trace_msg", TEXT, "pg bytes");
          Assert.Contains("pg bytes", Read(sPfx + ".old.txt"));
          Assert.Equal(iRolls + 1, OMMisc.OMtraceRollOvers());
          // A non-numeric limit answers 6 and a missing one answers 11.
          Assert.Equal(6, Code(oAdmin, "set_trace_rollover_bytes", PARM, "many"));
          Assert.Equal(11, Code(oAdmin, "set_trace_rollover_bytes"));
          oAdmin.Ok("set_trace_rollover_bytes", PARM, "0");
        }
        finally
        {
          // The limits are process-wide, so they are reset directly in case an assertion failed
          // before the pages could reset them.
          OMMisc.OMsetTraceMaxLines(0);
          OMMisc.OMsetTraceMaxBytes(0);
          oAdmin.Ok("unset_trace_file");
        }
        // Once the trace file is unset, no file is named and a traced line no longer reaches the
        // previous file.
        Assert.Null(OMMisc.OMtraceFile());
        oAdmin.Ok("trace_msg", TEXT, "pg untraced");
        Assert.DoesNotContain("pg untraced", Read(sPfx + ".cur.txt"));

        // the log (process-wide, another verse may have closed it): reopened from the environment, named, written
        string sLog = Path.Combine(Harness.sTmp, "omne.log");
        // reopen_log replaces the process logger, as the NotSame check shows, and the new logger
        // writes to omne.log in the test directory.
        OMLogger oOld = OMMisc.OMgetLogger();
        Assert.Contains("The log has been reopened.", oAdmin.Ok("reopen_log"));
        Assert.NotSame(oOld, OMMisc.OMgetLogger());
        string sInfo = oAdmin.Ok("display_log_info");
        Assert.Contains("Log Type : log_file", sInfo);
        Assert.Contains("Log File : " + sLog, sInfo);
        oAdmin.Ok("log_msg", TEXT, "pg logged line");
        Assert.Contains("pg logged line", Read(sLog));
        Assert.Matches(@"Log calls :\s+[1-9]", oAdmin.Ok("display_log_info"));
        // log_msg without text answers 11.
        Assert.Equal(11, Code(oAdmin, "log_msg"));

        // toggle_logging flips the verse flag, so two calls restore it.
        bool bLogging = oVerse.OMloggingEnabled();
        oAdmin.Ok("toggle_logging");
        Assert.Equal(!bLogging, oVerse.OMloggingEnabled());
        oAdmin.Ok("toggle_logging");
        Assert.Equal(bLogging, oVerse.OMloggingEnabled());
      }
    }

    [Fact]
    public void ProcessPagesReportTheProcessAndKeepTheBlackList()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        string sProc = oAdmin.Ok("display_process_info");
        Assert.Contains("Unique Name : " + oVerse.OMgetUniqueName() + "\n", sProc);
        Assert.Contains("Process ID : " + Environment.ProcessId + "\n", sProc);
        Assert.Contains("Start Date : " + OMMisc.OMgetFmtTime(oVerse.OMgetStartTime(), 1), oAdmin.Ok("display_uptime"));
        Assert.EndsWith("\n" + OMMisc.OMgetVersion(), oAdmin.Ok("display_version_info"));
        Assert.Contains("Working Set Size : ", oAdmin.Ok("display_memory_info"));
        Assert.EndsWith("\nExpiration Date : " + OMMisc.OMgetFmtTime(OMPrimal.OMgetExpDate(), 1) + "\n",
                     oAdmin.Ok("display_expiration_date"));
        string sThreads = oAdmin.Ok("list_threads");
        // Every thread of the process group must appear by name in the thread listing.
        foreach (System.Threading.Thread oThr in OMMisc.OMgetProcGroup()) Assert.Contains(oThr.Name, sThreads);

        // The stored object is removed in finally, so the shared verse's object store is left as
        // it was found.
        oVerse.OMstoreObject("pg_key", "pg stored value");
        try
        {
          Assert.Contains("pg stored value\n", oAdmin.Ok("display_object_store"));
        }
        finally
        {
          oVerse.OMremoveObject("pg_key");
        }

        long lSynch = OMMisc.OMgetSynchTimeOut();
        oAdmin.Ok("set_synch_timeout", TIME, "17");
        Assert.Equal(17, OMMisc.OMgetSynchTimeOut());
        // A negative timeout is refused with 6 and leaves 17 in place; the saved value is then put
        // back directly.
        Assert.Equal(6, Code(oAdmin, "set_synch_timeout", TIME, "-1"));
        Assert.Equal(17, OMMisc.OMgetSynchTimeOut());
        OMMisc.OMsetSynchTimeOut(lSynch);

        // Both collect and finalize must each run at least one full collection, seen as a rise in
        // the collection count of the highest generation.
        int iGen = GC.CollectionCount(GC.MaxGeneration);
        oAdmin.Ok("collect");
        Assert.True(GC.CollectionCount(GC.MaxGeneration) > iGen);
        iGen = GC.CollectionCount(GC.MaxGeneration);
        oAdmin.Ok("finalize");
        Assert.True(GC.CollectionCount(GC.MaxGeneration) > iGen);

        // The hosts are added directly through OMMisc; the pages then display, delete from and
        // clear that same process-wide list.
        OMMisc.OMaddToHostsBlackList("pg_host_a");
        OMMisc.OMaddToHostsBlackList("pg_host_b");
        Assert.True(OMMisc.OMisInHostsBlackList("pg_host_a"));
        string sBlack = oAdmin.Ok("display_hosts_black_list");
        Assert.Contains("pg_host_a : 2\n", sBlack);
        Assert.Contains("pg_host_b : 1\n", sBlack);
        oAdmin.Ok("delete_from_hosts_black_list", HOST, "pg_host_a");
        Assert.False(OMMisc.OMisInHostsBlackList("pg_host_a"));
        // Without a host argument the delete answers 11.
        Assert.Equal(11, Code(oAdmin, "delete_from_hosts_black_list"));
        Assert.Contains("pg_host_b", oAdmin.Ok("display_hosts_black_list"));
        oAdmin.Ok("clear_hosts_black_list");
        Assert.Empty(OMMisc.OMgetHostsBlackList());
        Assert.DoesNotContain("pg_host", oAdmin.Ok("display_hosts_black_list"));
      }
    }
  }
}
