/*
 * Run resolves the physical address and the optional proxy address, then creates the client stream
 * for the chosen protocol. It builds input and output devices over that stream, installs all three
 * on the OMIOClientDevice and calls OMopenIO. The device state moves to OPENING before the
 * connection attempt and to OPEN_EXCEPTION if an OM or system exception escapes, in which case any
 * stream already created is closed. When Run ends, it removes the current thread from the process
 * group.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Threading;

namespace com.prideren.omne.om
{
	internal class OMIOCreator:OMPrimal
	{		
		private OMClientStream 			PRI_oClientStream;
		private OMIOClientDevice 		PRI_oIOClientDevice;
		private OMInputDevice			PRI_oInputDevice;
		private OMOutputDevice			PRI_oOutputDevice;				
		
		private OMResolver				PRI_oResolver;
		
		private OMAddress				PRI_oAddr;
		private OMAddress				PRI_oProxyAddr;
		
		private string					PRI_sName;
		private string					PRI_sPhysicalName;
		private string					PRI_sProxyAddr;
		
		private string					PRI_sMachine;
		private string					PRI_sProxyMachine;
		
		private OMStreamCallback		PRI_oCallback;
		private OMOpenCloseCallback 	PRI_oFinishOpen;
		
		private object					PRI_oContext;
		
		private OMNotifier				PRI_oController;
		
		private OMIODeviceInfo			PRI_oDeviceInfo;
		
		private OMStatus				PRI_oInputStatus;
		private OMStatus				PRI_oOutputStatus;
		
		/// <summary>
		/// A single rendezvous, shared by the output device, the input device and OMopenIO.
		/// </summary>
		private OMRendezvous			PRI_oLock;
		
		private int 					PRI_iProtocol;
		private int						PRI_iAuthRule;
		private int 					PRI_iProxyPort;
		private int					PRI_iEncoding;

		public OMIOCreator(OMIOClientDevice oIOClientDevice,
						   string sName, 
						   string sPhysicalName, 
						   string sProxyAddr, 
						   OMStreamCallback oCallback, 
				       	   OMOpenCloseCallback oFinishOpen, 
				       	   object oContext, 
					       OMNotifier oController,   	   
					       OMIODeviceInfo oDeviceInfo, 
					       OMStatus oInputStatus, 
					       OMStatus oOutputStatus,
					       int iProtocol,
					       int iEncoding)
		{			
		    PRI_oIOClientDevice	= oIOClientDevice;
		    
		    PRI_sName			=	sName;
		    PRI_sPhysicalName	=	sPhysicalName;
		    PRI_sProxyAddr		=	sProxyAddr;
		    	    
		    PRI_oCallback		=	oCallback;
		    PRI_oFinishOpen		= 	oFinishOpen;
		    
		    PRI_oContext		=	oContext;
		    PRI_oController		=	oController;
		    PRI_oDeviceInfo		=	oDeviceInfo;
		    PRI_oInputStatus	=	oInputStatus;
		    PRI_oOutputStatus	=	oOutputStatus;
		    
		    PRI_oLock			=	new OMRendezvous();
		   
		    PRI_iProtocol		=	iProtocol;
		    
		    PRI_sMachine		=	null;
		    // Fixed to user/password, so every stream opened here sends an auth request built from
		    // the resolved address's name.
		    PRI_iAuthRule		=	OMTags.OMSTREAM_RQST_USER_PWD;
		    PRI_iEncoding		=	iEncoding;

		}
	
		public void Run()
		{
			    try
			    {
					PRI_oResolver = new OMResolver();
					
					PRI_oAddr = PRI_oResolver.OMresolveAddr(PRI_sPhysicalName);
					
					if(PRI_oAddr == null)
					{
					    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_ADDRESS, this,"OMIOCreator");
					}else
					{
					    // The numeric address is preferred when the resolver supplies one;
					    // otherwise the host name is used.
					    if(PRI_oAddr.OMgetAddress() == null)
					    {
							PRI_sMachine = PRI_oAddr.OMgetHost();
					    }else	{
							PRI_sMachine = PRI_oAddr.OMgetAddress();
						}
					}
							
		
					if(PRI_sProxyAddr != null)
					{		    
						PRI_oProxyAddr = PRI_oResolver.OMresolveAddr(PRI_sProxyAddr); 
						if(PRI_oProxyAddr == null)
						{
						    throw OMErrors.OMcreate(OMTags.OM_ERR_INVALID_ADDRESS, this, "OMIOCreator");
						}else {
						    if(PRI_oProxyAddr.OMgetAddress() == null)
						    {
								PRI_sProxyMachine = PRI_oProxyAddr.OMgetHost();
								PRI_iProxyPort = PRI_oProxyAddr.OMgetPort();
						    }else{
								PRI_sProxyMachine = PRI_oProxyAddr.OMgetAddress();
								PRI_iProxyPort = PRI_oProxyAddr.OMgetPort();
						    }
						}
					}else{
					    // Without a proxy, a null host and port 0 are passed to the stream
					    // constructor, and it skips the proxy port check.
					    PRI_sProxyMachine = null;
						PRI_iProxyPort = 0;
					}
				
					if(PRI_oDeviceInfo != null)
						PRI_oDeviceInfo.OMsetState(OMTags.OM_STATE_OPENING);

					if (PRI_iProtocol == OMTags.OM_PROTOCOL_OMSTREAM)

					{
						PRI_oClientStream = new OMClientStream(PRI_sMachine, PRI_oAddr.OMgetPort(), 
																PRI_sProxyMachine, PRI_iProxyPort, 
																PRI_sName, PRI_oAddr.OMgetName(), 
																PRI_iAuthRule, PRI_iEncoding);
										
					}else if(PRI_iProtocol == OMTags.OM_PROTOCOL_TUNNELSTREAM)
					{
						// The tunnel stream takes no proxy or encoding arguments.
						PRI_oClientStream = new OMTnlClientStream(PRI_sMachine, PRI_oAddr.OMgetPort(),
																 PRI_sName ,PRI_oAddr.OMgetName() ,PRI_iAuthRule);
					}
								
					// Both devices receive the same stream and lock, so reads and writes go over
					// one connection.
					PRI_oOutputDevice =  	new OMOutputDevice(PRI_sName, PRI_oOutputStatus, PRI_oClientStream, 
										   				   PRI_oController, PRI_oDeviceInfo, PRI_oLock, true);
									
				
					PRI_oInputDevice = 		new OMInputDevice(PRI_sName, PRI_oCallback, 
												  			  PRI_oContext, PRI_oInputStatus, PRI_oClientStream, 
																PRI_oController, PRI_oDeviceInfo, PRI_oLock, true, true);

					PRI_oIOClientDevice.setClientStream(PRI_oClientStream);
					PRI_oIOClientDevice.setInputDevice(PRI_oInputDevice);
					PRI_oIOClientDevice.setOutputDevice(PRI_oOutputDevice);				
					PRI_oIOClientDevice.OMopenIO(PRI_oDeviceInfo, PRI_oFinishOpen, PRI_oLock, PRI_oContext);
		    }
			catch(OMException)
			{
			    if (PRI_oDeviceInfo != null)
					PRI_oDeviceInfo.OMsetState(OMTags.OM_STATE_OPEN_EXCEPTION);
			    if (PRI_oClientStream != null)
					PRI_oClientStream.extinguish();
		    }catch(System.SystemException se)
		    {	        
			    OMMisc.OMlog("" + this + "(" + Thread.CurrentThread + ") RuntimeException : " + se);		   
			    if (PRI_oDeviceInfo != null)
					PRI_oDeviceInfo.OMsetState(OMTags.OM_STATE_OPEN_EXCEPTION);
			    if (PRI_oClientStream != null)
					PRI_oClientStream.extinguish();
			    
			}catch(System.ApplicationException ae)
			{	        
			    OMMisc.OMlog("" + this + "(" + Thread.CurrentThread + ") Error : " + ae);		   
			}finally{
			    OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);	
			}
		}
	}
}
