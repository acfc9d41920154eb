/*
 * Drives admin pages of the shared Harness.Verse through an AdminClient and checks the outcome in
 * two places: the reply's code and text, and the verse's own device info objects. Each test adds
 * its own pd_-prefixed devices and takes them through add, open, enable, disable, close and
 * remove. Each test removes its devices again at the end, because every test in the collection
 * shares the verse and its device list. Info looks devices up, Me learns the name of the server
 * device the admin connection arrived on, and AddTimer adds and opens a timer.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using com.prideren.omne.callbacks;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> the device pages over the admin connector of the shared verse: lifecycle, attributes, display, messaging</summary>
  [Collection("verse")]
  public class DevicePageTests
  {
    /// <summary>
    /// Field ids for page arguments, given as the first of each (field id, value) pair to
    /// AdminClient.Run and Ok; TEXT is also the field whose values AdminClient.Text joins into a
    /// reply's text.
    /// </summary>
    const int NAME = 10000, TYPE = 10001, AKA = 10002, RELATED = 10003, OPEN = 10005, SERVICE = 10006, FREQ = 10012;
    const int ENC = 10013, PHYSICAL = 10039, CATEGORY = 10122, GROUP = 10609, TEXT = 20008, EXT = 24000, UNIQUE = 30003;

    /// <summary>
    /// The default arguments serve open and closed devices alike in these tests, and the result is
    /// null once a device has been removed, which the removal checks rely on.
    /// </summary>
    static OMDeviceInfo Info(string sName, int iState = 8, int iType = 6)
    {
      return Harness.Verse.OMgetDeviceInState(sName, iState, iType, false);
    }

    /// <summary> the server device the client's requests come in on, named by set_device_aka's reply</summary>
    static string Me(AdminClient oAdmin, string sAka)
    {
      // Sends no device name, so the aka lands on the request's own server device, and takes that
      // device's name from the reply; the pattern only captures a name without whitespace.
      return Regex.Match(oAdmin.Ok("set_device_aka", AKA, sAka), @"The aka for (\S+) has been set to").Groups[1].Value;
    }

    static void AddTimer(AdminClient oAdmin, string sName)
    {
      // Only the name varies; every timer added this way has the same open routine, service
      // callback and frequency 60, and it ends up open.
      oAdmin.Ok("add_device", NAME, sName, TYPE, "timer", OPEN, "open_timer", SERVICE, "print_timer_callback", FREQ, "60");
      oAdmin.Ok("open_device", NAME, sName);
    }

    [Fact]
    public void DevicesAreAddedOpenedEnabledClosedAndRemovedByPage()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        // The three devices are added closed, each with its own type, open routine and service
        // callback; only the timer takes a frequency.
        oAdmin.Ok("add_device", NAME, "pd_tm", TYPE, "timer", OPEN, "open_timer", SERVICE, "print_timer_callback", FREQ, "60");
        oAdmin.Ok("add_device", NAME, "pd_q", TYPE, "queue", OPEN, "open_queue", SERVICE, "null_stream_callback");
        oAdmin.Ok("add_device", NAME, "pd_cn", TYPE, "io", OPEN, "open_connector", SERVICE, "null_stream_callback");
        Assert.NotNull(Info("pd_tm", 2, 1));
        Assert.NotNull(Info("pd_q", 2, 4));
        Assert.NotNull(Info("pd_cn", 2, 3));
        // the mandatory name missing: error 11, nothing added
        List<OMNM> oReply = oAdmin.Run("add_device", TYPE, "timer", OPEN, "open_timer", SERVICE, "print_timer_callback", FREQ, "60");
        Assert.Equal(11, AdminClient.Code(oReply));
        // The reply's last NM holds the code at index 0 of field 32766 and its description at
        // index 1, here the text OMErrors.OMgetErrorDesc gives for 11.
        Assert.Equal(OMErrors.OMgetErrorDesc(11), oReply[oReply.Count - 1].OMgetDataString(32766, 1));

        // open_device opens closed devices (the connector registers at the broker under its name)
        foreach (string sName in new[] { "pd_tm", "pd_q", "pd_cn" }) oAdmin.Ok("open_device", NAME, sName);
        foreach (string sName in new[] { "pd_tm", "pd_q", "pd_cn" }) Assert.Equal(5, Info(sName).OMgetState());
        // Opening an already open device is refused with OME_OMNE_OBJECT_NOT_FOUND.
        Assert.Equal(OMErrors.OME_OMNE_OBJECT_NOT_FOUND, AdminClient.Code(oAdmin.Run("open_device", NAME, "pd_tm")));
        // Once open, the connector can be resolved at the broker by its device name.
        Assert.NotNull(new OMResolver().OMresolveAddr("pd_cn"));

        // enabled, the timer ticks at the frequency changed live; disabled, it can close
        oAdmin.Ok("enable_timer", NAME, "pd_tm");
        Assert.True(Info("pd_tm").OMisDeviceEnabled());
        // The service count read before the frequency change is the base the tick wait counts
        // from.
        long lTicks = Info("pd_tm").OMgetDeviceMeters().OMgetSrvcCount();
        oAdmin.Ok("change_timer_frequency", NAME, "pd_tm", FREQ, "0.05");
        // The page value 0.05 reads back as 50 from OMgetFrequency.
        Assert.Equal(50, ((OMTimerDeviceInfo)Info("pd_tm")).OMgetFrequency());
        // At least three more service calls must happen within the default 5000 ms of Until, which
        // shows the new frequency is live.
        Assert.True(Harness.Until(() => Info("pd_tm").OMgetDeviceMeters().OMgetSrvcCount() >= lTicks + 3));
        // An enabled timer can't be closed: close_device answers code 9 until disable_timer has
        // run.
        Assert.Equal(9, AdminClient.Code(oAdmin.Run("close_device", NAME, "pd_tm")));
        oAdmin.Ok("disable_timer", NAME, "pd_tm");
        Assert.False(Info("pd_tm").OMisDeviceEnabled());
        // Disabling a timer that is already disabled answers code 8.
        Assert.Equal(8, AdminClient.Code(oAdmin.Run("disable_timer", NAME, "pd_tm")));

        // an open device is not removed; closed, it is
        Assert.Equal(7, AdminClient.Code(oAdmin.Run("remove_device", NAME, "pd_q")));
        foreach (string sName in new[] { "pd_tm", "pd_q", "pd_cn" }) oAdmin.Ok("close_device", NAME, sName);
        // Closed devices report state 2, after which remove_device succeeds.
        foreach (string sName in new[] { "pd_tm", "pd_q", "pd_cn" }) Assert.Equal(2, Info(sName).OMgetState());
        foreach (string sName in new[] { "pd_tm", "pd_q", "pd_cn" }) oAdmin.Ok("remove_device", NAME, sName);
        string sList = oAdmin.Ok("list_devices");
        // Matching the name with its trailing newline checks a whole list line, so a longer name
        // that starts with the same text can't satisfy it; the assertion message names the failing
        // device.
        foreach (string sName in new[] { "pd_tm", "pd_q", "pd_cn" }) Assert.True(Info(sName) == null && !sList.Contains(sName + "\n"), sName);
      }

      // destroy_device, sent by a peer on close: its server device is closed and removed, nothing answered
      AdminClient oPeer = new AdminClient("admin");
      // A second admin connection outside a using block, because its stream is still read after
      // the destroy request and it is disposed by hand.
      string sServer = Me(oPeer, "pd_leaving");
      oPeer.oStream.OMputMessage(OMMisc.OMcreateDestroyRequest());
      // The server device goes away asynchronously, so the check polls.
      Assert.True(Harness.Until(() => Info(sServer) == null));
      // Nothing comes back for the destroy request.
      Assert.Null(oPeer.oStream.OMgetMessage());
      oPeer.Dispose();
    }

    [Fact]
    public void DeviceAttributesAreSetAndUnsetByPage()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        // pd_at is an open timer that carries the attributes; it is closed and removed at the end.
        AddTimer(oAdmin, "pd_at");
        // the aka of the device the request comes in on (what peers send on connect), then of a named one
        string sMe = Me(oAdmin, "pd_at_me");
        Assert.Equal("pd_at_me", Info(sMe).OMgetAka());
        Assert.Contains("pd_at", oAdmin.Ok("set_device_aka", NAME, "pd_at", AKA, "pd_at_aka"));
        // category and group in the fields their producers send them in
        oAdmin.Ok("set_device_category", NAME, "pd_at", CATEGORY, "pd_at_cat");
        oAdmin.Ok("set_group_name", NAME, "pd_at", GROUP, "pd_at_grp");
        oAdmin.Ok("set_device_related_name", NAME, "pd_at", RELATED, sMe);
        // set_device_enc sets the page encoder of the device's callback, and its reply names the
        // device that refers to it.
        Assert.Contains("referenced by device pd_at", oAdmin.Ok("set_device_enc", NAME, "pd_at", ENC, OMNEVerse.PAGES_ENC_NAME));
        // oInfo is held across the unsets below, so the later null checks rely on the pages
        // changing this same info object.
        OMDeviceInfo oInfo = Info("pd_at");
        Assert.Equal(new[] { "pd_at_aka", "pd_at_cat", "pd_at_grp", sMe },
                     new[] { oInfo.OMgetAka(), oInfo.OMgetCategory(), oInfo.OMgetGroupName(), oInfo.OMgetRelatedDevice() });
        // The encoder on the callback is the very instance the verse holds under PAGES_ENC_NAME.
        Assert.Same(oVerse.OMgetPageEnc(OMNEVerse.PAGES_ENC_NAME), ((OMStdCB)oInfo.OMgetCallback()).OMgetPageEnc());
        // a category sent the way OMMisc.OMcreateDeviceInfoRequest sends it, without a device name
        oAdmin.Ok("set_device_category", CATEGORY, "pd_at_peer_cat");
        // With no NAME field the category goes to the requesting connection's device sMe, not to
        // pd_at.
        Assert.Equal("pd_at_peer_cat", Info(sMe).OMgetCategory());

        Assert.Contains("pd_at", oAdmin.Ok("unset_device_aka", NAME, "pd_at"));
        // Without a name this clears the aka of sMe, as the check of Info(sMe).OMgetAka() below
        // confirms.
        oAdmin.Ok("unset_device_aka");
        Assert.Contains("pd_at", oAdmin.Ok("unset_device_category", NAME, "pd_at"));
        oAdmin.Ok("unset_group_name", NAME, "pd_at");
        oAdmin.Ok("unset_device_related_name", NAME, "pd_at");
        // A second unset of the related name answers code 8.
        Assert.Equal(8, AdminClient.Code(oAdmin.Run("unset_device_related_name", NAME, "pd_at")));
        oAdmin.Ok("unset_device_enc", NAME, "pd_at");
        Assert.Equal(new string[] { null, null, null, null, null },
                     new[] { oInfo.OMgetAka(), Info(sMe).OMgetAka(), oInfo.OMgetCategory(), oInfo.OMgetGroupName(), oInfo.OMgetRelatedDevice() });
        Assert.Null(((OMStdCB)oInfo.OMgetCallback()).OMgetPageEnc());
        // Setting an attribute of an unknown device answers code 7.
        Assert.Equal(7, AdminClient.Code(oAdmin.Run("set_group_name", NAME, "pd_nothing", GROUP, "g")));

        // The verse's unique name is saved and put back, since other tests share this verse.
        string sUnique = oVerse.OMgetUniqueName();
        oAdmin.Ok("set_unique_name", UNIQUE, "pd_unique@" + Harness.DOMAIN);
        Assert.Equal("pd_unique@" + Harness.DOMAIN, oVerse.OMgetUniqueName());
        oAdmin.Ok("set_unique_name", UNIQUE, sUnique);

        oAdmin.Ok("close_device", NAME, "pd_at");
        oAdmin.Ok("remove_device", NAME, "pd_at");
      }
    }

    [Fact]
    public void DisplayPagesShowTheSelectedDevices()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        // Only the timer is enabled, so the displays show it as enabled and the queue and the
        // external device as disabled.
        AddTimer(oAdmin, "pd_ds_tm");
        oAdmin.Ok("enable_timer", NAME, "pd_ds_tm");
        oAdmin.Ok("add_device", NAME, "pd_ds_q", TYPE, "queue", OPEN, "open_queue", SERVICE, "null_stream_callback", GROUP, "pd_ds_grp", CATEGORY, "pd_ds_cat");
        oAdmin.Ok("open_device", NAME, "pd_ds_q");
        // The external device is only added, never opened; EXT comes twice, first the object and
        // then its parameter, as display_external_info shows.
        oAdmin.Ok("add_device", NAME, "pd_ds_ext", TYPE, "external", OPEN, "open_external", EXT, "pd.ExtObject", EXT, "pd_param", GROUP, "pd_ds_grp");
        // The timer joins the group on its device info directly, because AddTimer sends no GROUP.
        oVerse.OMgetDeviceInState("pd_ds_tm", 8, 6, false).OMsetGroupName("pd_ds_grp");
        string sMe = Me(oAdmin, "pd_ds_me");

        string sList = oAdmin.Ok("list_devices");
        foreach (string sName in new[] { "pd_ds_tm", "pd_ds_q", "pd_ds_ext", sMe }) Assert.Contains(sName + "\n", sList);
        // one device by name; all of a group; by aka
        string sInfo = oAdmin.Ok("display_device_info", NAME, "pd_ds_tm");
        Assert.Contains("pd_ds_tm", sInfo);
        Assert.Contains("timer", sInfo);
        Assert.DoesNotContain("pd_ds_q", sInfo);
        sInfo = oAdmin.Ok("display_device_info", GROUP, "pd_ds_grp");
        // The group selects the three pd_ds devices and not the connection's own device, which is
        // in no group.
        Assert.True(sInfo.Contains("pd_ds_tm") && sInfo.Contains("pd_ds_q") && sInfo.Contains("pd_ds_ext") && !sInfo.Contains(sMe), sInfo);
        Assert.Contains(sMe, oAdmin.Ok("display_device_info", AKA, "pd_ds_me"));
        Assert.Matches(@"pd_ds_tm\s+Open count :\s+1\s+Close count :\s+0", oAdmin.Ok("display_device_counts", NAME, "pd_ds_tm"));
        string sTimers = oAdmin.Ok("display_timer_info", GROUP, "pd_ds_grp");
        Assert.Matches(@"pd_ds_tm\s+State : enabled\s+Execution Frequency : 60\.0", sTimers);
        // Only timers of the selected group are listed, so the verse's log_timer is absent.
        Assert.DoesNotContain("log_timer", sTimers);
        Assert.Matches(@"pd_ds_q\s+State : disabled\s+Total messages queued :\s+0", oAdmin.Ok("display_queue_info", CATEGORY, "pd_ds_cat"));
        Assert.Matches(@"pd_ds_ext\s+State : disabled\s+Object : pd\.ExtObject\s+Parameter : pd_param", oAdmin.Ok("display_external_info", GROUP, "pd_ds_grp"));
        // For a device of another type the page still succeeds, but its text is only the header
        // line, which is stripped here to leave an empty string.
        Assert.Equal("", oAdmin.Ok("display_external_info", NAME, "pd_ds_tm").Replace("admin: display_external_info\n", ""));
        Assert.Matches(sMe + @" \(pd_ds_me\)\s+Io Type : socket server", oAdmin.Ok("display_io_info", NAME, sMe));
        Assert.Matches(sMe + @" \(pd_ds_me\)\s+Io Type : socket server\s+Local Address : .+\s+Peer Address : \S+", oAdmin.Ok("display_peer_info", NAME, sMe));
        Assert.Matches(sMe + @" \(pd_ds_me\)\s+input\s+0\s+\d+", oAdmin.Ok("display_buffer_info", NAME, sMe));
        Assert.Contains("Service Callback : com.prideren.omne.callbacks.print_timer_callback", oAdmin.Ok("display_device_callbacks", NAME, "pd_ds_tm"));

        // meters: the requests served and read on this connection; after a reset only the ones since
        Assert.Matches(@"Service Routine : [1-9]\d", oAdmin.Ok("display_device_meters", NAME, sMe));
        oAdmin.Ok("reset_device_meters", NAME, sMe);
        Assert.Matches(@"Service Routine : 1\s", oAdmin.Ok("display_device_meters", NAME, sMe));
        Assert.Matches(@"Logical reads : [1-9]\d", oAdmin.Ok("display_io_meters", NAME, sMe));
        oAdmin.Ok("reset_io_meters", NAME, sMe);
        Assert.Matches(@"Logical reads : 1\s", oAdmin.Ok("display_io_meters", NAME, sMe));
        // Asking for the IO meters of a timer answers code 6.
        Assert.Equal(6, AdminClient.Code(oAdmin.Run("display_io_meters", NAME, "pd_ds_tm")));

        // The timer is disabled first, since close_device refuses an enabled timer; pd_ds_ext was
        // never opened, so it is removed without closing.
        oAdmin.Ok("disable_timer", NAME, "pd_ds_tm");
        oAdmin.Ok("close_device", NAME, "pd_ds_tm");
        oAdmin.Ok("close_device", NAME, "pd_ds_q");
        foreach (string sName in new[] { "pd_ds_tm", "pd_ds_q", "pd_ds_ext" }) oAdmin.Ok("remove_device", NAME, sName);
        oAdmin.Ok("unset_device_aka");
      }
    }

    [Fact]
    public void DataSentByPageArrivesOnAnOutputFile()
    {
      OMNEVerse oVerse = Harness.Verse;
      string sFile = Path.Combine(Harness.sTmp, "pd_ms_out.bin");
      // Older content comes first: a 4-byte big-endian length of 60 and then 60 bytes, 64 in all,
      // so the final check can tell whether opening the device kept it.
      byte[] ayOld = Encoding.ASCII.GetBytes(new string('s', 64));   // older content: one frame of 60 bytes
      ayOld[0] = ayOld[1] = ayOld[2] = 0;
      ayOld[3] = 60;
      File.WriteAllBytes(sFile, ayOld);
      using (AdminClient oAdmin = new AdminClient("admin"))
      {
        // the file is the physical name of the device
        oAdmin.Ok("add_device", NAME, "pd_ms_out", TYPE, "io", OPEN, "open_output_file", PHYSICAL, sFile);
        // Sending to the device while it is still closed answers code 11.
        Assert.Equal(11, AdminClient.Code(oAdmin.Run("send_device_data", NAME, "pd_ms_out", TEXT, "pd closed")));
        oAdmin.Ok("open_device", NAME, "pd_ms_out");
        oAdmin.Ok("enable_output", NAME, "pd_ms_out");
        oAdmin.Ok("send_device_data", NAME, "pd_ms_out", TEXT, "pd sent");
        oAdmin.Ok("queue_data", NAME, "pd_ms_out", TEXT, "pd queued");
        // queue_data to log_timer, which is not an io device, answers code 11.
        Assert.Equal(11, AdminClient.Code(oAdmin.Run("queue_data", NAME, "log_timer", TEXT, "pd not io")));

        oAdmin.Ok("insert_into_broadcast_list", NAME, "pd_ms_out");
        // Inserting the same device twice answers code 8.
        Assert.Equal(8, AdminClient.Code(oAdmin.Run("insert_into_broadcast_list", NAME, "pd_ms_out")));
        Assert.Contains("pd_ms_out\n", oAdmin.Ok("list_broadcast_devices"));
        oAdmin.Ok("send_broadcast_data", TEXT, "pd to all");
        oAdmin.Ok("remove_from_broadcast_list", NAME, "pd_ms_out");
        Assert.DoesNotContain("pd_ms_out", oAdmin.Ok("list_broadcast_devices"));
        // After its removal from the list the device gets no broadcast, so this text must not
        // reach the file.
        oAdmin.Ok("send_broadcast_data", TEXT, "pd to nobody");

        oAdmin.Ok("close_device", NAME, "pd_ms_out");
        oAdmin.Ok("remove_device", NAME, "pd_ms_out");
      }
      // frames (u32 big-endian length + raw text) holding the messages in order, and no older content
      byte[] ayFile = File.ReadAllBytes(sFile);
      StringBuilder oText = new StringBuilder();
      // Walks the frames: "pd sent" is stored as 00 00 00 07 followed by its 7 bytes, so i goes
      // from 0 to 11; a tail shorter than 4 bytes is ignored.
      for (int i = 0; i + 4 <= ayFile.Length; )
      {
        int iLen = (ayFile[i] << 24) | (ayFile[i + 1] << 16) | (ayFile[i + 2] << 8) | ayFile[i + 3];
        oText.Append(Encoding.UTF8.GetString(ayFile, i + 4, iLen));
        i += 4 + iLen;
      }
      // Only the three delivered texts, in send order and with nothing of the older 60-byte frame.
      Assert.Equal("pd sentpd queuedpd to all", oText.ToString());
    }
  }
}
