using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Threading;

namespace com.prideren.omne.om
{
		/// <summary>
		///  Client socket stream abstraction based on TLS/SSL/HTTPS.
		///  <para>
		///  OMNE encapsulates the creation and use of several socket stream
		///  types. With this one, the system is configured to require an encrypted channel.
		/// </para>
		/// </summary>
	public class OMSslClientStream : OMStream
	{
		protected internal Socket PRO_oSocket;
		protected internal X509CertificateCollection PRO_oCerts;
		protected internal String PRO_sSubject;

		/// <summary>
		///  Constructor.
		///  <para>
		///  Creates the input/output streams to the given server. All threads
		///  that use this stream will inherit the security context of the
		///  thread that constructed this OMSslClientStream.<p>
		///  Depending on the authentication type, a client/server security
		///  negotiation takes place as soon as this OMSslClientStream is created
		///  or once the first write operation is performed on it. Messages are used
		///  for communication just as with an OMClientStream.
		///  </para>
		/// </summary>
		/// <param name="sHostName">name of remote host to connect to. This may
		///     be the machine name or numeric address.</param>
		/// <param name="iPort">port number to connect to at the remote machine.</param>
		/// <param name="sProxyHost">name of proxy host to connect to. This may
		///     be "null", meaning the machine name or numeric address. If it is
		///     not "null", The iPort argument denotes the port on the remote server.
		///     In this case the remote server port is associated with the proxy
		///     and all communication will be done through an HTTP(s) tunnel initiated
		///     here and established at the proxy.</param>
		/// <param name="iProxyPort">proxy port to connect to at the proxy machine.
		///     This is ignored if the proxy host is set to "null"</param>
		/// <param name="sName">logical name assigned to this stream.</param>
		/// <param name="sAuthName">logical name assigned to this stream. Only
		///     used if the authentication flag is other than OMTags.MSG_AUTH_NONE.
		///     This name is passed to the message authenticator on the
		///     other side of this stream. This allows adaptation of the
		///     authentication based on the identity of the client on the
		///     other side of the stream.</param>
		/// <param name="iAuthFlag">security flag for the protocol to use. This can be
		///     set to OMTags.MSG_AUTH_NONE or OMTags.MSG_AUTH_COOKIE.</param>
		/// <param name="iEncoding">type of encoding to apply on the messages read
		///     from or written to this stream. Only OMTags.MSG_ENC_GZIP,
		///     OMTags.MSG_ENC_NTIVE and OMTags.MSG_ENC_NONE are allowed values at this time.</param>
		/// <param name="sCertFile">Client certificate file. If not null this file contains 
		///     a PKCS#12 file in binary form</param>
		/// <param name="sCertName">The expected common name of the server certificate</param>
		/// <exception cref="OMException">any problem creating a new
		///     OMSslClientStream (see Developer Guide and source code for a
		///     complete list).</exception>
		public OMSslClientStream (String sHostName, int iPort, String sProxyHost, int iProxyPort,
			string sName, string sAuthName, int iAuthFlag, int iEncoding, String sCertFile, String sCertName)
			{
			// Host, stream name and expected certificate name are required. The certificate name
			// is what validate compares with the server subject.
			if((sHostName == null) || (sName == null) || (sCertName == null))
				{
				throw OMErrors.OMcreate(OMErrors.INVALID_PARAMETER, this,
					"OMSslClientStream");
				}
			// Ports outside 0..65535 are rejected. The proxy port is checked only when a proxy
			// host is given.
			if((iPort < 0) || (iPort > 65535))
				{
				throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this,
					"OMSslClientStream");
				}
			if(sProxyHost != null)
				{
				if((iProxyPort < 0) || (iProxyPort > 65535))
					{
					throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this,
						"OMSslClientStream");
					}
				}
			// Cookie authentication needs an auth name. Any flag other than cookie or none is
			// rejected.
			if(iAuthFlag == OMTags.MSG_AUTH_COOKIE)
				{
				if(sAuthName == null)
					{
					throw OMErrors.OMcreate(OMErrors.INVALID_PARAMETER, this,
						"OMSslClientStream");
					}
				}
			else if(iAuthFlag != OMTags.MSG_AUTH_NONE)
				{
				throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this,
					"OMSslClientStream");
				}
			
			// Stored before connecting because validate reads it during the handshake.
			PRO_sSubject = sCertName;
			
			try
				{
				long lTimeOut;
				
				// With a positive timeout the connect runs on a helper thread. A host already in
				// the black list fails at once, without any connection attempt.
				if((lTimeOut = timeOutRequired()) > 0)
					{
					if(OMMisc.OMisInHostsBlackList(sHostName))
						{
						throw OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this,
							"OMSslClientStream");
						}
					SslCnnctTask oTask = new SslCnnctTask(sHostName, iPort, sProxyHost,
						iProxyPort, sCertFile, this);
					// No socket means the attempt did not finish in time. Only a timed-out attempt
					// adds the host to the black list, so a plain refusal does not.
					PRO_oSocket = oTask.runTask(lTimeOut);
					if(PRO_oSocket == null)
						{
						if(oTask.timedOut())
							{
							OMMisc.OMaddToHostsBlackList(sHostName);
							}
						throw OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this,
							"initClientStream");
						}
					}
				else
					{
					// Without a timeout the connect runs on this thread and can block for as long
					// as the socket does.
					PRO_oSocket = createSocket(sHostName, iPort, sProxyHost, iProxyPort,
						sCertFile);
					}
				// The handshake and the optional cookie exchange happen here, after the socket is
				// connected.
				initSslClientStream(sName, sAuthName, iAuthFlag, iEncoding);
				}
			catch(OMException e)
				{
				// Every OMException from setup is rethrown with ON_CONNECT_FAILURE appended.
				throw OMErrors.OMappend(e, OMErrors.ON_CONNECT_FAILURE, this,
					"OMSslClientStream");
				}
			}

		/// <summary>
		///  Closes the Socket associated with this
		///  stream. This allows nested protocols to free resources at
		///  the required time. This method does not need to be called
		///  explicitly since all resources are automatically reclaimed
		///  when this stream is no longer referenced.
		/// </summary>
		/// <exception cref="OMException">any problem closing the
		///     streams or socket (see Developer Guide and source code for
		///     a complete list).</exception>
		public override void OMcloseStream()
			{
			// The socket is set to null after closing, so repeated calls do nothing. This includes
			// calls from extinguish and the finalizer.
			try
				{
				if(PRO_oSocket != null)
					{
					PRO_oSocket.Close();
					PRO_oSocket = null;
					}
				}
			catch(SocketException e)
				{
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this, "OMcloseStream");
				}
			catch(ObjectDisposedException e)
				{
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this, "OMcloseStream");
				}
			}
			
		/// <summary>
		/// To notify the remote side that we are not going to read anymore on this socket 
		/// </summary> 
		/// <exception cref="OMException">any problem with the underlying stream (see
		///     Developer Guide and source code for a complete list).</exception>
		public virtual void OMstopInput()
			{
			// Half-closes only the receive side, so sending still works.
			try
				{
				if(PRO_oSocket != null)
					{
					PRO_oSocket.Shutdown(SocketShutdown.Receive);
					}
				}
			catch(SocketException e)
				{
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this, "OMstopInput");
				}
			catch(ObjectDisposedException e)
				{
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this, "OMstopInput");
				}
			}
		/// <summary>
		///  To notify the remote side that we are not going to send anything more on this socket
		/// </summary>
		/// <exception cref="OMException">any problem with the underlying stream (see
		///     Developer Guide and source code for a complete list).</exception>
		public virtual void OMstopOutput()
			{
			// Half-closes only the send side, so receiving still works.
			try
				{
				if(PRO_oSocket != null)
					{
					PRO_oSocket.Shutdown(SocketShutdown.Send);
					}
				}
			catch(SocketException e)
				{
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this, "OMstopOutput");
				}
			catch(ObjectDisposedException e)
				{
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this, "OMstopOutput");
				}
			}

		/// <summary>
		/// Sends the proxy request header, then reads until OMcheckProxyRp accepts the reply. A
		/// closed connection or a status other than 200 raises IOException, which createSocket maps
		/// to CONNECT_FAILED.
		/// </summary>
		protected void connectProxy(Socket oSocket, String sHost,
			int iPort)
			{
			OMHttp oHttp = new OMHttp();
			OMByteBuffer oBuf = new OMByteBuffer(128);
			Stream oIS;
			String sRqHdr = oHttp.OMgetProxyRqHdr(sHost, iPort);
			oIS = new NetworkStream(oSocket);
			
			byte[] ayRqHdr = new byte[sRqHdr.Length];
			// Each char is cut to its low byte, so characters above 255 lose their high bits.
			for(int i = 0, iLen = sRqHdr.Length; i < iLen; i++)
				{
				ayRqHdr[i] = (byte)sRqHdr[i];
				}
				
			oIS.Write(ayRqHdr, 0, ayRqHdr.Length);
			
			do
				{
				int iCurLen;
				int iPhysLen;

				iCurLen = oBuf.OMgetCurLen();
				iPhysLen = oBuf.OMgetPhysLen();
				// The buffer grows by 128 bytes whenever it is full, so the whole reply
				// accumulates. For example, a full 128-byte buffer becomes 256.
				if(iCurLen == iPhysLen)
					{
					oBuf.OMgrow(128);
					iPhysLen = oBuf.OMgetPhysLen();
					}
				int iRead = oIS.Read(oBuf.OMgetData(), iCurLen, iPhysLen - iCurLen);
				// Read returns 0 only when the proxy has closed the connection.
				if(iRead == 0)
					{
					throw new IOException();
					}
				oBuf.OMsetCurLen(iCurLen + iRead);
				// The whole buffer is reparsed after each read, because the reply can arrive in
				// pieces.
				String sRp = oBuf.OMgetDataString();
				if(oHttp.OMcheckProxyRp(sRp))
					{
					return;
					}
				String sCode;
				if((sCode = oHttp.OMgetCode()) == null)
					{
					// No status code has been parsed yet, so keep reading.
					continue;
					}
				if(sCode.CompareTo("200") != 0)
					{
					throw new IOException();
					}
				}while(true);
			}

		/// <summary>
		/// Connects over IPv4 TCP, either directly or through the proxy tunnel, then loads the
		/// optional client certificate. Connection errors are rethrown as OMException after
		/// extinguish.
		/// </summary>
		protected internal virtual Socket createSocket(String sHost, int iPort,
			String sProxy, int iProxyPort, String sCertFile)
			{
			Socket oSocket = null;
			
			try
				{
				oSocket = new Socket(AddressFamily.InterNetwork,
					SocketType.Stream, ProtocolType.Tcp);
				if(sProxy != null)
					{
					oSocket.Connect(sProxy, iProxyPort);
					connectProxy(oSocket, sHost, iPort);
					}
				else
					{
					oSocket.Connect(sHost, iPort);
					}
				}
			catch(SocketException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this, "initClientStream");
				}
			catch(ArgumentException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this,
					"initClientStream");
				}
			catch(ObjectDisposedException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this, "initClientStream");
				}
			catch(IOException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this, "initClientStream");
				}

			try						
				{
				// Always built, even when empty, so the handshake never receives a null
				// collection.
				PRO_oCerts = new X509CertificateCollection();

				if(sCertFile != null)
					{
					// The file is read as PKCS#12 into the user key set.
					X509Certificate2 CE = new X509Certificate2(sCertFile ,"",
						X509KeyStorageFlags.UserKeySet);
					String sSubject = CE.Subject;
					String[] ayTokens = sSubject.Split(new Char[] {','});
					String[] ayItems = ayTokens[0].Split(new Char[] {'='});
					PRO_oCerts.Add(CE);
					}
				}
			catch(CryptographicException)
				{
				throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this,
					"createSocket");
				}
			catch(ArgumentNullException)
				{
				throw OMErrors.OMcreate(OMErrors.INVALID_PARAMETER, this,
					"createSocket");
				}
			catch(System.IO.IOException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this,
					"createSocket");
				}
			return oSocket;
			}
			
		/// <summary>
		/// Authenticates as a client using TLS 1.0 to 1.2 with revocation checking, then wraps the
		/// encrypted stream for messages. Any failure runs extinguish and surfaces as an
		/// OMException.
		/// </summary>
		protected internal virtual void initSslClientStream(string sName,
			string sAuthName, int iAuthFlag, int iEncoding)
			{
			SslStream oSslStream = null;
			
			try
				{
				// validate decides whether the server certificate is accepted.
				oSslStream = new SslStream(new NetworkStream(PRO_oSocket),
					false, new RemoteCertificateValidationCallback(validate));
				// PRO_sSubject is passed as the target host, and the last argument turns on
				// revocation checking.
				oSslStream.AuthenticateAsClient(PRO_sSubject, PRO_oCerts,
					System.Security.Authentication.SslProtocols.Tls |
					System.Security.Authentication.SslProtocols.Tls11 |
					System.Security.Authentication.SslProtocols.Tls12, true);
				OMsetName(sName);
				// Encoding is checked only after the handshake. An invalid value still closes the
				// connection, through the OMException handler.
				if((iEncoding != OMTags.MSG_ENC_NONE) && (iEncoding != OMTags.MSG_ENC_GZIP) && 
					(iEncoding != OMTags.MSG_ENC_NTIVE))
					{
					throw OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this, "initSslClientStream");
					}
				initEncoding(iEncoding);
				initOMRawStream(new StreamReader(oSslStream),
					new StreamWriter(oSslStream));
				setAddresses((IPEndPoint)PRO_oSocket.LocalEndPoint,
					(IPEndPoint)PRO_oSocket.RemoteEndPoint);
				// The cookie exchange goes over the encrypted stream. With native encoding it uses
				// putMsgNoLoc and getMsgNoLoc, otherwise OMputMessage and OMgetMessage. A failed
				// verification closes the stream.
				if(iAuthFlag == OMTags.MSG_AUTH_COOKIE)
					{
					if(iEncoding == OMTags.MSG_ENC_NTIVE)
						{
						putMsgNoLoc(OMMisc.OMcreateAuthRequest(sAuthName));
						if(!OMMisc.OMverifyAuthResponse(getMsgNoLoc()))
							{
							throw OMErrors.OMcreate(OMErrors.AUTH_FAILED,
								this, "initClientStream");
							}
						}
					else
						{
						OMputMessage(OMMisc.OMcreateAuthRequest(sAuthName));
						if(!OMMisc.OMverifyAuthResponse(OMgetMessage()))
							{
							throw OMErrors.OMcreate(OMErrors.AUTH_FAILED,
								this, "initClientStream");
							}
						}
					}
				}
			catch(ArgumentException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this,
					"OMSslClientStream");
				}
			catch(System.IO.IOException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.STREAM_ERROR, this,
					"OMSslClientStream");
				}
			catch(AuthenticationException)
				{
				extinguish();
				throw OMErrors.OMcreate(OMErrors.AUTH_FAILED, this,
					"OMSslClientStream");
				}
			catch(OMException e1)
				{
				extinguish();
				throw e1;
				}
			}

		/// <summary>
		/// Accepts the server only if there are no policy errors and the first comma-separated part
		/// of its subject is exactly "CN=" plus the expected name. For example, expected "srv1"
		/// matches "CN=srv1, O=x" but not "O=x, CN=srv1".
		/// </summary>
		protected internal bool validate(Object oSender, X509Certificate oCert,
			X509Chain oChain, SslPolicyErrors oErrors)
			{
			String[] ayItems = {""};
			char[] chToken = {','};
			String  sSubject = oCert.Subject;
			ayItems = sSubject.Split(chToken);
			// Tracing is switched on by the MML_TRACE_CERT_VALIDATION environment setting and
			// never changes the result.
			if(OMMisc.OMisEnvYes("MML_TRACE_CERT_VALIDATION"))
				{
				OMMisc.OMtrace("\n<Certificate>\n" + oCert);
				OMMisc.OMtrace("\nCert chain\n");
				dumpChain(oChain);
				OMMisc.OMtrace("\nPolicy errors -> " + oErrors);
				}
			sSubject = "CN=" + PRO_sSubject;
			if(sSubject.CompareTo(ayItems[0]) != 0)
				{
				return false;
				}
			if(oErrors == System.Net.Security.SslPolicyErrors.None)
				{
				return true;
				}
			return false;
			}
			
		/// <summary>
		/// Writes trace output only. It has no effect on validation.
		/// </summary>
		protected internal void dumpChain(X509Chain ch)
			{
			OMMisc.OMtrace("         Chain revocation flag : " + ch.ChainPolicy.RevocationFlag);
			OMMisc.OMtrace("         Chain revocation mode : " + ch.ChainPolicy.RevocationMode);
			OMMisc.OMtrace("       Chain verification flag : " + ch.ChainPolicy.VerificationFlags);
			OMMisc.OMtrace("       Chain verification time : " + ch.ChainPolicy.VerificationTime);
			OMMisc.OMtrace("           Chain status length : " + ch.ChainStatus.Length);
			OMMisc.OMtrace("Chain application policy count : " + ch.ChainPolicy.ApplicationPolicy.Count);
			OMMisc.OMtrace("Chain certificate policy count : " + ch.ChainPolicy.CertificatePolicy.Count);
	
			OMMisc.OMtrace("Chain Element Information");
			OMMisc.OMtrace("      Number of chain elements : " + ch.ChainElements.Count);
			
			foreach(X509ChainElement ElEm in ch.ChainElements)
				{
				OMMisc.OMtrace("            Element issuer name : " + ElEm.Certificate.Issuer);
				OMMisc.OMtrace("Element certificate valid until : " + ElEm.Certificate.NotAfter);
				OMMisc.OMtrace("   Element certificate is valid : " + ElEm.Certificate.Verify());
				OMMisc.OMtrace("    Element error status length : " + ElEm.ChainElementStatus.Length);
				OMMisc.OMtrace("            Element information : " + ElEm.Information);
				OMMisc.OMtrace("   Number of element extensions : " + ElEm.Certificate.Extensions.Count);

				// Per-element statuses are listed only when the chain has more than one status
				// entry.
				if(ch.ChainStatus.Length > 1)
					{
					for(int i = 0; i < ElEm.ChainElementStatus.Length; i++)
						{
						OMMisc.OMtrace(ElEm.ChainElementStatus[i].Status.ToString());
						OMMisc.OMtrace(ElEm.ChainElementStatus[i].StatusInformation);
						}
					}
				}
			}

		/// <summary>
		/// Closes the socket if the owner never did. Any errors are swallowed by extinguish.
		/// </summary>
		~OMSslClientStream ()
			{
			extinguish();
			}
			
		/// <summary>
		/// Never throws, because close errors are ignored. This lets it run inside catch blocks and
		/// the finalizer.
		/// </summary>
		protected internal virtual void extinguish()
			{
			try
				{
				OMcloseStream();
				}
			catch(Exception)
				{
				}
			}
		}

	/// <summary>
	/// Runs createSocket on a separate thread so the caller can stop waiting after a timeout. The
	/// thread still runs to its own end after that.
	/// </summary>
	internal class SslCnnctTask
		{
		private String sHost;
		private String sProxyHost;
		private int iPort;
		private int iProxyPort;
		private OMRendezvous oRvd;
		private String sCertFile;
		private Socket oSock;
		private OMException oEx;
		private OMSslClientStream oStr;
		private bool bTimedOut;
		
		internal SslCnnctTask(String sHost,  int iPort, String sProxyHost, int iProxyPort,
			String sCertFile, OMSslClientStream oStr)
			{
			this.sHost = sHost;
			this.iPort = iPort;
			this.sProxyHost = sProxyHost;
			this.iProxyPort = iProxyPort;
			this.sCertFile = sCertFile;
			this.oStr = oStr;
			oRvd = new OMRendezvous();
			bTimedOut = false;
			}
		public bool timedOut()
			{
			return bTimedOut;
			}

		public Socket runTask(long lTimeOut)
			{
			Thread oThr = new Thread(new ThreadStart(Run));
			
			oThr.Name = "connect task";
			OMMisc.OMaddToProcGroup(oThr);
			oThr.Priority = OMTags.DEFAULT_PRIORITY;
			// Marked background, so a connect still pending after a timeout does not keep the
			// process alive.
			oThr.IsBackground = true;
			oThr.Start();

			// A positive timeout bounds the wait. Otherwise the caller waits until Run signals.
			if(lTimeOut > 0)
				{
				if(!oRvd.OMsignalTimed(1, 0, false, lTimeOut))
					{
					bTimedOut = true;
					}
				}
			else
				{
				oRvd.OMsignal(1, 0, false);
				}

			// Errors caught on the task thread are rethrown on the caller's thread.
			if(oEx != null)
				{
				throw oEx;
				}
			return oSock;
			}
			
		internal void Run()
			{
			if(oStr.PRO_bTrace)
				{
				OMMisc.OMtrace("running connect task for " + sHost + ":" + iPort);
				}
			try
				{
				oSock = oStr.createSocket(sHost, iPort, sProxyHost, iProxyPort, sCertFile);
				if(oStr.PRO_bTrace)
					{
					OMMisc.OMtrace("connect task for " + sHost + ":" + iPort + " complete");
					}
				}
			catch(OMException e1)
				{
				oEx = e1;
				}
			catch(SocketException)
				{
				oEx = OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this, "Run");
				}
			catch(ArgumentNullException)
				{
				oEx = OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this, "Run");
				}
			catch(ArgumentException)
				{
				oEx = OMErrors.OMcreate(OMErrors.GENERAL_ARGUMENT_ERROR, this, "Run");
				}
			catch(ObjectDisposedException)
				{
				oEx = OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this, "Run");
				}
			catch(IOException)
				{
				oEx = OMErrors.OMcreate(OMErrors.CONNECT_FAILED, this, "Run");
				}
			finally
				{
				// Signalled in finally, so the waiter is released on success and on every failure.
				oRvd.OMsignal(0, 1, true);
				if(oStr.PRO_bTrace)
					{
					OMMisc.OMtrace("finished connect task for " + sHost + ":" + iPort);
					}
				OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
				}
			}
		}
}
