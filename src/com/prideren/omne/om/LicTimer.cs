using System;
using System.Collections;
using System.Text;
using System.Threading;

namespace com.prideren.omne.om
{

    /**
    *  This class examines the configured list of license servers.  It determines which servers to use
    *  by either checking the server state, establishing a connection, or retreiving a license
    *  response from a license server.
    *
    *  @see License
    */

    class LicTimer
    {
        internal ArrayList PRI_oSrvrList;
        internal ArrayList PRI_oSrvrState;
        internal License PRI_oLicense;
        internal int PRI_iCurSrvr;
        internal int PRI_iCnnctCycles;
        internal long PRI_lReadTimeOut;
        internal long PRI_lCycleDelay;
        internal StringBuilder PRI_oBuf;

        internal LicTimer(ArrayList oSrvrList, License oLic, int iCnnctCycles, long lReadTimeOut, long lCycleDelay)
        {
            PRI_oLicense = oLic;
            PRI_oSrvrList = oSrvrList;
            PRI_oSrvrState = new System.Collections.ArrayList();
            PRI_oBuf = new System.Text.StringBuilder();
            PRI_iCurSrvr = 0;
            PRI_iCnnctCycles = iCnnctCycles;
            PRI_lReadTimeOut = lReadTimeOut;
            PRI_lCycleDelay = lCycleDelay;
            // PRI_oSrvrState is kept parallel to PRI_oSrvrList, so index i of one always describes
            // index i of the other. The names are joined only for messages: servers a, b, c give
            // "a~b~c", and an empty list gives empty text.
            for (int iLoop = 0; iLoop < oSrvrList.Count; iLoop++)
            {
                PRI_oSrvrState.Add(new LicState(PRI_oLicense));
                LicInfo oLII = (LicInfo)PRI_oSrvrList[iLoop];
                PRI_oBuf.Append(oLII.sSrvr);
                if (iLoop < oSrvrList.Count - 1)
                {
                    PRI_oBuf.Append("~");
                }
            }
        }

        public void Run()
        {
            LicState oSrvr = null;
            LicInfo oLII = null;
            string sBuf = PRI_oBuf.ToString();
            bool bDone = false;
            bool bMsgd = false;
            bool bEngaged;
            int iState;
            int iLoop;
            int iLoop2;

            // A cycle count of zero retries forever, and this loop ends only once bDone here or
            // bDone on the shared License is true. A negative count makes no attempt at all and
            // goes straight to the wake-up below.
            if (PRI_iCnnctCycles == 0)
            {
                while (!bDone)
                {
                    for (iLoop = 0; iLoop < PRI_oSrvrList.Count; iLoop++)
                    {
                        oSrvr = (LicState)(PRI_oSrvrState[iLoop]);
                        oLII = (LicInfo)(PRI_oSrvrList[iLoop]);

                        bEngaged = false;
                        // bDone is recomputed for every server, so it reflects only the server
                        // just tried. Each true result leads straight to a break.
                        bDone = engageSrvr(oSrvr, oLII);
                        OMMisc.OMpause(100);
                        iState = getState(oSrvr);

                        if (iState == 3)
                        {
                            bDone = true;
                        }
                        else if (iState == 2)
                        {
                            bEngaged = true;
                        }

                        /* if a license has been successful break, otherwise next server shall be
                        * contacted.
                        */

                        if (madeContact(bDone, PRI_oLicense))
                        {
                            break;
                        }

                        if (bEngaged)
                        {
                            OMMisc.OMpause(PRI_lReadTimeOut);
                            iState = getState(oSrvr);

                            if (iState == 3)
                            {
                                bDone = true;
                            }

                            /* if a license has been successful break, otherwise contact the next
                            * server.
                            */

                            if (madeContact(bDone, PRI_oLicense))
                            {
                                break;
                            }
                        }
                    }

                    /* if a license has been successful break, otherwise continue for as may cycles
                    * as necessary.
                    */

                    if (madeContact(bDone, PRI_oLicense))
                    {
                        break;
                    }

                    if (!bMsgd)
                    {
                        Console.Error.WriteLine("Failed to contact any license server in the list " + sBuf + ".\nAttempts to contact a license server in this list shall continue.");
                        bMsgd = true;
                    }
                    // The License is shared between threads, so the failed-cycle count is changed
                    // only under its lock.
                    lock (PRI_oLicense)
                    {
                        /* set the current cycle iPass to indicate it has failed. */
                        PRI_oLicense.iPass++;
                    }

                    OMMisc.OMpause(PRI_lCycleDelay);
                }
            }
            else
            {
                for (iLoop2 = 0; iLoop2 < PRI_iCnnctCycles; iLoop2++)
                {
                    for (iLoop = 0; iLoop < PRI_oSrvrList.Count; iLoop++)
                    {
                        oSrvr = (LicState)(PRI_oSrvrState[iLoop]);
                        oLII = (LicInfo)(PRI_oSrvrList[iLoop]);
                        bEngaged = false;

                        /* As the description of engageSrvr indicates, there are times when getState 
                        * will indicate COMPLETE and other times when it will indicate ENGAGED.  Both
                        * indicate success, but where the server communications are successful and the
                        * read for a license completes and notifies this thread through engageSrvr,
                        * getState will indicate COMPLETE.  If the communication with the server is
                        * successful but the read for the license doesn't wake this thread up in
                        * the allotted time then only getState will indicate ENGAGED.  The upshot is
                        * that it's asking for too much to rely strictly on engageSrvr to indicate
                        * success and we must also check the state of the server.  What we 
                        * shall do is wait until the read is complete and then we wil check the 
                        * server's state as well.
                        */

                        bDone = engageSrvr(oSrvr, oLII);
                        // The short pause gives a server thread that was just started a chance to
                        // finish before the state is read. A fast reply then shows as 3 on this
                        // pass instead of costing the full read timeout below.
                        OMMisc.OMpause(100);
                        iState = getState(oSrvr);

                        if (iState == 3)
                        {
                            bDone = true;
                        }
                        else if (iState == 2)
                        {
                            bEngaged = true;
                        }

                        /* if a license has been successful break, otherwise next server shall be
                        * contacted.
                        */

                        if (madeContact(bDone, PRI_oLicense))
                        {
                            break;
                        }

                        if (bEngaged)
                        {
                            // Only a server left in state 2 waits the full read timeout. A server
                            // in any other state costs just the short pause before the next one is
                            // tried.
                            OMMisc.OMpause(PRI_lReadTimeOut);
                            iState = getState(oSrvr);

                            if (iState == 3)
                            {
                                bDone = true;
                            }

                            /* if a license has been successful break, otherwise contact the next
                            * server.
                            */

                            if (madeContact(bDone, PRI_oLicense))
                            {
                                break;
                            }
                        }


                    }

                    /* if a license has been successful break, otherwise continue for as may cycles
                    * as necessary.
                    */

                    if (madeContact(bDone, PRI_oLicense))
                    {
                        break;
                    }

                    // bMsgd limits the failure message to the first failed cycle, and its wording
                    // depends on how many cycles remain.
                    if ((!bMsgd) && (PRI_iCnnctCycles == 1))
                    {
                        Console.Error.WriteLine("Failed to contact any license server in the list " + sBuf + ".\nAs configured, no more attempts to contact a license server in this list shall be made.");
                        bMsgd = true;
                    }

                    if ((!bMsgd) && (PRI_iCnnctCycles > 1))
                    {
                        Console.Error.WriteLine("Failed to contact any license server in the list " + sBuf + ".\nAs configured, " + (PRI_iCnnctCycles - 1) + " further attempt(s) to contact a license server in this list shall be made.");
                        bMsgd = true;
                    }
                    lock (PRI_oLicense)
                    {
                        /* set the current cycle iPass to indicate it has failed. */
                        PRI_oLicense.iPass++;
                    }

                    OMMisc.OMpause(PRI_lCycleDelay);
                }
            }

            // bMsgd is reused from here on to record whether the license is still not done after
            // the cycles run out.
            bMsgd = false;

            if (!bDone)
            {
                lock (PRI_oLicense)
                {
                    if (!PRI_oLicense.bDone)
                    {
                        bMsgd = true;
                    }
                    // Threads blocked in Monitor.Wait on the License are woken even without a
                    // license. PulseAll must be called while the lock is held.
                    System.Threading.Monitor.PulseAll(PRI_oLicense);
                }
            }

            // With one cycle the final message was already printed inside the loop. With zero
            // cycles the loop ends only when something is done, so bMsgd stays false here.
            if ((bMsgd) && (PRI_iCnnctCycles > 1))
            {
                Console.Error.WriteLine("Failed to contact any license server in the list " + sBuf + " after " + (PRI_iCnnctCycles) + " attempts.\nAs configured, no more attempts to contact a license server in this list shall be made.");
            }
        }

        /// <summary>
        /// Returns true only for state 3. State 1 starts a server thread and returns false, and any
        /// other state, including 2, returns false without acting. The check and the launch happen
        /// under the state's lock, so two callers going through here cannot both start a thread for
        /// one server.
        /// </summary>
        internal virtual bool engageSrvr(LicState oState, LicInfo oInfo)
        /* This method has two functions.  This method is used to either check to see if a given server
        * is in a state where it has already been contacted and a valid license response has been
        * retrieved (COMPLETE), or a contact is pending and the license response has not been retrieved
        * (ENGAGED), or a contact needs to be made.*/
        {
            int iState;

            lock (oState)
            {

                iState = oState.oState;

                /* The work of this method depends first upon looking to see if the license server is in
                * the COMPLETE state.*/

                if (iState == 3)
                {
                    return true;
                }

                /* Now if the server hasn't been contacted, contact it. */

                if (iState == 1)
                {
                    engageLicSrvr(oInfo.sSrvr, oInfo.sMachine, oInfo.sProxy, oInfo.iPort, oInfo.iProxyPort, oInfo.iAddrType, oState);
                    return false;
                }
            }

            return false;
        }

        internal virtual int getState(LicState oState)
        {
            int iState;

            lock (oState)
            {
                iState = oState.oState;
            }

            return iState;
        }

        /// <summary>
        /// True when this pass succeeded or when the shared License already has bDone set, so a
        /// license obtained on any thread also stops this timer.
        /// </summary>
        internal virtual bool madeContact(bool bDone, License oLic)
        {

            bool bRv;

            if (bDone)
            {
                return true;
            }

            lock (PRI_oLicense)
            {
                if (PRI_oLicense.bDone)
                {
                    bRv = true;
                }
                else
                {
                    return false;
                }
            }

            return bRv;
        }
        protected internal static void engageLicSrvr(System.String sSrvr, System.String sMachine, System.String sProxy, int iPort, int iProxyPort, int iAddrType, LicState oSrvr)
        /* Start the thread that will contact the license server. */
        {
            LicSrvr oLS = new LicSrvr(sSrvr, sMachine, sProxy, iPort, iProxyPort, iAddrType, oSrvr);
            Thread oThr = new Thread(new ThreadStart(oLS.Run));
            oThr.Name = "license_server";
            // The state becomes 2 before Start, while engageSrvr still holds the lock on oSrvr. A
            // state that the new thread writes after it starts is therefore never overwritten by
            // this assignment.
            oSrvr.oState = 2;
            // A background thread does not keep the process alive if a server never answers.
            oThr.IsBackground=(true);
            oThr.Start();
        }
    }

}
