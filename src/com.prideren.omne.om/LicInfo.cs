/*
 * Keeps server, machine and proxy names, two ports and an address type in fields that are only set
 * by the constructor.
 */
using System;

namespace com.prideren.omne.om
{
	internal class LicInfo
	{
		internal String sSrvr;
		internal String sMachine;
		internal String sProxy;
		internal int iPort;
		internal int iProxyPort;
		internal int iAddrType;
		
		internal LicInfo(String sSrvr, String sMachine, String sProxy, int iPort,
			int iProxyPort, int iAddrType)
			{
			this.sSrvr = sSrvr;
			this.sMachine = sMachine;
			this.sProxy = sProxy;
			this.iPort = iPort;
			this.iProxyPort = iProxyPort;
			this.iAddrType = iAddrType;
			}
		/// <summary>
		/// Returns one line of name=value pairs joined by commas, for example "server=a, machine=b,
		/// proxy=c, port=1, proxy port=2, type=0".
		/// </summary>
		public override String ToString()
			{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.Append("server=" + sSrvr + ", machine=" + sMachine + ", proxy=" + sProxy + ", port=" + iPort +
				", proxy port=" + iProxyPort + ", type=" + iAddrType);
			return s.ToString();
			}
		}
}
