/*
 * Provides the lifecycle shared by devices that run on their own thread. Run opens the device
 * under the status lock, signals that opening is done, then loops over the subclass's OMrun while
 * PRO_bOkToRun holds, and finally tears down and notifies the controller. OMclose, OMenable and
 * OMdisable are called from other threads and coordinate with that loop through the shared
 * OMStatus lock and state, the PRO_bOkToRun and PRO_bEnabled flags, and two rendezvous objects.
 * Subclasses supply doOpen, doClose, doSignal and OMrun. The loop waits at the enabler rendezvous
 * while the device is disabled, and OMclose can wait at the coup-de-grace rendezvous until Run
 * finishes its teardown.
 */
using com.prideren.omne.om;
using System;
using System.Threading;

namespace com.prideren.omne.om{

  /// <fdesc>
  /// Base class for OMIODevice and OMTimerDevice.
  /// </fdesc>
  public abstract class OMDevice : OMPrimal{

    public const int INPUT_MASK = 2;                   // device type io
    public const int CONNECTOR_MASK = 3;               // device type connector
    public const int PROTOCOL_UDP = OMTags.OS_PROTOCOL; // the plain (non-tunnel) protocol
    protected internal const int REN_CONN_NONE = 0;    // rendezvous: wait for nothing, signal one
    protected internal const int REN_CONN_OTHER = 1;

    // ===============================================================
    // protected instance variables
    protected internal Thread               PRO_oThread;        // thread on which this device runs
    protected internal string               PRO_sDeviceName;    // name of this device
    protected internal OMCallback           PRO_oCallback;      // callback of this device
    protected internal object               PRO_oContext;       // context of this device
    protected internal OMStatus             PRO_oStatus;        // status block shared with device info
    protected internal OMDeviceMeters       PRO_oMeters;        // meters for this device
    protected internal OMNotifier           PRO_oController;    // controller of this device
    protected internal OMDeviceInfo         PRO_oDeviceInfo;    // device info of this device
    /// <summary>
    /// Loop condition for Run. Run sets it when it starts and OMclose clears it, so a true value
    /// after the loop means the device stopped without a close.
    /// </summary>
    protected internal bool PRO_bOkToRun;
    /// <summary>
    /// Enabled flag that Run reads on every pass; while it is false the loop waits at PRO_oEnabler.
    /// </summary>
    protected internal bool PRO_bEnabled;
    /// <summary>
    /// When true, Run signals PRO_oCoupDeGrace at the end of its teardown, and OMclose on another
    /// thread waits for that signal.
    /// </summary>
    protected internal bool PRO_bLockClose;
    /// <summary>
    /// Signalled by enable and enable_internal to release a run loop that is waiting while
    /// disabled.
    /// </summary>
    protected internal OMRendezvous         PRO_oEnabler;
    /// <summary>
    /// Rendezvous handed in by the creator. It may be null, and subclasses signal it from doSignal
    /// once opening is done.
    /// </summary>
    protected internal OMRendezvous         PRO_oLock;
    /// <summary>
    /// Lets OMclose, called from another thread, wait until Run has finished its teardown.
    /// </summary>
    protected internal OMRendezvous         PRO_oCoupDeGrace;
    /// <summary>
    /// Holds an exception raised by a subclass's open callback so it can be acted on after the
    /// callback returns.
    /// </summary>
    protected internal OMException          PRO_oEx;

    // Marked abstract because implementation should depend on device type
    public abstract void OMrun();
    //end OMrun


    // ===============================================================
    // constructors

    protected internal OMDevice() {
      // Builds a device with its own status block but no name, callback, controller, device info
      // or lock. Closing waits for Run's teardown by default.
      PRO_oEnabler = new OMRendezvous();
      PRO_oCoupDeGrace = new OMRendezvous();
      PRO_oStatus = new OMStatus();
      PRO_oMeters = new OMDeviceMeters();
      PRO_bOkToRun = false;
      PRO_bEnabled = false;
      PRO_bLockClose = true;
    }//end constructor

    /// <summary>
    /// Form without callback or context. setDeviceName and setStatus throw on null, so those two
    /// arguments are required.
    /// </summary>
    protected internal OMDevice(string sDeviceName,
                        OMStatus oStatus,
                        OMNotifier oController,
                        OMDeviceInfo oDeviceInfo,
                        OMRendezvous oLock,
                        bool bLockClose) {
      setDeviceName(sDeviceName);
      setStatus(oStatus);
      setController(oController);
      setDeviceInfo(oDeviceInfo);
      PRO_oEnabler = new OMRendezvous();
      PRO_oCoupDeGrace = new OMRendezvous();
      PRO_oLock = oLock;
      PRO_oMeters = new OMDeviceMeters();
      PRO_bOkToRun = false;
      PRO_bEnabled = false;
      PRO_bLockClose = bLockClose;
    }//end constructor

    /// <summary>
    /// Unlike the other named constructors, this one creates no status block. Callers must supply
    /// one with setStatus before Run or OMclose use PRO_oStatus, as OMTimerDevice does.
    /// </summary>
    protected internal OMDevice(string sDeviceName,
                        OMCallback oCallback,
                        object oContext,
                        OMNotifier oController,
                        OMDeviceInfo oDeviceInfo,
                        OMRendezvous oLock,
                        bool bLockClose) {
      setDeviceName(sDeviceName);
      setCallback(oCallback);
      setContext(oContext);
      setController(oController);
      setDeviceInfo(oDeviceInfo);
      PRO_oEnabler = new OMRendezvous();
      PRO_oCoupDeGrace = new OMRendezvous();
      PRO_oLock = oLock;
      PRO_oMeters = new OMDeviceMeters();
      PRO_bOkToRun = false;
      PRO_bEnabled = false;
      PRO_bLockClose = bLockClose;
    }//end constructor

    /// <summary>
    /// Full form. Each setter that rejects null (name, callback, status) can throw here before any
    /// rendezvous is created.
    /// </summary>
    protected internal OMDevice(string sDeviceName,
                                OMCallback oCallback,
                                object oContext,
                                OMStatus oStatus,
                                OMNotifier oController,
                                OMDeviceInfo oDeviceInfo,
                                OMRendezvous oLock,
                                bool bLockClose) {
      setDeviceName(sDeviceName);
      setCallback(oCallback);
      setContext(oContext);
      setStatus(oStatus);
      setController(oController);
      setDeviceInfo(oDeviceInfo);
      PRO_oEnabler = new OMRendezvous();
      PRO_oCoupDeGrace = new OMRendezvous();
      PRO_oLock = oLock;
      PRO_oMeters = new OMDeviceMeters();
      PRO_bOkToRun = false;
      PRO_bEnabled = false;
      PRO_bLockClose = bLockClose;
    }//end constructor

    // doOpen method will be overridden by inheritance.
    protected virtual void doOpen() {
    }

    // doClose method will be overridden by inheritance.
    protected virtual void doClose() {
    }

    // doSignal method will be overridden by inheritance.
    protected virtual void doSignal() {
    }

    // ===============================================================
    // main thread    
    public void Run() {
      OMStatus      oStatus;
      int                   iDvState;
      OMNotifier            oController;
      OMDeviceInfo          oDvInfo;

      // Everything below is serialized with OMclose, OMenable and OMdisable through this status
      // lock. If the lock cannot be taken, Run exits without doing anything.
      oStatus = PRO_oStatus;
      if (!oStatus.OMlock()) {
        return;
      }
      iDvState = oStatus.OMgetState();
      PRO_bOkToRun = true;
      // A device that is already opening, open or closing must not be opened twice, so a second
      // Run just releases the lock and leaves. PRO_bOkToRun has already been set to true by then.
      if (iDvState == OMStatus.DEVICE_OPEN_IN_PROGRESS
          || iDvState == OMStatus.DEVICE_FINISH_OPEN_IN_PROGRESS
          || iDvState == OMStatus.DEVICE_START_CLOSE_IN_PROGRESS
          || iDvState == OMStatus.DEVICE_CLOSE_IN_PROGRESS
          || iDvState == OMStatus.DEVICE_OPEN) {
        oStatus.OMunlock();
        return;
      }

      // Records this thread as the handler. Teardown only touches device info and the controller
      // when checkHandler confirms it.
      oDvInfo = OMgetDeviceInfo();
      if (oDvInfo != null) {
        setHandler(oDvInfo);
      }
      try {
        try {
          // The state moves through open-in-progress to open around doOpen while the lock is still
          // held.
          oStatus.OMsetState(OMStatus.DEVICE_OPEN_IN_PROGRESS);
          doOpen();
          oStatus.OMsetState(OMStatus.DEVICE_OPEN);
          // If the lock cannot be released, the device is marked closed and Run leaves without
          // entering the loop.
          if(!oStatus.OMunlock()) {
            oStatus.OMsetState(OMStatus.DEVICE_CLOSED);
            return;
          }
        }
        catch (OMException) {
          oStatus.OMsetState(OMStatus.DEVICE_CLOSED);
          oStatus.OMunlock();
          return;
        }
        catch (Exception) {
          oStatus.OMsetState(OMStatus.DEVICE_CLOSED);
          oStatus.OMunlock();
          throw;
        }

        try {
          // Tells the creator that opening is done; for a timer this signals PRO_oLock. The lock
          // is already released here, so a failure only marks the state closed and returns without
          // teardown.
          doSignal();
        }
        catch (OMException) {
          oStatus.OMsetState(OMStatus.DEVICE_CLOSED);
          return;
        }

        // Each pass first waits at the enabler while disabled, then runs one unit of subclass
        // work. The service count grows only for passes that end while the device is still meant
        // to run, so the pass cut short by OMclose is not counted.
        while(PRO_bOkToRun) {
            if(!PRO_bEnabled) 
                PRO_oEnabler.OMsignalAndReset(1, false);
            OMrun();
            if(PRO_bOkToRun)  PRO_oMeters.OMincSrvcCount();
        }
      } 
	   catch (OMException) {}
	   catch (SystemException e){
         OMMisc.OMlog(this + "(" + Thread.CurrentThread + ") RuntimeException : " + e);
      }
      catch (Exception e) {
         OMMisc.OMlog(this + "(" + Thread.CurrentThread + ") Error : " + e);
      }

      // Teardown begins by taking this thread out of the process group that list_threads reports.
      OMMisc.OMremoveFromProcGroup(PRO_oThread);
      oDvInfo = OMgetDeviceInfo();
      oController = getController();
      bool oIsHandler;
      // Only the thread recorded by setHandler acts on device info and the controller. Without
      // device info, nothing is notified.
      if (oDvInfo == null) {
         oIsHandler = false;
      } else {
         if (checkHandler(oDvInfo)){
             oIsHandler = true;
         } else {
             oIsHandler = false;
         }
      }
      if (oController != null) {
        if (oIsHandler) oController.OMpreNotify(OMgetDeviceName());
      }
      // Marking the device info closed also disables the status block. OMExceptions here are
      // ignored so the rest of teardown still runs.
      if (oDvInfo != null) {
        if (oIsHandler) {
            try {
               oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);
               PRO_oStatus.OMsetDisable();
            } catch (OMException) {}
        }
      }
      // Releases an OMclose call that is waiting on another thread.
      if (PRO_bLockClose) {
          PRO_oCoupDeGrace.OMsignal(0, 1, true);
      }
      // If PRO_bOkToRun is still true, the loop ended without OMclose, for example through an
      // exception. The stop is counted as unserviced, recovery is flagged if the device info
      // allows it, and the controller gets the post-notification.
      if(PRO_bOkToRun) {
        PRO_oMeters.OMincUnsrvcCount();
        if (oDvInfo != null) {
            if (oIsHandler) {
                if (oDvInfo.OMgetEnableRecovery()) {
                    oDvInfo.OMsetRecoveryFlag();
                }
            }
        }
        if (oController != null) {
            if (oIsHandler) oController.OMpostNotify(OMgetDeviceName());
        }
      }
    }
    //end Run


    // ---------------------------------------------------------------
    // used by controller to close a device
    public virtual void OMclose() {
      Thread  oCalledThread = null;
      OMStatus oStatus;
      int       iDvState = 8;

      oStatus = PRO_oStatus;
      // Closing needs the status lock. Failing to get it is reported as an error rather than
      // waited on.
      if (!oStatus.OMlock()) {
        throw OMErrors.OMcreate(1008, this, "OMclose");
      }
      try {
        iDvState = oStatus.OMgetState();
        // An already closed device, or one in any of the four transitional states, is rejected.
        // Only a device in some other state, such as open, reaches doClose.
        if (iDvState == OMStatus.DEVICE_CLOSED) {
          throw OMErrors.OMcreate(8, this, "OMclose");
        }
        if (iDvState == OMStatus.DEVICE_CLOSE_IN_PROGRESS
            || iDvState == OMStatus.DEVICE_OPEN_IN_PROGRESS
            || iDvState == OMStatus.DEVICE_FINISH_OPEN_IN_PROGRESS
            || iDvState == OMStatus.DEVICE_START_CLOSE_IN_PROGRESS) {
          throw OMErrors.OMcreate(10, this, "OMclose");
        }
        oStatus.OMsetState(OMStatus.DEVICE_CLOSE_IN_PROGRESS);
        // Clearing the flag before doClose makes the run loop stop after its current pass. It also
        // tells Run's teardown that this stop was requested.
        PRO_bOkToRun = false;
        doClose();
        oStatus.OMsetState(OMStatus.DEVICE_CLOSED);
        // The wait for Run's teardown is skipped on the device's own thread, because Run cannot
        // reach its signal while that thread is blocked here. Elsewhere the wait is bounded by the
        // synch timeout.
        if (PRO_bLockClose) {
          oCalledThread = Thread.CurrentThread;
          if (!oCalledThread.Equals(PRO_oThread)) {
            PRO_oCoupDeGrace.OMsignalTimed(1,
                                           -1,
                                           false,
                                           OMMisc.OMgetSynchTimeOut());
          }
        }
      } catch (OMException e) {
        // On failure the state goes back to what it was before the close began and the error is
        // chained. The finally block releases the lock in every case.
        oStatus.OMsetState(iDvState);
        throw OMErrors.OMappend(e, 1011, this, "OMclose");
      } finally {
        oStatus.OMunlock();
      }
    }//end OMclose

    // ---------------------------------------------------------------
    protected internal virtual void setDeviceInfo( OMDeviceInfo oDeviceInfo ) {
      PRO_oDeviceInfo = oDeviceInfo;
    }
    public virtual OMDeviceInfo OMgetDeviceInfo() {
      return PRO_oDeviceInfo;
    }

    // ---------------------------------------------------------------
    protected internal virtual void setController(OMNotifier oController) {
      PRO_oController = oController;
    }
    protected internal virtual OMNotifier getController() {
      return PRO_oController;
    }

    // ---------------------------------------------------------------
    protected internal virtual void setStatus(OMStatus oStatus) {
      // Name, status and callback cannot be null; each of their setters throws instead of storing
      // a null.
      if (oStatus == null) {
        throw OMErrors.OMcreate(11, this, "setStatus");
      }
      PRO_oStatus = oStatus;
    }
    public virtual OMStatus OMgetStatus() {
      return PRO_oStatus;
    }

    // ---------------------------------------------------------------
    protected internal virtual void setDeviceName(string sName) {
      if (sName == null) {
        throw OMErrors.OMcreate(11, this, "setDeviceName");
      }
      PRO_sDeviceName = sName;
    }
    public virtual string OMgetDeviceName() {
      return PRO_sDeviceName;
    }

    // ---------------------------------------------------------------
    protected internal virtual void setCallback(OMCallback oCallback) {
      if (oCallback == null) {
        throw OMErrors.OMcreate(11, this, "setCallback");
      }
      PRO_oCallback = oCallback;
    }
    public virtual OMCallback OMgetCallback() {
      return PRO_oCallback;
    }

    // ---------------------------------------------------------------
    protected internal virtual void setContext(object oContext) {
      // Context may be null. It is stored as given and handed back to callbacks.
      PRO_oContext = oContext;
    }
    public virtual object OMgetContext() {
      return PRO_oContext;
    }

    // ---------------------------------------------------------------
    public virtual void OMenable() {
      OMStatus oStatus;

      // Runs enable under the status lock so it cannot interleave with Run's open or with OMclose.
      // A failure to unlock is also raised as an error.
      oStatus = PRO_oStatus;
      if (!oStatus.OMlock()) {
        throw OMErrors.OMcreate(1008, this, "OMenable");
      }
      try{
        enable();
      } catch (OMException e) {
        throw e;
      } finally {
        if (!oStatus.OMunlock()) {
           throw OMErrors.OMcreate(1008, this, "OMenable");
        }
      }
    }

    // ---------------------------------------------------------------
    public virtual void OMdisable() {
      OMStatus oStatus;

      // Same locking pattern as OMenable, wrapped around disable.
      oStatus = PRO_oStatus;
      if (!oStatus.OMlock()) {
        throw OMErrors.OMcreate(1008, this, "OMdisable");
      }
      try{
        disable();
      } catch (OMException e) {
        throw e;
      } finally {
        if (!oStatus.OMunlock()) {
           throw OMErrors.OMcreate(1008, this, "OMdisable");
        }
      }
    }

    // ---------------------------------------------------------------
    public virtual OMDeviceMeters OMgetDeviceMeters() {
      return PRO_oMeters;
    }
    protected internal virtual void setDeviceMeters(OMDeviceMeters oMeters) {
      PRO_oMeters = oMeters;
    }
    public virtual void OMresetDeviceMeters() {
      PRO_oMeters.OMreset();
    }

    // ---------------------------------------------------------------
    protected internal virtual void enable() {
      // Enabling twice is an error. The flag is set before the signal, so a loop pass that starts
      // afterwards does not wait again.
      if (PRO_oStatus.OMisEnabled()) {
        throw OMErrors.OMcreate(8, this, "enable");
      }
      PRO_oStatus.OMsetEnable();
      PRO_bEnabled = true;
      PRO_oEnabler.OMsignal(0, 
                            1, 
                            true);
    }    
    /// <summary>
    /// Sets the flag and releases the waiting loop without checking or changing the status block,
    /// so it does not fail on an already enabled device.
    /// </summary>
    protected internal virtual void enable_internal() {
      PRO_bEnabled = true;
      PRO_oEnabler.OMsignal (0, 
                             1, 
                             true);
    }

    // ---------------------------------------------------------------
    protected internal virtual void disable() {
      // Disabling a disabled device is an error. Nothing is signalled: the loop finishes its
      // current pass and then waits at the enabler on the next one.
      if (!PRO_oStatus.OMisEnabled()) {
        throw OMErrors.OMcreate(8, this, "disable");
      }
      PRO_oStatus.OMsetDisable();
      PRO_bEnabled = false;
    }

    // ---------------------------------------------------------------
    protected internal virtual void setHandler(OMDeviceInfo oDvInfo) {
        // Marks the calling thread, by its hash code, as the handler. Run calls this on the device
        // thread before opening.
        oDvInfo.OMsetHandler (Thread.CurrentThread.GetHashCode());
    }

    protected internal virtual bool checkHandler(OMDeviceInfo oDvInfo) {
        return oDvInfo.OMisHandler();
    }


    // ------------------------------------------------------------------
    //
    public override string ToString() {
        // The device name is what log lines from Run and OMrun show for this device.
        return PRO_sDeviceName;
    }
    // ------------------------------------------------------------------
  }//end OMDevice
}
