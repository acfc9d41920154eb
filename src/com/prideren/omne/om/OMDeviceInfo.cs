using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary> device descriptor kept by the OMNEVerse: names, type, state, callbacks,
	/// flags and meters of a device, and the device itself while it runs</summary>
	public class OMDeviceInfo : OMPrimal
	{
		/// <summary> device types (OMgetType)</summary>
		public const int TIMER = 1, OM_TIMER = 1, OM_TIMER_DEVICE = 1;
		/// <summary>
		/// Aliases share one value, so OMgetType matches any of them.
		/// </summary>
		public const int IO = 2, OM_IO_DEVICE = 2, STREAM = 2;
		public const int CONNECTOR = 3, OM_CONNECTOR_DEVICE = 3;
		public const int QUEUE = 4, OM_QUEUE = 4, OM_QUEUE_DEVICE = 4;
		public const int EXTERNAL = 5, OM_EXT_DEVICE = 5, EXTERNAL_SOCKET = 5;

		/// <summary> device states (OMgetState), the OMStatus.DEVICE_* codes</summary>
		public const int CLOSED = OMStatus.DEVICE_CLOSED, STATE_CLOSE = OMStatus.DEVICE_CLOSED;
		public const int OPENING = OMStatus.DEVICE_OPEN_IN_PROGRESS, STATE_EXTOPENING = OMStatus.DEVICE_OPEN_IN_PROGRESS;
		public const int OPEN = OMStatus.DEVICE_OPEN, OPENED = OMStatus.DEVICE_OPEN, STATE_OPEN = OMStatus.DEVICE_OPEN, OM_STATE_OPEN = OMStatus.DEVICE_OPEN;
		public const int CLOSING = OMStatus.DEVICE_CLOSE_IN_PROGRESS, STATE_EXCLOSING = OMStatus.DEVICE_CLOSE_IN_PROGRESS;
		/// <summary> any state (state slot of OMNEVerse.OMgetDeviceInState)</summary>
		public const int ANY = OMStatus.DEVICE_STATE_ANY;
		/// <summary> passed in the type slot of OMNEVerse.OMgetDeviceInState: any type (6)</summary>
		public const int SUBSTATE_OPEN_RUNNING = 6, SUBSTATE_OPEN_ENABLED = 6;

		protected internal string PRO_sDeviceName;
		protected internal string PRO_sPhysicalName;
		protected internal string PRO_sRelatedDevice;
		protected internal string PRO_sAka;
		protected internal string PRO_sGroupName;
		protected internal string PRO_sCategory;
		protected internal string PRO_sSalvager;
		protected internal int PRO_iType;
		/// <summary>
		/// State and handler are volatile because other threads read them without a lock.
		/// </summary>
		protected internal volatile int PRO_iState;
		protected internal OMCallback PRO_oCallback;
		protected internal OMOpenCloseCallback PRO_oFinishOpen;
		protected internal OMOpenCloseCallback PRO_oStartClose;
		protected internal OMOpenCloseCallback PRO_oEndNotifier;
		protected internal object PRO_oContext;
		protected internal OMNotifier PRO_oController;
		protected internal OMStatus PRO_oStatus;
		protected internal OMDeviceMeters PRO_oMeters;
		protected internal volatile bool PRO_bEnableRecovery;
		protected internal volatile bool PRO_bRecoveryFlag;
		protected internal volatile int PRO_iHandler;
		protected internal int PRO_iOpenCount;
		protected internal int PRO_iCloseCount;
		// held between OMlockState and OMunlockState (reentrant, apart from the Monitor of the info itself)
		private readonly object PRI_oStateLock = new object();

		/// <summary> a closed device of type iType (1 timer, 2 io, 3 connector, 4 queue, 5 external)</summary>
		protected internal OMDeviceInfo(string sDeviceName, string sPhysicalName, string sRelatedDevice, string sAka, int iType, OMCallback oCallback, OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, object oContext, OMNotifier oController)
		{
			// Only the device name is required; every other argument may be null.
			if (sDeviceName == null)
			{
				throw OMErrors.OMcreate(11, this, "OMDeviceInfo");
			}
			PRO_sDeviceName = sDeviceName;
			PRO_sPhysicalName = sPhysicalName;
			PRO_sRelatedDevice = sRelatedDevice;
			PRO_sAka = sAka;
			PRO_iType = iType;
			// A new descriptor starts closed. Status and meters stay null until they are set.
			PRO_iState = CLOSED;
			PRO_oCallback = oCallback;
			PRO_oFinishOpen = oFinishOpen;
			PRO_oStartClose = oStartClose;
			PRO_oContext = oContext;
			PRO_oController = oController;
			// a device that dies is flagged for the reaper unless recovery was switched off
			PRO_bEnableRecovery = true;
		}

		/// <summary> the running device (null here: the subclasses keep theirs)</summary>
		public virtual OMDevice OMgetDevice()
		{
			return null;
		}

		/// <summary> forgets what the running device left: status and meters</summary>
		public virtual void OMclear()
		{
			// After this call, OMisDeviceEnabled returns false.
			OMsetStatus(null);
			OMsetDeviceMeters(null);
		}

		/// <summary> closes the running device</summary>
		public virtual void OMcloseDevice()
		{
			OMDevice oDevice = OMgetDevice();
			if (oDevice == null)
			{
				// Code 11 when there is no running device, which holds always for this base class.
				throw OMErrors.OMcreate(11, this, "OMcloseDevice");
			}
			oDevice.OMclose();
		}

		public virtual string OMgetDeviceName() { return PRO_sDeviceName; }
		public virtual int OMgetType() { return PRO_iType; }
		public virtual int OMgetState() { return PRO_iState; }
		public virtual void OMsetState(int iState) { PRO_iState = iState; }

		/// <summary> takes the lock of this descriptor (OMNEVerse.OMgetDeviceInState with bLock)</summary>
		public virtual void OMlockState()
		{
			// Reentrant on the same thread. Each call must be matched by OMunlockState on that
			// thread, or Monitor.Exit throws SynchronizationLockException.
			Monitor.Enter(PRI_oStateLock);
		}

		/// <summary> releases the lock taken by OMlockState</summary>
		public virtual void OMunlockState()
		{
			Monitor.Exit(PRI_oStateLock);
		}

		public virtual OMStatus OMgetStatus() { return PRO_oStatus; }
		public virtual void OMsetStatus(OMStatus oStatus) { PRO_oStatus = oStatus; }
		public virtual OMDeviceMeters OMgetDeviceMeters() { return PRO_oMeters; }
		public virtual void OMsetDeviceMeters(OMDeviceMeters oMeters) { PRO_oMeters = oMeters; }
		public virtual OMCallback OMgetCallback() { return PRO_oCallback; }
		public virtual OMOpenCloseCallback OMgetFinishOpen() { return PRO_oFinishOpen; }
		public virtual OMOpenCloseCallback OMgetStartClose() { return PRO_oStartClose; }
		public virtual OMOpenCloseCallback OMgetEndNotifier() { return PRO_oEndNotifier; }
		public virtual void OMsetEndNotifier(OMOpenCloseCallback oEndNotify) { PRO_oEndNotifier = oEndNotify; }
		public virtual object OMgetContext() { return PRO_oContext; }
		public virtual OMNotifier OMgetController() { return PRO_oController; }
		public virtual string OMgetPhysicalName() { return PRO_sPhysicalName; }
		public virtual void OMsetPhysicalName(string sPhysicalName) { PRO_sPhysicalName = sPhysicalName; }
		public virtual string OMgetRelatedDevice() { return PRO_sRelatedDevice; }
		public virtual void OMsetRelatedDevice(string sRelated) { PRO_sRelatedDevice = sRelated; }
		public virtual string OMgetAka() { return PRO_sAka; }
		public virtual void OMsetAka(string sAka) { PRO_sAka = sAka; }
		public virtual string OMgetGroupName() { return PRO_sGroupName; }
		public virtual void OMsetGroupName(string sGroup) { PRO_sGroupName = sGroup; }
		public virtual string OMgetCategory() { return PRO_sCategory; }
		public virtual void OMsetCategory(string sCategory) { PRO_sCategory = sCategory; }
		public virtual string OMgetSalvager() { return PRO_sSalvager; }
		public virtual void OMsetSalvager(string sSalvager) { PRO_sSalvager = sSalvager; }

		/// <summary> true when the running device is enabled (its status block says so)</summary>
		public virtual bool OMisDeviceEnabled()
		{
			// Copied once, so that a concurrent OMclear cannot null it between the check and the
			// call.
			OMStatus oStatus = PRO_oStatus;
			return oStatus != null && oStatus.OMisEnabled();
		}

		/// <summary> enables the running device</summary>
		public virtual void OMenableDevice()
		{
			OMDevice oDevice = OMgetDevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMenableDevice");
			}
			oDevice.OMenable();
		}

		/// <summary> disables the running device</summary>
		public virtual void OMdisableDevice()
		{
			OMDevice oDevice = OMgetDevice();
			if (oDevice == null)
			{
				throw OMErrors.OMcreate(11, this, "OMdisableDevice");
			}
			oDevice.OMdisable();
		}

		public virtual bool OMgetEnableRecovery() { return PRO_bEnableRecovery; }
		public virtual void OMsetEnableRecovery() { PRO_bEnableRecovery = true; }
		public virtual void OMclearEnableRecovery() { PRO_bEnableRecovery = false; }
		public virtual bool OMgetRecoveryFlag() { return PRO_bRecoveryFlag; }
		public virtual void OMsetRecoveryFlag() { PRO_bRecoveryFlag = true; }
		public virtual void OMclearRecoveryFlag() { PRO_bRecoveryFlag = false; }

		/// <summary> records the thread (hash code) that runs the device</summary>
		public virtual void OMsetHandler(int iHashCode) { PRO_iHandler = iHashCode; }

		/// <summary> true when the current thread runs the device</summary>
		public virtual bool OMisHandler()
		{
			// Until OMsetHandler runs the field is 0.
			return Thread.CurrentThread.GetHashCode() == PRO_iHandler;
		}

		/// <summary>
		/// The increments are atomic, while the getters read the counts without a lock.
		/// </summary>
		public virtual void OMincOpenCount() { Interlocked.Increment(ref PRO_iOpenCount); }
		public virtual void OMincCloseCount() { Interlocked.Increment(ref PRO_iCloseCount); }
		public virtual int OMgetOpenCount() { return PRO_iOpenCount; }
		public virtual int OMgetCloseCount() { return PRO_iCloseCount; }
	}
}
