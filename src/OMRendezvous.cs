namespace com.prideren.omne.om
{
	using System;

	/// <summary>
	/// The <B>OMRendezvous</B> class implements OmneVerse-style call interfaces
	/// to the standard Monitor wait/pulse synchronization.
	/// <P>
	/// </summary> */
	public class OMRendezvous:OMPrimal
	{
        /// <summary>
        /// Counter guarded by this object's monitor. Every method locks this instance, so outside
        /// code that locks the same instance stalls all of them. Sleeping waiters wake only when a
        /// call passes bSignal true.
        /// </summary>
        private int PRI_iSemaphore;
        
        /// <summary>
        /// Create a Rendezvous.  Semaphore value set to zero.
        /// </summary>
        public OMRendezvous()
		{
            PRI_iSemaphore = 0;
        }
        
        /// <summary>
        /// Create a Rendezvous with a specified integer value.
        /// </summary>
        public OMRendezvous(int iValue)
		{
            PRI_iSemaphore = iValue;
        }
        
        /// <summary>
        /// Set Rendezvous value.
        /// </summary>
        /// <param name="iValue">Set semaphore value.  Any sleeping threads
        /// (waiting in OMsignal or OMsignalAndReset) are NOT signaled.  If
        /// other threads wish to be notified, the set method must be followed by
        /// a signaling call (with iChange=0).
        /// </param>
        public virtual void  OMset(int iValue)
		{
            lock (this)
            {
                PRI_iSemaphore = iValue;
            }
        }
        
        /// <summary>
        /// Test and set semaphore value relative an integer, block if not proper
        /// value, and optionally issue a signal.  This routine is most useful to
        /// implement resource manipulations on the semaphore value.
        /// </summary>
        /// <param name="iNeed">wait is maintained until the semaphore value is
        /// greater than or equal to argument.
        /// </param>
        /// <param name="iChange">amount to change semaphore when wait condition
        /// is met.
        /// </param>
        /// <param name="bSignal">true to pulse all waiting threads after
        /// completion.
        /// </param>
        public virtual void OMsignal(int iNeed, int iChange, bool bSignal)
		{
            lock (this)
            {
                // Recheck after every wake. PulseAll wakes all waiters at once, and another waiter
                // may already have taken the value. An interrupt is swallowed and the wait
                // resumes, so it cannot cancel this call.
                while (true)
                {
                    if (PRI_iSemaphore >= iNeed)
                    {
                        break;
                    }
                    try
                    {
                        System.Threading.Monitor.Wait(this);
                    }
                    catch (System.Threading.ThreadInterruptedException ex)
                    {
                    }
                }
                // Applied once, only after the condition holds, and under the same lock as the
                // test, so test and change are atomic. Example: value 3, iNeed 2, iChange -2
                // leaves 1.
                PRI_iSemaphore += iChange;
                // Without bSignal, waiters whose condition has just become true stay asleep until
                // some later call pulses.
                if (bSignal)
                {
                    System.Threading.Monitor.PulseAll(this);
                }
            }
        }
        
        /// <summary>
        /// Change semaphore value by an integer, and optionally issue a signal.
        /// </summary>
        /// <param name="iChange">amount to change semaphore.
        /// </param>
        /// <param name="bSignal">true to pulse all waiting threads after
        /// completion.
        /// </param>
        public virtual void OMsignal(int iChange, bool bSignal)
		{
            lock (this)
            {
                // Never blocks, and nothing limits the result, so the value may drop below what
                // any waiter needs.
                PRI_iSemaphore += iChange;
                if (bSignal)
                {
                    System.Threading.Monitor.PulseAll(this);
                }
            }
        }
        
        /// <summary>
        /// Test and set semaphore value relative an integer, block if not proper
        /// value, and optionally issue a signal.  This routine is most useful to
        /// implement resource manipulations on the semaphore value.  Returns
        /// false if the timeout occurred before the release.
        /// </summary>
        /// <param name="iNeed">wait is maintained until the semaphore value is
        /// greater than or equal to argument.
        /// </param>
        /// <param name="iChange">amount to change semaphore when wait condition
        /// is met.
        /// </param>
        /// <param name="bSignal">true to pulse all waiting threads after
        /// completion.
        /// </param>
        /// <param name="lTimeOut">timeout in milliseconds.
        /// </param>
        public virtual bool OMsignalTimed(int iNeed, int iChange, bool bSignal, long lTimeOut)
		{
            lock (this)
            {
                // Elapsed time is measured from entry, so each wait covers only the time left.
                // Example: lTimeOut 1000 and a wake after 300 ms give a further wait of at most
                // 700 ms.
                bool bGo = false;
                
                // Start the clock
                System.DateTime oStart = System.DateTime.Now;
                
                // Just loop until we're done.
                long lWait = 0;
                // A zero or negative lTimeOut returns false at once unless the value already meets
                // iNeed.
                while (!bGo)
                {
                    // Need more?
                    if (PRI_iSemaphore < iNeed)
                    {
                        // Timeout?
                        if (lWait >= lTimeOut)
                        {
                            break;
                        }
                        
                        try
                        {
                            System.Threading.Monitor.Wait(this, System.TimeSpan.FromMilliseconds(lTimeOut - lWait));
                        }
                        catch (System.Threading.ThreadInterruptedException ex)
                        {
                        }
                        
                        System.DateTime oEnd = System.DateTime.Now;
                        
                        // DateTime.Now follows the wall clock, so a clock adjustment shifts the
                        // measured time. The cast drops fractions of a millisecond.
                        lWait = (System.Int64) oEnd.Subtract(oStart).TotalMilliseconds;
                    }
                    else
                    {
                        // Yep, we got it.
                        bGo = true;
                        
                        // Update semaphore
                        PRI_iSemaphore += iChange;
                    }
                }
                
                // On timeout the value is left unchanged and no pulse is sent.
                if (!bGo)
                {
                    return false;
                }
                
                if (bSignal)
                {
                    System.Threading.Monitor.PulseAll(this);
                }
                
                return true;
            }
        }
        
        /// <summary>
        /// Test semaphore relative an integer, block if not proper value and reset
        /// to zero, and optionally issue a signal.
        /// </summary>
        /// <param name="iNeed">wait is maintained until the semaphore value is
        /// greater than or equal to argument.
        /// </param>
        /// <param name="bSignal">true to pulse all waiting threads after
        /// completion.
        /// </param>
        public virtual void OMsignalAndReset(int iNeed, bool bSignal)
		{
            lock (this)
            {
                while (true)
                {
                    if (PRI_iSemaphore >= iNeed)
                    {
                        break;
                    }
                    try
                    {
                        System.Threading.Monitor.Wait(this);
                    }
                    catch (System.Threading.ThreadInterruptedException ex)
                    {
                    }
                }
                
                // Resets to zero whatever the value was, rather than subtracting iNeed. A value of
                // 5 with iNeed 2 becomes 0, not 3.
                PRI_iSemaphore = 0;
                
                if (bSignal)
                {
                    System.Threading.Monitor.PulseAll(this);
                }
            }
        }
        
        /// <summary>
        /// Return a debug string of this object.
        /// </summary>
        public override System.String ToString()
		{
            
            System.String sStr;
            
            lock (this)
            {
                sStr = "rendezvous<" + GetHashCode() + "> value=" + PRI_iSemaphore;
            }
            return sStr;
        }
    }
}
