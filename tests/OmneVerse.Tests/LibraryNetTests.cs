/*
 * Runs the library's network paths end to end on loopback: remote init that takes its settings
 * from a configuration server process, an SSL client checked against a certificate name, a plain
 * client routed through an HTTP CONNECT proxy, and a tunnel client stream. Each test builds its
 * own peer, drives the shared Harness.Verse against it, then removes the devices it added so later
 * tests in the "verse" collection start clean. Drop and DropServer wait through Harness.Until for
 * a device state before removing anything. TlsPeer and ConnectProxy do their socket work on
 * background threads and pass results back through fields that are read after a join or a wait.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> remote init against the configuration server stand-in, SSL clients, clients through an HTTP CONNECT proxy, HTTP tunnel streams</summary>
  [Collection("verse")]
  public class LibraryNetTests
  {
    [Fact]
    public void RemoteInitStaysUnlicensedAndTakesTheSettingsOfTheConfigurationServer()
    {
      string sTable = Path.Combine(Harness.sTmp, "net_settings"), sCfg = Path.Combine(Harness.sTmp, "net_config");
      // The second value holds an '=' of its own, and the NET_CFG_HOME assertion expects it back
      // whole, so only the first '=' on a line may split the name from the value.
      File.WriteAllLines(sTable, new[] { "NET_CFG_LEVEL=7", "NET_CFG_HOME=/srv/net=home" });
      using (Proc oLic = Proc.Stub("LicenceServer"))
      using (Proc oSrv = Stub("ConfigServer", sTable))
      {
        // Both config files share this tail, so only the configuration_server line differs between
        // them; one connect cycle and short delays keep the attempt against a dead port brief.
        string sRest = "\nlicense_server=127.0.0.1:" + oLic.iPort + "\nconnect_cycles=1\ncycle_delay=0.1\nread_timeout=2\nencoding=unencrypted\n";
        File.WriteAllText(sCfg, "configuration_server=127.0.0.1:" + oSrv.iPort + sRest);
        // Cleared so the test can show that remote init leaves the flag false; the finally block
        // calls Harness.License so other tests in the collection run licensed again.
        OMPrimal.PRO_bLicensed = false;
        try
        {
          OMMisc.OMinitRemote(new[] { "application" }, new[] { "net_tests" }, sCfg);
          Assert.False(OMPrimal.PRO_bLicensed);
          Assert.Equal("7", OMMisc.OMgetEnv("NET_CFG_LEVEL"));
          Assert.Equal("/srv/net=home", OMMisc.OMgetEnv("NET_CFG_HOME"));

          // the server's failure code, a missing file, tags without values, no server that answers
          File.Delete(sTable);
          // With the settings table deleted, the stub answers with a failure, and the first error
          // must be the stub's own code, 7, as received.
          Assert.Equal(7, Assert.Throws<OMException>(() => OMMisc.OMinitRemote(new string[0], new string[0], sCfg)).OMgetFirstError());
          Assert.Equal(OMErrors.OM_FILE_ERROR, Assert.Throws<OMException>(() =>
              OMMisc.OMinitRemote(new string[0], new string[0], sCfg + ".missing")).OMgetFirstError());
          // One tag with no value must fail as well, with first error 6.
          Assert.Equal(6, Assert.Throws<OMException>(() => OMMisc.OMinitRemote(new[] { "a" }, new string[0], sCfg)).OMgetFirstError());
          // FreePort gives a port that nothing listens on, so no server answers and the expected
          // first error is OM_ARGS_UNDEFINED.
          File.WriteAllText(sCfg, "configuration_server=127.0.0.1:" + FreePort() + sRest);
          Assert.Equal(OMErrors.OM_ARGS_UNDEFINED, Assert.Throws<OMException>(() =>
              OMMisc.OMinitRemote(new string[0], new string[0], sCfg)).OMgetFirstError());
          Assert.False(OMPrimal.PRO_bLicensed);
        }
        finally
        {
          // Unsets only the variables that exist, so the cleanup still works when the test failed
          // before they were set.
          foreach (string sName in new[] { "NET_CFG_LEVEL", "NET_CFG_HOME" }) if (OMMisc.OMgetEnv(sName) != null) OMMisc.OMunsetEnv(sName);
          Harness.License();
        }
      }
    }

    [Fact]
    public void SslClientReachesATrustedPeerOfItsCertificateNameAndRefusesAnotherName()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (X509Certificate2 oPeer = Cert("net_peer"), oOther = Cert("net_other"))
      using (X509Store oStore = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
      {
        // Both certificates go into the current user's Root store, so the chain checks out for
        // either one. The refusal then depends only on the name: the client expects "net_peer" and
        // oRefused presents "net_other".
        oStore.Open(OpenFlags.ReadWrite);
        // Copies built from RawData carry only the public certificate, so the store never holds
        // the private keys.
        X509Certificate2[] aoTrusted = { new X509Certificate2(oPeer.RawData), new X509Certificate2(oOther.RawData) };
        foreach (X509Certificate2 oCert in aoTrusted) oStore.Add(oCert);
        try
        {
          TlsPeer oRefused = new TlsPeer(oOther);
          oVerse.OMaddSslClient("net_ssl", "127.0.0.1:" + oRefused.iPort, null, null, null, "net_peer", OMNEVerse.PAGES_ENC_NAME,
                                OMNEVerse.CALLBACKS_ENC_NAME, "null_stream_callback", null, null, null, null, 4000, null, OMStream.NO_ENCODING);
          OMException oExc = Assert.Throws<OMException>(() => oVerse.OMopenSslClient("net_ssl"));
          Assert.Equal(OMErrors.AUTH_FAILED, oExc.OMgetFirstError());
          // Received waits for the peer thread; null shows that no frame reached the peer after
          // the failed handshake.
          Assert.Null(oRefused.Received());
          // Removed first so the same client name can be added again against the accepting peer.
          oVerse.OMremoveClient("net_ssl");

          TlsPeer oAccepted = new TlsPeer(oPeer);
          oVerse.OMaddSslClient("net_ssl", "127.0.0.1:" + oAccepted.iPort, null, null, null, "net_peer", OMNEVerse.PAGES_ENC_NAME,
                                OMNEVerse.CALLBACKS_ENC_NAME, "null_stream_callback", null, null, null, null, 4000, null, OMStream.NO_ENCODING);
          oVerse.OMopenSslClient("net_ssl");
          oVerse.OMenableOutput("net_ssl");
          OMNM oNM = new OMNM();
          oNM.OMaddData(0, "net_over_tls");
          oVerse.OMsendMessage("net_ssl", oNM.OMwriteMsg());
          byte[] ayGot = oAccepted.Received();
          Assert.NotNull(ayGot);
          // The peer keeps the raw frame body, which parses back as an OMMessage with the sent
          // string in field 0.
          Assert.Equal("net_over_tls", new OMNM(new OMMessage(ayGot)).OMgetDataString(0, 0));
          Drop(oVerse, "net_ssl");
        }
        finally
        {
          foreach (X509Certificate2 oCert in aoTrusted) oStore.Remove(oCert);
        }
      }
    }

    [Fact]
    public void ClientThroughAConnectProxyReachesTheAdminConnectorAndARefusingProxyFailsTheOpen()
    {
      OMNEVerse oVerse = Harness.Verse;
      using (ConnectProxy oRefusing = new ConnectProxy(false), oProxy = new ConnectProxy(true))
      {
        oVerse.OMaddClient("net_proxied", "admin", "127.0.0.1:" + oRefusing.iPort, null, OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME,
                           "null_stream_callback", null, null, null, null, 4000, null, OMStream.NO_ENCODING);
        // The proxy answers 403, and the open must fail with first error 1004.
        Assert.Equal(1004, Assert.Throws<OMException>(() => oVerse.OMopenClient("net_proxied")).OMgetFirstError());
        oVerse.OMremoveClient("net_proxied");

        oVerse.OMaddClient("net_proxied", "admin", "127.0.0.1:" + oProxy.iPort, null, OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME,
                           "null_stream_callback", null, null, null, null, 4000, null, OMStream.NO_ENCODING);
        oVerse.OMopenClient("net_proxied");
        oVerse.OMenableOutput("net_proxied");
        OMNM oNM = new OMNM();
        oNM.OMaddData(0, "set_device_aka");
        oNM.OMaddData(10002, "net_came_by_proxy");
        oVerse.OMsendMessage("net_proxied", oNM.OMwriteMsg());
        // The message asks the admin connector to set its device's aka. A server device with that
        // aka can only appear if the bytes passed through the relaying proxy.
        Assert.True(Harness.Until(() => ByAka(oVerse, "net_came_by_proxy") != null));
        Assert.StartsWith("CONNECT ", oProxy.sRequest);
        Drop(oVerse, "net_proxied");
        // The server device is removed after the client is dropped, because DropServer waits for
        // that device's state before removing it.
        DropServer(oVerse, "net_came_by_proxy");
      }
    }

    [Fact]
    public void TunnelClientStreamRunsAPageThroughATunnelConnector()
    {
      OMNEVerse oVerse = Harness.Verse;
      oVerse.OMaddTnlConnector("net_tnl", "net_tnl", null, OMNEVerse.CALLBACKS_ENC_NAME, OMNEVerse.PAGES_ENC_NAME,
                               OMNEVerse.CONNECTOR_CALLBACK, OMNEVerse.ADMIN_CALLBACK, "", "", null);
      oVerse.OMopenConnector("net_tnl");
      oVerse.OMenableConnector("net_tnl");
      try
      {
        OMAddress oAddr = new OMResolver().OMresolveAddr("net_tnl");
        // Uses the resolved address, and falls back to the host when no address came back.
        OMTnlClientStream oStream = new OMTnlClientStream(oAddr.OMgetAddress() ?? oAddr.OMgetHost(), oAddr.OMgetPort(), "net_tnl_client", "net_tnl", OMTags.AUTHENTICATE);
        // Bounds each blocking receive on the stream's socket to 5 seconds, so a missing reply
        // ends the loop below with an exception.
        oStream.PRO_oSocket.ReceiveTimeout = 5000;
        OMNM oNM = new OMNM();
        oNM.OMaddData(0, "set_device_aka");
        oNM.OMaddData(32765, "english");
        oNM.OMaddData(10002, "net_came_by_tunnel");
        oStream.OMputMessage(oNM.OMwriteMsg());
        OMNM oLast = null;
        // Reads messages until a record carrying field 32766 arrives. The inner loop copies every
        // record in turn, so oLast is the last record of the latest message.
        while (oLast == null || oLast.OMgetFieldCount(32766) == 0)
        {
          OMNM oRead = new OMNM(oStream.OMgetMessage());
          for (bool b = oRead.OMfirst(); b; b = oRead.OMnext()) oLast = oRead.OMcopy();
        }
        Assert.Equal("", oLast.OMgetDataString(32766, 0));
        Assert.NotNull(ByAka(oVerse, "net_came_by_tunnel"));
        Assert.True(new OMHttp().OMcheckRq(new OMHttp(oStream.PRO_sPeer).OMgetRqHdr(0)));   // absolute-form request line
        oStream.OMcloseStream();
        DropServer(oVerse, "net_came_by_tunnel");
      }
      finally
      {
        oVerse.OMdisableConnector("net_tnl");
        oVerse.OMcloseConnector("net_tnl");
        // The wait's result is not asserted here, so the connector is removed even if the wait
        // runs out.
        Harness.Until(() => oVerse.OMgetDeviceInState("net_tnl", 8, 6, false).OMgetState() == 2);
        oVerse.OMremoveConnector("net_tnl");
      }
    }

    // ---- helpers ----

    /// <summary> a stand-in of stubs/ with more arguments after its port</summary>
    private static Proc Stub(string sName, string sArgs)
    {
      // Port argument 0, then sArgs in quotes so a path with spaces stays one argument. The first
      // stdout line must end in ":port"; for example, a line ending ":50123" gives port 50123.
      Proc oStub = new Proc(Harness.Dll("stubs/" + sName, sName), "0 \"" + sArgs + "\"", null);
      string sLine = oStub.oProc.StandardOutput.ReadLine();
      oStub.iPort = int.Parse(sLine.Substring(sLine.LastIndexOf(':') + 1));
      return oStub;
    }

    private static int FreePort()
    {
      // Port 0 lets the system pick a free port. After Stop nothing listens there, though another
      // process could take it.
      TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
      oListener.Start();
      int iPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
      oListener.Stop();
      return iPort;
    }

    private static OMDeviceInfo ByAka(OMNEVerse oVerse, string sAka)
    {
      // Loops over a copy of the device list and returns the first device whose aka matches, or
      // null.
      foreach (OMDeviceInfo oInfo in new ArrayList(oVerse.OMgetDeviceList())) if (oInfo.OMgetAka() == sAka) return oInfo;
      return null;
    }

    /// <summary> removes the server device (of a connector) named sAka once its peer has gone and it is closed</summary>
    private static void DropServer(OMNEVerse oVerse, string sAka)
    {
      OMDeviceInfo oInfo = ByAka(oVerse, sAka);
      Assert.True(Harness.Until(() => oInfo.OMgetState() == 2));
      oVerse.OMremoveServer(oInfo.OMgetDeviceName());
    }

    /// <summary> closes a client and removes it once closed</summary>
    private static void Drop(OMNEVerse oVerse, string sName)
    {
      oVerse.OMcloseClient(sName);
      // Unlike DropServer, this wait is not asserted, so removal goes ahead even if the state
      // never comes.
      Harness.Until(() => oVerse.OMgetDeviceInState(sName, 8, 6, false).OMgetState() == 2);
      oVerse.OMremoveClient(sName);
    }

    /// <summary> a self-signed certificate for name sName (subject CN and DNS name), with its key</summary>
    private static X509Certificate2 Cert(string sName)
    {
      using (RSA oKey = RSA.Create(2048))
      {
        // The name is both the subject CN and a DNS SAN, so host name checks against either field
        // match it.
        CertificateRequest oReq = new CertificateRequest("CN=" + sName, oKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        SubjectAlternativeNameBuilder oSan = new SubjectAlternativeNameBuilder();
        oSan.AddDnsName(sName);
        oReq.CertificateExtensions.Add(oSan.Build());
        // The PKCS#12 round trip yields a certificate that holds its own private key, still usable
        // after oKey is disposed. The validity window runs from one day before to one day after
        // now.
        using (X509Certificate2 oCert = oReq.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
          return X509CertificateLoader.LoadPkcs12(oCert.Export(X509ContentType.Pfx), null);
      }
    }

    private static byte[] ReadFrame(Stream oStream)
    {
      byte[] ayLen = ReadFully(oStream, 4);
      // Each frame is a 4-byte big-endian length, then the body. For example, 0,0,0,2 followed by
      // "IM" gives a 2-byte body. The result is null if the stream ends early.
      return ayLen == null ? null : ReadFully(oStream, ayLen[0] << 24 | ayLen[1] << 16 | ayLen[2] << 8 | ayLen[3]);
    }

    private static byte[] ReadFully(Stream oStream, int iLen)
    {
      byte[] ayBuf = new byte[iLen];
      // Read may return fewer bytes than asked, so the loop gathers them until iLen; a zero or
      // negative read means the stream ended and gives null.
      for (int iRead = 0, iGot; iRead < iLen; iRead += iGot)
        if ((iGot = oStream.Read(ayBuf, iRead, iLen - iRead)) <= 0) return null;
      return ayBuf;
    }

    /// <summary> a TLS peer as an OmneVerse server: one connection, answers the RU frame with IM, keeps the next frame</summary>
    private sealed class TlsPeer
    {
      public readonly int iPort;
      private readonly Thread PRI_oThread;
      private byte[] PRI_ayFrame;

      public TlsPeer(X509Certificate2 oCert)
      {
        // The listener starts before the thread does, so iPort is known and a client may connect
        // before the thread reaches Accept.
        TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
        oListener.Start();
        iPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
        PRI_oThread = new Thread(() =>
        {
          try
          {
            using (TcpClient oClient = oListener.AcceptTcpClient())
            using (SslStream oSsl = new SslStream(oClient.GetStream()))
            {
              // Stopping after the first accept limits the peer to one connection.
              oListener.Stop();
              oClient.ReceiveTimeout = 5000;
              // TLS 1.2 only, with no client certificate and no revocation check.
              oSsl.AuthenticateAsServer(oCert, false, SslProtocols.Tls12, false);
              byte[] ayAuth = ReadFrame(oSsl);
              // The first frame must begin with 'R','U'; otherwise the thread ends and PRI_ayFrame
              // stays null.
              if (ayAuth == null || ayAuth[0] != 'R' || ayAuth[1] != 'U') return;
              // A framed reply: length 2, then "IM".
              oSsl.Write(new byte[] { 0, 0, 0, 2, (byte)'I', (byte)'M' });
              PRI_ayFrame = ReadFrame(oSsl);
            }
          }
          catch (Exception) { }
        }) { IsBackground = true };
        PRI_oThread.Start();
      }

      /// <summary> the frame the client sent after the handshake (null if none)</summary>
      public byte[] Received()
      {
        // Waits up to 10 seconds for the thread, then returns whatever frame it stored.
        PRI_oThread.Join(10000);
        return PRI_ayFrame;
      }
    }

    /// <summary> an HTTP CONNECT proxy: answers 200 and relays both ways, or answers 403</summary>
    private sealed class ConnectProxy : IDisposable
    {
      public readonly int iPort;
      public string sRequest;
      private readonly TcpListener PRI_oListener = new TcpListener(IPAddress.Loopback, 0);

      public ConnectProxy(bool bAccept)
      {
        PRI_oListener.Start();
        iPort = ((IPEndPoint)PRI_oListener.LocalEndpoint).Port;
        new Thread(() =>
        {
          try
          {
            // Accepts connections until Dispose stops the listener; AcceptSocket then throws, and
            // the catch ends the thread.
            while (true)
            {
              Socket oIn = PRI_oListener.AcceptSocket();
              StringBuilder oHdr = new StringBuilder();
              byte[] ayOne = new byte[1];
              while (!oHdr.ToString().EndsWith("\r\n\r\n") && oIn.Receive(ayOne) == 1) oHdr.Append((char)ayOne[0]);
              sRequest = oHdr.ToString();
              if (!bAccept)
              {
                oIn.Send(Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\n\r\n"));
                oIn.Close();
                continue;
              }
              string[] asTarget = sRequest.Split(' ')[1].Split(':');
              Socket oOut = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
              oOut.Connect(asTarget[0], int.Parse(asTarget[1]));
              oIn.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n\r\n"));
              // One relay thread for each direction, so traffic flows both ways at once.
              Relay(oIn, oOut);
              Relay(oOut, oIn);
            }
          }
          catch (Exception) { }
        }) { IsBackground = true }.Start();
      }

      private static void Relay(Socket oFrom, Socket oTo)
      {
        new Thread(() =>
        {
          try
          {
            // Both streams own their sockets, so when the copy ends or fails, both sockets are
            // closed.
            using (NetworkStream oIn = new NetworkStream(oFrom, true), oOut = new NetworkStream(oTo, true)) oIn.CopyTo(oOut);
          }
          catch (Exception) { }
        }) { IsBackground = true }.Start();
      }

      public void Dispose()
      {
        PRI_oListener.Stop();
      }
    }
  }
}
