// Stand-in for the OmneVerse licence server. It ALWAYS REFUSES: it never grants a licence.
// Exchange (as LicSrvr performs it): frames of u32 big-endian length + payload.
//   1. auth frame "RU" + u16 len + name  -> answered "NO" (a real server would say "IM").
//   2. licence request frame (an NM)      -> answered with a zero-length frame (no licence), then the connection is closed.
// Usage: LicenceServer [port]   (default 0 = ephemeral); prints "listening on 127.0.0.1:<port>".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
	static int Main(string[] asArgs)
	{
		int iPort = asArgs.Length > 0 ? int.Parse(asArgs[0]) : 0;
		TcpListener oListener = new TcpListener(IPAddress.Loopback, iPort);
		oListener.Start();
		Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint) oListener.LocalEndpoint).Port);
		Console.Out.Flush();
		while (true)
		{
			TcpClient oClient = oListener.AcceptTcpClient();
			new Thread(() => refuse(oClient)) { IsBackground = true }.Start();
		}
	}

	static void refuse(TcpClient oClient)
	{
		try
		{
			using (oClient)
			using (NetworkStream oStream = oClient.GetStream())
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
		catch (Exception oExc)
		{
			Console.WriteLine("connection ended: " + oExc.Message);
		}
	}

	static byte[] readFrame(Stream oStream)
	{
		byte[] ayLen = readFully(oStream, 4);
		if (ayLen == null)
		{
			return null;
		}
		int iLen = (ayLen[0] << 24) | (ayLen[1] << 16) | (ayLen[2] << 8) | ayLen[3];
		if (iLen < 0 || iLen > 1 << 20)
		{
			return null;
		}
		return readFully(oStream, iLen);
	}

	static byte[] readFully(Stream oStream, int iLen)
	{
		byte[] ayBuf = new byte[iLen];
		for (int iRead = 0, iGot; iRead < iLen; iRead += iGot)
		{
			if ((iGot = oStream.Read(ayBuf, iRead, iLen - iRead)) == 0)
			{
				return null;
			}
		}
		return ayBuf;
	}

	static void writeFrame(Stream oStream, byte[] ayData)
	{
		byte[] ayFrame = new byte[4 + ayData.Length];
		ayFrame[0] = (byte) (ayData.Length >> 24);
		ayFrame[1] = (byte) (ayData.Length >> 16);
		ayFrame[2] = (byte) (ayData.Length >> 8);
		ayFrame[3] = (byte) ayData.Length;
		ayData.CopyTo(ayFrame, 4);
		oStream.Write(ayFrame, 0, ayFrame.Length);
		oStream.Flush();
	}
}
