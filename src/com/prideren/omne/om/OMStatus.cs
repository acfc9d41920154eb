namespace com.prideren.omne.om
{
	/// <summary> raw status holder
	/// 
	/// </summary>
    public class OMStatus : OMPrimal
	{
		/// <summary> possible device states</summary>
		public const int DEVICE_CLOSED = 2;
		/// <summary>
		/// Values run from 2 to 8. OMsetState accepts any int without checking it against these.
		/// </summary>
		public const int DEVICE_OPEN_IN_PROGRESS = 3;
		public const int DEVICE_FINISH_OPEN_IN_PROGRESS = 4;
		public const int DEVICE_OPEN = 5;
		public const int DEVICE_START_CLOSE_IN_PROGRESS = 6;
		public const int DEVICE_CLOSE_IN_PROGRESS = 7;
		public const int DEVICE_STATE_ANY = 8;
		
		private OMRendezvous PRI_oBlock;
		private bool PRI_bEnabled;
		private bool PRI_bLocked;
		private int PRI_iState;
		
		/// <summary> constructor</summary>
        public OMStatus()
		{
			PRI_bLocked = false;
			PRI_bEnabled = false;
			// A new status is closed, disabled and unlocked.
			PRI_iState = DEVICE_CLOSED;
			PRI_oBlock = new OMRendezvous();
		}
		
		/// <summary> returns the state that this device is currently in</summary>
        public virtual int OMgetState()
		{
			lock (this)
			{
				return PRI_iState;
			}
		}
		
		/// <summary> sets the state that this device is in, only used internally</summary>
        public virtual void  OMsetState(int iState)
		{
			lock (this)
			{
				PRI_iState = iState;
			}
		}
		
        /// <summary>
        /// Does not wait for the flag. Only the caller that turns it from unlocked to locked gets
        /// true. Later callers get false until OMunlock.
        /// </summary>
        public virtual bool OMlock()
		{
			PRI_oBlock.OMsignal(0, 0, false);
			lock (this)
			{
				if (PRI_bLocked)
				{
					return false;
				}
				PRI_oBlock.OMset(- 1);
				PRI_bLocked = true;
				return true;
			}
		}
		
        /// <summary>
        /// There is no owner check, so any caller can unlock. Returns false when the flag was not
        /// set.
        /// </summary>
        public virtual bool OMunlock()
		{
			lock (this)
			{
				if (!PRI_bLocked)
				{
					return false;
				}
				PRI_oBlock.OMsignal(- 1, 1, true);
				PRI_bLocked = false;
				return true;
			}
		}
		
		/// <summary> returns whether or not this device has been enabled
		/// 
		/// </summary>
        public virtual bool OMisEnabled()
		{
			lock (this)
			{
				return PRI_bEnabled;
			}
		}
		
		/// <summary> used to flag a device as enabled</summary>
        public virtual void  OMsetEnable()
		{
			lock (this)
			{
				PRI_bEnabled = true;
			}
		}
		
		/// <summary> used to flag a device as disabled</summary>
        public virtual void  OMsetDisable()
		{
			lock (this)
			{
				PRI_bEnabled = false;
			}
		}
	}
}
