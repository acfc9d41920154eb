/*
 * Runs the program's entry point on a thread, waits until an admin client can connect, adds an
 * unopened client and output file, then shuts down and expects exit code 0. A second test runs the
 * program as its own process against a stub licence server and expects exit code 1, with error 13
 * and its description on standard error. Two tests open clients by name from a verse: one reaches
 * the peer's admin device, proven by its new aka appearing in the peer's device list, and one with
 * an unknown name fails with the resolver error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.prideren.omne;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> the program's start, the admin connector at the broker, clients opened by name</summary>
  [Collection("verse")]
  public class StartTests
  {
    [Fact]
    public void StartRegistersTheAdminConnectorAndRunsUntilShutdown()
    {
      // Copies the harness environment into this process, since Main runs in the same process and
      // reads it from there.
      foreach (KeyValuePair<string, string> oKv in Harness.Env()) OMMisc.OMsetEnv(oKv.Key, oKv.Value);
      OMNEVerseGenerator.startReaper(false);
      Harness.License();
      int iExit = -1;
      // Main blocks until shutdown, so it runs on its own thread; iExit stays -1 until it returns,
      // which the wait's failure message shows.
      Thread oMain = new Thread(() => iExit = OMNEVerseMain.Main(new string[] { "start_admin" }));
      oMain.Start();
      AdminClient oAdmin = null;
      // Polls for up to 15000 ms, treating an OMException from the AdminClient constructor as
      // "admin connector not accepting yet".
      Assert.True(Harness.Until(() =>
      {
        try { oAdmin = new AdminClient("start_admin"); return true; }
        catch (OMException) { return false; }
      }, 15000), "exit " + iExit);
      // a client and an output file that were added and never opened are removed by shutdown too
      oAdmin.Ok("add_device", 10000, "idle_cl", 10001, "io", 10005, "open_client", 10006, "dump_stream_callback", 10003, "nobody");
      oAdmin.Ok("add_device", 10000, "idle_out", 10001, "io", 10005, "open_output_file", 10039, System.IO.Path.Combine(Harness.sTmp, "idle_out.bin"));
      Assert.Contains("So long", oAdmin.Ok("shutdown"));
      Assert.True(oMain.Join(15000));
      Assert.Equal(0, iExit);
    }

    [Fact]
    public void UnlicensedStartExitsWithError13()
    {
      using (Proc oLic = Proc.Stub("LicenceServer"))
      {
        Dictionary<string, string> oEnv = Harness.Env();
        // Points the licence lookup at the stub, with one connect cycle and a small read timeout.
        oEnv["MML_LIC_SRVR_ADDR"] = "127.0.0.1:" + oLic.iPort;
        oEnv["MML_LIC_CONNECT_CYCLES"] = "1";
        oEnv["MML_LIC_READ_TIMEOUT"] = "2";
        using (Proc oStart = new Proc(Harness.Dll("src", "OmneVerse"), "refused_admin", oEnv))
        {
          // Reads standard error to its end before waiting, so a full pipe cannot block the child.
          string sErr = oStart.oProc.StandardError.ReadToEnd();
          Assert.True(oStart.oProc.WaitForExit(30000));
          Assert.Equal(1, oStart.oProc.ExitCode);
          Assert.Contains("13", sErr);
          Assert.Contains(OMErrors.OMgetErrorDesc(13), sErr);
        }
      }
    }

    [Fact]
    public void AClientOpenedByAdminNameReachesTheServerDeviceOfThePeer()
    {
      OMNEVerse oPeer = Harness.Verse;
      OMNEVerse oVerse = Harness.NewVerse("second", false);
      try
      {
        oVerse.OMaddClient("to_admin", "admin", null, OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME,
                           "null_stream_callback", null, null, null, 4000, null, OMStream.NO_ENCODING);
        oVerse.OMopenClient("to_admin");
        oVerse.OMenableOutput("to_admin");
        // Field 0 carries the command, field 10002 the aka the peer should record for this client.
        OMNM oNM = new OMNM();
        oNM.OMaddData(0, "set_device_aka");
        oNM.OMaddData(10002, "second_peer");
        oVerse.OMsendMessage("to_admin", oNM.OMwriteMsg());
        Assert.True(Harness.Until(() =>
        {
          // Iterates over a copy of the peer's device list rather than the live list.
          foreach (OMDeviceInfo oInfo in new System.Collections.ArrayList(oPeer.OMgetDeviceList()))
            if (oInfo.OMgetAka() == "second_peer" && oInfo.OMgetRelatedDevice() == "admin") return true;
          return false;
        }));
      }
      finally
      {
        // Shuts the second verse down even when the assertion fails.
        oVerse.OMshutdown();
      }
    }

    [Fact]
    public void AClientOpenedByAnUnknownNameFailsWithTheResolverError()
    {
      OMNEVerse oVerse = Harness.Verse;
      oVerse.OMaddClient("to_nowhere", "nobody_here", null, OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME,
                         "null_stream_callback", null, null, null, 4000, null, OMStream.NO_ENCODING);
      OMException oExc = Assert.Throws<OMException>(() => oVerse.OMopenClient("to_nowhere"));
      Assert.Equal(OMException.E_RESV, oExc.OMgetFirstError());
      // Harness.Verse is shared, so the unopened client is removed.
      oVerse.OMremoveClient("to_nowhere");
    }
  }
}
