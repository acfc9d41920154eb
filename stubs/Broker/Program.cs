// Stand-in for the OmneVerse local broker (MLB) and domain server (DMN): serves ping, mrv_lb_set_info,
// mrv_lb_delete, mrv_lb and mrv_show_tree over an in-memory name -> address table, in exactly the shapes
// OMResolver (src/com/prideren/omne/om/OMResolver.cs) and LbTask/DsTask (src/res/src/omneverse/OMLbiCtxt.cs) parse.
// Wire: frame = u32 BE payload length + payload; payload = NMs back to back;
// NM = "BB" + u32 BE field count + per field (u16 BE id + u32 BE length + UTF-8 data).
// Usage: dotnet run --project stubs/Broker -- [port]   (default 0 = ephemeral; prints "listening on 127.0.0.1:<port>")
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using NM = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>;

namespace OmneVerse.Stubs.Broker
{
	/// <summary>MLB + DMN stand-in: one thread per connection, one reply frame per request frame.</summary>
	public static class Program
	{
		const int NM_REQ = 0, DEV_TAG = 10000, NHOST_TAG = 10046, RDMN_TAG = 10045, ERROR_CODE_TAG = 32766;
		static readonly Dictionary<string, string> PRI_oTable = new Dictionary<string, string>();
		static string PRI_sSelf;

		public static int Main(string[] args)
		{
			int iPort = args.Length > 0 ? int.Parse(args[0]) : 0;
			TcpListener oLsn = new TcpListener(IPAddress.Loopback, iPort);
			oLsn.Start();
			PRI_sSelf = "127.0.0.1:" + ((IPEndPoint)oLsn.LocalEndpoint).Port;
			Console.WriteLine("listening on " + PRI_sSelf);
			Console.Out.Flush();
			while (true)
			{
				TcpClient oCli = oLsn.AcceptTcpClient();
				Thread t = new Thread(() => serve(oCli));
				t.IsBackground = true;
				t.Start();
			}
		}

		/// <summary>Reads frames until the peer closes; answers each with one frame.</summary>
		static void serve(TcpClient oCli)
		{
			try
			{
				using (oCli)
				using (NetworkStream oStr = oCli.GetStream())
				{
					byte[] ayFrame;
					while ((ayFrame = readFrame(oStr)) != null)
						writeFrame(oStr, answer(decode(ayFrame)));
				}
			}
			catch (Exception oExc) { Console.WriteLine("connection error: " + oExc.Message); }
		}

		/// <summary>Table key: the device name without any "@domain" suffix.</summary>
		static string key(string sName)
		{
			int iPos = sName.IndexOf('@');
			return iPos < 0 ? sName : sName.Substring(0, iPos);
		}

		static string get(NM oNm, int iId)
		{
			foreach (KeyValuePair<int, string> oF in oNm) if (oF.Key == iId) return oF.Value;
			return null;
		}

		static NM nm(params object[] ayPairs)
		{
			NM oNm = new NM();
			for (int i = 0; i < ayPairs.Length; i += 2) oNm.Add(new KeyValuePair<int, string>((int)ayPairs[i], (string)ayPairs[i + 1]));
			return oNm;
		}

		/// <summary>Builds the reply NMs for the first request NM of a frame.</summary>
		static List<NM> answer(List<NM> oNms)
		{
			NM oRq = oNms.Find(o => get(o, NM_REQ) != null);
			string sReq = oRq == null ? null : get(oRq, NM_REQ), sName = oRq == null ? null : get(oRq, DEV_TAG), sAddr;
			List<NM> oOut = new List<NM>();
			string sLog;
			lock (PRI_oTable)
			{
				switch (sReq)
				{
					case "ping":
						sLog = "ok";
						break;
					case "mrv_lb_set_info":
						sAddr = get(oRq, NHOST_TAG);
						PRI_oTable[key(sName)] = sAddr;
						sLog = sName + " = " + sAddr;
						break;
					case "mrv_lb_delete":
						sLog = sName + (sName != null && PRI_oTable.Remove(key(sName)) ? " removed" : " was not registered");
						break;
					case "mrv_lb":
						if (sName != null && PRI_oTable.TryGetValue(key(sName), out sAddr)) { oOut.Add(nm(DEV_TAG, sName, NHOST_TAG, sAddr)); sLog = sName + " -> " + sAddr; }
						else sLog = sName + " not found";
						break;
					case "mrv_show_tree":
						oOut.Add(nm(NHOST_TAG, PRI_sSelf));
						sLog = get(oRq, RDMN_TAG) + " -> " + PRI_sSelf;
						break;
					default:
						oOut.Add(nm(ERROR_CODE_TAG, "6"));
						sLog = "unknown request";
						break;
				}
			}
			if (oOut.Count == 0 || get(oOut[oOut.Count - 1], ERROR_CODE_TAG) == null) oOut.Add(nm(ERROR_CODE_TAG, ""));
			Console.WriteLine((sReq ?? "(no request)") + ": " + sLog);
			return oOut;
		}

		/// <summary>Reads one frame; null on a clean end of stream.</summary>
		static byte[] readFrame(Stream oStr)
		{
			byte[] ayHdr = new byte[4];
			if (!readFull(oStr, ayHdr)) return null;
			byte[] ayData = new byte[(ayHdr[0] << 24) | (ayHdr[1] << 16) | (ayHdr[2] << 8) | ayHdr[3]];
			if (!readFull(oStr, ayData)) throw new EndOfStreamException("truncated frame");
			return ayData;
		}

		static bool readFull(Stream oStr, byte[] ayBuf)
		{
			for (int iOff = 0, iRd; iOff < ayBuf.Length; iOff += iRd)
				if ((iRd = oStr.Read(ayBuf, iOff, ayBuf.Length - iOff)) <= 0)
					return false;
			return true;
		}

		static uint u32(byte[] ay, int i) { return (uint)(ay[i] << 24 | ay[i + 1] << 16 | ay[i + 2] << 8 | ay[i + 3]); }

		/// <summary>Splits a payload into NMs (fields with id 65535 are deleted ones and skipped).</summary>
		static List<NM> decode(byte[] ay)
		{
			List<NM> oNms = new List<NM>();
			for (int i = 0; i < ay.Length; )
			{
				if (ay.Length < i + 6 || ay[i] != 0x42 || ay[i + 1] != 0x42) throw new InvalidDataException("bad NM header");
				uint uCount = u32(ay, i + 2);
				i += 6;
				NM oNm = new NM();
				for (uint f = 0; f < uCount; f++)
				{
					int iId = ay[i] << 8 | ay[i + 1], iLen = (int)u32(ay, i + 2);
					if (iId != 65535) oNm.Add(new KeyValuePair<int, string>(iId, Encoding.UTF8.GetString(ay, i + 6, iLen)));
					i += 6 + iLen;
				}
				oNms.Add(oNm);
			}
			return oNms;
		}

		static void put32(MemoryStream oMs, int i) { oMs.WriteByte((byte)(i >> 24)); oMs.WriteByte((byte)(i >> 16)); oMs.WriteByte((byte)(i >> 8)); oMs.WriteByte((byte)i); }

		/// <summary>Writes the NMs back to back as one frame.</summary>
		static void writeFrame(Stream oStr, List<NM> oNms)
		{
			MemoryStream oMs = new MemoryStream();
			foreach (NM oNm in oNms)
			{
				oMs.WriteByte(0x42); oMs.WriteByte(0x42);
				put32(oMs, oNm.Count);
				foreach (KeyValuePair<int, string> oF in oNm)
				{
					byte[] ayData = Encoding.UTF8.GetBytes(oF.Value);
					oMs.WriteByte((byte)(oF.Key >> 8)); oMs.WriteByte((byte)oF.Key);
					put32(oMs, ayData.Length);
					oMs.Write(ayData, 0, ayData.Length);
				}
			}
			MemoryStream oFrame = new MemoryStream();
			put32(oFrame, (int)oMs.Length);
			oMs.WriteTo(oFrame);
			oStr.Write(oFrame.ToArray(), 0, (int)oFrame.Length);
			oStr.Flush();
		}
	}
}
