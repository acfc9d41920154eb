using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace com.prideren.omne.om 
{
	// The OMNeVersal server protocol type.
	// this protocol can restrict connectivity to only a few selected hosts,
	// checked against the names given when the stream is created.
	public class OMServerStream : OMStream 
	{
		/// <summary>
		/// The three auth modes the second constructor accepts; any other flag value is refused
		/// there.
		/// </summary>
		public const int AUTH_NONE = OMTags.DO_NOT_AUTHENTICATE, AUTH_SSL = OMTags.AUTHENTICATE_BY_NAME, AUTH_BACK_REF = OMTags.AUTHENTICATE_BY_NAME_OR_ADDR;
		protected internal Socket		PRO_oSocket	= null;
	
		//////////////////////////////////////////////////////////////////////////////
		// 																			//
		// Connection methods:														//
		// 																			//
		//////////////////////////////////////////////////////////////////////////////
		public OMServerStream(Socket oSock, string sName) 
		{
			// This constructor checks only the socket and never authenticates the peer.
			if (oSock == null)
				throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMServerStream"));

			initServerStream(oSock, null, sName, AUTH_NONE);
		}
		
		/// <summary>
		/// The SSL and back-reference modes need at least one name to match; a null or empty list
		/// is refused before the socket is touched.
		/// </summary>
		public OMServerStream(Socket oSock, string[] asAuthNames, string sName, int iAuthFlag) 
		{
			if (sName == null)
				throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMServerStream"));
				
			if ((iAuthFlag == AUTH_SSL) || (iAuthFlag == AUTH_BACK_REF)) 			// SSL or BR auth mode
			{
				if ((asAuthNames == null) || (asAuthNames.Length == 0))
					throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMServerStream"));
			} 
			else if (iAuthFlag != AUTH_NONE) 
			{
				throw (OMErrors.OMcreate(6, this, "OMServerStream"));
			}

			initServerStream(oSock, asAuthNames, sName, iAuthFlag);
		}
		
		public override void OMcloseStream()
		{
			try 
			{
				if (PRO_oSocket != null) 
				{
					PRO_oSocket.Close();
					PRO_oSocket = null;
				}
			} catch (IOException) 
			{
				throw (OMErrors.OMcreate(1001, this, "OMcloseStream"));
			}
		}

		/// <summary>
		/// The socket, name, reader and writer are bound before authenticating, because the auth
		/// exchange reads and writes through this stream.
		/// </summary>
		protected internal virtual void initServerStream(Socket oSock, string[] asAuthNames, string sName, int iAuthFlag) 
		{
			NetworkStream	oNS		= null;
			string[]		asNames	= null;
			IPEndPoint		oIPEP	= null;
			
			try 
			{	
				PRO_oSocket		= oSock;					
				oNS				= new NetworkStream(PRO_oSocket);
				
				OMsetName(sName);
				initOMRawStream(new StreamReader(oNS), new StreamWriter(oNS));
				setAddresses((IPEndPoint) PRO_oSocket.LocalEndPoint, (IPEndPoint) PRO_oSocket.RemoteEndPoint);
				
				oIPEP = (IPEndPoint) PRO_oSocket.LocalEndPoint;
				int iPort = oIPEP.Port;

				if (iAuthFlag != AUTH_NONE) 
				{
					if (iAuthFlag == AUTH_BACK_REF) 
					{	// legacy auth mode...
						int		iCt		= asAuthNames.Length;
						
						// Back-reference mode adds two extra names to the caller's list, this
						// host's name and its address, each with the local port, such as
						// "name:5000".
						asNames = new string[iCt + 2];
						for (int i = 0; i < iCt; i++) 
						{
							asNames[i] = asAuthNames[i];
						}
						
						asNames[iCt] = OMMisc.OMgetHostName() + ":" + iPort;
						asNames[iCt + 1] = OMMisc.OMgetHostAddress() + ":" + iPort;
					} 
					else if (iAuthFlag == AUTH_SSL) 
					{		// new mode...
						asNames = asAuthNames;
					}

					// A reply is sent whether or not the names match; on a failed match the socket
					// is then closed and the constructor throws.
					if (OMMisc.OMverifyAuthRequest(OMgetMessage(), asNames)) 
					{
						OMputMessage(OMMisc.OMcreateAuthResponse(true));
					} 
					else 
					{
						OMputMessage(OMMisc.OMcreateAuthResponse(false));
						extinguish();
						throw (OMErrors.OMcreate(OMErrors.OM_AUTH_NO_MATCH, this, "initServerStream"));
					}
				}
			} 
			catch (ArgumentException) 
			{			// couldn't find host...
				extinguish();
				throw (OMErrors.OMcreate(1001, this, "initServerStream"));
			} 
			catch (IOException) 
			{			// many possibilities...
				extinguish();
				throw (OMErrors.OMcreate(1001, this, "initServerStream"));
			} 
			catch (OMException e) 
			{			// adapted exception.
				// A no-match thrown after the negative reply above arrives once extinguish has
				// nulled the socket, so no second reply is sent.
				if ((e.OMgetFirstError() == OMErrors.OM_AUTH_NO_MATCH) && (PRO_oSocket != null))
					OMputMessage(OMMisc.OMcreateAuthResponse(false));
					
				extinguish();
				throw (OMErrors.OMappend(e, OMErrors.OM_CONSTRUCTOR_FAILED, this, "initServerStream"));
			}
		}
		
		#pragma warning disable 628
		/// <summary>
		/// Closes the socket if it was never closed; extinguish swallows every error, so the
		/// finalizer never throws.
		/// </summary>
		~OMServerStream() 
		{
			extinguish();
		}
		#pragma warning restore 628
		//
		// we need to share resources cleanly across threads, and since the thread
		// holding the message loop is an application thread (one not specific to any
		// one stream) - we have to respond to exits here.
		protected internal virtual void extinguish() 
		{
			// all of these may raise an exception if they want to.
			try 
			{		// close down any open streams before returning.
				// OMcloseStream nulls the socket, so repeated calls from the error path and the
				// finalizer close it only once.
				OMcloseStream();
			} 
			catch (Exception) 
			{}
		}
	}
}
