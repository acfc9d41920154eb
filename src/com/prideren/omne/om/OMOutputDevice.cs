#define DEBUG
#define TRACE

using System;

namespace com.prideren.omne.om
{
	/*****************************************
	* OMOutputDevice class
	*
	* The OMOutputDevice class is the base OMNEverse
	* class for those classes which can send data to a stream and do it without
	* blocking.  Hence the description OMOutputDevice is name for OMNE purposes
	* only.
	*
	* The OMOutputDevice class encompasses a self-controlling thread and a
	* thread-safe mechanism for copying a message buffer into an internal buffer
	* for proceesing by the output device's run() method.  This is done by
	* synchronizing on a rendezvous object.
	*
	* It is up to the OMOutputDevice concrete classes to implement a thread safe
	* send strategy and an output device thread strategy.
	*****************************************/
	public class OMOutputDevice:OMDevice
	{
	/*****************************************
	*
	* DATA
	*
	*****************************************/
		protected internal OMStream    PRO_oStream;   // pointer to output stream
		protected internal OMMessage   PRO_oMsg;      // message being output
		protected internal OMByteBuffer     PRO_oBuffer;   // caching
		protected internal OMRendezvous     PRO_oTrigger;

		protected internal bool             PRO_bDeferClose;
		protected internal bool             PRO_bWrapOnSend; // wrap on OMsend()

	/*****************************************
	*
	* ACCESSORS
	*
	*****************************************/
		/*****************************************
		* initOutputDevice()
		* reports err :
		* ????? - set wrap on send error
		* ????? - vm memory exceeded
		*****************************************/
		protected internal OMOutputDevice(	string             sName,
							OMStatus           oStatus,
							OMStream           oStream,
							OMNotifier         oController,
							OMDeviceInfo       oDeviceInfo,
							OMRendezvous       oLock,
							System.Threading.ThreadPriority       iPriority,
							bool               bLockClose)
		: base(sName, oStatus, oController, oDeviceInfo, oLock, bLockClose)
		{
			// Both constructors funnel into initOutputDevice(), which starts the output thread as
			// its last step.
			initOutputDevice(sName, oStatus, oStream, iPriority);
		}

		protected internal OMOutputDevice(	string             sName,
							OMStatus           oStatus,
							OMStream           oStream,
							OMNotifier         oController,
							OMDeviceInfo       oDeviceInfo,
							OMRendezvous       oLock,
							bool               bLockClose)
			: base(sName, oStatus, oController, oDeviceInfo, oLock, bLockClose)
		{
			// Same as the constructor above, but the thread runs at OMTags.DEFAULT_PRIORITY.
			initOutputDevice(sName, oStatus, oStream, OMTags.DEFAULT_PRIORITY);
		}

		protected internal virtual void initOutputDevice(string sName, OMStatus oStatus, OMStream oStream, System.Threading.ThreadPriority iPriority)
		{
			string env;
			string sEnv;
			int iInitBufSize;

			// A value that is not a whole number makes Convert.ToInt32 throw. With the variable
			// unset the buffer starts at 8192 bytes.
			if ((sEnv = OMMisc.OMgetEnv("MML_INIT_OUTBUF_SIZE")) != null)
			{
				iInitBufSize = Convert.ToInt32(sEnv);
			}
			else
			{
				iInitBufSize = 8192;
			}
			
			// Only the exact strings "yes" and "no" are accepted. Unset means no wrapping, and any
			// other value is an error.
			if ((env = OMMisc.OMgetEnv("MML_WRAP_ON_SEND")) == null)
				PRO_bWrapOnSend = false;
			else if (0 == env.CompareTo("yes"))
				PRO_bWrapOnSend = true;
			else if (0 == env.CompareTo("no"))
				PRO_bWrapOnSend = false;
			else
				throw OMErrors.OMcreate(24, this, "initOutputDevice");

			// The stream, trigger and buffer must all exist before Start(), because Run may use
			// them at once.
			setStream(oStream);
			PRO_bDeferClose = false;

			PRO_oTrigger = new OMRendezvous();
			PRO_oBuffer  = new OMByteBuffer(iInitBufSize);					// can throw vm error

			// For example, a device named "dev1" gets a thread named "dev1:output".
			sName += ":output";
			PRO_oThread = new System.Threading.Thread(new System.Threading.ThreadStart(Run)); // can throw vm error
			PRO_oThread.Name = sName;
			OMMisc.OMaddToProcGroup(PRO_oThread);

			PRO_oThread.Priority = iPriority;		// can throw vm error
			// A background thread does not keep the process alive on exit.
			PRO_oThread.IsBackground = true;

			PRO_oThread.Start();				// can provide event vm errors
		}

		public virtual OMStream OMgetStream()
		{
			return PRO_oStream;
		}

		public virtual OMStreamMeters OMgetStreamMeters()
		{
			return PRO_oStream.OMgetMeters();
		}

		public virtual void OMresetStreamMeters()
		{
			PRO_oStream.OMresetMeters();
		}

		public virtual OMByteBuffer OMgetBuffer()
		{
			return PRO_oBuffer;
		}

		public bool OMwrapOnSend()
		{
			return PRO_bWrapOnSend;
		}

		/*****************************************
		* OMsendMessage()
		*
		* reports err :
		* ????? - vm error
		* errata :
		*****************************************/
		public virtual void OMsendMessage(OMMessage oMsg)
		{
			if (oMsg == null)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMsendMessage");
			}

			// A disabled device refuses to send. Use OMqueueMessage() to buffer data until it is
			// enabled.
			if (!(PRO_oStatus.OMisEnabled()))
			{
				  throw OMErrors.OMcreate(12, this, "OMsendMessage");
			}

			OMRendezvous t;

			// Appends go under the trigger lock, the same lock OMrun() holds while taking and
			// resetting the buffer, so no bytes are lost between the two.
			System.Threading.Monitor.Enter(t = PRO_oTrigger);
			try
			{
				// With wrapping on, the bytes are wrapped here once, and OMrun() then writes them
				// with OMputBufRaw.
				if (PRO_bWrapOnSend)
					PRO_oBuffer.OMappend(PRO_oStream.wrapMessage(oMsg.OMgetBuffer()));
				else
					PRO_oBuffer.OMappend(oMsg.OMgetBuffer());

				PRO_oTrigger.OMsignal(0, 1, true);
			}
			finally
			{
				System.Threading.Monitor.Exit(t);
			}
		}

		public virtual void OMqueueMessage(OMMessage oMsg)
		{
			if (oMsg == null)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMqueueMessage");
			}

			OMRendezvous t;
			System.Threading.Monitor.Enter(t = PRO_oTrigger);
			try
			{
				if (PRO_bWrapOnSend)
					PRO_oBuffer.OMappend(PRO_oStream.wrapMessage(oMsg.OMgetBuffer()));
				else
					PRO_oBuffer.OMappend(oMsg.OMgetBuffer());

				// Data is always buffered, but the writer is only woken when enabled. enable()
				// signals later so that queued bytes are flushed.
				if (PRO_oStatus.OMisEnabled())
					PRO_oTrigger.OMsignal(0, 1, true);
			}
			finally
			{
				System.Threading.Monitor.Exit(t);
			}
		}

		protected internal virtual void setStream(OMStream oStream)
		{
			if (oStream == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "setStream");

			PRO_oStream = oStream;
		}

	/*****************************************
	*
	* HELPERS
	*
	*****************************************/
		/*****************************************
		* doOpen()
		*****************************************/
		protected override void doOpen()
		{
			OMIODeviceInfo x;

			// This cast throws if the device info is not an OMIODeviceInfo.
			if ((x = (OMIODeviceInfo) OMgetDeviceInfo()) != null)	// compat
			{
		   		x.OMsetOutputBuffer(OMgetBuffer());
		   		x.OMsetOutputStatus(OMgetStatus());
			}
		}

		/*****************************************
		* doClose()
		* reports err :
		*****************************************/
		protected override void doClose()
		{
			OMIODeviceInfo x;

			if ((x = (OMIODeviceInfo) OMgetDeviceInfo()) != null)	// compat
			{
		   		x.OMsetOutputStatus((OMStatus) null);
		   		x.OMsetOutputBuffer((OMByteBuffer) null);
			}

			// The device is enabled again so the thread can run once more and write out what is
			// left.
			enable_internal();	// force device to run once more to finish output

			OMRendezvous t;
			System.Threading.Monitor.Enter(t = PRO_oTrigger);
			try
			{
				// Pending bytes postpone the stream close to the end of the next OMrun(). With an
				// empty buffer nothing is deferred.
				if (PRO_oBuffer.OMgetCurLen() > 0)
				{
					PRO_bOkToRun   = true;
					PRO_bDeferClose = true;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(t);
			}

			PRO_oTrigger.OMsignal(0, 1, true);
		}

		/*****************************************
		* doSignal()
		* reports err :
		*****************************************/
		protected override void doSignal()
		{
			if (PRO_oLock != null)
				PRO_oLock.OMsignal(0, 1, true);
		}

	/*****************************************
	*
	* PUBLIC ABTRACTION
	*
	*****************************************/
		/*****************************************
		* run()
		*
		* reports err :
		* ????? - vm not close
		*****************************************/
		public override void OMrun()
		{
			PRO_oTrigger.OMsignalAndReset(1, false);

			try
			{
				// This length check is made without the lock. A stale zero only delays the data to
				// the next signal, because the copy below is taken under the lock.
				if (PRO_oBuffer.OMgetCurLen() > 0)
				{
					OMByteBuffer t;

					OMRendezvous rLock;

					System.Threading.Monitor.Enter(rLock = PRO_oTrigger);
					try
					{
						// The bytes are snapshotted and the buffer is cleared under the lock, then
						// written outside it, so senders never wait on a slow stream write.
						t = new OMByteBuffer(PRO_oBuffer);
						PRO_oBuffer.OMreset();
					}
					finally
					{
						System.Threading.Monitor.Exit(rLock);
					}

					if (PRO_bWrapOnSend)
						PRO_oStream.OMputBufRaw(t);
					else
						PRO_oStream.OMputBuf(t);
				}
			}
			catch (OMException x)
			{
				// Errors are only logged while the device is meant to be running. Failures during
				// shutdown are silent but still rethrown.
				if (PRO_bOkToRun)
					OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") : " + x);

				throw x;
			}
			finally
			{
				// A deferred close ends the run once this final write has been attempted.
				if (PRO_bDeferClose)
				{
					PRO_bOkToRun = false;
				}

				// The stream is closed whenever running has stopped. Close failures are only
				// logged, so that the finally block completes.
				if (!PRO_bOkToRun && PRO_oStream != null)
				{
					try
					{
						PRO_oStream.OMcloseStream();
					}
					catch (OMException x1)
					{
						// we're gonna exit the closure anyway
						OMMisc.OMlog(this + " : " + x1);
					}
					catch (SystemException x2)
					{
						OMMisc.OMlog(this + " RuntimeException : " + x2);
					}
				}
			}
		}

		protected internal override void enable()
		{
			base.enable();
			// This wakes the thread so that data buffered by OMqueueMessage() while disabled gets
			// written.
			PRO_oTrigger.OMsignal(0, 1, true);
		}

		protected internal override void setHandler(OMDeviceInfo oDvInfo)
		{
			((OMIODeviceInfo) oDvInfo).OMsetOutputHandler(System.Threading.Thread.CurrentThread.GetHashCode());
		}

		protected internal override bool checkHandler(OMDeviceInfo oDvInfo)
		{
			return ((OMIODeviceInfo) oDvInfo).OMisOutputHandler();
		}
	}
}
