// Stand-in for an OmneVerse configuration server (the server OMMisc.OMinitRemote converses with, plain/unencrypted mode):
// per connection it answers the auth frame "RU" + u16 BE len + "configuration_server" with "IM" (any other name: "NO"),
// then answers each "configuration_request" NM with one frame of two NMs, in the shape OMMisc.converseRemote and
// OMRequest.OMconsume read:
//   {32767: "configuration_request", 32758: "override_local_env", (31100: NAME, 31101: VALUE)...}  the settings table
//   {32767: "configuration_request", 32766: ""}                                                   done, code 0
// The table is the settings file named on the command line, read at each request: one NAME=VALUE a line.
// Without a readable file the reply is {32767, 32766: ["7", "no settings"]}; another request gets ["6", "unknown request"].
// Wire format, frames, NM codec and listen loop: stubs/Wire.cs.
// Usage: ConfigServer [port] [settings file]   (port 0 = ephemeral; prints "listening on 127.0.0.1:<port>")
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using static Wire;

static class Program
{
	const int REQUEST = 0, RESPONSE = 32767, CODE = 32766, INSTRUCTION = 32758, ENV_NAME = 31100, ENV_VALUE = 31101;
	static string PRI_sTable;

	static void Main(string[] asArgs)
	{
		PRI_sTable = asArgs.Length > 1 ? asArgs[1] : null;
		listen(asArgs.Length > 0 ? int.Parse(asArgs[0]) : 0, "connection ended: ", serve);
	}

	static void serve(TcpClient oClient, Stream oStream)
	{
		oClient.ReceiveTimeout = 10000;
		byte[] ayAuth = readFrame(oStream);
		bool bOk = ayAuth != null && ayAuth.Length > 4 && Encoding.ASCII.GetString(ayAuth, 4, ayAuth.Length - 4) == "configuration_server";
		writeFrame(oStream, Encoding.ASCII.GetBytes(bOk ? "IM" : "NO"));
		for (byte[] ayRq; bOk && (ayRq = readFrame(oStream)) != null; )
			writeFrame(oStream, encode(answer(get(decode(ayRq)[0], REQUEST))));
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
}
