using System;
using System.Threading;
namespace com.prideren.omne.om
{
	/*! \file OMInputDevice.cs
		@brief Defines a single, ready-to-use input device.
	*/
	/// <summary> This class provides the foundation for any input OMDevice.
	/// The input stream provided to it can either be a  coupled stream,
	/// which means that the input and output are tightly coupled
	/// by the same <b>OMStream</b>, and therefore this device will not call
	/// close() on this stream (since the output device will close it).
	/// 
	/// If the stream is indepent of the corresponding outstream,
	/// it is considered independent. This class will call the signal()
	/// method of its rendezvous object with signalIn set to true.
	/// 
	/// </summary>
	/// <seealso cref="Thread">
	/// </seealso>
	/// <seealso cref="OMDevice">
	/// </seealso>
	public class OMInputDevice:OMDevice
	{
		// Stream on which input is expected
		// Message object used to read messages from streams
		// Tightly coupled to an output device
		protected internal OMStream PRO_oStream;
		/// <summary>
		/// Holds a message that has been read but not yet passed to the callback. It survives a
		/// pause and is delivered once the device is enabled.
		/// </summary>
		protected internal OMMessage PRO_oMsg;
		/// <summary>
		/// When true, the output side owns the stream, and doClose leaves it open.
		/// </summary>
		protected internal bool PRO_bCoupled;
		
		/// <summary> Initializes the input device.
		/// 
		/// </summary>
		/// <param name="sName">Name of the device.
		/// </param>
		/// <param name="oCallback">Callback method to be called in run().
		/// </param>
		/// <param name="oContext">User supplied object.
		/// </param>
		/// <param name="oStatus">Status of the device.
		/// </param>
		/// <param name="oStream">Stream to read from.
		/// </param>
		/// <param name="oController">Programmable callback method to handle events.
		/// </param>
		/// <param name="oDeviceInfo">OMDeviceInfo of the device.
		/// </param>
		/// <param name="oLock">Rendezvous to be signalled after any of the above
		/// (PreProcess, run and PostCleanup) methods are invoked. Note
		/// that the signal is sent unconditionally, and signalIn is set to true.
		/// </param>
		/// <param name="iPriority">Thread priority for the device.
		/// </param>
		/// <param name="bCoupled">Indicates whether output and input streams are tightly coupled.
		/// </param>
		protected internal OMInputDevice(string sName, OMStreamCallback oCallback, object oContext, OMStatus oStatus, OMStream oStream, OMNotifier oController, OMDeviceInfo oDeviceInfo, OMRendezvous oLock, System.Threading.ThreadPriority iPriority, bool bCoupled, bool bLockClose):base(sName, oCallback, oContext, oStatus, oController, oDeviceInfo, oLock, bLockClose)
		{
			initInputDevice(sName, oStream, bCoupled, iPriority);
		}
		
		/// <summary> Initializes the input device.
		/// 
		/// </summary>
		/// <param name="sName">Name of the device.
		/// </param>
		/// <param name="oCallback">Callback method to be called in run().
		/// </param>
		/// <param name="oContext">User supplied object.
		/// </param>
		/// <param name="oStatus">Status of the device.
		/// </param>
		/// <param name="oStream">Stream to read from.
		/// </param>
		/// <param name="oController">Programmable callback method to handle events.
		/// </param>
		/// <param name="oDeviceInfo">OMDeviceInfo of the device.
		/// </param>
		/// <param name="oLock">Rendezvous to be signalled after any of the above
		/// (PreProcess, run and PostCleanup) methods are invoked. Note
		/// that the signal is sent unconditionally, and signalIn is set to true.
		/// </param>
		/// <param name="bCoupled">Indicates whether output and input streams are tightly coupled.
		/// </param>
		protected internal OMInputDevice(string sName, OMStreamCallback oCallback, object oContext, OMStatus oStatus, OMStream oStream, OMNotifier oController, OMDeviceInfo oDeviceInfo, OMRendezvous oLock, bool bCoupled, bool bLockClose):base(sName, oCallback, oContext, oStatus, oController, oDeviceInfo, oLock, bLockClose)
		{
			// Same as the other constructor, but the thread runs at OMTags.DEFAULT_PRIORITY.
			initInputDevice(sName, oStream, bCoupled, OMTags.DEFAULT_PRIORITY);
		}
		
		/// <summary> Initializes the input device by setting its stream and starting the
		/// device.
		/// 
		/// </summary>
		/// <param name="sName">Name of the device.
		/// </param>
		/// <param name="oStream">Stream to read from.
		/// </param>
		/// <param name="bCoupled">Indicates if the input and output are tightly coupled.
		/// </param>
		/// <param name="iPriority">Thread priority.
		/// </param>
		protected internal virtual void  initInputDevice(string sName, OMStream oStream, bool bCoupled, ThreadPriority iPriority)
		{
			// Set input stream
			setStream(oStream);
			// Stream and coupling are set before the thread starts, since OMrun and doClose read
			// them.
			PRO_bCoupled = bCoupled;
			
			// Create a thread to run the device
			PRO_oThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
			// Only the thread name gets the suffix: device "dev1" runs on thread "dev1:input", and
			// sName is a local copy.
			sName += ":input";
			PRO_oThread.Name = sName;
			OMMisc.OMaddToProcGroup(PRO_oThread);
			
			// go ahead and start running
			PRO_oThread.Priority = iPriority;
			PRO_oThread.IsBackground = true;
			// The thread is started last, after the stream is in place.
			PRO_oThread.Start();
		}
		
		/// <summary> Get the input stream.
		/// 
		/// </summary>
		/// <returns> OMStream from which device reads.
		/// 
		/// </returns>
		public virtual OMStream OMgetStream()
		{
			return PRO_oStream;
		}
		
		/// <summary> Get the input stream meters.
		/// 
		/// </summary>
		/// <returns> Stream meters of the in stream.
		/// 
		/// </returns>
		public virtual OMStreamMeters OMgetStreamMeters()
		{
			return PRO_oStream.OMgetMeters();
		}
		
		/// <summary> Reset the input stream meters. 
		/// 
		/// </summary>
		public virtual void  OMresetStreamMeters()
		{
			PRO_oStream.OMresetMeters();
		}
		
		/// <summary> Get the input buffer.
		/// 
		/// </summary>
		/// <returns> Raw buffer assocaiated with the stream.
		/// </returns>
		public virtual OMByteBuffer OMgetBuffer()
		{
			return PRO_oStream.OMgetRawBuffer();
		}
		
		/// <summary> Set the input stream.
		/// 
		/// </summary>
		/// <param name="oStream">OMStream to read from.
		/// </param>
		protected internal virtual void  setStream(OMStream oStream)
		{
			// A null stream is refused, so OMrun and the stream getters use PRO_oStream without
			// further checks.
			if (oStream == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_BADOEBJREF, this, "setStream");
			}
			
			PRO_oStream = oStream;
		}
		
		/// <seealso cref="OMDevice.doOpen()">
		/// </seealso>
		protected override void  doOpen()
		{
			OMIODeviceInfo oIOInfo;
			if ((oIOInfo = (OMIODeviceInfo) OMgetDeviceInfo()) != null)
			{
				oIOInfo.OMsetInputStatus(OMgetStatus());
			}
		}
		
		/// <seealso cref="OMDevice.doSignal()">
		/// </seealso>
		protected override void  doSignal()
		{
			if (PRO_oLock != null)
			{
				if (PRO_bCoupled)
				{
					// A coupled device sends this extra signal before the common one below.
					PRO_oLock.OMsignal(1, 0, false);
				}
				PRO_oLock.OMsignal(REN_CONN_NONE, REN_CONN_OTHER, true);
			}
		}
		
		/// <seealso cref="OMDevice.doClose()">
		/// </seealso>
		protected override void  doClose()
		{
			OMIODeviceInfo oIOInfo;
			if ((oIOInfo = (OMIODeviceInfo) OMgetDeviceInfo()) != null)
			{
				oIOInfo.OMsetInputStatus(null);
			}
			
			// A paused device is enabled again before its stream is closed.
			if (!PRO_oStatus.OMisEnabled())
			{
				enable();
			}
			
			// whoever close this stream knows the extent to which it
			// affects I/O operations.
			if (!PRO_bCoupled)
			{
				// Only an independent stream is closed here, and only its input side; a coupled
				// stream is left to the output device.
				PRO_oStream.OMcloseInputStream();
			}
		}

		/// <seealso cref="OMDevice.setHandler()">
		/// </seealso>
		protected internal override void setHandler(OMDeviceInfo oDvInfo)
		{
			((OMIODeviceInfo)oDvInfo).OMsetInputHandler(System.Threading.Thread.CurrentThread.GetHashCode());
		}
	
		/// <seealso cref="OMDevice.checkHandler()">
		/// </seealso>		
		protected internal override bool checkHandler(OMDeviceInfo oDvInfo)
		{
			return (((OMIODeviceInfo)oDvInfo).OMisInputHandler());
		}
		
		/// <summary> Check the pause flag until it allows blocking for
		/// input. Read from input stream. Try to call callback if
		/// this device is not disabled. Handle open/close devices.
		/// 
		/// </summary>
		public override void  OMrun()
		{
			// Read a message from the stream
			if (PRO_oMsg == null)
			{
				// A read happens only when no message is pending, so a message held across a pause
				// is neither lost nor read twice. The read comes before the pause check, so a
				// paused device can still block here.
				PRO_oMsg = PRO_oStream.OMgetMessage();
			}
			
			// Check for pause
			if (!PRO_bEnabled)
			{
				// Any message just read stays pending in PRO_oMsg until the device is enabled.
				return ;
			}
			
			// Call the run method of the callback, if the device is not disabled
			if (PRO_oMsg != null)
			{
				OMStreamCallback oCallback = (OMStreamCallback) OMgetCallback();
				try
				{
					// OM and system exceptions from the callback are swallowed so the loop goes on
					// with the next message. They are logged only while PRO_bOkToRun is set.
					oCallback.OMcall(OMgetDeviceName(), PRO_oMsg, OMgetContext());
				}
				catch (OMException oMexc)
				{
					// Stream is fine we merely ate up one message
					// and want to get on with the next
					if (PRO_bOkToRun)
					{
						OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") : " + oMexc);
					}
				}
                catch (System.SystemException rtEx)
                {
                    // Stream is fine we merely ate up one message
                    // and want to get on with the next
                    if (PRO_bOkToRun)
                    {
                        OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") RuntimeException : " + rtEx);
                    }
                }
				finally
				{
					// The message is cleared whether or not the callback failed, so a failing
					// message is never delivered twice.
					PRO_oMsg = null;
				}
			}
			else
			{
				// A null message from the stream is treated as the end of input and raises
				// OM_NOMORE.
				throw OMErrors.OMcreate(OMErrors.OM_NOMORE, this, "OMrun");
			}
		}
	}
}
