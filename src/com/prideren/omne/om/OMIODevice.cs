using System;
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary> an input device and/or an output device run over one stream (client, server, file);
	/// it is the controller of its devices and passes their notices on to its own controller</summary>
	public abstract class OMIODevice : OMPrimal, OMNotifier
	{
		/// <summary> IO types (OMIODeviceInfo.OMgetIOType)</summary>
		public const int CLIENT = OMIODeviceInfo.CLIENT_TYPE;
		public const int SERVER = OMIODeviceInfo.SERVER_TYPE;
		public const int INPUT_FILE = OMIODeviceInfo.INPUT_FILE_TYPE;
		public const int OUTPUT_FILE = OMIODeviceInfo.OUTPUT_FILE_TYPE;

		/// <summary> direction: 1 input, 2 output, 3 both</summary>
		protected internal int PRO_iType;
		protected internal string PRO_sName;
		protected internal OMNotifier PRO_oController;
		protected internal OMInputDevice PRO_oInputDevice;
		protected internal OMOutputDevice PRO_oOutputDevice;
		protected internal OMStatus PRO_oInputStatus;
		protected internal OMStatus PRO_oOutputStatus;
		/// <summary> true once the input/output devices run</summary>
		protected internal bool PRO_bDvsUp;
		private bool PRI_bCloseFlag;
		private bool PRI_bDown;

		protected internal OMIODevice(int iType, string sName, string sPhysicalName, OMStreamCallback oCallback, OMNotifier oController, object oContext)
		{
			if (sName == null)
			{
				throw OMErrors.OMcreate(11, this, "OMIODevice");
			}
			PRO_iType = iType;
			PRO_sName = sName;
			PRO_oController = oController;
			PRO_oInputStatus = new OMStatus();
			PRO_oOutputStatus = new OMStatus();
		}

		/// <summary> waits until the devices run, then hands this device to the info, runs the
		/// finish-open callback and marks the info open; on a callback failure stops the devices</summary>
		protected internal virtual void OMopenIO(OMIODeviceInfo oDeviceInfo, OMOpenCloseCallback oFinishOpen, OMRendezvous oLock, object oContext)
		{
			OMException oExc = null;

			// each device signals the rendezvous once it runs
			oLock.OMsignal((PRO_oInputDevice != null ? 1 : 0) + (PRO_oOutputDevice != null ? 1 : 0), 0, false);
			PRO_bDvsUp = true;

			if (oDeviceInfo != null)
			{
				oDeviceInfo.OMsetDevice(this);
				if (PRO_oInputDevice != null)
				{
					oDeviceInfo.OMsetDeviceMeters(PRO_oInputDevice.OMgetDeviceMeters());
					oDeviceInfo.OMsetStreamMeters(PRO_oInputDevice.OMgetStreamMeters());
				}
				else if (PRO_oOutputDevice != null)
				{
					oDeviceInfo.OMsetDeviceMeters(PRO_oOutputDevice.OMgetDeviceMeters());
					oDeviceInfo.OMsetStreamMeters(PRO_oOutputDevice.OMgetStreamMeters());
				}
				oDeviceInfo.OMsetState(OMStatus.DEVICE_FINISH_OPEN_IN_PROGRESS);
			}

			if (oFinishOpen != null)
			{
				try
				{
					oFinishOpen.OMcall(PRO_sName, oContext);
				}
				catch (OMException e)
				{
					oExc = e;
				}
				catch (Exception e)
				{
					oExc = OMErrors.OMcreate(1009, this, "OMopenIO : " + e);
				}
			}

			if (oExc != null)
			{
				setCloseFlag();
				closeDevices();
				if (oDeviceInfo != null)
				{
					oDeviceInfo.OMclear();
					oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
				}
				throw OMErrors.OMappend(oExc, 1004, this, "OMopenIO");
			}

			if (oDeviceInfo != null)
			{
				oDeviceInfo.OMincOpenCount();
				oDeviceInfo.OMsetState(OMStatus.DEVICE_OPEN);
				// the recovery flags (OMenable*Recovery, or what was enabled when the device was lost) enable it again
				if (oDeviceInfo.OMgetInputRcvry() && PRO_oInputDevice != null) PRO_oInputDevice.OMenable();
				if (oDeviceInfo.OMgetOutputRcvry() && PRO_oOutputDevice != null) PRO_oOutputDevice.OMenable();
			}
		}

		/// <summary> runs an output and an input device over one stream and opens them (client and
		/// server sockets); on failure marks the info closed, stops the devices and closes the stream</summary>
		protected internal virtual void openStreamIO(OMStream oStream, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, object oContext, OMIODeviceInfo oDeviceInfo, ThreadPriority iPriority)
		{
			try
			{
				OMRendezvous oRendezvous = new OMRendezvous();
				PRO_oOutputDevice = new OMOutputDevice(PRO_sName, PRO_oOutputStatus, oStream, this, oDeviceInfo, oRendezvous, iPriority, true);
				PRO_oInputDevice = new OMInputDevice(PRO_sName, oCallback, oContext, PRO_oInputStatus, oStream, this, oDeviceInfo, oRendezvous, iPriority, true, true);
				OMopenIO(oDeviceInfo, oFinishOpen, oRendezvous, oContext);
			}
			catch (OMException e)
			{
				oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
				if (PRO_bDvsUp)
				{
					closeDevices();
				}
				try
				{
					oStream.OMcloseStream();
				}
				catch (OMException)
				{
				}
				throw OMErrors.OMappend(e, 1004, this, "openStreamIO");
			}
		}

		/// <summary> runs the start-close callback, stops both devices and marks the info closed</summary>
		public virtual void OMcloseIO(OMIODeviceInfo oDeviceInfo, OMOpenCloseCallback oStartClose, object oContext)
		{
			OMException oExc = null;

			setCloseFlag();
			oDeviceInfo.OMsetState(OMStatus.DEVICE_START_CLOSE_IN_PROGRESS);
			if (oStartClose != null)
			{
				try
				{
					oStartClose.OMcall(PRO_sName, oContext);
				}
				catch (OMException e)
				{
					oExc = e;
				}
				catch (Exception e)
				{
					oExc = OMErrors.OMcreate(1009, this, "OMcloseIO : " + e);
				}
			}
			oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSE_IN_PROGRESS);
			closeDevices();
			oDeviceInfo.OMincCloseCount();
			oDeviceInfo.OMclear();
			oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
			if (oExc != null)
			{
				throw OMErrors.OMappend(oExc, 1011, this, "OMcloseIO");
			}
		}

		/// <summary> stops the devices, once: the output first (it sends what is queued, then closes
		/// the stream), then the input, told beforehand that the end of its stream is expected.
		/// Returns false when they were already stopped.</summary>
		protected internal virtual bool closeDevices()
		{
			lock (this)
			{
				if (PRI_bDown)
				{
					return false;
				}
				PRI_bDown = true;
			}
			if (PRO_oInputDevice != null)
			{
				PRO_oInputDevice.PRO_bOkToRun = false;
			}
			try
			{
				if (PRO_oOutputDevice != null)
				{
					PRO_oOutputDevice.OMclose();
				}
			}
			catch (OMException)
			{
			}
			try
			{
				if (PRO_oInputDevice != null)
				{
					if (PRO_oOutputDevice != null)
					{
						PRO_oInputDevice.OMgetStream().OMcloseStream();
					}
					PRO_oInputDevice.OMclose();
				}
			}
			catch (OMException)
			{
			}
			return true;
		}

		/// <summary> notice of a device ending: passed on to the controller</summary>
		public virtual void OMpreNotify(string sDeviceName)
		{
			if (PRO_oController != null)
			{
				PRO_oController.OMpreNotify(sDeviceName);
			}
		}

		/// <summary> a device ended by itself (peer closed, stream failed): the other one is stopped
		/// too and the controller told once</summary>
		public virtual void OMpostNotify(string sDeviceName)
		{
			if (closeDevices() && PRO_oController != null)
			{
				PRO_oController.OMpostNotify(sDeviceName);
			}
		}

		/// <summary> asks the peer to release this device; nothing to ask here</summary>
		protected internal virtual void triggerRelease()
		{
		}

		protected internal virtual void setInputDevice(OMInputDevice oDevice)
		{
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "setInputDevice");
			}
			PRO_oInputDevice = oDevice;
		}

		protected internal virtual void setOutputDevice(OMOutputDevice oDevice)
		{
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "setOutputDevice");
			}
			PRO_oOutputDevice = oDevice;
		}

		public virtual OMStatus OMgetInputStatus() { return PRO_oInputStatus; }
		public virtual OMStatus OMgetOutputStatus() { return PRO_oOutputStatus; }

		public virtual void OMenableInput() { inputDevice("OMenableInput").OMenable(); }
		public virtual void OMdisableInput() { inputDevice("OMdisableInput").OMdisable(); }
		public virtual void OMenableOutput() { outputDevice("OMenableOutput").OMenable(); }
		public virtual void OMdisableOutput() { outputDevice("OMdisableOutput").OMdisable(); }

		/// <summary> sends now (error 12 while output is disabled)</summary>
		public virtual void OMsendMessage(OMMessage oMsg) { outputDevice("OMsendMessage").OMsendMessage(oMsg); }

		/// <summary> queues; sent once output is enabled</summary>
		public virtual void OMqueueMessage(OMMessage oMsg) { outputDevice("OMqueueMessage").OMqueueMessage(oMsg); }

		public virtual OMByteBuffer OMgetInputBuffer()
		{
			return PRO_oInputDevice == null ? null : PRO_oInputDevice.OMgetBuffer();
		}

		public virtual OMByteBuffer OMgetOutputBuffer()
		{
			return PRO_oOutputDevice == null ? null : PRO_oOutputDevice.OMgetBuffer();
		}

		public virtual bool OMwrapOnSend()
		{
			return PRO_oOutputDevice != null && PRO_oOutputDevice.OMwrapOnSend();
		}

		/// <summary> true once the device is going down (closed, or its end was noticed)</summary>
		public virtual bool getCloseFlag()
		{
			lock (this)
			{
				return PRI_bCloseFlag;
			}
		}

		public virtual void setCloseFlag()
		{
			lock (this)
			{
				PRI_bCloseFlag = true;
			}
		}

		private OMInputDevice inputDevice(string sMethod)
		{
			if (PRO_oInputDevice == null)
			{
				throw OMErrors.OMcreate(11, this, sMethod);
			}
			return PRO_oInputDevice;
		}

		private OMOutputDevice outputDevice(string sMethod)
		{
			if (PRO_oOutputDevice == null)
			{
				throw OMErrors.OMcreate(11, this, sMethod);
			}
			return PRO_oOutputDevice;
		}
	}
}
