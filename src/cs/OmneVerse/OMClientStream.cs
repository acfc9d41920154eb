/*
 * Opens a TCP client connection for a named message stream, either straight to the host or through
 * a proxy, and then builds the base stream's reader and writer over the socket. The host-based
 * constructors check their arguments and call the host overload of initClientStream. That overload
 * connects, using a background CnnctTask with a timeout when timeOutRequired returns a positive
 * value and connecting inline otherwise. It then passes the socket to the socket overload, which
 * sets the encoding, name, raw streams and endpoints and can run a user/password exchange. The
 * socket is held in PRO_oSocket, which CnnctTask also writes during proxy setup.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Threading;

namespace com.prideren.omne.om
{
	public class OMClientStream : OMStream
	{
		protected internal Socket PRO_oSocket;

		/// <summary>
		/// Wraps an already connected socket without authentication.
		/// </summary>
		public OMClientStream(Socket oSock, 
			                  string sName, 
			                  int iEncoding)
		{
			if (oSock == null || sName == null)
			    throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this, "OMClientStream");
 
			initClientStream(oSock, sName, null, OMTags.OMSTREAM_RQST_CONN_ONLY, iEncoding);
		}

		public OMClientStream(Socket oSock, 
			                  string sName,
			                  string sAuthName, 
			                  int iAuthFlag, 
			                  int iEncoding)
		{			
			if(oSock == null || sName == null)
			    throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this, "OMClientStream");
			
			// Only two auth flags are accepted: USER_PWD, which requires a non-null auth name, and
			// CONN_ONLY, which ignores the name; any other value is rejected.
			if(iAuthFlag == OMTags.OMSTREAM_RQST_USER_PWD)
			{
			    if(sAuthName == null)
			    {
			    	throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this, "OMClientStream");
			    }
			}else if((iAuthFlag != OMTags.OMSTREAM_RQST_CONN_ONLY))
			{
			    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "OMClientStream");
			}
			initClientStream(oSock, sName, sAuthName, iAuthFlag, iEncoding);
		}

        public OMClientStream(string sHostName, int iPort, string sName, int iEncoding)
		{		
		    if (sHostName == null || sName == null)
			    throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this, "OMClientStream");
	 
		    // Valid ports are 0 to 65535 inclusive, so 65536 or -1 is rejected.
		    if(iPort < 0 || iPort > 65535)
			    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "OMClientStream");

            // No proxy is passed (null host, port 0) and no authentication is requested.
            initClientStream(sHostName, iPort, null, 0, sName, null, OMTags.OMSTREAM_RQST_CONN_ONLY, iEncoding);
		}

		public OMClientStream(string sHostName,
			                  int iPort, 
			                  string sProxyHost, 
			                  int iProxyPort,
			                  string sName, 
			                  string sAuthName, 
			                  int iAuthFlag, 
			                  int iEncoding)
		{
		
		   if(sHostName == null || sName == null)
			    throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this,"OMClientStream");
			
		   if(iPort < 0 || iPort > 65535)
			    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "OMClientStream");

		    // The proxy port is checked only when a proxy host is given; with a null proxy host
		    // any port value is ignored.
		    if(sProxyHost != null)
		    {
		    	if(iProxyPort < 0 || iProxyPort > 65535)
			    {
				    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "OMClientStream");
			    }
		    }
		    
		    if(iAuthFlag == OMTags.OMSTREAM_RQST_USER_PWD)
		    {
				if(sAuthName == null)
				    throw OMErrors.OMcreate(OMTags.OM_ERR_BAD_PARAMETER, this, "OMClientStream");
			} else if(iAuthFlag != OMTags.OMSTREAM_RQST_CONN_ONLY )
			{
				    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "OMClientStream");
		    }
				    initClientStream(sHostName, iPort, sProxyHost, iProxyPort, sName, sAuthName, iAuthFlag, iEncoding);
		}
	
		/// <summary>
		/// Nulling the field after Close makes later calls do nothing, so extinguish and the
		/// finalizer can call this repeatedly.
		/// </summary>
		public override void OMcloseStream()
		{
		    try
		    {
			  	if(PRO_oSocket != null)
				{
				    PRO_oSocket.Close();
				    PRO_oSocket = null;
				}
		    }catch(SocketException)
		    {
				throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "OMcloseStream");
		    }catch(ObjectDisposedException)
		    {
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "OMcloseStream");
		    }
		    
		}

	    /// <summary>
	    /// Shuts down only the receive direction; the socket stays open for sending until
	    /// OMcloseStream.
	    /// </summary>
	    public virtual void OMstopInput()
	    {
		    try
		    {
				if (PRO_oSocket != null)
				{
				    PRO_oSocket.Shutdown(SocketShutdown.Receive);
				}
			}catch(SocketException)
			{
				throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "OMstopInput");
		    }catch(ObjectDisposedException)
		    {
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "OMstopInput");
		    }
		}
	
	    public virtual void OMstopOutput()
	    {
		    try
		    {
				if (PRO_oSocket != null)
				{
				    PRO_oSocket.Shutdown(SocketShutdown.Send);
				}
			}catch(SocketException)
			{
				throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "OMstopOutput");
		    }catch(ObjectDisposedException)
		    {
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "OMstopOutput");
		    }
		}

		/// <summary>
		/// Connects the socket and then hands it to the socket overload, which does the stream
		/// setup and authentication.
		/// </summary>
		protected internal virtual void initClientStream(string sHostName,
			                                             int iPort, 
			                                             string sProxyHost, 
			                                             int iProxyPort, 
			                                             string sName, 
			                                             string sAuthName, 
			                                             int iAuthFlag, 
			                                             int iEncoding)
		{
		    try
		    {
		    	CnnctTask oTask;
		    	long lTimeOut;
		    	
		        // In the timed path, a blacklisted host fails at once without a connect attempt.
		        if ((lTimeOut = timeOutRequired()) > 0)
		        {
		        	if (OMMisc.OMisInHostsBlackList(sHostName))
		        	    throw OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "initClientStream");
		        	
		        	oTask = new CnnctTask(sHostName, iPort, sProxyHost, iProxyPort, this);
		        	PRO_oSocket = oTask.runTask(lTimeOut);
		        	// runTask rethrows any error the task recorded, so a null socket here comes
		        	// from a wait that ended early; the host is blacklisted only when timedOut
		        	// confirms that.
		        	if (PRO_oSocket == null)
		        	{
		        		if (oTask.timedOut())
			        		OMMisc.OMaddToHostsBlackList(sHostName);
		        		throw OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "initClientStream");		        		
		        	}
		        } else {
				    // Untimed path: the connect runs on the calling thread. With a proxy, the
				    // socket connects to the proxy and connectProxy asks it to reach the real
				    // host.
				    PRO_oSocket= new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

				    if(sProxyHost != null)
				    {
						PRO_oSocket.Connect(sProxyHost, iProxyPort);
						connectProxy(sHostName, iPort);
				    }else{
						PRO_oSocket.Connect(sHostName, iPort);
				    }
		    	}
		    }catch(SocketException)
		    {
				extinguish();

		    	throw OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "initClientStream");
		    }catch(ArgumentNullException)
		    {
				extinguish();
			
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "initClientStream");
		    }catch(ArgumentException)
		    {
				extinguish();			
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "initClientStream");
		    }catch(ObjectDisposedException)
		    {
				extinguish();
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "initClientStream");
		    }catch(IOException)
		    {
				extinguish();
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "initClientStream");
		    }catch(SecurityException)
		    {
				extinguish();
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_SECURITY, this, "initClientStream");
		    }
		    
		    // Reached only after a successful connect.
		    initClientStream(PRO_oSocket, sName, sAuthName, iAuthFlag, iEncoding);
		}

		/// <summary>
		/// Sets up the stream over a connected socket and optionally authenticates. The encoding is
		/// checked before the socket is stored, so a bad encoding throws without closing the
		/// caller's socket.
		/// </summary>
		protected internal virtual void initClientStream(Socket oSock, 
			                                             string sName, 
			                                             string sAuthName, 
			                                             int iAuthFlag, 
			                                             int iEncoding)
		{
			NetworkStream oIOStream = null;
			
			if (iEncoding != OMTags.OM_ENCODING_NONE && iEncoding != OMTags.OM_ENCODING_BASE64 && 
		        	iEncoding != OMTags.OM_ENCODING_GZIP)
				throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "initClientStream");

			initEncoding(iEncoding);
			
		    try
		    {      
			    PRO_oSocket = oSock;
			   
				// The reader and the writer share this single NetworkStream over the socket.
				oIOStream = new NetworkStream(PRO_oSocket);			    
			    
			    OMsetName(sName);
			    initOMRawStream(new StreamReader(oIOStream), new StreamWriter(oIOStream));
			    setAddresses( (IPEndPoint) PRO_oSocket.LocalEndPoint, (IPEndPoint) PRO_oSocket.RemoteEndPoint);
					
			    // With GZIP encoding, the auth exchange uses putMsgNoLoc and getMsgNoLoc;
			    // otherwise it uses OMputMessage and OMgetMessage. Either way, the reply must pass
			    // OMverifyAuthResponse.
			    if(iAuthFlag == OMTags.OMSTREAM_RQST_USER_PWD)
			    {
			    	if (iEncoding == OMTags.OM_ENCODING_GZIP)
			    	{
						putMsgNoLoc(OMMisc.OMcreateAuthRequest(sAuthName));
						if(!OMMisc.OMverifyAuthResponse(getMsgNoLoc()))
						    throw OMErrors.OMcreate(OMTags.OM_ERR_AUTHENTICATION_FAILED, this, "initClientStream");
			    	} else {
						OMputMessage(OMMisc.OMcreateAuthRequest(sAuthName));
						if(!OMMisc.OMverifyAuthResponse(OMgetMessage()))
						    throw OMErrors.OMcreate(OMTags.OM_ERR_AUTHENTICATION_FAILED, this, "initClientStream");
			    	}
			    }				
		    }catch(ArgumentException)
		    {
				extinguish();
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "initClientStream");
		    }catch(IOException)
		    {
				extinguish();
		    	throw OMErrors.OMcreate(OMTags.OM_ERR_STREAM_ERROR, this, "initClientStream");
		    }catch( OMException e)
		    {
				extinguish();
				throw e;
		    }
		}

		/// <summary>
		/// Sends the proxy request header and then reads into a growing buffer until OMcheckProxyRp
		/// accepts the text gathered so far.
		/// </summary>
		protected internal void connectProxy(string sHost, int iPort)
		{
		    OMHttp oHttp = new OMHttp();
		    OMByteBuffer oBuffer = new OMByteBuffer(OMTags.OMSTREAM_PROXY_BUFFER_SIZE);
		    NetworkStream oInputStream2;

		    string 	Result;
		    string 	Code;
		    string 	ProxyRequest = oHttp.OMgetProxyRqHdr(sHost, iPort);	
		    
		    int		iCurLen;
		    int		iPhysLen;
		    int		iActLen;
		    
		    oInputStream2 = new NetworkStream(PRO_oSocket);
		    
		    byte[] ulDataProxyRq = new byte[ProxyRequest.Length];
		    
		    // Each char is cast to a byte, so only its low 8 bits are sent; for example, 'G' (71)
		    // becomes byte 71.
		    for(int i = 0, c = ProxyRequest.Length; i < c; i++)
		    {
		    	ulDataProxyRq[i] = (byte)ProxyRequest[i];
		    }
		    
		    oInputStream2.Write (ulDataProxyRq, 0, ulDataProxyRq.Length);
		    
		    do
		    {
				iCurLen = oBuffer.OMgetCurLen();
				iPhysLen = oBuffer.OMgetPhysLen();
				
				if(iCurLen == iPhysLen)
				    oBuffer.OMgrow(OMTags.OMSTREAM_PROXY_BUFFER_SIZE);
		    
				// Reads into the free tail of the buffer starting at iCurLen; a result of 0 or
				// less means the proxy closed the connection and is turned into an IOException.
				iActLen = oInputStream2.Read(oBuffer.OMgetData(), iCurLen, (iPhysLen - iCurLen));

				if (iActLen <= 0)
				    throw new IOException();
				oBuffer.OMsetCurLen(iCurLen + iActLen);
				
				Result = oBuffer.OMgetDataString();
			 
				// The whole accumulated text is checked on each pass, so a reply split across
				// several reads is accepted once it is complete.
				if(oHttp.OMcheckProxyRp(Result))
				{
					return;
				}
				
				Code = oHttp.OMgetCode();

			    }while((Code == null) || (Code.CompareTo("200") == 0));
			    throw new IOException();	
		}
	
		/// <summary>
		/// Closes the socket when the object is collected; extinguish swallows any error.
		/// </summary>
		~OMClientStream() 
		{
			extinguish();
		}

		/// <summary>
		/// Best-effort close that ignores every exception, so catch blocks can call it without
		/// replacing the error they are about to throw.
		/// </summary>
		protected internal virtual void extinguish()
		{
		    try
		    {
		    	OMcloseStream();		    	
			}catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// Runs a connect on a background thread so that runTask can wait for it with a timeout. The
	/// result comes back through the oSock and oEx fields, and the OMRendezvous signals completion.
	/// </summary>
	internal class CnnctTask
	{
		private string sHost;
		private string sProxyHost;
		private int iPort;
		private int iProxyPort;
		private OMRendezvous oRvd;
		private Socket oSock;
		private OMException oEx;
		private OMClientStream oStr;
		/// <summary>
		/// Set only by runTask when the timed wait fails.
		/// </summary>
		private bool bTimedOut;
		
		internal CnnctTask(string sHost, int iPort, string sProxyHost, int iProxyPort, OMClientStream oStr)
		{
			this.sHost = sHost;
			this.iPort = iPort;
			this.sProxyHost = sProxyHost;
			this.iProxyPort = iProxyPort;
			this.oStr = oStr;
			oRvd = new OMRendezvous();
			bTimedOut = false;
		}
		
		public bool timedOut()
		{
			return bTimedOut;
		}

		/// <summary>
		/// Starts the connect thread and waits for OMLOCK_DONE, which Run signals in its finally
		/// block on both success and failure. With lTimeOut &gt; 0 the wait is bounded, and nothing
		/// stops the thread if the wait ends first.
		/// </summary>
		public Socket runTask(long lTimeOut)
		{
			Thread oT = new Thread(new ThreadStart(this.Run));
			oT.Name = "connect task";
			OMMisc.OMaddToProcGroup(oT);
			oT.Priority = OMTags.DEFAULT_PRIORITY;
			oT.IsBackground = true;
			oT.Start();
			
			if (lTimeOut > 0)
			{
				if (!oRvd.OMsignalTimed(OMTags.OMLOCK_DONE, 0, false, lTimeOut))
					bTimedOut = true;
			} else {
				oRvd.OMsignal(OMTags.OMLOCK_DONE, 0, false);
			}
			
			// An error recorded on the connect thread is rethrown on the caller's thread.
			if (oEx != null)
				throw oEx;
				
			return oSock;
		}
		
		internal void Run()
		{
			Socket oSock = null;

			if (oStr.PRO_bTrace)
				OMMisc.OMtrace("running connect task for " + sHost + ":" + iPort);
			
			try
			{
				oSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			    if(sProxyHost != null)
			    {
					oSock.Connect(sProxyHost, iProxyPort);
					// The socket is stored on the stream before connectProxy runs, because
					// connectProxy reads PRO_oSocket.
					oStr.PRO_oSocket = oSock;
					oStr.connectProxy(sHost, iPort);
			    }else{
					oSock.Connect(sHost, iPort);
			    }
			    // Assigned only after the connect, including the proxy handshake, has fully
			    // succeeded.
			    this.oSock = oSock;
				if (oStr.PRO_bTrace)
					OMMisc.OMtrace("connect task for " + sHost + ":" + iPort + " complete");
			}catch(SocketException)
		    {
		    	oEx = OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "runTask");
		    }catch(ArgumentNullException)
		    {
		    	oEx = OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this,"runTask");
		    }catch(ArgumentException)
		    {
		    	oEx = OMErrors.OMcreate(OMTags.OM_ERR_INVALID_PARAMETER, this, "runTask");
		    }catch(ObjectDisposedException)
		    {
		    	oEx = OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "runTask");
		    }catch(IOException)
		    {
		    	oEx = OMErrors.OMcreate(OMTags.OM_ERR_UNABLE_CONNECT, this, "runTask");
		    }catch(SecurityException)
		    {
		    	oEx = OMErrors.OMcreate(OMTags.OM_ERR_SECURITY, this, "runTask");
		    }finally {
		    	// Signalled in finally so that runTask wakes up whether the connect succeeded or
		    	// failed.
		    	oRvd.OMsignal(OMTags.OMLOCK_SUSPEND, OMTags.OMLOCK_DONE, true);
				if (oStr.PRO_bTrace)
					OMMisc.OMtrace("finished connect task for " + sHost + ":" + iPort);
			    OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
			}
		}
	}
}
