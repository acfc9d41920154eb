/*
 * Runs a callback repeatedly at a fixed period on a background thread that the constructor starts
 * immediately. Each OMrun pass sleeps for the period, then calls the timer callback if the device
 * is still enabled. OMsetTimerFreq and doClose cut the sleep short through interrupt and the
 * PRO_bInterrupted flag. doOpen and doClose run the device info's finish-open and start-close
 * callbacks and keep its device, meters, status, state and counts in step. doSignal releases
 * whoever waits on the lock passed in.
 */
using System;
using System.Threading;

namespace com.prideren.omne.om{
/// <fdesc>
/// Implementation of Device class for timer devices.
/// </fdesc>

  public class OMTimerDevice : OMDevice {

    // ===============================================================
    // protected variables
    protected internal long PRO_lFrequency;
    /// <summary>
    /// Set by interrupt so OMrun can tell its own wake-ups from an unexpected
    /// ThreadInterruptedException. It is cleared after each interruption.
    /// </summary>
    protected internal bool PRO_bInterrupted;

    // ===============================================================
    // constructors
      
    // Protected so that it can only be accessed by timer controller
    protected internal OMTimerDevice(string sName,
                    long lFrequency,
                    OMTimerCallback oCallback,
                    object oContext,
                    OMNotifier oController,
                    OMTimerDeviceInfo oDeviceInfo,
                    OMRendezvous oLock)
                          : base(sName, oCallback, oContext, oController, oDeviceInfo, oLock, true) {
      // The period is in milliseconds. Negative values are rejected, and zero makes each sleep
      // return at once.
      if (lFrequency < 0) {
       throw OMErrors.OMcreate(6, this, "OMTimerDevice");
      }
      PRO_lFrequency = lFrequency;
      // The base constructor used here creates no status block, so one is made before the thread
      // starts and Run locks it.
      setStatus (new OMStatus());
      PRO_bInterrupted = false;
      // The thread starts before the constructor returns. The device begins disabled, so after
      // opening the loop waits until it is enabled.
      PRO_oThread = new Thread(new ThreadStart(Run));
      PRO_oThread.Name = sName;
      OMMisc.OMaddToProcGroup(PRO_oThread);
      PRO_oThread.Priority = OMTags.DEFAULT_PRIORITY;
      PRO_oThread.IsBackground = true;
      PRO_oThread.Start();
    }//end Constructor

    // ===============================================================
    // public methods

    public virtual void OMsetTimerFreq(long lFrequency){
      if (lFrequency < 0) {
        throw OMErrors.OMcreate(6, this, "OMTimerDevice");
      }
      PRO_lFrequency = lFrequency;
      // Wakes a sleeping timer so the new period applies from the next pass instead of after the
      // old sleep ends.
      interrupt();
    }

    public virtual long OMgetTimerFreq(){
      return PRO_lFrequency;
    }


    // ===============================================================
    // virtual methods

    protected override void doOpen() {
      OMTimerDeviceInfo oDvInfo;

      // If the finish-open callback fails, the device info is marked closed and the creator's lock
      // is still signalled so it is not left waiting. doOpen then ends with an error, which Run
      // treats as a failed open.
      if ((oDvInfo = (OMTimerDeviceInfo) OMgetDeviceInfo()) != null) {
        oDvInfo.OMsetState(OMStatus.DEVICE_OPEN_IN_PROGRESS);
        string sName = oDvInfo.OMgetDeviceName();
        OMOpenCloseCallback oFinishOpen = oDvInfo.OMgetFinishOpen();
        PRO_oEx = null;
        if (oFinishOpen != null) {
          try {
             oFinishOpen.OMcall(sName, oDvInfo.OMgetContext());
          }catch (OMException e) {
             PRO_oEx = e;
          }catch (Exception e) {
             PRO_oEx = OMErrors.OMcreate(1009,
                                         this, "Exception : " + e);
          } finally {
             if (PRO_oEx != null) {
                oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);
                doSignal();
                throw OMErrors.OMcreate(1004,
                                        this, "doOpen");
             }
          }
        }
        // The device info is linked to this device, its meters and its status only after a
        // successful open.
        oDvInfo.OMsetDevice(this);
        oDvInfo.OMsetDeviceMeters(OMgetDeviceMeters());
        oDvInfo.OMsetStatus(OMgetStatus());
        oDvInfo.OMincOpenCount();
        oDvInfo.OMsetState(OMStatus.DEVICE_OPEN);
      }
    }//end doOpen

    protected override void doSignal () {
      if (PRO_oLock != null) {
        PRO_oLock.OMsignal (0, 
                            1, 
                            true);
      }
    }//end doSignal

    protected override void doClose() {
      OMTimerDeviceInfo oDvInfo;
      OMOpenCloseCallback oStartClose;
      string sName;
      bool bExceptionOccurred = false;
      OMException OMex = null;

      if ((oDvInfo = (OMTimerDeviceInfo)OMgetDeviceInfo()) != null) {
        // An exception from the start-close callback is held back. It is thrown from the finally
        // block only after the device info has been unlinked and closed and the thread has been
        // woken.
        oDvInfo.OMsetState(OMStatus.DEVICE_CLOSE_IN_PROGRESS);
        sName = oDvInfo.OMgetDeviceName();
        oStartClose = oDvInfo.OMgetStartClose();
        if (oStartClose != null) {
          try {
            oStartClose.OMcall(sName, oDvInfo.OMgetContext());
          } catch (OMException e) {
            bExceptionOccurred = true;
            OMex=e;
          } catch (Exception e) {
            bExceptionOccurred = true;
            OMex = OMErrors.OMcreate(1009,
                                     this, "Exception : " + e);
          }
        }
        oDvInfo.OMincCloseCount();
        oDvInfo.OMsetDevice(null);
        oDvInfo.OMsetDeviceMeters(null);
        oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);
      }

      // wake the device so that it wraps up as soon as possible
      try {
        // enable throws on an enabled device, so it is called only when disabled; it releases a
        // loop waiting at the enabler. The interrupt ends any sleep, so the loop then sees
        // PRO_bOkToRun false.
        if (!PRO_oStatus.OMisEnabled())
          enable();
        interrupt();
      } catch (OMException e) {
        if (bExceptionOccurred) {
          throw OMex;
        } else {
          throw e;
        }
      } finally {
        if (bExceptionOccurred) {
          throw OMex;
        }
      }
    }//end doClose

    protected internal virtual void interrupt() {
      // The flag is set before the interrupt so the catch in OMrun finds it. If the thread is not
      // sleeping, .NET delivers the interrupt at its next blocking call.
      PRO_bInterrupted = true;
      PRO_oThread.Interrupt(); // forces check of the PRO_bInterrupted flag
    }

    // ===============================================================
    // main run methods override generic method

    public override void OMrun() {
      OMTimerCallback oCall;

      try{
        // One millisecond is 10,000 ticks of 100 ns. For example, a period of 500 gives 5,000,000
        // ticks, which is half a second.
        Thread.Sleep(new TimeSpan(PRO_lFrequency * 10000)); 
      } catch (System.Threading.ThreadInterruptedException e){
        // when it's stopped by the controller, don't log the interruption
        if (PRO_bOkToRun){ //device stopped accidentally
          if (!PRO_bInterrupted){
            OMMisc.OMlog(this + " InterruptedException : " + e);
          }
        }else{ // device stopped by us
          PRO_oStatus.OMsetDisable();
        }
        // Either way the pass ends without calling the callback. Once PRO_bOkToRun is false, Run
        // does not count it as serviced.
        PRO_bInterrupted = false;
        return;
      } catch (Exception e) {
        // Any other failure is logged and turned into an error that ends the run loop.
        OMMisc.OMlog(this + " Exception : " + e);
        throw OMErrors.OMcreate(1011, this, "OMrun");
      }//end try-
      if (!PRO_bEnabled) {  //if someone call disable after sleep has passed
        return;
      }
      // Callback errors are logged and the timer keeps running. The cast relies on the callback
      // being the OMTimerCallback given to the constructor.
      oCall = (OMTimerCallback) OMgetCallback();
      try {
        oCall.OMcall(OMgetDeviceName(), OMgetContext());
      }catch (OMException e) {
         OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") : " + e);
      }//end try-
    }//end OMrun
  }
}
