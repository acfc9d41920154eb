using System;
using System.Net.Sockets;
using System.Threading;
namespace com.prideren.omne.om
{
	/*! \file OMConnectorDevice.cs 
	@brief Defines a single, ready-to-use connector device.
	*/
	
	/// <summary> This class implements an OMDevice to perform the basic OMConnectorDevice task.
	/// 
	/// </summary>
	/// <seealso cref="OMDevice">
	/// </seealso>
	public class OMConnectorDevice:OMDevice
	{
		virtual protected internal OMServerStream oServer
		{
			get
			{
				// Every read asks the connector for a server again, so OMrun reads this once per
				// pass. The result is null only if the connector returns none, because the
				// constructor admits no other protocol.
				OMServerStream server = null;
				
				if (PRO_iProtocol == OMTags.OS_PROTOCOL)
				{
					server = PRO_oConnector.OMgetServer(OMTags.AUTHENTICATE_BY_NAME_OR_ADDR);
				}
				else if (PRO_iProtocol == OMTags.HTTP_TNL_PROTOCOL)
				{
					server = PRO_oConnector.OMgetTnlServer(OMTags.AUTHENTICATE_BY_NAME_OR_ADDR);
				}
				
				return server;
			}
			
		}
		// connector encapsulated
		protected internal OMConnector PRO_oConnector;
		
		// server to be passed to the callback method
		protected internal OMServerStream PRO_oServer;
		
		// run-time protocol
		protected internal int PRO_iProtocol;
		
		/// <summary> Creates an OMConnectorDevice.
		/// 
		/// </summary>
		/// <param name="sName">Logical device name.
		/// </param>
		/// <param name="sPhysicalName">Physical device name.
		/// </param>
		/// <param name="oCallback">Callback method to be called in run().
		/// </param>
		/// <param name="oContext">User supplied object.
		/// </param>
		/// <param name="oController">Programmable callback method to handle events.
		/// </param>
		/// <param name="oDeviceInfo">OMDeviceInfo of the device.
		/// </param>
		/// <param name="oLock">Rendezvous to be signalled after any of the above
		/// (PreProcess, run and PostCleanup) methods are invoked. Note
		/// that the signal is sent unconditionally.
		/// </param>
		/// <param name="iProtocol">Protocol (TCP or TNL).
		/// </param>
		/// <exception cref="OMException">Protocol is not TCP or TNL.
		/// </exception>
		/// <exception cref="OMException">Connector creation failed.
		/// </exception>
		protected internal OMConnectorDevice(string sName, string sPhysicalName, OMConnectorCallback oCallback, object oContext, OMNotifier oController, OMConnectorInfo oDeviceInfo, OMRendezvous oLock, int iProtocol):base(sName, oCallback, oContext, oController, oDeviceInfo, oLock, true)
		{
			
			// throw exceptions
			if (iProtocol != OMTags.OS_PROTOCOL && iProtocol != OMTags.HTTP_TNL_PROTOCOL)
			{
				// A bad protocol is rejected before any connector or thread is created, so nothing
				// is left running.
				throw OMErrors.OMcreate(OMErrors.OM_ILLPARM, this, "OMConnectorDevice");
			}
			
			// Create the connector
			OMAddress physAddr = OMResolver.OMresolveAddrType(sPhysicalName);
			// A local IP or tunnel port binds the connector to that port; any other address type
			// gets a connector with no port.
			if (physAddr.OMgetType() == OMAddress.OM_LOCAL_IP_PORT || physAddr.OMgetType() == OMAddress.OM_LOCAL_TNLPORT)
			{
				PRO_oConnector = new OMConnector(sName, physAddr.OMgetPort());
			}
			else
			{
				PRO_oConnector = new OMConnector(sName);
			}
			
			// Set protocol
			PRO_iProtocol = iProtocol;
			
			// Create a thread to run the device
			PRO_oThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
			PRO_oThread.Name = sName;
			OMMisc.OMaddToProcGroup(PRO_oThread);
			
			// Set up the status and various other fields
			setStatus(new OMStatus());
			// The meters come from the connector, so the connector must already exist at this
			// point.
			setDeviceMeters(PRO_oConnector.OMgetMeters());
			
			// set priority and start thread
			PRO_oThread.Priority = OMTags.CONNECTOR_PRIORITY;
			PRO_oThread.IsBackground = true;
			// The thread is started last, so it never sees the connector, protocol, status or
			// meters unset.
			PRO_oThread.Start();
		}
		
		/// <summary> Calls the finish_open method and adds the meters to the device info.
		/// 
		/// </summary>
		/// <exception cref="OMException">finish_open failed.
		/// </exception>
		/// <seealso cref="OMDevice">
		/// </seealso>
		protected override void doOpen()
		{
			OMConnectorInfo oConnectorInfo = (OMConnectorInfo) OMgetDeviceInfo();
			
			if (oConnectorInfo != null)
			{
				// Update state
				oConnectorInfo.OMsetState(OMDeviceInfo.OPENING);
				
				// Get the callback object, the device name and the device context and call
				string sDeviceName;
				OMOpenCloseCallback oCallback;
				oCallback = oConnectorInfo.OMgetFinishOpen();
				sDeviceName = oConnectorInfo.OMgetDeviceName();
				// The error is cleared before the call, so a failure left from an earlier open
				// cannot trip the finally block.
				PRO_oEx = null;
				if (oCallback != null)
				{
					try
					{
						oCallback.OMcall(sDeviceName, oConnectorInfo.OMgetContext());
					}
					catch (OMException oMexc)
					{
						PRO_oEx = oMexc;
					}
					catch (System.Exception seException)
					{
						// Non-OM exceptions are wrapped as OM_CALLBACKEXC, so the finally block
						// treats both kinds alike.
						PRO_oEx = OMErrors.OMcreate(OMErrors.OM_CALLBACKEXC, this, "Exception : " + seException);
					}
					finally
					{
						// On failure the state goes back to CLOSED and waiters are signalled. The
						// caller gets OM_OPENCLOSEEXC instead of the callback's own error, and
						// meters, device link and open count stay untouched.
						if (PRO_oEx != null)
						{
							oConnectorInfo.OMsetState(OMDeviceInfo.CLOSED);
							doSignal();
							throw OMErrors.OMcreate(OMErrors.OM_OPENCLOSEEXC, this, "doOpen");
						}
					}
				}
				
				// Copy the meters to the device information
				oConnectorInfo.OMsetDeviceMeters(OMgetDeviceMeters());
				oConnectorInfo.OMsetStatus(OMgetStatus());
				
				// The device is linked and counted only after finish_open succeeds; OPENED is set
				// last.
				oConnectorInfo.OMsetDevice(this);
				oConnectorInfo.OMincOpenCount();
				oConnectorInfo.OMsetState(OMDeviceInfo.OPENED);
			}
		}
		
		/// <summary> Clears the meters of the device information and calls the start_close method.
		/// 
		/// </summary>
		/// <exception cref="OMException">start_close failed.
		/// </exception>
		/// <seealso cref="OMDevice">
		/// </seealso>
		protected override void doClose()
		{
			OMConnectorInfo oConnectorInfo;
			OMOpenCloseCallback oCallback;
			string sDeviceName;
			bool bFailedClose = false;
			OMException oExcep = null;
			
			// Update information
			oConnectorInfo = (OMConnectorInfo) OMgetDeviceInfo();
			
			if (oConnectorInfo != null)
			{
				// Update state
				oConnectorInfo.OMsetState(OMDeviceInfo.CLOSING);
				
				//make the necessary calls to the close callback and update state
				sDeviceName = oConnectorInfo.OMgetDeviceName();
				oCallback = oConnectorInfo.OMgetStartClose();
				if (oCallback != null)
				{
					try
					{
						oCallback.OMcall(sDeviceName, oConnectorInfo.OMgetContext());
					}
					catch (OMException oMexc)
					{
						// A start_close failure is remembered, not thrown, so the info is still
						// cleared and the connector still closed.
						bFailedClose = true;
						oExcep = oMexc;
					}
					catch (System.Exception seException)
					{
						bFailedClose = true;
						oExcep = OMErrors.OMcreate(OMErrors.OM_CALLBACKEXC, this, "Exception : " + seException);
					}
				}
				
				// update information
				oConnectorInfo.OMincCloseCount();
				// The close count, device link, meters and CLOSED state are updated even when
				// start_close failed.
				oConnectorInfo.OMsetDevice(null);
				oConnectorInfo.OMsetDeviceMeters(null);
				oConnectorInfo.OMsetState(OMDeviceInfo.CLOSED);
			}
			
			try
			{
				if (!PRO_oStatus.OMisEnabled())
				{
					enable();
				}
				// since we don't use OMdisconnect, we make this compensating call
				PRO_oConnector.OMcloseConnector();
			}
			catch (OMException oNMEX)
			{
				// When start_close failed, its error takes precedence over a failure in closing
				// the connector.
				if (bFailedClose)
				throw oExcep;
				else
				throw oNMEX;
			}
			finally
			{
				// A start_close failure is rethrown even when the connector closed without error.
				if (bFailedClose)
				{
					throw oExcep;
				}
			}
		}
		
		/// <summary> If a rendezvous object was provided, it gets signalled.
		/// 
		/// </summary>
		/// <see cref="OMDevice.doSignal()">
		/// </see>
		protected override void doSignal()
		{
			if (PRO_oLock != null)
			{
				PRO_oLock.OMsignal(REN_CONN_NONE, REN_CONN_OTHER, true);
			}
		}
		
		/// <summary>Runs the callback.
		/// 
		/// </summary>
		public override void  OMrun()
		{
			try
			{
				// The server is held in a field only for the length of this pass, so close() can
				// reach it; the finally block clears it again.
				PRO_oServer = oServer;
				if (!PRO_bOkToRun)
				{
					close();
					return ;
				}
				
				// Check for pause
				if (!PRO_bEnabled)
				{
					// While paused, a stream already accepted is closed without calling the
					// callback.
					if (PRO_oServer != null)
					{
						PRO_oServer.OMcloseStream();
					}
					return ;
				}
				
				// Call the run method of the callback
				OMConnectorCallback oCallback = (OMConnectorCallback) OMgetCallback();
				oCallback.OMcall(OMgetDeviceName(), PRO_oServer, OMgetContext());
			}
			catch (OMException oMexc)
			{
				// OM_NOTIMEOUT is expected and not logged. Every OM error is swallowed, so the
				// device keeps running.
				if (oMexc.OMgetFirstError() != OMErrors.OM_NOTIMEOUT)
				{
					OMMisc.OMlog(this + " " + oMexc);
				}
			}
			catch (System.Net.Sockets.SocketException socketEX)
			{
				// On a socket error the raw connector is closed. The exception propagates only
				// while PRO_bOkToRun is set; after that it is swallowed.
				PRO_oConnector.OMcloseRawConnector();
				if (PRO_bOkToRun)
				{
					throw socketEX;
				}
			}
			catch (System.SystemException rtEx)
			{
				// Any other system exception always closes the raw connector and propagates.
				PRO_oConnector.OMcloseRawConnector();
				throw rtEx;
			}
			finally
			{
				PRO_oServer = null;
			}
		}
		
		/// <summary> Closes the OMServerStream and the OMConnector.
		/// 
		/// </summary>
		protected internal virtual void  close()
		{
			try
			{
				// Each close is tried and logged on its own, so a failed stream close still lets
				// the connector close.
				if (PRO_oServer != null)
				{
					PRO_oServer.OMcloseStream();
				}
			}
			catch (OMException oNMEx)
			{
				OMMisc.OMlog(this + "failed to close " + PRO_oServer + " : " + oNMEx);
			}
			
			try
			{
				PRO_oConnector.OMcloseRawConnector();
			}
			catch (OMException oNMEx)
			{
				OMMisc.OMlog(this + "failed to close " + PRO_oConnector + " : " + oNMEx);
			}
		}
	}
}
