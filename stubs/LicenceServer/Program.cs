// Stand-in for the OmneVerse licence server. It ALWAYS REFUSES: it never grants a licence.
// Exchange (as LicSrvr performs it): frames of u32 big-endian length + payload.
//   1. auth frame "RU" + u16 len + name  -> answered "NO" (a real server would say "IM").
//   2. licence request frame (an NM)      -> answered with a zero-length frame (no licence), then the connection is closed.
// Frames and listen loop: stubs/Wire.cs.
// Usage: LicenceServer [port]   (default 0 = ephemeral); prints "listening on 127.0.0.1:<port>".
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using static Wire;

static class Program
{
	static void Main(string[] asArgs)
	{
		listen(asArgs.Length > 0 ? int.Parse(asArgs[0]) : 0, "connection ended: ", refuse);
	}

	static void refuse(TcpClient oClient, Stream oStream)
	{
		oClient.ReceiveTimeout = 10000;
		byte[] ayAuth = readFrame(oStream);
		if (ayAuth == null)
		{
			return;
		}
		Console.WriteLine("refusing " + oClient.Client.RemoteEndPoint);
		writeFrame(oStream, Encoding.ASCII.GetBytes("NO"));
		if (readFrame(oStream) != null)
		{
			writeFrame(oStream, new byte[0]);
		}
	}
}
