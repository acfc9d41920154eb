/*
 * Runs three independent checks. The first is a licence check against a stub server, after which
 * OMPrimal must stay unlicensed and constructing a verse must throw. The second is how
 * OMErrors.OMappend keeps the first and last codes of an error chain. The third is whole-message
 * round trips through OMClientStream over a loopback socket pair, once for each zlib encoding.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> the licence check, the error chain, the zlib stream encoding</summary>
  [Collection("verse")]
  public class CoreTests
  {
    [Fact]
    public void RefusingLicenceServerLeavesTheProcessUnlicensedAndNoVerseStarts()
    {
      using (Proc oLic = Proc.Stub("LicenceServer"))
      {
        // The static flag is cleared first, so the assertion shows that the check itself left it
        // false.
        OMPrimal.PRO_bLicensed = false;
        OMPrimal.checkLicense(new ArrayList { "127.0.0.1:" + oLic.iPort }, null, 1, 0.1, 2.0);
        Assert.False(OMPrimal.PRO_bLicensed);

        OMException oExc = Assert.Throws<OMException>(() => new OMNEVerse("unlicensed", Harness.BrokerAddr,
            Harness.BrokerAddr, "127.0.0.1:9", Harness.DOMAIN, "log_file", "omne.log", Harness.sTmp,
            null, null, null, null, false, true, false, false, false));
        // The constructor fails with code 13, and its text includes that code's standard
        // description.
        Assert.Equal(13, oExc.OMgetLastError());
        Assert.Contains(OMErrors.OMgetErrorDesc(13), oExc.OMgetErrorText());
      }
    }

    [Fact]
    public void AppendKeepsTheFirstAndTheLastErrorOfAChain()
    {
      // Code 7 is created, then 1004 and 1011 are appended: the first error stays 7, the last
      // becomes 1011, and the middle text survives in the chain.
      OMException oExc = OMErrors.OMcreate(7, this, "inner");
      oExc = OMErrors.OMappend(oExc, 1004, "Outer", "middle");
      oExc = OMErrors.OMappend(oExc, 1011, this, "outer");
      Assert.Equal(7, oExc.OMgetFirstError());
      Assert.Equal(1011, oExc.OMgetLastError());
      Assert.Contains("middle", oExc.OMgetErrorText());
    }

    [Theory]
    [InlineData(OMStream.DFL_ENCODING)]
    [InlineData(OMStream.LOC_DFL_ENCODING)]
    public void MessagesThroughAZlibEncodedStreamArriveWhole(int iEncoding)
    {
      TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
      oListener.Start();
      Socket oOut = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      // Connect completes against the listener's backlog, so AcceptSocket on the same thread
      // returns at once; stopping the listener afterwards leaves the accepted socket open.
      oOut.Connect((IPEndPoint)oListener.LocalEndpoint);
      OMClientStream oWriter = new OMClientStream(oOut, "writer", iEncoding);
      OMClientStream oReader = new OMClientStream(oListener.AcceptSocket(), "reader", iEncoding);
      oListener.Stop();
      for (int i = 0; i < 3; i++)
      {
        OMNM oNM = new OMNM();
        oNM.OMaddData(0, "message " + i);
        // The payloads are 0, 5000 and 10000 characters long, so the first message carries an
        // empty field and the later ones several kilobytes through the encoder.
        oNM.OMaddData(20008, new string('x', 5000 * i));
        oWriter.OMputMessage(oNM.OMwriteMsg());
        OMNM oRead = new OMNM(oReader.OMgetMessage());
        Assert.Equal("message " + i, oRead.OMgetDataString(0, 0));
        Assert.Equal(5000 * i, oRead.OMgetDataString(20008, 0).Length);
      }
      oWriter.OMcloseStream();
      oReader.OMcloseStream();
    }
  }
}
