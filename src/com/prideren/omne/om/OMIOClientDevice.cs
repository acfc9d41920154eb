/*
 * Sets up a client-side I/O device: it resolves a physical name, opens a client stream (plain or
 * tunnelled, by protocol) and wraps it in output and input devices that share one rendezvous
 * before opening them. Every constructor funnels into initIOClientDevice, which checks the
 * blocking mode and protocol first. Mode 11 hands the whole setup to a creator run on a new named
 * thread, while mode 10 does it in the caller's thread and throws on failure. PRO_oClientStream is
 * shared state touched by setup, removal (OMpreNotify), teardown (extinguish) and the finalizer.
 * Teardown queues a destroy request, closes input and then output while the devices are up, then
 * closes and clears the stream, swallowing errors at each step.
 */
using System;

namespace com.prideren.omne.om
{
	
    public class OMIOClientDevice : OMIODevice
    {
        /// <summary>
        /// Stream used by both the input and output devices; assigned by the synchronous path of
        /// initIOClientDevice or through setClientStream, and set to null by extinguish.
        /// </summary>
        protected internal OMClientStream PRO_oClientStream;

        /* Methods to clean-up when removed from the device list. */
        public override void OMpreNotify(System.String sDeviceName)
        {
            // If the stream is null or already closed, the exception is swallowed, so the base
            // class notification still runs.
            try
            {
                PRO_oClientStream.OMstopInput();
            }
            catch (System.Exception)
            {
                /* we don't care.  Be silent. */
            }
            base.OMpreNotify(sDeviceName);
        }

        /*
        * OMIOClientDevice
        *
        * Blocking into construction.
        */
        protected internal OMIOClientDevice(System.String sName, OMStreamCallback oCallback, int iEncoding) : base(3, sName, sName, oCallback, null, null)
        {
            // Short form: the physical name equals the logical name, with no proxy, open callback,
            // context, controller or device info, and mode 10, so the open runs in this thread.
            initIOClientDevice(sName, sName, null, oCallback, null, null, null, 10, 17, iEncoding);
        }
		
        /*
        * OMIOClientDevice
        *
        * Blocking into construction.
        */
        protected internal OMIOClientDevice(System.String sName, System.String sPhysicalName, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, System.Object oContext, OMNotifier oController, OMIODeviceInfo oDeviceInfo, int iBlocking, int iEncoding) : base(3, sName, sPhysicalName, oCallback, oController, oContext)
        {
            initIOClientDevice(sName, sPhysicalName, null, oCallback, oFinishOpen, oContext, oDeviceInfo, iBlocking, 17, iEncoding);
        }
		
        /*
        * OMIOClientDevice
        *
        * Non-blocking stream construction.
        */
        protected internal OMIOClientDevice(System.String sName, System.String sPhysicalName, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, System.Object oContext, OMNotifier oController, OMIODeviceInfo oDeviceInfo, int iEncoding) : base(3, sName, sPhysicalName, oCallback, oController, oContext)
        {
            // Same as the blocking form except for mode 11, which makes initIOClientDevice start a
            // creator thread and return without waiting for the open.
            initIOClientDevice(sName, sPhysicalName, null, oCallback, oFinishOpen, oContext, oDeviceInfo, 11, 17, iEncoding);
        }
		
        /*
        * OMIOClientDevice
        *
        * General construction.
        */
        protected internal OMIOClientDevice(System.String sName, System.String sPhysicalName, System.String sProxyAddr, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, System.Object oContext, OMNotifier oController, OMIODeviceInfo oDeviceInfo, int iBlocking, int iProtocol, int iEncoding) : base(3, sName, sPhysicalName, oCallback, oController, oContext)
        {
            // The only constructor that lets the caller choose the proxy and the protocol; both
            // are validated in initIOClientDevice.
            initIOClientDevice(sName, sPhysicalName, sProxyAddr, oCallback, oFinishOpen, oContext, oDeviceInfo, iBlocking, iProtocol, iEncoding);
        }

        /*
        * setClientStream
        *
        */
        protected internal virtual void  setClientStream(OMClientStream oStream)
        {
            // Null is rejected with error 11 rather than stored.
            if (oStream == null)
            {
                throw OMErrors.OMcreate(11, this, "setClientStream");
            }
			
            PRO_oClientStream = oStream;
        }
		
        /*
        * initIOClientDevice
        *
        */
        protected internal virtual void  initIOClientDevice(System.String sName, System.String sPhysicalName, System.String sProxyAddr, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, System.Object oContext, OMIODeviceInfo oDeviceInfo, int iBlocking, int iProtocol, int iEncoding)
        {
            // Any mode other than 10 or 11, or a protocol other than the two tags, fails with
            // error 6 before anything is created, so nothing needs tearing down.
            if (iBlocking != 10 && iBlocking != 11)
            {
                throw OMErrors.OMcreate(6, this, "OMIOClientDevice");
            }
			
            if (iProtocol != OMTags.OS_PROTOCOL && iProtocol != OMTags.HTTP_TNL_PROTOCOL)
            {
                throw OMErrors.OMcreate(6, this, "OMIOClientDevice");
            }
			
            if (iBlocking == 11)
            {
                // The creator gets this device twice (as device and controller) plus the shared
                // input and output status objects; any exception it raises stays on its own thread
                // and never reaches this caller.
                OMIOCreator oCreator = new OMIOCreator(this, sName, sPhysicalName, sProxyAddr, oCallback, oFinishOpen, oContext, this, oDeviceInfo, PRO_oInputStatus, PRO_oOutputStatus, iProtocol, iEncoding);
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(oCreator.Run));
                thread.Name = "creator:" + sName;
                OMMisc.OMaddToProcGroup(thread);
                thread.Start();
            }
            else
            {
                OMResolver oResolver;
                OMAddress oAddr, oProxyAddr;
				
                try
                {
                    // One rendezvous is shared by the output device, the input device and
                    // OMopenIO.
                    OMRendezvous oRendezvous = new OMRendezvous();
					
                    oResolver = new OMResolver();
					
                    /* resolve name and connect */
                    oAddr = oResolver.OMresolveAddr(sPhysicalName);
                    // An unresolvable name raises error 7; the catch below then marks the device
                    // closed and runs extinguish.
                    if (oAddr == null)
                    {
                        throw OMErrors.OMcreate(7, this, "OMIOClientDevice");
                    }
					
                    System.String sAddr;
                    if (oAddr.OMgetAddress() == null)
                    {
                        sAddr = oAddr.OMgetHost();
                    }
                    else
                    {
                        sAddr = oAddr.OMgetAddress();
                    }
					
                    System.String sProxy;
                    System.Int32 iPort;
                    // The proxy is resolved the same way as the target; with no proxy, a null host
                    // and port 0 are passed to the stream.
                    if (sProxyAddr != null)
                    {
                        oProxyAddr = oResolver.OMresolveAddr(sProxyAddr);
                        if (oProxyAddr == null)
                        {
                            throw OMErrors.OMcreate(7, this, "OMIOClientDevice");
                        }
                        if (oProxyAddr.OMgetAddress() == null)
                        {
                            sProxy = oProxyAddr.OMgetHost();
                            iPort = oProxyAddr.OMgetPort();
                        }
                        else
                        {
                            sProxy = oProxyAddr.OMgetAddress();
                            iPort = oProxyAddr.OMgetPort();
                        }
                    }
                    else
                    {
                        sProxy = null;
                        iPort = 0;
                    }
					
                    if (oDeviceInfo != null)
                    {
                        // The state moves to open-in-progress only after both names resolve; a
                        // resolve failure reaches the catch first, which sets the state to closed.
                        oDeviceInfo.OMsetState(OMStatus.DEVICE_OPEN_IN_PROGRESS);
                    }
					
                    // The tunnelled stream takes no proxy or encoding; the protocol check above
                    // guarantees that one of these two branches assigns the stream.
                    if (iProtocol == OMTags.OS_PROTOCOL)
                    {
                        PRO_oClientStream = new OMClientStream(sAddr, oAddr.OMgetPort(), sProxy, iPort, sName, oAddr.OMgetName(), 6, iEncoding);
                    }
                    else if (iProtocol == OMTags.HTTP_TNL_PROTOCOL)
                    {
                        PRO_oClientStream = new OMTnlClientStream(sAddr, oAddr.OMgetPort(), sName, oAddr.OMgetName(), 6);
                    }
					
                    // Output is built before input; both get the same stream, status objects,
                    // device info and rendezvous, plus this device.
                    PRO_oOutputDevice = new OMOutputDevice(sName, PRO_oOutputStatus, PRO_oClientStream, this, oDeviceInfo, oRendezvous, true);
					
                    PRO_oInputDevice = new OMInputDevice(sName, oCallback, oContext, PRO_oInputStatus, PRO_oClientStream, this, oDeviceInfo, oRendezvous, true, true);
					
                    // Opening happens only after both devices exist; oFinishOpen and oContext are
                    // handed on to OMopenIO.
                    OMopenIO(oDeviceInfo, oFinishOpen, oRendezvous, oContext);
                }
                catch (OMException oe)
                {
                    // Only OMException is caught here: the device info is set to closed, partial
                    // resources are released, and the error is rethrown with code 1004 appended;
                    // other exception types propagate without this cleanup.
                    if (oDeviceInfo != null)
                    {
                        oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
                    }
					
                    extinguish();
                    throw OMErrors.OMappend(oe, 1004, this, "initIOClientDevice");
                }
            }
        }
		
        /*
        * Destructor
        *
        * Called after the application drops all references to this object.
        * Should be safe for anyone to call.
        */
        ~OMIOClientDevice()
        {
            // The finalizer reuses extinguish; because every step there catches its own errors,
            // nothing escapes the finalizer.
            extinguish();
        }

        /* Notify the ProcessingThread to close this device */
        protected internal override void  triggerRelease()
        {
            try
            {
                // Only OMException is swallowed here; extinguish also wraps this call in a catch
                // for any exception.
                OMqueueMessage(OMMisc.OMcreateDestroyRequest());
            }
            catch (OMException)
            {
            }
        }
		
        /*
        * extinguish
        *
        * Try to tear-down cleanly.  Can be called when the program closes or by the destructor.
        * If called by the destructor, the message pool may not exist, so we MUST avoid
        * doing anything that causes internal messages to be allocated.
        */
        protected internal virtual void  extinguish()
        {
            /* Try to interrupt */
            try
            {
                // The order is: request release, close input, close output, and then close the
                // stream that both devices use.
                triggerRelease();
            }
            catch (System.Exception)
            {
            }
			
            /* try to close gracefully */
            try
            {
                // Each device is closed only while PRO_bDvsUp is set; a device that is still null
                // because setup failed before it was built is skipped.
                if (PRO_oInputDevice != null && PRO_bDvsUp)
                {
                    PRO_oInputDevice.OMclose();
                }
            }
            catch (System.Exception)
            {
            }
			
            try
            {
                if (PRO_oOutputDevice != null && PRO_bDvsUp)
                {
                    PRO_oOutputDevice.OMclose();
                }
            }
            catch (System.Exception)
            {
            }
			
            try
            {
                if (PRO_oClientStream != null)
                {
                    PRO_oClientStream.OMcloseStream();

                    // Clearing the field makes a second extinguish, such as the finalizer after an
                    // explicit teardown, skip closing the stream again.
                    PRO_oClientStream = null;
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
