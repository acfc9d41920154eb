// Stand-in for the OmneVerse local broker (MLB) and domain server (DMN): serves ping, mrv_lb_set_info,
// mrv_lb_delete, mrv_lb and mrv_show_tree over an in-memory name -> address table, in exactly the shapes
// OMResolver (src/com/prideren/omne/om/OMResolver.cs) and LbTask/DsTask (src/res/src/omneverse/OMLbiCtxt.cs) parse.
// Wire format, frames, NM codec and listen loop: stubs/Wire.cs.
// Usage: dotnet run --project stubs/Broker -- [port]   (default 0 = ephemeral; prints "listening on 127.0.0.1:<port>")
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using static Wire;

namespace OmneVerse.Stubs.Broker
{
	/// <summary>MLB + DMN stand-in: one thread per connection, one reply frame per request frame.</summary>
	public static class Program
	{
		const int NM_REQ = 0, DEV_TAG = 10000, NHOST_TAG = 10046, RDMN_TAG = 10045, ERROR_CODE_TAG = 32766;
		static readonly Dictionary<string, string> PRI_oTable = new Dictionary<string, string>();

		public static void Main(string[] args)
		{
			listen(args.Length > 0 ? int.Parse(args[0]) : 0, "connection error: ", serve);
		}

		/// <summary>Reads frames until the peer closes; answers each with one frame.</summary>
		static void serve(TcpClient oCli, Stream oStr)
		{
			string sSelf = oCli.Client.LocalEndPoint.ToString();
			for (byte[] ayFrame; (ayFrame = readFrame(oStr)) != null; )
				writeFrame(oStr, encode(answer(decode(ayFrame), sSelf)));
		}

		/// <summary>Table key: the device name without any "@domain" suffix.</summary>
		static string key(string sName)
		{
			int iPos = sName.IndexOf('@');
			return iPos < 0 ? sName : sName.Substring(0, iPos);
		}

		static NM nm(params object[] ayPairs)
		{
			NM oNm = new NM();
			for (int i = 0; i < ayPairs.Length; i += 2) add(oNm, (int)ayPairs[i], (string)ayPairs[i + 1]);
			return oNm;
		}

		/// <summary>Builds the reply NMs for the first request NM of a frame.</summary>
		static List<NM> answer(List<NM> oNms, string sSelf)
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
						oOut.Add(nm(NHOST_TAG, sSelf));
						sLog = get(oRq, RDMN_TAG) + " -> " + sSelf;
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
	}
}
