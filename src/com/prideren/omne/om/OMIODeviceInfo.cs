/*
 * Holds the settings and runtime state of one I/O device: its kind (client, server, input file or
 * output file), protocol, encoding, recovery settings, status and meter objects, and the
 * OMIODevice attached to it. The constructor checks the type, protocol and encoding before it
 * stores anything, and only client devices get a recover frequency and recover device. Enable,
 * disable and close requests are passed on to the attached OMIODevice, which must first be set
 * through OMsetDevice or OMgetIODevice throws. The recovery flags and the handler thread hash
 * codes are read and written under a lock on the instance, so worker threads can claim and check
 * which one serves input or output. OMclear drops the status, meter and device references.
 */
using System;
using System.Threading;
namespace com.prideren.omne.om
{
	public class OMIODeviceInfo:OMDeviceInfo
	{
		public const int CLIENT_TYPE = 1;
		public const int SERVER_TYPE = 2;
		public const int INPUT_FILE_TYPE = 3;
		public const int OUTPUT_FILE_TYPE = 4;
		/// <summary>
		/// These are other names for the same four type values, so CLIENT, OM_CLIENT_IO and
		/// CLIENT_TYPE are all 1.
		/// </summary>
		public const int CLIENT = CLIENT_TYPE, SERVER = SERVER_TYPE, INPUT_FILE = INPUT_FILE_TYPE, OUTPUT_FILE = OUTPUT_FILE_TYPE;
		public const int OM_CLIENT_IO = CLIENT_TYPE, OM_CONNECT_IO = SERVER_TYPE, OM_INPUT_FILE_IO = INPUT_FILE_TYPE, OM_OUTPUT_FILE_IO = OUTPUT_FILE_TYPE;
		
		protected internal int PRO_iIOType;
		/// <summary>
		/// Only assigned for client devices and stays 0 otherwise; once set through
		/// OMsetRecoverFrequency it is always positive.
		/// </summary>
		protected internal long PRO_lRecoverFrequency;
		protected internal int PRO_iProtocol;
		protected internal bool PRO_bBroadcast;
		protected internal string PRO_sRecoverDevice;
		protected internal string PRO_sProxyAddr;
        protected internal OMStatus PRO_oInputStatus;
        protected internal OMStatus PRO_oOutputStatus;
		protected internal OMStreamMeters PRO_oStreamMeters;
		protected internal OMByteBuffer PRO_oOutputBuffer;
		protected internal OMIODevice PRO_oDevice;
		protected internal ThreadPriority PRO_iPriority;
		/// <summary>
		/// Hash code of the thread that handles input. 0 means no thread has claimed it yet.
		/// OMisInputHandler compares it with the current thread's hash code.
		/// </summary>
		protected internal int PRO_iInputHandler;
		protected internal int PRO_iOutputHandler;
		protected internal bool PRO_bInputRecovery;
		protected internal bool PRO_bOutputRecovery;
		
		
		/// <summary>
		/// Always 1, 2 or 3, because the constructor rejects any other value.
		/// </summary>
		protected int PRO_iEncoding;
		
		
		
		
		protected internal OMIODeviceInfo(string sDeviceName, string sPhysicalName, string sProxyAddr, string sRelatedDevice, bool bBroadcast, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, OMOpenCloseCallback oEndNotify, string sSalvager, System.Object oContext, int iType, long lRecoverFrequency, string sRecoverDevice, OMNotifier oController, ThreadPriority  iPriority, int iProtocol, int iEncoding):base(sDeviceName, null, sRelatedDevice, null, 2, oCallback, oFinishOpen, oStartClose, oContext, oController)
		{
			
			// Validation runs before any field of this class is set. A rejected type, protocol or
			// encoding therefore throws error 6 with only the base constructor's work done.
			if (iType != OMIODeviceInfo.CLIENT_TYPE && iType != OMIODeviceInfo.SERVER_TYPE && iType != OMIODeviceInfo.INPUT_FILE_TYPE && iType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
			{
				throw OMErrors.OMcreate(6, this, "OMIODeviceInfo");
			}
			
			// Only the OS protocol and the HTTP tunnel protocol are accepted.
			if (iProtocol != OMTags.OS_PROTOCOL && iProtocol != OMTags.HTTP_TNL_PROTOCOL)
			{
				throw OMErrors.OMcreate(6, this, "OMIODeviceInfo");
			}
			
			if (iEncoding != 1 && iEncoding != 2 && iEncoding != 3)
			{
				throw OMErrors.OMcreate(6, this, "OMIODeviceInfo");
			}
			
			PRO_bBroadcast = bBroadcast;
			PRO_iIOType = iType;
			PRO_iProtocol = iProtocol;
			PRO_iInputHandler = 0;
			PRO_iOutputHandler = 0;
			PRO_bInputRecovery = false;
			PRO_bOutputRecovery = false;
			PRO_sProxyAddr = sProxyAddr;
			
			PRO_iEncoding = iEncoding;

			
			// For a client, a recover frequency of 0 or less throws at this point, even though the
			// earlier fields are already stored.
			if (iType == OMIODeviceInfo.CLIENT_TYPE)
			{
				OMsetRecoverFrequency(lRecoverFrequency);
				OMsetRecoverDevice(sRecoverDevice);
			}
			
			OMsetPriority(iPriority);
			OMsetPhysicalName(sPhysicalName);
			OMsetSalvager(sSalvager);
			OMsetEndNotifier(oEndNotify);
		}


		
		
		public virtual int OMgetEncoding()
		{
			return PRO_iEncoding;
		}



		public virtual void OMsetPriority(ThreadPriority iPriority)
		{
			PRO_iPriority = iPriority;
		}
		public virtual int OMgetProtocol()
		{
			return PRO_iProtocol;
		}
		public virtual ThreadPriority  OMgetPriority()
		{
			return PRO_iPriority;
		}
		public virtual void  OMsetBroadcastFlag()
		{
			PRO_bBroadcast = true;
		}
		
		public virtual void  OMclearBroadcastFlag()
		{
			PRO_bBroadcast = false;
		}
		
		public virtual bool OMgetBroadcastFlag()
		{
			return PRO_bBroadcast;
		}
		
		public virtual void  OMsetDevice(OMIODevice oDevice)
		{
			PRO_oDevice = oDevice;
		}
		
		/// <summary>
		/// Throws error 11 instead of returning null when no device is attached, so callers always
		/// get a device or an exception.
		/// </summary>
		public virtual OMIODevice OMgetIODevice()
		{
			if (PRO_oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMgetIODevice");
			}
			return PRO_oDevice;
		}
		
		public virtual int OMgetIOType()
		{
			return PRO_iIOType;
		}
		
		public virtual long OMgetRecoverFrequency()
		{
			return PRO_lRecoverFrequency;
		}
		
		/// <summary>
		/// Zero and negative values such as 0 or -5 throw error 6 and leave the previous frequency
		/// unchanged.
		/// </summary>
		public virtual void  OMsetRecoverFrequency(long lFrequency)
		{
			if (lFrequency <= 0)
			{
				throw OMErrors.OMcreate(6, this, "OMsetRecoverFrequency");
			}
			PRO_lRecoverFrequency = lFrequency;
		}
		
		public virtual string OMgetRecoverDevice()
		{
			return PRO_sRecoverDevice;
		}
		
		public virtual void  OMsetRecoverDevice(string sDevice)
		{
			PRO_sRecoverDevice = sDevice;
		}
		
		public virtual OMStatus OMgetInputStatus()
		{
			return PRO_oInputStatus;
		}
		
		public virtual void  OMsetInputStatus(OMStatus oStatus)
		{
			PRO_oInputStatus = oStatus;
		}


		
		public virtual OMStatus OMgetOutputStatus()
		{
			return PRO_oOutputStatus;
		}
		
		public virtual void  OMsetOutputStatus(OMStatus oStatus)
		{
			PRO_oOutputStatus = oStatus;
		}
		
		public virtual bool OMgetInputRcvry()
		{
			lock(this)
			{
				return PRO_bInputRecovery;
			}
		}
		
		public virtual bool OMgetOutputRcvry()
		{
			lock(this)
			{
				return PRO_bOutputRecovery;
			}
		}
		
		/// <summary>
		/// Takes the same instance lock as OMgetInputRcvry, so a reader sees either the old flag or
		/// the new one.
		/// </summary>
		public virtual void  OMsetInputRcvry(bool bFlag)
		{
			lock(this)
			{
				if (bFlag == true)
				{
					PRO_bInputRecovery = true;
				}
				else
				{
					PRO_bInputRecovery = false;
				}
			}
		}
		
		public virtual void  OMsetOutputRcvry(bool bFlag)
		{
			lock(this)
			{
				if (bFlag == true)
				{
					PRO_bOutputRecovery = true;
				}
				else
				{
					PRO_bOutputRecovery = false;
				}
			}
		}
		
		public virtual void  OMsetStreamMeters(OMStreamMeters oMeters)
		{
			PRO_oStreamMeters = oMeters;
		}
		
		public virtual void  OMsetOutputBuffer(OMByteBuffer oBuffer)
		{
			PRO_oOutputBuffer = oBuffer;
		}
		
		public virtual OMStreamMeters OMgetStreamMeters()
		{
			return PRO_oStreamMeters;
		}
		
		public virtual OMByteBuffer OMgetOutputBuffer()
		{
			return PRO_oOutputBuffer;
		}
		
		/// <summary>
		/// OMisInputHandler later compares this stored hash code with the hash code of whichever
		/// thread calls it.
		/// </summary>
		public virtual void  OMsetInputHandler(int iHashCode)
		{
			lock(this)
			{
				PRO_iInputHandler = iHashCode;
			}
		}
		
		public virtual void  OMsetOutputHandler(int iHashCode)
		{
			lock(this)
			{
				PRO_iOutputHandler = iHashCode;
			}
		}
		
		public virtual string OMgetProxy()
		{
			return PRO_sProxyAddr;
		}
		
		/// <summary>
		/// True only on the thread whose hash code was stored by OMsetInputHandler. Before any
		/// registration the stored value is 0.
		/// </summary>
		public virtual bool OMisInputHandler()
		{
			lock(this)
			{
				if (Thread.CurrentThread.GetHashCode() == PRO_iInputHandler)
				{
					return true;
				}
				return false;
			}
		}
		
		public virtual bool OMisOutputHandler()
		{
			lock(this)
			{
				if (Thread.CurrentThread.GetHashCode() == PRO_iOutputHandler)
				{
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Passes this object's start-close callback and context to the device's close routine.
		/// </summary>
		public override void  OMcloseDevice()
		{
			OMIODevice oDevice = OMgetIODevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMcloseDevice");
			}
			oDevice.OMcloseIO(this, OMgetStartClose(), OMgetContext());
		}
		
		/// <summary>
		/// Unlike the enable and disable methods, this returns false instead of throwing when no
		/// device is attached. The answer comes from the device's own input status, not from
		/// PRO_oInputStatus. The field is read once into a local, so the null check and the call
		/// use the same reference.
		/// </summary>
		public virtual bool OMisInputEnabled()
		{
			OMIODevice oDevice = PRO_oDevice;
			if (oDevice == null)
			{
				return false;
			}
			if (oDevice.OMgetInputStatus().OMisEnabled())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public virtual bool OMisOutputEnabled()
		{
			OMIODevice oDevice = PRO_oDevice;
			if (oDevice == null)
			{
				return false;
			}
			if (oDevice.OMgetOutputStatus().OMisEnabled())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Goes through OMgetIODevice, so it throws error 11 when no device is attached.
		/// </summary>
		public virtual void  OMenableInput()
		{
			OMIODevice oDevice = OMgetIODevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMenableInput");
			}
			oDevice.OMenableInput();
		}
		
		public virtual void  OMenableOutput()
		{
			OMIODevice oDevice = OMgetIODevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMenableOutput");
			}
			oDevice.OMenableOutput();
		}
		
		public virtual void  OMdisableInput()
		{
			OMIODevice oDevice = OMgetIODevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMdisableInput");
			}
			oDevice.OMdisableInput();
		}
		
		public virtual void  OMdisableOutput()
		{
			OMIODevice oDevice = OMgetIODevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMdisableOutput");
			}
			oDevice.OMdisableOutput();
		}

        /// <summary>
        /// After this, OMgetIODevice and the enable, disable and close calls throw, and
        /// OMisInputEnabled and OMisOutputEnabled return false. The type, protocol, encoding and
        /// recovery settings are kept.
        /// </summary>
        public override void OMclear()
        {
            OMsetDeviceMeters(null);
            OMsetStreamMeters(null);
            OMsetInputStatus(null);
            OMsetOutputStatus(null);
            OMsetDevice(null);
        }
    }
}
