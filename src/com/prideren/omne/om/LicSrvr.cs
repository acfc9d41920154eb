using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary>
	///* This class is responsible for issuing a request for a license and processing any response to the
	///* request.
	///* </summary>
	///* <remarks>
	///*  <para>
	///* This class is responsible for issuing a request for a license and processing any response to the
	///* request.  This is the thread -that is created to handle the request-response with a license
	///* server.  After processing the response, this beast will notify any thread that might be waiting
	///* for a response to its license request.
	///*  </para>
	///*  <para>
	///* This class is responsible for issuing a request for a license and processing any response to the
	///* request.  This is the thread -that is created to handle the request-response with a license
	///* server.  After processing the response, this beast will notify any thread that might be waiting
	///* for a response to its license request.  This was done to prevent the application from tying up
	///* its thread with license code.  Other things are done to ensure that the application thread isn&apos;t
	///* held up.  For instance, before creating this thread, the logic inside the constructor for the
	///* license object creates the data to be passed to the license server and saves it.  That data and
	///* any info about the license server to contact is all that this thread needs to initiate the
	///* request.  After the processing of it&apos;s request, this thread records the outcome, notifies anyone
	///* waiting, and dies a glorious death.
	///*  </para>
	///* </remarks>
	///* <see cref="License">
	///* </see>
	internal class LicSrvr
	{
		/// <summary>
		/// Does the whole exchange with the license server. It is false on any exception, on an
		/// unsupported address type or on a missing reply. It is true only after the reply is
		/// stored in oState.oLic.ayRp.
		/// </summary>
		protected internal virtual bool Rsp
		{
			get
			{
				IPAddress[] oAddrList = null;
				IPAddress oAddr = null;
				Socket oSocket = null;
				Stream oOs;
				byte[] ayRp;
				int iLoop;
				try
				{
					oSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					if (sProxy != null)
					{
						// The proxy is resolved only to require an IPv4 address. The connection
						// itself still goes by name.
						oAddrList = OMMisc.OMresolve(sProxy).AddressList;
						for (iLoop = 0; iLoop < oAddrList.Length; iLoop++)
						{
							if (oAddrList[iLoop].AddressFamily == AddressFamily.InterNetwork)
							{
								oAddr = oAddrList[iLoop];
								break;
							}
						}
						if (oAddr == null)
						{
							// Thrown inside the try, so it ends up as a false result.
							throw OMErrors.OMcreate(1001, this, "OMPrimal");
						}
						// Only address types 2 and 3 connect; any other type gives false without
						// opening a connection.
						if (iAddrType == 3 || iAddrType == 2)
						{
							oSocket.Connect(sProxy, iProxyPort);
						}
						else
						{
							return false;
						}
					}
					else if (iAddrType == 3 || iAddrType == 2)
					{
						oSocket.Connect(sMachine, iPort);
					}
					else
					{
						return false;
					}
					
					// The stream owns the socket, and the finally block also closes the socket on
					// every path.
					oOs = new NetworkStream(oSocket, FileAccess.ReadWrite, true);
					if (sProxy != null)
					{
						// The proxy tunnel must be up before the handshake, because everything
						// after it is length-framed and sent to the server through the proxy.
						connectViaProxy(oOs);
					}
					if (!authenticate(oOs)) return false;
					write(oOs, oState.oLic.ayRq);
					ayRp = read(oOs);
					if (ayRp == null)
					{
						return false;
					}
					// Waiters read the reply under this same monitor, so the write is made under
					// it too.
					lock (oState.oLic)
					{
						oState.oLic.ayRp = ayRp;
					}
				}
				catch (System.Exception)
				{
					return false;
				}
				finally
				{
					if (oSocket != null)
					{
						try
						{
							oSocket.Close();
						}
						catch (System.Exception)
						{
						}
					}
				}
				return true;
			}
			
		}

		internal string sYear;
		internal string sMonth;
		internal string sDate;
		internal string sCont;

		internal string sSrvr;
		internal string sMachine;
		internal string sProxy;
		internal com.prideren.omne.om.LicState oState;
		internal int iPort;
		internal int iProxyPort;
		internal int iAddrType;
		
		internal LicSrvr(string sSrvr, string sMachine, string sProxy, int iPort, int iProxyPort, int iAddrType, com.prideren.omne.om.LicState oState)
		{
			this.sSrvr = sSrvr;
			this.sMachine = sMachine;
			this.sProxy = sProxy;
			this.iPort = iPort;
			this.iProxyPort = iProxyPort;
			this.iAddrType = iAddrType;
			this.oState = oState;
			sYear = null;
			sMonth = null;
			sDate = null;
			sCont = null;
		}
		
		public void  Run()
		/* Run the thread and do the license request-response with a license server.  Finally, signal any
		*  thraed that is waiting for a response.*/
		{
			// Exactly one signal is sent per run: true only when a reply was stored.
			if (Rsp)
			{
				signal(true);
				return ;
			}
			signal(false);
		}
		/*
		* Connect to the license server via a proxy.
		*/
		protected internal virtual bool connectViaProxy(Stream oStream)
		{
			PrivHttp oHttp = new PrivHttp();
			StringBuilder oSBuf = new StringBuilder();
			// The header goes out raw, without a length prefix, because the proxy reads it as
			// HTTP. Each char is truncated to one byte, so only single-byte characters survive.
			string sRqHdr = oHttp.OMgetProxyRqHdr(sMachine, iPort);
			string sHdr, sCode;
			int iCBytes, iBufCap, iBufGoal, iLoop;
			byte[] ayBufCopy;
			byte[] ayBuf = new byte[512];
			iCBytes = 0;
			iBufCap = 512;
			byte[] ayRqHdr = new byte[sRqHdr.Length];
			for (int iSbLoop = 0, iSbMax = sRqHdr.Length; iSbLoop < iSbMax; iSbLoop++)
			{
				ayRqHdr[iSbLoop] = (byte) sRqHdr[iSbLoop];
			}
			writeRaw(oStream, ayRqHdr);
			do 
			{
				// The buffer grows by 512 when full. For example, after 512 bytes are read its
				// capacity becomes 1024.
				if (iCBytes == iBufCap)
				{
					ayBufCopy = new byte[ayBuf.Length + 512];
					for (iLoop = 0; iLoop < iCBytes; iLoop++)
					{
						ayBufCopy[iLoop] = ayBuf[iLoop];
					}
					iBufCap = iBufCap + 512;
					ayBuf = ayBufCopy;
				}
				iBufGoal = oStream.Read(ayBuf, iCBytes, iBufCap - iCBytes);
				if (iBufGoal == 0)
				{
					// End of stream before the proxy reply is complete is treated as failure.
					throw new System.IO.IOException();
				}
				iCBytes = iCBytes + iBufGoal;
				// The whole buffer so far is re-parsed after each read, because the reply may
				// arrive in pieces.
				sHdr = OMMisc.OMtoString(ayBuf, 0, iCBytes);
				if (oHttp.OMcheckProxyRp(sHdr))
				{
					return true;
				}
				sCode = oHttp.OMgetCode();
			}
			while (sCode == null || sCode.CompareTo("200") == 0);
			throw new System.IO.IOException();
		}
		/*
		* Used to authenticate that we are indeed contacting what we think we are contacting.
		*/
		protected internal virtual bool authenticate(Stream oStream)
		{
			System.String sProtClH = "RU";
			System.String sProtRpH = "IM";
			System.String sCmd = "license_checker";
			byte[] ayClH, ayRpH, ayCmdLen;
			// Hello layout is "RU", a two-byte command length, then the command: 2 + 2 + 15 = 19
			// bytes. This assumes OMconvertShortToBytes yields two bytes.
			int iClHLen = sProtClH.Length + 2 + sCmd.Length;
			ayClH = new byte[iClHLen];
			int iOffSet = 0;
			iOffSet = append(ayClH, OMMisc.OMtoBytes(sProtClH), iOffSet, sProtClH.Length);
			ayCmdLen = OMMisc.OMconvertShortToBytes((System.Int16) sCmd.Length);
			iOffSet = append(ayClH, ayCmdLen, iOffSet, ayCmdLen.Length);
			iOffSet = append(ayClH, OMMisc.OMtoBytes(sCmd), iOffSet, sCmd.Length);
			// The hello is framed by write, so 23 bytes go out including the 4-byte length.
			write(oStream, ayClH);
			ayRpH = read(oStream);
			if (ayRpH == null)
			{
				return false;
			}
			// The reply must be exactly the two bytes "IM"; anything else fails the handshake.
			if (ayRpH.Length != 2)
			{
				return false;
			}
			for (int iTo = 0; iTo < ayRpH.Length; iTo++)
			{
				if (ayRpH[iTo] != (System.Byte) sProtRpH[iTo])
				{
					return false;
				}
			}
			return true;
		}
		/*
		* Append two arrays of bytes together.
		*/
		protected internal virtual int append(byte[] ayTo, byte[] ayFrom, int iOffSet, int iLen)
		{
			// The caller must size ayTo to hold iOffSet + iLen bytes. The return value is the next
			// free offset.
			for (int iLoop = 0; iLoop < iLen; iLoop++)
			{
				ayTo[iOffSet + iLoop] = ayFrom[iLoop];
			}
			return (iOffSet + iLen);
		}
		
		protected internal virtual void write(System.IO.Stream oOut, byte[] ayIn)
		/* A primitive network method to send bytes to an output stream with all pertinent network controls using
		*  bytes of length first method.*/
		{
			// The frame is a 4-byte length followed by the payload. This assumes
			// OMconvertIntToBytes yields four bytes.
			byte[] ayBig = new byte[4 + ayIn.Length];
			byte[] ayOut;
			int iOffSet = 0;
			ayOut = OMMisc.OMconvertIntToBytes(ayIn.Length);
			iOffSet = append(ayBig, ayOut, iOffSet, ayOut.Length);
			iOffSet = append(ayBig, ayIn, iOffSet, ayIn.Length);
			
			oOut.Write(ayBig, 0, ayBig.Length);
		}
		
		/*
		* Just in case we really need to send out bytes without first writing the bytes length.
		*/
		protected void  writeRaw(System.IO.Stream oOut, byte[] ayIn)
		{
			oOut.Write(ayIn, 0, ayIn.Length);
		}
		/*
		Read a string of bytes from an input stream using a bytes of length first method.
		*/
		protected internal virtual byte[] read(System.IO.Stream oIn)
		{
			int iCard, iGoal;
			byte[] ayBuf;
			int iBytes = 0;
			byte[] ayLen = new byte[4];
			// Read may return fewer bytes than asked, so it loops until all 4 length bytes arrive.
			// End of stream gives null.
			while (iBytes < 4)
			{
				iCard = oIn.Read(ayLen, iBytes, 4 - iBytes);
				if (iCard == 0)
				{
					return null;
				}
				iBytes = iBytes + iCard;
			}
			iGoal = OMMisc.OMconvertBytesToInt(ayLen);
			// A zero or negative length throws; under Rsp that becomes a false result.
			if (iGoal <= 0)
			{
				throw new OMException();
			}
			ayBuf = new byte[iGoal];
			iBytes = 0;
			while (iBytes < iGoal)
			{
				iCard = oIn.Read(ayBuf, iBytes, iGoal - iBytes);
				if (iCard == 0)
				{
					return null;
				}
				iBytes = iBytes + iCard;
			}
			return ayBuf;
		}
		
		protected internal virtual void  signal(bool bRun)
		/* Make every thread that is waiting for a license response aware that we have an answer. */
		{
			if (bRun)
			{
				// State 3 marks success and 1 marks failure. Only success wakes the waiters and
				// records which server answered.
				oState.oState = 3;
				lock (oState.oLic)
				{
					oState.oLic.bDone = bRun;
					oState.oLic.sSrvr = sSrvr;
					System.Threading.Monitor.PulseAll(oState.oLic);
				}
			}
			else
			{
				oState.oState = 1;
			}
		}
	}
}
