using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary> base of the OmneVerse classes: licensing state and open types</summary>
	public class OMPrimal
	{
		/// <summary> OMStore open types</summary>
		public const int RD = 1;
		public const int RW = 2;
		public const int RC = 3;

		/// <summary> request value of MNM_REQUEST in a licence request</summary>
		private const string LIC_REQUEST = "license_request";

		protected internal static bool PRO_bLicensed = false;
		private static DateTime PRI_oExpDate = DateTime.MinValue;

		/// <summary> when MML_LIC_SRVR_ADDR is set in the process environment, ask those licence servers for a licence
		/// (MML_LIC_CONNECT_CYCLES, MML_LIC_CYCLE_DELAY, MML_LIC_READ_TIMEOUT or their OMTags defaults)</summary>
		static OMPrimal()
		{
			string sSrvrs = Environment.GetEnvironmentVariable(OMTags.LIC_SRVR_ADDR);
			if (sSrvrs == null)
			{
				return;
			}
			try
			{
				CnnctParams oParams = new CnnctParams(null, OMTags.DEFAULT_CONNECT_CYCLES, OMTags.DEFAULT_CYCLE_DELAY, OMTags.DEFAULT_READ_TIMEOUT);
				string sValue;
				if ((sValue = Environment.GetEnvironmentVariable(OMTags.CNNCT_CYCLES)) != null)
				{
					oParams.iCnnctCycles = Int32.Parse(sValue, CultureInfo.InvariantCulture);
				}
				if ((sValue = Environment.GetEnvironmentVariable(OMTags.CYCLE_DELAY)) != null)
				{
					oParams.fCycleDelay = Double.Parse(sValue, CultureInfo.InvariantCulture);
				}
				if ((sValue = Environment.GetEnvironmentVariable(OMTags.READ_TIMEOUT)) != null)
				{
					oParams.fReadTimeOut = Double.Parse(sValue, CultureInfo.InvariantCulture);
				}
				checkLicense(new ArrayList(sSrvrs.Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries)),
					oParams.sProxyAddr, oParams.iCnnctCycles, oParams.fCycleDelay, oParams.fReadTimeOut);
			}
			catch (Exception oExc)
			{
				Console.Error.WriteLine("The license check failed: " + oExc.Message);
			}
		}

		/// <summary> ask the licence servers oLicSrvrs ("machine:port" each, through the proxy "host:port" if any) for a licence,
		/// iCycleNum passes over the list (0 = until a server answers), dCycleDelay seconds between passes, dReadTimeOut seconds
		/// for an engaged server.  Only a granted licence (a reply NM with an expiry date not yet past) sets PRO_bLicensed.
		/// With iCycleNum 0 it returns after the first failed pass and a later answer is still applied.</summary>
		public static void checkLicense(IList oLicSrvrs, string sProxyAddr, int iCycleNum, double dCycleDelay, double dReadTimeOut)
		{
			if (oLicSrvrs.Count == 0)
			{
				return;
			}
			string sProxy = null;
			int iProxyPort = 0;
			ArrayList oInfos = new ArrayList();
			if (sProxyAddr != null && sProxyAddr.Length != 0)
			{
				int iAt = sProxyAddr.LastIndexOf(':');
				if (iAt <= 0 || !Int32.TryParse(sProxyAddr.Substring(iAt + 1), out iProxyPort))
				{
					throw OMErrors.OMcreate(6, "OMPrimal", "checkLicense");
				}
				sProxy = sProxyAddr.Substring(0, iAt);
			}
			foreach (object oSrvr in oLicSrvrs)
			{
				string sSrvr = oSrvr.ToString().Trim();
				int iAt = sSrvr.LastIndexOf(':'), iPort = 0, iType = 1;
				string sMachine = iAt > 0 ? sSrvr.Substring(0, iAt) : sSrvr;
				IPAddress oIp;
				if (iAt > 0 && Int32.TryParse(sSrvr.Substring(iAt + 1), out iPort))
				{
					iType = IPAddress.TryParse(sMachine, out oIp) ? 2 : 3;
				}
				oInfos.Add(new LicInfo(sSrvr, sMachine, sProxy, iPort, iProxyPort, iType));
			}

			OMNM oRq = new OMNM();
			oRq.OMaddData(OMFieldIds.MNM_REQUEST, LIC_REQUEST);
			oRq.OMaddData(OMFieldIds.MNM_HOSTNAME, OMMisc.OMgetHostName());
			oRq.OMaddData(OMFieldIds.MNM_PROCESS_NAME, OMMisc.OMgetProcName());
			oRq.OMaddData(OMFieldIds.MNM_PROCESS_ID, OMMisc.OMgetProcId());
			oRq.OMaddData(OMFieldIds.MNM_USER, OMMisc.OMgetUserName());
			oRq.OMaddData(OMFieldIds.MNM_REQUEST_KEY, Guid.NewGuid().ToString());
			OMByteBuffer oBuf = oRq.OMwriteBuf();
			License oLic = new License();
			oLic.ayRq = new byte[oBuf.OMgetCurLen()];
			Array.Copy(oBuf.OMgetData(), oLic.ayRq, oLic.ayRq.Length);

			LicTimer oTimer = new LicTimer(oInfos, oLic, iCycleNum, (long) (dReadTimeOut * 1000), (long) (dCycleDelay * 1000));
			Thread oThr = new Thread(new ThreadStart(oTimer.Run));
			oThr.Name = "license_timer";
			oThr.IsBackground = true;
			oThr.Start();
			if (!awaitLicense(oLic, oThr, iCycleNum == 0))
			{
				Thread oWait = new Thread(delegate() { awaitLicense(oLic, oThr, false); });
				oWait.Name = "license_wait";
				oWait.IsBackground = true;
				oWait.Start();
			}
		}

		/// <summary> expiry date of the granted licence (DateTime.MinValue while unlicensed)</summary>
		public static DateTime OMgetExpDate()
		{
			return PRI_oExpDate;
		}

		/// <summary> wait until a server answered or the timer gave up (or, with bFirstPass, a pass failed); apply an answer.
		/// Returns false when still undecided.</summary>
		private static bool awaitLicense(License oLic, Thread oThr, bool bFirstPass)
		{
			byte[] ayRp = null;
			lock (oLic)
			{
				while (!oLic.bDone && oThr.IsAlive && !(bFirstPass && oLic.iPass > 0))
				{
					Monitor.Wait(oLic, 100);
				}
				if (!oLic.bDone && oThr.IsAlive)
				{
					return false;
				}
				if (oLic.bDone)
				{
					ayRp = oLic.ayRp;
				}
			}
			try
			{
				if (ayRp != null && ayRp.Length != 0)
				{
					grant(new OMNM(new OMByteBuffer(ayRp)));
				}
			}
			catch (Exception)
			{
			}
			return true;
		}

		/// <summary> a grant is a reply NM with MNM_EXPIRY_YEAR/MONTH/DATE not yet past and an affirmative MNM_CONTINUE_FLAG</summary>
		private static void grant(OMNM oRp)
		{
			string sYear = oRp.OMgetDataString(OMFieldIds.MNM_EXPIRY_YEAR, 0);
			string sMonth = oRp.OMgetDataString(OMFieldIds.MNM_EXPIRY_MONTH, 0);
			string sDate = oRp.OMgetDataString(OMFieldIds.MNM_EXPIRY_DATE, 0);
			string sCont = oRp.OMgetDataString(OMFieldIds.MNM_CONTINUE_FLAG, 0);
			if (sYear == null || sMonth == null || sDate == null || sCont == null)
			{
				return;
			}
			sCont = sCont.Trim().ToLowerInvariant();
			if (sCont != "yes" && sCont != "y" && sCont != "1" && sCont != "true")
			{
				return;
			}
			DateTime oExp = new DateTime(Int32.Parse(sYear.Trim(), CultureInfo.InvariantCulture),
				Int32.Parse(sMonth.Trim(), CultureInfo.InvariantCulture), Int32.Parse(sDate.Trim(), CultureInfo.InvariantCulture));
			if (oExp < DateTime.Today)
			{
				return;
			}
			PRI_oExpDate = oExp;
			PRO_bLicensed = true;
		}
	}
}
