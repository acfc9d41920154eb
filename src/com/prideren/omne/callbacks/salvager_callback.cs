/*
 * Runs on a timer and tries to bring back the IO device related to that timer by opening either
 * that device or its current recover device. Once the target is open, it logs the recovery and
 * points the recover device back at the related device. It then tears down the timer through
 * extinguishTimer. If the open fails, it sets the recover target to the failed device's own
 * related device, so the next firing tries a different device. The timer stays active in that
 * case. Every lookup and open goes through PRO_oVerse, and the device infos carry the
 * recover-device state from one firing to the next.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.callbacks {
    public class salvager_callback : OMStdTimerCB {

        public salvager_callback() : base() {
        }

        public override void OMcall(String sDeviceName,
                                    Object oContext) {
            OMTimerDeviceInfo oInfo;
            OMIODeviceInfo oDevice;
            OMIODeviceInfo oOpenDevice;
            String sRelDevice;
            String sOpenDevice;
            String sAlternateDevice;

            // If the timer itself cannot be found, the method throws before any teardown is
            // attempted.
            oInfo = (OMTimerDeviceInfo)PRO_oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, OMDeviceInfo.TIMER, false);
            if (oInfo == null) {
                throw OMErrors.OMcreate(11, this, "OMcall");
            }

            sRelDevice = oInfo.OMgetRelatedDevice();
            oDevice = (OMIODeviceInfo)PRO_oVerse.OMgetDeviceInState(sRelDevice, OMDeviceInfo.ANY, OMDeviceInfo.IO, false);
            if (oDevice == null) {
                // The timer is torn down before the error is raised, so the throw does not leave
                // the timer in place.
                extinguishTimer(sDeviceName);
                throw OMErrors.OMcreate(11, this, "OMcall");
            }

            // A null recover device means no alternate has been chosen, so the related device
            // itself is opened.
            sOpenDevice = oDevice.OMgetRecoverDevice();
            if (sOpenDevice == null) {
                sOpenDevice = sRelDevice;
            }
            oOpenDevice = (OMIODeviceInfo)PRO_oVerse.OMgetDeviceInState(sOpenDevice, OMDeviceInfo.ANY, OMDeviceInfo.IO, false);
            if (oOpenDevice == null) {
                extinguishTimer(sDeviceName);
                throw OMErrors.OMcreate(11, this, "OMcall");
            }

            if (oOpenDevice.OMgetState() == OMStatus.DEVICE_OPEN) {

                OMMisc.OMlog(sRelDevice + " has been recovered by opening " + sOpenDevice + ".");
                // Pointing the recover device back at the related device means a later recovery
                // starts again from the primary.
                oDevice.OMsetRecoverDevice(sRelDevice);

                extinguishTimer(sDeviceName);

            } else {

                OMMisc.OMlog(sDeviceName + " attempting to recover " + sRelDevice + 
                             " by opening " + sOpenDevice + ".");
                // Open failures are deliberately ignored; success is judged only by re-reading the
                // device state below.
                try {
                        // Supporting security.
                    if (oOpenDevice is com.prideren.omne.om.OMSslDeviceInfo) {
                        PRO_oVerse.OMopenSslClient(sOpenDevice);
                    } else {
                        PRO_oVerse.OMopenClient(sOpenDevice);
                    }
                } catch (OMException) {
                    // Squelch!
                }

                if (oOpenDevice.OMgetState() == OMStatus.DEVICE_OPEN) {
                    OMMisc.OMlog(sRelDevice + " has been recovered by opening " + sOpenDevice + ".");
                    oDevice.OMsetRecoverDevice(sRelDevice);

                    extinguishTimer(sDeviceName);

                } else {
                    // Example: related device A has recover device B, and B fails to open. If B's
                    // related device is C, A's recover device becomes C and the next firing tries
                    // C. If B has no related device, the next firing tries A again.
                    sAlternateDevice = oOpenDevice.OMgetRelatedDevice();
                    if (sAlternateDevice == null || sAlternateDevice.Length == 0) {
                        sAlternateDevice = sRelDevice;
                    }
                    oDevice.OMsetRecoverDevice(sAlternateDevice);
                }
            }
        }

        /// <summary>
        /// Disables, closes and removes the timer in that order. Each step has its own try, so one
        /// failure does not skip the later steps.
        /// </summary>
        private void extinguishTimer(String sTimer) {
            try {
                PRO_oVerse.OMdisableTimer(sTimer);
            } catch (OMException) {
                // Shhh!
            }
            try {
                PRO_oVerse.OMcloseTimer(sTimer);
            } catch (OMException) {
                // Silence!
            }
            try {
                PRO_oVerse.OMremoveTimer(sTimer);
            } catch (OMException) {
                // Quiet!
            }
        }
    }
}
