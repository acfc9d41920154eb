/*
 * Exercises the devices a verse runs (timers, queues, input and output files, an external device,
 * and clients against connectors) by watching their side effects. Those effects are text captured
 * from Console.Out, the trace and log files, framed output files read back with Frames, logger
 * datagrams, and device state and meters. The verse creates DvExtDevice from its type name, so the
 * device reports through a static list. State and Served answer 0 for an unknown device, which
 * lets Harness.Until polls run before a device appears and after it is gone. Each test either uses
 * the shared verse and removes its devices in finally, or starts verses of its own and shuts them
 * down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> an external device as a caller defines one: records what the verse asks of it</summary>
  public class DvExtDevice : OMExtDevice
  {
    /// <summary>
    /// The list is static because the verse creates the device from its type name, so the test has
    /// no instance to ask; the test clears it before creating the device.
    /// </summary>
    public static readonly List<string> oCalls = new List<string>();

    private static void Add(string sCall)
    {
      // A call is recorded only when it differs from the last one, so the repeated run calls
      // collapse into one entry. The lock guards against device threads appending while the test
      // reads.
      lock (oCalls) if (oCalls.Count == 0 || oCalls[oCalls.Count - 1] != sCall) oCalls.Add(sCall);
    }

    public override void OMopenExternal(string sExtParam) { Add("open " + sExtParam); }
    public override void OMrunExternal(string sExtParam) { Add("run " + sExtParam); Thread.Sleep(5); }
    public override void OMcloseExternal(string sExtParam) { Add("close " + sExtParam); }
  }

  /// <summary> the devices a verse manages doing their work through their callbacks: timers, queues, files,
  /// external devices, stream and open/close callbacks between two verses, recovery, requests</summary>
  [Collection("verse")]
  public class DeviceJobTests
  {
    private const string PAGES = OMNEVerse.PAGES_ENC_NAME, CBS = OMNEVerse.CALLBACKS_ENC_NAME;

    /// <summary> Console.Out of the process while it lives (the print-style callbacks write there)</summary>
    private sealed class Out : IDisposable
    {
      /// <summary>
      /// Field initializers run before the constructor swaps the writer, so oOld holds the
      /// Console.Out that Dispose restores.
      /// </summary>
      private readonly TextWriter oOld = Console.Out;
      private readonly StringWriter oText = new StringWriter();
      private readonly TextWriter oSync;

      public Out()
      {
        // Callbacks print from device threads, so the buffer is reached only through a
        // synchronized wrapper.
        oSync = TextWriter.Synchronized(oText);
        Console.SetOut(oSync);
      }

      /// <summary>
      /// The wrapper's methods lock on the wrapper itself, so locking it here keeps writes out
      /// while the buffer is turned into a string.
      /// </summary>
      public string Text { get { lock (oSync) return oText.ToString(); } }

      public int Count(string s)
      {
        string sText = Text;
        int n = 0;
        // The search restarts one past each hit, so overlapping matches count: "aa" occurs twice
        // in "aaa".
        for (int i = sText.IndexOf(s); i >= 0; i = sText.IndexOf(s, i + 1)) n++;
        return n;
      }

      public void Dispose() { Console.SetOut(oOld); }
    }

    /// <summary> the trace file (OMMisc.OMtrace, OMNM.OMdump) while it lives</summary>
    private sealed class TraceFile : IDisposable
    {
      /// <summary>
      /// A fresh prefix for each use keeps trace text from earlier tests out of what this one
      /// reads.
      /// </summary>
      private readonly string sPfx = Path.Combine(Harness.sTmp, "dv_trace_" + Guid.NewGuid().ToString("N"));
      public TraceFile() { OMMisc.OMsetTraceFile(sPfx); }
      public string Text { get { return Read(sPfx + ".cur.txt"); } }
      public void Dispose() { OMMisc.OMunsetTraceFile(); }
    }

    private static string Read(string sPath)
    {
      // A missing file reads as empty, so polls can start before the first line is written.
      if (!File.Exists(sPath)) return "";
      // ReadWrite and Delete sharing let the file be read while the verse writes it or rolls it
      // over.
      using (FileStream oIn = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
        return new StreamReader(oIn).ReadToEnd();
    }

    private static string Log() { return Read(Path.Combine(Harness.sTmp, "omne.log")); }

    /// <summary>
    /// The Guid makes each name unique, so a file device never sees frames left by an earlier run.
    /// </summary>
    private static string TmpFile(string sName) { return Path.Combine(Harness.sTmp, sName + "_" + Guid.NewGuid().ToString("N") + ".om"); }

    /// <summary>
    /// Builds a single message with one NM per string, each holding the string in field 0, the
    /// field that Frames reads back.
    /// </summary>
    private static OMMessage Msg(params string[] asField0)
    {
      OMMessage oMsg = new OMMessage();
      foreach (string s in asField0)
      {
        OMNM oNM = new OMNM();
        oNM.OMaddData(0, s);
        oMsg.OMappendMsg(oNM.OMwriteMsg());
      }
      return oMsg;
    }

    /// <summary> field 0 of every NM in a file of framed messages (u32 big-endian length + NMs)</summary>
    private static List<string> Frames(string sPath)
    {
      List<string> oOut = new List<string>();
      byte[] ay;
      using (FileStream oIn = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) { ay = new byte[oIn.Length]; oIn.ReadExactly(ay); }
      // Each frame is a 4-byte big-endian length followed by that many bytes of NMs; the length
      // bytes 0,0,1,2 give 258.
      for (int i = 0; i + 4 <= ay.Length;)
      {
        int iLen = (ay[i] << 24) | (ay[i + 1] << 16) | (ay[i + 2] << 8) | ay[i + 3];
        // A frame cut short while the verse is still writing ends the scan without an error, so
        // callers poll until the count they expect is reached.
        if (i + 4 + iLen > ay.Length) break;
        OMNM oNM = new OMNM(new OMMessage(ay.Skip(i + 4).Take(iLen).ToArray()));
        // A frame may hold several NMs, and field 0 of each is collected in order.
        for (bool b = oNM.OMfirst(); b; b = oNM.OMnext()) oOut.Add(oNM.OMgetDataString(0, 0));
        i += 4 + iLen;
      }
      return oOut;
    }

    private static int State(OMNEVerse oVerse, string sName)
    {
      OMDeviceInfo oInfo = oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);
      // An unknown device reads as state 0, which lets a poll wait for a device such as
      // dv_rc:recover to disappear.
      return oInfo == null ? 0 : oInfo.OMgetState();
    }

    private static long Served(OMNEVerse oVerse, string sName)
    {
      OMDeviceInfo oInfo = oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);
      // A missing device or missing meters count as no service.
      OMDeviceMeters oMeters = oInfo == null ? null : oInfo.OMgetDeviceMeters();
      return oMeters == null ? 0 : oMeters.OMgetSrvcCount();
    }

    private static List<OMDeviceInfo> Devices(OMNEVerse oVerse)
    {
      // The device list is copied into an ArrayList and cast, so the result is a separate list of
      // OMDeviceInfo.
      return new ArrayList(oVerse.OMgetDeviceList()).Cast<OMDeviceInfo>().ToList();
    }

    private static void Timer(OMNEVerse oVerse, string sName, string sCallback, long lFreq)
    {
      // The order matters: a timer must be open before it can be enabled, as the first timer test
      // asserts.
      oVerse.OMaddTimer(sName, sCallback, lFreq);
      oVerse.OMopenTimer(sName);
      oVerse.OMenableTimer(sName);
    }

    private static void DropTimer(OMNEVerse oVerse, string sName)
    {
      // A timer that was never added is skipped, so cleanup can name every timer whatever point
      // the test reached. Disable and close may fail for a timer that has already closed itself,
      // such as dv_exc, but removal must succeed.
      if (oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, 1, false) == null) return;
      try { oVerse.OMdisableTimer(sName); } catch (OMException) { }
      try { oVerse.OMcloseTimer(sName); } catch (OMException) { }
      oVerse.OMremoveTimer(sName);
    }

    [Fact]
    public void TimersRunTheirCallbacksAtTheirFrequencyUntilDisabled()
    {
      OMNEVerse oVerse = Harness.Verse;
      OMMisc.OMsetEnv("OMNE_DELAY", "0.01");
      using (Out oOut = new Out())
        try
        {
          // a timer that is added but not open cannot be enabled
          oVerse.OMaddTimer("dv_print", "print_timer_callback", 60000);
          // Enabling before opening fails with 11. Once the timer is open and enabled at 60000,
          // nothing prints within 150 ms, and ticks appear only after the frequency is set to 20.
          Assert.Equal(11, Assert.Throws<OMException>(() => oVerse.OMenableTimer("dv_print")).OMgetLastError());
          oVerse.OMopenTimer("dv_print");
          oVerse.OMenableTimer("dv_print");
          Thread.Sleep(150);
          Assert.Equal(0, oOut.Count("Device dv_print calls"));
          oVerse.OMsetTimerFreq("dv_print", 20);
          Assert.True(Harness.Until(() => oOut.Count("Device dv_print calls") >= 3));
          // The 60 ms pause lets a tick already under way print before the count is taken; the
          // next 150 ms must add none.
          oVerse.OMdisableTimer("dv_print");
          Thread.Sleep(60);
          int iTicks = oOut.Count("Device dv_print calls");
          Thread.Sleep(150);
          Assert.Equal(iTicks, oOut.Count("Device dv_print calls"));

          // busy_callback prints a line when an iteration finishes, and call_collector_callback is
          // followed through its device's service count.
          Timer(oVerse, "dv_busy", "busy_callback", 20);
          Timer(oVerse, "dv_gc", "call_collector_callback", 20);
          Assert.True(Harness.Until(() => oOut.Text.Contains("busy callback for device dv_busy finished service iteration.")));
          Assert.True(Harness.Until(() => Served(oVerse, "dv_gc") >= 2));

          // the fourth tick throws: the device reports the exception and ends
          Timer(oVerse, "dv_exc", "exception_timer_callback", 20);
          // The test polls until dv_exc is closed; three ticking lines come before the failing
          // tick, and the log names dv_exc with a NullReferenceException.
          Assert.True(Harness.Until(() => State(oVerse, "dv_exc") == OMDeviceInfo.CLOSED));
          Assert.Equal(3, oOut.Count("Device dv_exc ticking..."));
          Assert.True(Harness.Until(() => Log().Contains("Device dv_exc has notified an error.")));
          Assert.Matches(@"dv_exc\(.*\) RuntimeException : System\.NullReferenceException", Log());
        }
        finally
        {
          foreach (string s in new[] { "dv_print", "dv_busy", "dv_gc", "dv_exc" }) DropTimer(oVerse, s);
        }
    }

    [Fact]
    public void LogAndProcessTimersSendTheirNMsToTheLogger()
    {
      OMNEVerse oVerse = Harness.Verse;
      // The logger and its address are process-wide, so both are saved and restored in finally,
      // and the temporary logger is closed there.
      OMLogger oOld = OMMisc.OMgetLogger(), oNew = null;
      string sOldAddr = OMMisc.OMgetEnv("MML_LOGGER_ADDR");
      using (UdpClient oUdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        try
        {
          oUdp.Client.ReceiveTimeout = 5000;
          // The address is pointed at the local UDP socket before the new logger is created, and
          // the datagrams it sends are received below.
          OMMisc.OMsetEnv("MML_LOGGER_ADDR", "127.0.0.1:" + ((IPEndPoint)oUdp.Client.LocalEndPoint).Port);
          OMMisc.OMsetLogger(oNew = new OMLogger("dv_logger"));
          // Receives datagrams until one passes the filter or five seconds pass. The first 4 bytes
          // of each datagram are skipped before the NM is parsed. Receive itself throws if nothing
          // arrives within its 5000 ms timeout.
          Func<Func<OMNM, bool>, OMNM> oAwait = oWant =>
          {
            IPEndPoint oFrom = null;
            for (Stopwatch oWatch = Stopwatch.StartNew(); oWatch.ElapsedMilliseconds < 5000;)
            {
              byte[] ay = oUdp.Receive(ref oFrom);
              OMNM oNM = new OMNM(new OMMessage(ay.Skip(4).ToArray()));
              if (oWant(oNM)) return oNM;
            }
            return null;
          };
          Timer(oVerse, "dv_proc", "process_timer_callback", 20);
          // The process NM is picked out by field 31200 and must carry the verse's unique name and
          // its device count.
          OMNM oProc = oAwait(o => o.OMgetDataString(31200, 0) == "-1");
          Assert.NotNull(oProc);
          Assert.Equal(oVerse.OMgetUniqueName(), oProc.OMgetDataString(30003, 0));
          Assert.Equal(oVerse.OMgetDeviceCount().ToString(), oProc.OMgetDataString(31201, 0));
          DropTimer(oVerse, "dv_proc");

          Timer(oVerse, "dv_log", "log_timer_callback", 20);
          // The filter wants dv_log's own NM with field 10012, where the frequency of 20 appears
          // as a string starting with 0.02.
          OMNM oTimer = oAwait(o => o.OMgetDataString(10000, 0) == "dv_log" && o.OMgetFieldCount(10012) > 0);
          Assert.NotNull(oTimer);
          Assert.StartsWith("0.02", oTimer.OMgetDataString(10012, 0));
        }
        finally
        {
          DropTimer(oVerse, "dv_proc");
          DropTimer(oVerse, "dv_log");
          OMMisc.OMsetEnv("MML_LOGGER_ADDR", sOldAddr);
          OMMisc.OMsetLogger(oOld);
          if (oNew != null) oNew.OMclose();
        }
    }

    [Fact]
    public void QueuesHoldMessagesUntilEnabledAndDropEmptiesThem()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (TraceFile oTrace = new TraceFile())
        try
        {
          // dv_q is opened but not enabled, so it only holds messages; dv_qin is enabled, and its
          // redirect callback passes what it receives on to dv_q.
          oVerse.OMaddQueue("dv_q", "dump_stream_callback");
          oVerse.OMopenQueue("dv_q");
          oVerse.OMaddQueue("dv_qin", "dv_q", CBS, "redirect_queue_callback", null, null, null);
          oVerse.OMopenQueue("dv_qin");
          oVerse.OMenableQueue("dv_qin");
          // The meters object is taken once and read throughout, for the counts of messages queued
          // and consumed.
          OMQueueMeters oMeters = (OMQueueMeters)oVerse.OMgetDeviceInState("dv_q", OMDeviceInfo.ANY, 4, false).OMgetDeviceMeters();

          oVerse.OMaddToQueue("dv_q", Msg("dv_first"));
          oVerse.OMaddToQueue("dv_qin", Msg("dv_second"));
          // Both messages, one added directly and one through dv_qin, wait in dv_q. The pause
          // shows that none is consumed while dv_q is disabled, and the drop empties it.
          Assert.True(Harness.Until(() => oMeters.OMgetQueued() == 2));
          Thread.Sleep(50);
          Assert.Equal(0, oMeters.OMgetConsumed());
          oVerse.OMdropQueue("dv_q");
          Assert.Equal(0, oMeters.OMgetQueued());

          // Only the message added after the drop reaches the dump callback once dv_q is enabled,
          // so the trace holds dv_third and neither of the dropped messages.
          oVerse.OMaddToQueue("dv_q", Msg("dv_third"));
          oVerse.OMenableQueue("dv_q");
          Assert.True(Harness.Until(() => oTrace.Text.Contains("dv_third")));
          Assert.Equal(1, oMeters.OMgetConsumed());
          Assert.DoesNotContain("dv_first", oTrace.Text);
          Assert.DoesNotContain("dv_second", oTrace.Text);
        }
        finally
        {
          // Each step may fail for a queue the test never reached, so each step is tried on its
          // own.
          foreach (string s in new[] { "dv_qin", "dv_q" })
          {
            try { oVerse.OMdisableQueue(s); } catch (OMException) { }
            try { oVerse.OMcloseQueue(s); } catch (OMException) { }
            try { oVerse.OMremoveQueue(s); } catch (OMException) { }
          }
        }
    }

    [Fact]
    public void FileDevicesReadBackWhatOthersWrote()
    {
      // The verse is its own and is shut down in finally, so its file devices go with it.
      OMNEVerse oVerse = Harness.NewVerse("dv_files", false);
      try
      {
        string sIn = TmpFile("dv_in"), sOut = TmpFile("dv_out"), sAll = TmpFile("dv_all");
        using (FileStream oIn = File.Create(sIn))
          foreach (string s in new[] { "dv_one", "dv_two", "dv_three" })
          {
            OMMessage oMsg = Msg(s);
            byte[] ay = oMsg.OMgetData().Take(oMsg.OMgetMsgLen()).ToArray();
            // Writes the framing that Frames reads: a 4-byte big-endian length with its top two
            // bytes written as zero, enough for these short messages, then the message bytes.
            oIn.Write(new byte[] { 0, 0, (byte)(ay.Length >> 8), (byte)ay.Length });
            oIn.Write(ay);
          }
        oVerse.OMaddOutputFile("dv_out", sOut, null, CBS, null, null);
        oVerse.OMaddBroadcastOutputFile("dv_all", sAll, null, CBS, null, null);
        // dv_in reads sIn, and its redirect callback passes each message to dv_out, so the output
        // file ends up holding the same three frames in order.
        oVerse.OMaddInputFile("dv_in", sIn, "dv_out", PAGES, CBS, "redirect_stream_callback", null, null, null, null);
        foreach (string s in new[] { "dv_out", "dv_all" })
        {
          oVerse.OMopenOutputFile(s);
          oVerse.OMenableOutput(s);
        }
        oVerse.OMopenInputFile("dv_in");
        oVerse.OMenableInput("dv_in");
        Assert.True(Harness.Until(() => Frames(sOut).Count == 3));
        Assert.Equal(new[] { "dv_one", "dv_two", "dv_three" }, Frames(sOut));

        // what the output file holds is read back by an input file and redirected to the broadcast file
        oVerse.OMaddInputFile("dv_back", sOut, "dv_all", PAGES, CBS, "redirect_stream_callback", null, null, null, null);
        // dv_back reads dv_out's file and redirects into the broadcast file; the broadcast message
        // then lands there as the fourth frame.
        oVerse.OMopenInputFile("dv_back");
        oVerse.OMenableInput("dv_back");
        Assert.True(Harness.Until(() => Frames(sAll).Count == 3));
        oVerse.OMsendBroadcastMessage(Msg("dv_all_of_you"));
        Assert.True(Harness.Until(() => Frames(sAll).Count == 4));
        Assert.Equal(new[] { "dv_one", "dv_two", "dv_three", "dv_all_of_you" }, Frames(sAll));
      }
      finally
      {
        oVerse.OMshutdown();
      }
    }

    [Fact]
    public void AnExternalDeviceOfTheCallerRunsThroughItsCallbacks()
    {
      OMNEVerse oVerse = Harness.Verse;
      // The call list is static, so it is cleared before the device is created.
      lock (DvExtDevice.oCalls) DvExtDevice.oCalls.Clear();
      using (Out oOut = new Out())
        try
        {
          // The device class is given by its full type name, with dv_param as the parameter of its
          // open, run and close calls. tell_tale_callback is passed twice, and its open/close line
          // appears once on open and again on close.
          oVerse.OMaddExt("dv_ext", null, CBS, "tell_tale_callback", "tell_tale_callback", typeof(DvExtDevice).FullName, "dv_param", null);
          oVerse.OMopenExt("dv_ext");
          Assert.Equal(OMDeviceInfo.OPEN, State(oVerse, "dv_ext"));
          Assert.Equal(1, oOut.Count("open/close callback called for device dv_ext"));
          // The pause shows that run is not called before enable.
          Thread.Sleep(50);
          lock (DvExtDevice.oCalls) Assert.Equal(new[] { "open dv_param" }, DvExtDevice.oCalls);
          oVerse.OMenableExt("dv_ext");
          Assert.True(Harness.Until(() => { lock (DvExtDevice.oCalls) return DvExtDevice.oCalls.Contains("run dv_param"); }));
          oVerse.OMdisableExt("dv_ext");
          oVerse.OMcloseExt("dv_ext");
          Assert.Equal(OMDeviceInfo.CLOSED, State(oVerse, "dv_ext"));
          Assert.Equal(2, oOut.Count("open/close callback called for device dv_ext"));
          // After disable and close the list holds exactly open, run and close in that order,
          // because Add has merged the repeated runs.
          lock (DvExtDevice.oCalls) Assert.Equal(new[] { "open dv_param", "run dv_param", "close dv_param" }, DvExtDevice.oCalls);
        }
        finally
        {
          try { oVerse.OMdisableExt("dv_ext"); } catch (OMException) { }
          try { oVerse.OMcloseExt("dv_ext"); } catch (OMException) { }
          try { oVerse.OMremoveExt("dv_ext"); } catch (OMException) { }
        }
    }

    [Fact]
    public void StreamAndOpenCloseCallbacksRunBetweenTwoVerses()
    {
      // Two verses of its own: dv_b serves a broadcast connector and dv_a opens clients to it;
      // both are shut down in finally.
      OMNEVerse oPeer = Harness.NewVerse("dv_b", false);
      OMNEVerse oVerse = Harness.NewVerse("dv_a", false);
      OMMisc.OMsetEnv("OMNE_DELAY", "0.01");
      using (Out oOut = new Out())
      using (TraceFile oTrace = new TraceFile())
        try
        {
          // the peer: a broadcast connector whose servers ignore what comes in
          oPeer.OMaddBroadcastConnector("dv_bcn", "dv_bcn", null, CBS, PAGES, OMNEVerse.CONNECTOR_CALLBACK, "null_stream_callback", "", "", null);
          // The peer's servers use null_stream_callback, so whatever the clients send back is
          // ignored.
          oPeer.OMopenConnector("dv_bcn");
          oPeer.OMenableConnector("dv_bcn");
          string sOut = TmpFile("dv_sout");
          oVerse.OMaddOutputFile("dv_sout", sOut, null, CBS, null, null);
          oVerse.OMopenOutputFile("dv_sout");
          oVerse.OMenableOutput("dv_sout");

          // Each row holds a client name, its stream callback, its open/close callback and one
          // more callback; null leaves a callback unset.
          string[][] aasClients = {
            new[] { "dv_s1", "dump_stream_callback", "status_callback", "tell_tale_callback" },
            new[] { "dv_s2", "null_stream_callback", "delay_callback", null },
            new[] { "dv_s3", "silent_stream_callback", null, null },
            new[] { "dv_s4", "redirect_stream_callback", null, null },
            new[] { "dv_s5", "parse_and_redirect_callback", null, null },
            new[] { "dv_s6", "exception_stream_callback", null, null } };
          foreach (string[] asClient in aasClients)
          {
            // Every client connects to dv_bcn with dv_sout as its related device, which is where
            // the redirecting callbacks write.
            oVerse.OMaddClient(asClient[0], "dv_bcn", "dv_sout", PAGES, CBS, asClient[1], asClient[2], asClient[3], null, 4000, null, OMStream.NO_ENCODING);
            oVerse.OMopenClient(asClient[0]);
            oVerse.OMenableInput(asClient[0]);
          }
          Assert.Contains(" Device name : dv_s1", oOut.Text);
          Assert.Contains("open/close callback for device dv_s2 finished.", Log());
          // Broadcasting starts only once the peer has an open server for each of the six clients,
          // so no client misses a message.
          Assert.True(Harness.Until(() => Devices(oPeer).Count(o => o.OMgetRelatedDevice() == "dv_bcn" && o.OMgetState() == OMDeviceInfo.OPEN) == 6));
          oPeer.OMsendBroadcastMessage(Msg("dv_hello"));
          // A "kill" is broadcast between two ordinary messages; afterwards every client must
          // still be served and open, as the loop below checks.
          oPeer.OMsendBroadcastMessage(Msg("kill"));
          oPeer.OMsendBroadcastMessage(Msg("dv_after"));

          Assert.True(Harness.Until(() => oTrace.Text.Contains("dv_after")));
          Assert.Contains("dv_hello", oTrace.Text);
          // Two clients, dv_s4 and dv_s5, redirect to dv_sout, so each broadcast message appears
          // there twice.
          Assert.True(Harness.Until(() => Frames(sOut).Count(s => s == "dv_after") == 2));
          Assert.Equal(2, Frames(sOut).Count(s => s == "dv_hello"));
          // dv_s6 throws on its message and the log shows the exception, yet the device stays
          // open.
          Assert.True(Harness.Until(() => Log().Contains("dv_s6(dv_s6) RuntimeException : System.NullReferenceException")));
          foreach (string[] asClient in aasClients)
          {
            Assert.True(Served(oVerse, asClient[0]) >= 1, asClient[0]);
            Assert.Equal(OMDeviceInfo.OPEN, State(oVerse, asClient[0]));
          }
          oVerse.OMcloseClient("dv_s1");
          Assert.Contains("open/close callback called for device dv_s1", Log());

          // an open/close callback that fails makes the open fail with its error
          foreach (string sFails in new[] { "null_pointer_callback", "open_close_error_callback" })
          {
            // Each failing open/close callback makes OMopenClient throw with first error 1009 and
            // leaves the device closed.
            oVerse.OMaddClient("dv_" + sFails, "dv_bcn", null, PAGES, CBS, "null_stream_callback", sFails, null, null, 4000, null, OMStream.NO_ENCODING);
            Assert.Equal(1009, Assert.Throws<OMException>(() => oVerse.OMopenClient("dv_" + sFails)).OMgetFirstError());
            Assert.Equal(OMDeviceInfo.CLOSED, State(oVerse, "dv_" + sFails));
          }

          // the device-info NMs queued on open reach the peer's pages; the destroy request on close removes its server
          Func<List<OMDeviceInfo>> oMine = () => Devices(oPeer).Where(o => o.OMgetAka() == "dv_a@" + Harness.DOMAIN).ToList();
          // The same client name is reused for both finish callbacks and removed at the end of
          // each pass. The peer must show exactly one device with dv_a's aka and this process's
          // category after the open, and none after the close.
          foreach (string sFinish in new[] { "finish_open_client_callback", "admin_client_finish_open_callback" })
          {
            oVerse.OMaddClient("dv_fo", "dv_b", null, PAGES, CBS, "null_stream_callback", sFinish, "start_close_client_callback", null, 4000, null, OMStream.NO_ENCODING);
            oVerse.OMopenClient("dv_fo");
            oVerse.OMenableOutput("dv_fo");
            Assert.True(Harness.Until(() => oMine().Count == 1 && oMine()[0].OMgetCategory() == OMMisc.OMgetProcCategory()), sFinish);
            oVerse.OMcloseClient("dv_fo");
            Assert.True(Harness.Until(() => oMine().Count == 0), sFinish);
            oVerse.OMremoveClient("dv_fo");
          }
        }
        finally
        {
          oVerse.OMshutdown();
          oPeer.OMshutdown();
        }
    }

    [Fact]
    public void TheReaperReopensAClientOnceItsPeerIsBack()
    {
      OMNEVerse oVerse = Harness.NewVerse("dv_ra", true);
      OMNEVerse oPeer = Harness.NewVerse("dv_rb", false);
      try
      {
        foreach (string s in new[] { "dv_rc", "dv_rn" })
        {
          // Both clients carry the salvager callback; the admin page below clears recovery for
          // dv_rn only.
          oVerse.OMaddClient(s, "dv_rb", null, PAGES, CBS, "null_stream_callback", null, null, OMNEVerse.SALVAGER_CALLBACK, 100, null, OMStream.NO_ENCODING);
          oVerse.OMopenClient(s);
          oVerse.OMenableInput(s);
          oVerse.OMenableOutput(s);
        }
        // The toggle_recovery reply for dv_rn contains "cleared", and later dv_rn stays closed
        // with no :recover device.
        using (AdminClient oAdmin = new AdminClient("dv_ra"))
          Assert.Contains("cleared", oAdmin.Ok("toggle_recovery", 10000, "dv_rn"));

        oPeer.OMshutdown();
        // Shutting down the peer closes both clients; for dv_rc a dv_rc:recover device opens and
        // both recovery flags are set on its info.
        Assert.True(Harness.Until(() => State(oVerse, "dv_rc") == OMDeviceInfo.CLOSED && State(oVerse, "dv_rn") == OMDeviceInfo.CLOSED));
        Assert.True(Harness.Until(() => State(oVerse, "dv_rc:recover") == OMDeviceInfo.OPEN));
        OMIODeviceInfo oInfo = (OMIODeviceInfo)oVerse.OMgetDeviceInState("dv_rc", OMDeviceInfo.ANY, 2, false);
        Assert.True(oInfo.OMgetInputRcvry() && oInfo.OMgetOutputRcvry());
        // While the peer is gone, the pause shows that dv_rc stays closed.
        Thread.Sleep(300);
        Assert.Equal(OMDeviceInfo.CLOSED, State(oVerse, "dv_rc"));

        // A new verse with the same name brings dv_rc back open, removes its recover device and
        // logs the recovery. Input and output are enabled again on the same info object.
        oPeer = Harness.NewVerse("dv_rb", false);
        Assert.True(Harness.Until(() => State(oVerse, "dv_rc") == OMDeviceInfo.OPEN && State(oVerse, "dv_rc:recover") == 0));
        Assert.True(Harness.Until(() => Log().Contains("dv_rc has been recovered by opening dv_rc.")));
        Assert.True(oInfo.OMisInputEnabled() && oInfo.OMisOutputEnabled());
        Assert.Equal(OMDeviceInfo.CLOSED, State(oVerse, "dv_rn"));
        Assert.Equal(0, State(oVerse, "dv_rn:recover"));
      }
      finally
      {
        oVerse.OMshutdown();
        oPeer.OMshutdown();
      }
    }

    /// <summary> how a caller waits for a request: the request's observers signal a rendezvous</summary>
    private sealed class Waiter : Observer
    {
      public readonly OMRendezvous oDone = new OMRendezvous();
      /// <summary>
      /// Any notification from the request signals the rendezvous the caller waits on.
      /// </summary>
      public void update(Observable oObs, object oArg) { oDone.OMsignal(1, true); }
    }

    private static OMRequest Request(string sPage, out Waiter oWaiter)
    {
      OMNM oNM = new OMNM();
      oNM.OMaddData(0, sPage);
      // Field 32765 carries the same value as in the admin page request of the other test file.
      oNM.OMaddData(32765, "english");
      OMRequest oRq = new OMRequest(oNM);
      oRq.addObserver(oWaiter = new Waiter());
      return oRq;
    }

    [Fact]
    public void RequestsGatherTheirResponsesOrTimeOutThroughTheEventTable()
    {
      OMNEVerse oAnswers = Harness.Verse;
      OMNEVerse oVerse = Harness.NewVerse("dv_rq", false);
      try
      {
        oVerse.OMaddConnector("dv_deaf", "null_stream_callback");
        oVerse.OMopenConnector("dv_deaf");
        oVerse.OMenableConnector("dv_deaf");
        // dv_rqa connects to the shared verse's admin name, whose pages answer; dv_rqd connects to
        // dv_deaf, whose null callback never replies.
        foreach (string[] as2 in new[] { new[] { "dv_rqa", oAnswers.OMgetAdminName() }, new[] { "dv_rqd", "dv_deaf" } })
        {
          oVerse.OMaddClient(as2[0], as2[1], null, PAGES, CBS, "request_handler_callback", null, null, null, 4000, null, OMStream.NO_ENCODING);
          oVerse.OMopenClient(as2[0]);
          oVerse.OMenableInput(as2[0]);
          oVerse.OMenableOutput(as2[0]);
        }

        // a page of the verse "admin" answers: the response is gathered and the caller woken
        Waiter oWaiter;
        OMRequest oRq = Request("list_devices", out oWaiter);
        oVerse.OMsendRequest("dv_rqa", 5000, oRq);
        // The waiter is signalled within 5000 ms, and the request is done. Its first response has
        // code 0 and includes an NM whose text mentions process_log_timer.
        Assert.True(oWaiter.oDone.OMsignalTimed(1, -1, false, 5000));
        Assert.True(oRq.OMisDone());
        OMResponse oRp = oRq.OMgetRp(0);
        Assert.Equal(0, oRp.OMgetRpCode());
        Assert.Contains(oRp.OMgetRpMsgs().Cast<OMNM>(), o => (o.OMgetDataString(20008, 0) ?? "").Contains("process_log_timer"));

        // nobody answers: the event table wakes the caller at the timeout, the request stays pending until deleted
        OMRequest oLost = Request("display_uptime", out oWaiter);
        // With a 400 ms timeout and no answer, the event is listed by display_events until the
        // timeout wakes the waiter, and then it is gone. The request itself is not done and stays
        // in dv_rqd's list until delete_request removes it.
        oVerse.OMsendRequest("dv_rqd", 400, oLost);
        using (AdminClient oAdmin = new AdminClient("dv_rq"))
        {
          Assert.Contains("<OMRequest 'display_uptime'", oAdmin.Ok("display_events"));
          Assert.True(oWaiter.oDone.OMsignalTimed(1, -1, false, 5000));
          Assert.False(oLost.OMisDone());
          Assert.DoesNotContain("<OMRequest", oAdmin.Ok("display_events"));
          Assert.Contains("Request : display_uptime (0)", oAdmin.Ok("display_requests", 10000, "dv_rqd"));
          // The request is named by its page and, in field 32758, by the 0 that the listing shows
          // as "display_uptime (0)".
          oAdmin.Ok("delete_request", 10000, "dv_rqd", 0, "display_uptime", 32758, "0");
          Assert.DoesNotContain("display_uptime", oAdmin.Ok("display_requests", 10000, "dv_rqd"));
        }
      }
      finally
      {
        oVerse.OMshutdown();
      }
    }
  }
}
