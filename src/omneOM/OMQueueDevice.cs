using System;
using System.Collections;
using System.Threading;

namespace com.prideren.omne.om
{   /// <summary>
    /// An instance can be created as a device of NeighborNode to relay streaming data received. 
    /// </summary>
    public class OMQueueDevice : OMDevice
    {
        /// <summary>A list to enqueue received message into processing.</summary>
        protected internal ArrayList PRO_oList;

        /// <summary>A variable to control messages in list when getting out and putting in.</summary>
        protected internal OMRendezvous PRO_oTrigger;

        /// <summary>The batch of messages currently taken off the list for delivery.</summary>
        protected internal object[] PRO_oCurItems;

        /// <summary>Constructs an OMQueueDevice instance.</summary>
        /// <param name="sName">Name of OMQueueDevice.</param>
        /// <param name="oCallback">Streaming Callback function For OMQueueDevice.</param>
        /// <param name="oController">NeighborNode instance to control this OMQueueDevice.</param>
        /// <param name="oDeviceInfo">Device information instance of OMQueueDevice.</param>
        /// <param name="oLock">Instance invoked in callback which is used to synchronize.</param>
        /// <param name="oContext">Context instance defined by user optionally.</param>
        protected internal OMQueueDevice(string sName, OMStreamCallback oCallback,
            OMNotifier oController, OMQueueDeviceInfo oDeviceInfo, OMRendezvous oLock, 
            object oContext) : base(sName, oCallback, oContext, oController, oDeviceInfo, oLock, true)
        {
            // This method is virtual and runs from the constructor, so an override executes before
            // any derived constructor body.
            initQueueDevice(sName, OMTags.SERVER_PRIORITY);
        }

        /// <summary>
        /// Initiates OMQueueDevice
        /// </summary>
        /// <param name="sName">Name of OMQueueDevice</param>
        /// <param name="iPriority">Priority of the queue thread</param>
        protected internal virtual void initQueueDevice(string sName, ThreadPriority iPriority)
        {
            // The trigger and list must exist before the thread starts, because the thread uses
            // both.
            PRO_oTrigger = new OMRendezvous();

            PRO_oList = new ArrayList();
            PRO_oStatus = new OMStatus();
            PRO_oMeters = new OMQueueMeters();
            PRO_oThread = new Thread(new ThreadStart(Run));
            PRO_oThread.Name = sName;
            OMMisc.OMaddToProcGroup(PRO_oThread);
            PRO_oThread.Priority = iPriority;
            PRO_oThread.Start();
        }

        /// <summary>
        /// Called to add a message to the internal message queue.
        /// </summary>
        /// <param name="oMsg">Message to add to queue</param>
        public virtual void OMaddToQueue(OMMessage oMsg)
        {
            if (oMsg == null)
            {
                throw OMErrors.OMcreate(OMErrorCodes.NULL_PARAM, this, "OMqueueMessage");
            }

            // List changes and meter updates share the PRO_oTrigger lock with OMdropQueue and
            // OMrun, so the queued counts track the list contents.
            lock (PRO_oTrigger)
            {
                PRO_oList.Add(oMsg);

                ((OMQueueMeters)PRO_oMeters).OMincQueued();
                ((OMQueueMeters)PRO_oMeters).OMincBytesQueued(oMsg.OMgetMsgLen());

                // Wakes the queue thread to deliver the new message.
                PRO_oTrigger.OMsignal(0, 1, true);
            }
        }

        /// <summary>
        /// Drops the message queue, i.e. removes all of the messages.
        /// </summary>
        /// <returns> returns the number of messages that were removed from the queue.</returns>
        public int OMdropQueue()
        {
            OMQueueMeters meters = (OMQueueMeters)PRO_oMeters;
            OMMessage msg;
            int iQueued = 0;
            int i;

            lock (PRO_oTrigger)
            {
                // Only messages still in the list are dropped. A batch OMrun has already moved
                // into PRO_oCurItems is still delivered. An empty queue returns 0.
                iQueued = PRO_oList.Count;
                /*  Remove the queued counts of the dropped messages */
                for (i = 0; i < iQueued; i++)
                {
                    msg = (OMMessage)PRO_oList[i];

                    // Only the queued meters are reversed. Consumed counts are left untouched.
                    meters.OMdecQueued();
                    meters.OMdecBytesQueued(msg.OMgetMsgLen());
                }
                PRO_oList.Clear();
            }
            return iQueued;
        }

        /// <summary>
        /// Calls the OMOpenCloseCallback function that was
        /// registered to be called when this OMQueueDevice
        /// is opened.  This is called while in synchronized
        /// mode along with close and can be used to synchronous
        /// behavior. 
        /// </summary>
        protected override void doOpen()
        {
            OMQueueDeviceInfo info = (OMQueueDeviceInfo)OMgetDeviceInfo();

            // Without device info nothing happens: no state change and no callback.
            if (info != null)
            {
                info.OMsetState(OMState.OPENING);

                OMOpenCloseCallback finishOpenCB;
                string sDeviceName = info.OMgetDeviceName();

                finishOpenCB = info.OMgetFinishOpen();
                // Clears any failure left from an earlier open, so it cannot fail this one.
                PRO_oEx = null;
                try
                {
                    if (finishOpenCB != null)
                    {
                        try
                        {
                            finishOpenCB.OMcall(sDeviceName, info.OMgetContext());
                        }
                        catch (OMException oEx)
                        {
                            PRO_oEx = oEx;
                        }
                        catch (Exception oEx)
                        {
                            PRO_oEx = OMErrors.OMcreate(OMErrorCodes.CB_EXCEPTION, this,
                                "Exception : " + oEx);
                        }
                    }
                }
                finally
                {
                    // On a callback failure the state goes back to CLOSED and waiters on PRO_oLock
                    // are released before the throw. The device is not published and the open
                    // count does not change.
                    if (PRO_oEx != null)
                    {
                        info.OMsetState(OMState.CLOSED);
                        doSignal();
                        throw OMErrors.OMcreate(OMErrorCodes.OPEN_CALLBACK, 
                            this, "doOpen");
                    }
                }
                // The device, meters and status are published only after a successful callback.
                info.OMsetDevice(this);
                info.OMsetDeviceMeters(OMgetDeviceMeters());
                info.OMsetStatus(OMgetStatus());

                info.OMincOpenCount();

                info.OMsetState(OMState.OPENED);
            }
        }

        /// <summary>
        /// Calls the OMOpenCloseCallback function that was registered to
        /// be caled when this OMDevice is closed.  This is called while
        /// in synchronized mode along with open and can be used to synchronous
        /// behavior.
        /// </summary>
        protected override void doClose()
        {
            OMQueueDeviceInfo info = (OMQueueDeviceInfo)OMgetDeviceInfo();
            OMOpenCloseCallback startCloseCB;
            string sDeviceName;
            bool bFailedClose = false;
            OMException oExcep = null;

            if (info != null)
            {
                info.OMsetState(OMState.CLOSING);

                sDeviceName = info.OMgetDeviceName();

                startCloseCB = info.OMgetStartClose();
                // A failing close callback does not stop the close. Counts, detach and the CLOSED
                // state still follow, and the failure is rethrown at the end.
                if (startCloseCB != null)
                {
                    try
                    {
                        startCloseCB.OMcall(sDeviceName, info.OMgetContext());
                    }
                    catch (OMException oEx)
                    {
                        bFailedClose = true;
                        oExcep = oEx;
                    }
                    catch (Exception oEx)
                    {
                        bFailedClose = true;
                        oExcep = OMErrors.OMcreate(OMErrorCodes.CB_EXCEPTION, this,
                            "Exception : " + oEx);
                    }
                }

                info.OMincCloseCount();

                info.OMsetDevice(null);
                info.OMsetDeviceMeters(null);
                info.OMsetState(OMState.CLOSED);
            }
            // Runs even without device info.
            try
            {
                // OMrun only drains the list while PRO_bEnabled is true, so a disabled device is
                // enabled before the thread is woken.
                if (!PRO_oStatus.OMisEnabled())
                {
                    enable();
                }
                PRO_oTrigger.OMsignal(0, 1, true);
            }
            catch (OMException oEx)
            {
                // A close-callback failure takes precedence over a failure while enabling or
                // signalling.
                if (bFailedClose)
                    throw oExcep;
                throw oEx;
            }
            finally
            {
                // Rethrown even when enabling and signalling succeed, after the device is already
                // marked CLOSED.
                if (bFailedClose)
                    throw oExcep;
            }
        }

        /// <summary>
        /// Signals the lock instance of this OMQueueDevice, if there is one.
        /// </summary>
        protected override void doSignal()
        {
            // Does nothing when no lock was supplied.
            if (PRO_oLock != null)
            {
                PRO_oLock.OMsignal(0, 1, true);
            }
        }

        /// <value>Thread calls streaming callbacks for messages from the wire</value>
        public override void OMrun()
        {
            OMQueueMeters meters = (OMQueueMeters)PRO_oMeters;
            OMStreamCallback streamCB = (OMStreamCallback)OMgetCallback();
            try
            {
                //Reset a signal so that next signal will activate this thread
                PRO_oTrigger.OMsignalAndReset(1, false);
               
                // When not allowed to run, the status is set disabled and the list is left as it
                // is.
                if (PRO_bOkToRun == false)
                {
                    PRO_oStatus.OMsetDisable();
                    return;
                }

                OMMessage m;
                int i, j, iIdx;

                lock (PRO_oTrigger)
                {
                    // While disabled, messages stay queued. The trigger is re-signalled only if
                    // some are waiting, so delivery resumes on a later pass.
                    if (PRO_bEnabled == false)
                    {
                        if (PRO_oList.Count > 0)
                        {
                            PRO_oTrigger.OMsignal(0, 1, true);
                        }
                        return;
                    }                    
                    // The whole list is taken under the lock, then callbacks run outside it, so
                    // slow callbacks never block OMaddToQueue.
                    PRO_oCurItems = PRO_oList.ToArray();
                    PRO_oList.Clear();
                }

                /*  Loop while messages in list...  */
                for (i = 0, j = PRO_oCurItems.Length; i < j; i++)
                {
                    // Checked before each message without the lock, so a disable takes effect
                    // part-way through a batch.
                    if (PRO_bEnabled == false)
                    {
                        //Re-insert not-yet-sent msgs at front of the list
                        //  so they will be sent properly next time
                        //  this device is re-enabled.
                        lock (PRO_oTrigger)
                        {
                            // Inserting from index 0 upward keeps the batch order ahead of newer
                            // arrivals. With batch [a,b,c,d], a disable at c and a list of [e],
                            // the list becomes [c,d,e]. These messages were never counted as
                            // consumed.
                            iIdx = 0;
                            while (i < j)
                            {
                                m = (OMMessage)PRO_oCurItems[i];
                                PRO_oList.Insert(iIdx, m);
                                i++;
                                iIdx++;
                            }
                            PRO_oTrigger.OMsignal(0, 1, true);
                        }
                        return; //Stop delivering msgs
                    }

                    m = (OMMessage)PRO_oCurItems[i];

                    /*  Once the message is pulled off of list, increment the consumed
                     *  count and the bytes consumed in meters. 
                     */
                    meters.OMincConsumed();
                    meters.OMincBytesConsumed(m.OMgetMsgLen());

                    /*  Call callback.  Trap exceptions to prevent other device
                     *  callbacks on queue from not getting messages.  Any
                     *  exception is logged and delivery continues.
                     */
                    try
                    {
                        streamCB.OMcall(OMgetDeviceName(), m, OMgetContext());
                    }
                    catch (OMException oEx)
                    {
                        OMMisc.OMlog(this + "(" + OMgetDeviceName() + ")" +
                            oEx);
                    }
                    catch (Exception oEx)
                    {
                        OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") : " +
                            oEx);
                    }
                }
            }
            catch (Exception oEx)
            {
                // Errors are logged only while PRO_bOkToRun is set. During shutdown they are
                // dropped silently.
                if (PRO_bOkToRun)
                {
                    OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") : " + oEx);
                }
            }
        }
    }
}
