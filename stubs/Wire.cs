// Wire code shared by the stand-ins in stubs/ (Broker, ConfigServer, LicenceServer; each compiles this file in):
// frame = u32 BE payload length + payload; payload = NMs back to back;
// NM = "BB" + u32 BE field count + per field (u16 BE id + u32 BE length + UTF-8 data).
global using NM = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>Frames, the NM codec and the listen loop of the stand-ins.</summary>
static class Wire
{
	/// <summary>Listens on 127.0.0.1:iPort (0 = ephemeral), prints "listening on 127.0.0.1:" + the port, then runs
	/// oServe on its own background thread per connection; an exception ends it, printed after sFail.</summary>
	public static void listen(int iPort, string sFail, Action<TcpClient, Stream> oServe)
	{
		TcpListener oLsn = new TcpListener(IPAddress.Loopback, iPort);
		oLsn.Start();
		Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)oLsn.LocalEndpoint).Port);
		Console.Out.Flush();
		while (true)
		{
			TcpClient oCli = oLsn.AcceptTcpClient();
			new Thread(() =>
			{
				try { using (oCli) using (NetworkStream oStr = oCli.GetStream()) oServe(oCli, oStr); }
				catch (Exception oExc) { Console.WriteLine(sFail + oExc.Message); }
			}) { IsBackground = true }.Start();
		}
	}

	/// <summary>Reads one frame; null when the stream ends.</summary>
	public static byte[] readFrame(Stream oStr)
	{
		byte[] ayLen = readFull(oStr, 4);
		return ayLen == null ? null : readFull(oStr, u32(ayLen, 0));
	}

	static byte[] readFull(Stream oStr, int iLen)
	{
		byte[] ayBuf = new byte[iLen];
		for (int iOff = 0, iRd; iOff < iLen; iOff += iRd)
			if ((iRd = oStr.Read(ayBuf, iOff, iLen - iOff)) <= 0) return null;
		return ayBuf;
	}

	/// <summary>Writes ayData as one frame.</summary>
	public static void writeFrame(Stream oStr, byte[] ayData)
	{
		MemoryStream oMs = new MemoryStream();
		put32(oMs, ayData.Length);
		oMs.Write(ayData, 0, ayData.Length);
		oMs.WriteTo(oStr);
		oStr.Flush();
	}

	static int u32(byte[] ay, int i) { return ay[i] << 24 | ay[i + 1] << 16 | ay[i + 2] << 8 | ay[i + 3]; }

	static void put32(MemoryStream oMs, int i) { oMs.Write(new byte[] { (byte)(i >> 24), (byte)(i >> 16), (byte)(i >> 8), (byte)i }, 0, 4); }

	public static void add(NM oNm, int iId, string sValue) { oNm.Add(new KeyValuePair<int, string>(iId, sValue)); }

	public static string get(NM oNm, int iId)
	{
		foreach (KeyValuePair<int, string> oF in oNm) if (oF.Key == iId) return oF.Value;
		return null;
	}

	/// <summary>Splits a payload into NMs (fields with id 65535 are deleted ones and skipped).</summary>
	public static List<NM> decode(byte[] ay)
	{
		List<NM> oNms = new List<NM>();
		for (int i = 0; i < ay.Length; )
		{
			if (ay.Length < i + 6 || ay[i] != 'B' || ay[i + 1] != 'B') throw new InvalidDataException("bad NM header");
			NM oNm = new NM();
			int iCount = u32(ay, i + 2), iId;
			for (i += 6; iCount-- > 0; i += 6 + u32(ay, i + 2))
				if ((iId = ay[i] << 8 | ay[i + 1]) != 65535) add(oNm, iId, Encoding.UTF8.GetString(ay, i + 6, u32(ay, i + 2)));
			oNms.Add(oNm);
		}
		return oNms;
	}

	/// <summary>The NMs back to back, as a frame payload.</summary>
	public static byte[] encode(List<NM> oNms)
	{
		MemoryStream oMs = new MemoryStream();
		foreach (NM oNm in oNms)
		{
			oMs.WriteByte((byte)'B'); oMs.WriteByte((byte)'B');
			put32(oMs, oNm.Count);
			foreach (KeyValuePair<int, string> oF in oNm)
			{
				byte[] ayData = Encoding.UTF8.GetBytes(oF.Value);
				oMs.WriteByte((byte)(oF.Key >> 8)); oMs.WriteByte((byte)oF.Key);
				put32(oMs, ayData.Length);
				oMs.Write(ayData, 0, ayData.Length);
			}
		}
		return oMs.ToArray();
	}
}
