// Stand-in for an OmneVerse configuration server (the server OMMisc.OMinitRemote converses with, plain/unencrypted mode):
// per connection it answers the auth frame "RU" + u16 BE len + "configuration_server" with "IM" (any other name: "NO"),
// then answers each "configuration_request" NM with one frame of two NMs, in the shape OMMisc.converseRemote and
// OMRequest.OMconsume read:
//   {32767: "configuration_request", 32758: "override_local_env", (31100: NAME, 31101: VALUE)...}  the settings table
//   {32767: "configuration_request", 32766: ""}                                                   done, code 0
// The table is the settings file named on the command line, read at each request: one NAME=VALUE a line.
// Without a readable file the reply is {32767, 32766: ["7", "no settings"]}; another request gets ["6", "unknown request"].
// Wire: frame = u32 BE payload length + payload; NM = "BB" + u32 BE field count + per field (u16 BE id + u32 BE length + UTF-8 data).
// Usage: ConfigServer [port] [settings file]   (port 0 = ephemeral; prints "listening on 127.0.0.1:<port>")
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using NM = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>;

static class Program
{
	const int REQUEST = 0, RESPONSE = 32767, CODE = 32766, INSTRUCTION = 32758, ENV_NAME = 31100, ENV_VALUE = 31101;
	static string PRI_sTable;

	static int Main(string[] asArgs)
	{
		TcpListener oListener = new TcpListener(IPAddress.Loopback, asArgs.Length > 0 ? int.Parse(asArgs[0]) : 0);
		PRI_sTable = asArgs.Length > 1 ? asArgs[1] : null;
		oListener.Start();
		Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)oListener.LocalEndpoint).Port);
		Console.Out.Flush();
		while (true)
		{
			TcpClient oClient = oListener.AcceptTcpClient();
			new Thread(() => serve(oClient)) { IsBackground = true }.Start();
		}
	}

	static void serve(TcpClient oClient)
	{
		try
		{
			using (oClient)
			using (NetworkStream oStream = oClient.GetStream())
			{
				oClient.ReceiveTimeout = 10000;
				byte[] ayAuth = readFrame(oStream);
				bool bOk = ayAuth != null && ayAuth.Length > 4 && Encoding.ASCII.GetString(ayAuth, 4, ayAuth.Length - 4) == "configuration_server";
				writeFrame(oStream, Encoding.ASCII.GetBytes(bOk ? "IM" : "NO"));
				for (byte[] ayRq; bOk && (ayRq = readFrame(oStream)) != null; )
				{
					List<NM> oOut = answer(get(decode(ayRq)[0], REQUEST));
					writeFrame(oStream, encode(oOut));
				}
			}
		}
		catch (Exception oExc)
		{
			Console.WriteLine("connection ended: " + oExc.Message);
		}
	}

	/// <summary> the reply NMs to request sRq: the settings as one override instruction, then the finish</summary>
	static List<NM> answer(string sRq)
	{
		NM oSettings = new NM(), oDone = new NM();
		add(oSettings, RESPONSE, sRq ?? ""); add(oDone, RESPONSE, sRq ?? "");
		if (sRq != "configuration_request") { add(oDone, CODE, "6"); add(oDone, CODE, "unknown request"); return new List<NM> { oDone }; }
		if (PRI_sTable == null || !File.Exists(PRI_sTable)) { add(oDone, CODE, "7"); add(oDone, CODE, "no settings"); return new List<NM> { oDone }; }
		add(oSettings, INSTRUCTION, "override_local_env");
		foreach (string sLine in File.ReadAllLines(PRI_sTable))
		{
			int iAt = sLine.IndexOf('=');
			if (iAt <= 0) continue;
			add(oSettings, ENV_NAME, sLine.Substring(0, iAt));
			add(oSettings, ENV_VALUE, sLine.Substring(iAt + 1));
		}
		add(oDone, CODE, "");
		Console.WriteLine("configuration_request: " + (oSettings.Count - 2) / 2 + " settings");
		return new List<NM> { oSettings, oDone };
	}

	static void add(NM oNm, int iId, string sValue) { oNm.Add(new KeyValuePair<int, string>(iId, sValue)); }

	static string get(NM oNm, int iId)
	{
		foreach (KeyValuePair<int, string> oF in oNm) if (oF.Key == iId) return oF.Value;
		return null;
	}

	static int u32(byte[] ay, int i) { return ay[i] << 24 | ay[i + 1] << 16 | ay[i + 2] << 8 | ay[i + 3]; }

	static List<NM> decode(byte[] ay)
	{
		List<NM> oNms = new List<NM>();
		for (int i = 0; i < ay.Length; )
		{
			if (ay.Length < i + 6 || ay[i] != 'B' || ay[i + 1] != 'B') throw new InvalidDataException("bad NM header");
			NM oNm = new NM();
			int iCount = u32(ay, i + 2);
			for (i += 6; iCount-- > 0; i += 6 + u32(ay, i + 2))
				add(oNm, ay[i] << 8 | ay[i + 1], Encoding.UTF8.GetString(ay, i + 6, u32(ay, i + 2)));
			oNms.Add(oNm);
		}
		return oNms;
	}

	static void put32(MemoryStream oMs, int i) { oMs.Write(new byte[] { (byte)(i >> 24), (byte)(i >> 16), (byte)(i >> 8), (byte)i }, 0, 4); }

	static byte[] encode(List<NM> oNms)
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

	static byte[] readFrame(Stream oStream)
	{
		byte[] ayLen = readFully(oStream, 4);
		return ayLen == null ? null : readFully(oStream, u32(ayLen, 0));
	}

	static byte[] readFully(Stream oStream, int iLen)
	{
		byte[] ayBuf = new byte[iLen];
		for (int iRead = 0, iGot; iRead < iLen; iRead += iGot)
			if ((iGot = oStream.Read(ayBuf, iRead, iLen - iRead)) <= 0) return null;
		return ayBuf;
	}

	static void writeFrame(Stream oStream, byte[] ayData)
	{
		MemoryStream oMs = new MemoryStream();
		put32(oMs, ayData.Length);
		oMs.Write(ayData, 0, ayData.Length);
		oStream.Write(oMs.ToArray(), 0, (int)oMs.Length);
		oStream.Flush();
	}
}
