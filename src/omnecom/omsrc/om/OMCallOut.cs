using System;
using System.Collections;
using System.Threading;
using System.Text;

namespace com.prideren.omne.om
{
	
	/// <summary>  This class hold the information about an object on the callout queue. CallOutEntries are
	/// held in a linear, wake-time ordered list.
	/// </summary>
	public class CallOutEntry
	{
		/// <summary>
		/// Absolute wake time in milliseconds, on the same clock that OMCallOut computes from
		/// DateTime.Now.
		/// </summary>
		internal long WakeTime
		{
            get
            {
                return PRI_lWakeTime;
            }
		}
		internal System.Object Object
		{
            get
            {
                return PRI_oObj;
            }
		}
		internal System.Object Context
		{
            get
            {
                return PRI_oContext;
            }
		}
		private long PRI_lWakeTime; /* in ms */
        private System.Object PRI_oObj; /* Observable */
        private System.Object PRI_oContext;
        private bool PRI_bHandleAsync;


        
		/// <summary>  Constructor for CallOutEntry.
		/// 
		/// </summary>
		/// <param name="lWakeTime">the time at which this entry will expire [ms].
		/// </param>
		/// <param name="oObj">the object registered with this entry.
		/// </param>
		/// <param name="oContext">the context in which this event expires.

		/// </param>
		/// <param name="bHandleAsync">handle this event synchronously with the callout queue processor
		/// or launch a new thread to handle this event.
		/// </param>
		internal CallOutEntry(long lWakeTime, System.Object oObj, System.Object oContext, bool bHandleAsync)
		{
			PRI_lWakeTime = lWakeTime;
			PRI_oObj = oObj;
			PRI_oContext = oContext;
			PRI_bHandleAsync = bHandleAsync;
		}
		
		/// <summary>  Returns whether to handle this event asynchronously with respect to the callout
		/// processing queue.
		/// </summary>
		internal bool handleAsync()
		{
			return PRI_bHandleAsync;
		}
	}
	
	/// <summary> Runs the callout queue scheduler. </summary>
    internal class Scheduler
    {
        /* ms */
        internal const long BLINK = 1;
        private OMCallOut PRI_oCallOut;
        internal static long FOREVER = -1;
        private long PRI_lWakeTime;
        
        
        
        
        /// <summary>
        /// Starts with FOREVER, so the thread sleeps until the first insert interrupts it.
        /// </summary>
        internal Scheduler(OMCallOut oCallOut)
        {
            PRI_oCallOut = oCallOut;
            PRI_lWakeTime = FOREVER;
        }
        
        /// <summary>
        /// Fires due entries, then works out how long to sleep until the earliest remaining one.
        /// Example: WakeTime 5000 and now 4200 gives an 800 ms sleep. A time already past is
        /// clamped to BLINK so the next sleep is short but positive.
        /// </summary>
        protected internal virtual void  process()
        {
            PRI_oCallOut.generate();
            if (PRI_oCallOut.WakeTime != - 1)
            {
                PRI_lWakeTime = PRI_oCallOut.WakeTime - ((DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS)/10000);
                if (PRI_lWakeTime <= 0)
                {
                    /* Lowest time constant */
                    PRI_lWakeTime = BLINK;
                }
            }
            else
            {
                PRI_lWakeTime = - 1;
            }
        }
        
        public void Run()
        {
            while (true)
            {
                try
                {
                    // TimeSpan counts 100 ns ticks, hence 10000 per ms. A value of -1 ms, which is
                    // FOREVER, sleeps until Interrupt is called.
                    Thread.Sleep(new TimeSpan(10000*PRI_lWakeTime));
                }
                catch (ThreadInterruptedException)
                {
                    // An interrupt while still running means an earlier entry arrived, so the loop
                    // falls through and recomputes the wake time. After OMclose the loop exits.
                    if (!PRI_oCallOut.OMisRunning())
                    {
                        break;
                    }
                }
                catch (SystemException rE)
                {
                    OMMisc.OMlog(this + "(" + Thread.CurrentThread + ") RuntimeException : " + rE);
                    break;
                }
                catch (Exception e)
                {
                    OMMisc.OMlog(this + "(" + Thread.CurrentThread + ") Error : " + e);
                    break;
                }
                try
                {
                    // An OMException from process is ignored, and the previous sleep length is
                    // reused.
                    process();
                }
                catch (OMException)
                {
                }
                catch (ThreadInterruptedException)
                {
                    if (!PRI_oCallOut.OMisRunning())
                    {
                        break;
                    }
                    PRI_lWakeTime = BLINK;
                }
            }
            // The thread always unregisters itself from the process group on the way out.
            OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
        }
    }
	
	/// <summary>  Dispatches an event on an asynchronous thread.
	/// 
	/// </summary>
	/// <param name="oCallOut">the callout queue to which the object is attached to be dispatched.
	/// </param>
	/// <param name="oEntry">the CallOutEntry containing the event.
	/// </param>
	internal class EventHandler
	{
		private OMCallOut PRI_oCallOut;
		private CallOutEntry PRI_oEntry;
		
		internal EventHandler(OMCallOut oCallOut, CallOutEntry oEntry)
		{
			PRI_oCallOut = oCallOut;
			PRI_oEntry = oEntry;
		}
		
		/// <summary>
		/// Runs one asynchronous event. Handler exceptions are swallowed, and the finally block
		/// unregisters the thread even when the handler fails.
		/// </summary>
		public void Run()
		{
            try
            {
                PRI_oCallOut.handle(PRI_oEntry.Object, PRI_oEntry.Context);
            }
            catch (Exception)
            {
            }
            finally
            {
                OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
            }
		}
	}
	
	/// <summary>  This class implements a single callout queue, which allows objects to be
	/// inserted with an expiration time.   This callout queue has no knowledge of
	/// the style of event that is passed.  If the callout queue is started with the
	/// parameter to allow duplicate events, then multiple events may utilize the same
	/// instance of an object.  While running the callout queue will dispatch object
	/// notifications and exceptions on their respective threads.  A notify() directive
	/// will be executed on the current thread of the callout queue, while an exception
	/// will launch a new thread.  Therefore it is recommended that exceptions be utilized
	/// only for infrequently occurring events which may block under the specified context.
	/// </summary>
    public class OMCallOut : OMPrimal
    {
        virtual protected internal long WakeTime
        {
            get
            {
				return PRI_lWakeTime;
            }
        }

		// This is use to count the number of instance running in one application
		private static int PRI_iInstance = 0;
		private static int PRI_iAsyncHandler = 0;
		
		private OMCallOutMeters PRI_oMeters;
		
		private long PRI_lWakeTime;
		
		/// <summary>
		/// Insert positions stored in the map or hash are never updated afterwards. Each insert
		/// adds one and each activation subtracts one, so stored position plus shift gives OMdelete
		/// an upper bound to scan down from. Example: stored 3, two later inserts and one
		/// activation gives a scan start of 4.
		/// </summary>
		private long PRI_lShift;
		
		/// <summary>  Entry list is by wake time. A list and not a hash is necessary for various
		/// rescheduling algorithms.
		/// </summary>
		private IList PRI_oEntryList;
		
		/// <summary>  Entry hash is by key object and is used to guarantee uniqueness of
		/// events given a key object.  Only utilized if duplicates are not allowed.
		/// </summary>
        private IDictionary PRI_oEntryMap;

		/// <summary>  Entry hash is by key object and is used to guarantee uniqueness of
		/// events given a key object.  Only utilized if duplicates are allowed.
		/// </summary>
		private OMList PRI_oEntryHash;
		
		private Thread PRI_oScheduler;
		
		private bool PRI_bAllowDups;
		
		private bool PRI_bRunning;

		/// <summary>  Constructs a nondupable callout queue.</summary>
        public OMCallOut()
        {
            initCallOut(false);
        }
        
		/// <param name="bAllowDups">whether to allow duplicate references to an object in the queue.
		/// </param>
        public OMCallOut(bool bAllowDups)
        {
            initCallOut(bAllowDups);
        }
        
		/// <summary>  insert an object in the callout queue.
		/// 
		/// </summary>
		/// <param name="oObj">the object dependent on this callout event.
		/// </param>
		/// <param name="oContext">the context in which the callout event will be generated.
		/// All context objects must implement clearRequested(). A callout queue
		/// may only support one context at a time and should not be used
		/// by multiple contexts.
		/// </param>
		/// <param name="bHandleAsync">whether to handle the event asynchronously or synchronously
		/// with respect to the callout queue's generate function.
		/// </param>
		/// <param name="lDelta">the length of time that the object is to sleep on the queue.  The
		/// duration is specified in milliseconds.
		/// </param>
		/// <exception cref="OMException">if the any of the following conditions hold:<br>
		/// OMTags.OM_ILLEGAL_ARGUMENT if the delta is negative.<br>
		/// OMTags.OM_ILLEGAL_STATE if the object is invalid.<br>
		/// OMTags.OM_NOT_UNIQUE if the object already exists in the callout queue.
		/// </exception>
        public virtual void  OMinsert(System.Object oObj, System.Object oContext, bool bHandleAsync, long lDelta)
        {
            CallOutEntry oEntry, oTempEntry;
			long lWakeTime;
			long lStartTime;
			int x, iCount;
			
			// Need to sync on the class
			lock (this)
			{
				if (!PRI_bRunning)
				{
					throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_STATE, this, "OMinsert");
				}
				
				if (oObj == null)
				{
					throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_STATE, this, "OMinsert");
				}
				
				if (lDelta < 0)
				{
					throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_ARGUMENT, this, "OMinsert");
				}
				
				// Ticks are 100 ns, so dividing by 10000 gives ms. Example: lDelta 2500 wakes 2.5
				// s after now; lDelta 0 fires on the next generate.
				lStartTime = (DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
				lWakeTime = lStartTime + lDelta;
				
				for (x = 0, iCount = PRI_oEntryList.Count; x < iCount; x++)
				{
					oTempEntry = (CallOutEntry) PRI_oEntryList[x];
                    // Strict comparison puts a new entry after existing ones with the same wake
                    // time, so entries with equal times fire in insertion order.
                    if (oTempEntry.WakeTime > lWakeTime)
                    {
                        break;
                    }
				}
				
				oEntry = new CallOutEntry(lWakeTime, oObj, oContext, bHandleAsync);
				
				if (PRI_bAllowDups)
				{
					PRI_oEntryHash.OMadd(oObj, x);
				}
				else
				{
					// The duplicate check runs before the list is modified, so a rejected insert
					// leaves the queue unchanged.
					if (PRI_oEntryMap.Contains(oObj))
					{
						throw OMErrors.OMcreate(OMTags.OM_NOT_UNIQUE, this, "OMinsert");
					}
					PRI_oEntryMap[oObj] = x;    
				}
				PRI_oEntryList.Insert(x, oEntry);
                
			    
				// Meter this
				PRI_oMeters.OMincInsertions();
				
				// Shift without iterating
				PRI_lShift++;
				
				// Only a new earliest entry, or the first entry into an empty queue (-1), wakes
				// the scheduler early. Later entries are picked up when the current sleep ends.
				if (lWakeTime < PRI_lWakeTime || PRI_lWakeTime == - 1)
				{
					PRI_lWakeTime = lWakeTime;
                    PRI_oScheduler.Interrupt();
				}
			}
		}
		
		/// <summary>  delete an object from the callout queue.
		/// 
		/// </summary>
		/// <param name="oObj">the object in the callout queue to be deleted.
		/// </param>
		/// <exception cref="OMException">if the any of the following conditions hold:<br>
		/// OMTags.OM_ILLEGAL_STATE if the object is invalid.<br>
		/// OMTags.OM_INTERNAL_ERROR if the object is corrupt.
		/// </exception>
		public virtual bool OMdelete(System.Object oObj)
		{
			int x, iSize;
			System.Object oTempEntry;
			CallOutEntry oEntry;
			int entry;
		
			// Need to sync on the class
			lock (this)
			{
				if (!PRI_bRunning)
				{
					throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_STATE, this, "OMdelete");
				}
				
				if (oObj == null)
				{
					throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_STATE, this, "OMdelete");
				}
				
				if (PRI_bAllowDups)
				{
					// With duplicates allowed, the first stored position for the key is taken.
					oTempEntry = PRI_oEntryHash.OMremove(oObj, 0);
				}
				else
				{
					oTempEntry = PRI_oEntryMap[oObj];  
                    PRI_oEntryMap.Remove(oObj);
				}
				
				// if the object is not present, return false
				if (oTempEntry == null)
				{
                    return false;
				}
				
				// shifting hashtable index
				entry = ((int) oTempEntry) + (int) PRI_lShift;
				
				// count based
				iSize = PRI_oEntryList.Count;
				// The bound can pass the end of the list after deletions, so it is clamped to the
				// last index.
				if (entry > iSize - 1)
				{
					entry = iSize - 1;
				}
				
				// iterate in reverse
				for (x = entry; x >= 0; x--)
				{
					oEntry = (CallOutEntry) PRI_oEntryList[x];
					
					// Object is typed System.Object, so this comparison is by reference.
					if (oEntry.Object == oObj)
					{
                        PRI_oEntryList.RemoveAt(x);
						
						// Meter this
						PRI_oMeters.OMincDeletions();
                        return true;
					}
				} // for x
				
				throw OMErrors.OMcreate(OMTags.OM_INTERNAL_ERROR, this, "OMdelete");
			} // sync PRI_oEntryList
        }
        
        public bool OMisRunning()
        {
            return PRI_bRunning;
        }
        
        /// <summary>
        /// The flag is cleared before the interrupt so that the scheduler sees it false and leaves
        /// its loop. From then on, OMinsert and OMdelete throw OM_ILLEGAL_STATE.
        /// </summary>
        public void OMclose()
        {
            PRI_bRunning = false;
            lock (this)
            {
                PRI_oScheduler.Interrupt();
            }
        }

		/// <summary>Dumps a callout queue to the console. </summary>
		public virtual void  OMdump()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			OMdump(buf);
			Console.Out.WriteLine(buf.ToString());
		}
		
		/// <summary>  Resets all callout queue meters.</summary>
		public virtual void  OMresetMeters()
		{
			PRI_oMeters.OMreset();
		}
		
		/// <summary>  Dumps a callout queue into given buffer.
		/// 
		/// </summary>
		/// <param name="oBuf">the target of the dump.
		/// 
		/// </param>
		public virtual void  OMdump(StringBuilder oBuf)
		{
			long lCurrentTime;
			float fTimeLeft; /* ms */
			CallOutEntry entry;
			int x;
			
			// Need to sync on the class
			lock (this)
			{
				lCurrentTime = (DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
                oBuf.Append("<OMCallout> (" + GetHashCode() + ")\n");
                oBuf.Append(" Insertions : " + PRI_oMeters.OMgetInsertions() + "\n");
                oBuf.Append("  Deletions : " + PRI_oMeters.OMgetDeletions() + "\n");
                oBuf.Append("Activations : " + PRI_oMeters.OMgetActivations() + "\n");
				if (PRI_bAllowDups)
				{
                    oBuf.Append(" Duplicates : allowed.\n\n");
				}
				else
				{
                    oBuf.Append(" Duplicates : not allowed.\n\n");
				}
				
				// iterate in order
				for (x = 0; x < PRI_oEntryList.Count; x++)
				{
					entry = (CallOutEntry) PRI_oEntryList[x];
					
					/*
					* Round to nearest seconds 
					*/
					fTimeLeft = (entry.WakeTime - lCurrentTime) / 1000.0f;
					
                    oBuf.Append( "  Event # : " + x + "\n" );
                    oBuf.Append( "   Object : " + entry.Object + "\n" );
                    oBuf.Append( "Time left : " + fTimeLeft + " seconds\n");
                    if (entry.handleAsync())
                    {
                        oBuf.Append("  Handled : " + "asynchronously" + ".\n");
                    }
                    else
                    {
                        oBuf.Append("  Handled : " + "synchronously" + ".\n");
                    }
                    oBuf.Append("\n");
				} // for x
			} // sync PRI_oCallOut
		}
		
		/// <summary>  Generates the stacked events that have expired.
		/// </summary>
		protected internal virtual void generate()
		{
			CallOutEntry entry;
			long lCurrentTime;
            int x, iCount;
			
			// Need to sync on the class
			lock (this)
			{
				lCurrentTime = (DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
				
                iCount = PRI_oEntryList.Count;
				for (x = 0; x < iCount; x++)
				{
					entry = (CallOutEntry) PRI_oEntryList[x];
					
					if (entry.WakeTime <= lCurrentTime)
					{
                        PRI_oEntryList.RemoveAt(x);
						
						if (PRI_bAllowDups)
						{
							PRI_oEntryHash.OMremove(entry.Object, 0);
						}
						else
						{
                            PRI_oEntryMap.Remove(entry.Object);
						}
						
						// Meter this
						PRI_oMeters.OMincActivations();
						
						PRI_lShift--; // could go negative
						// RemoveAt shifts the following entry into slot x, so x is stepped back to
						// examine that slot again.
						x--;
						
						dispatch(entry);
                        // A synchronous handler may have inserted or deleted entries, so the bound
                        // is re-read.
                        iCount = PRI_oEntryList.Count;
					} // if expired
				} // for x
				
				// Keeps WakeTime equal to the head entry, or FOREVER when the queue is empty, for
				// the scheduler's next sleep.
				if (PRI_oEntryList.Count == 0)
				{
					PRI_lWakeTime = Scheduler.FOREVER;
				}
				else
				{
					entry = (CallOutEntry) PRI_oEntryList[0];
					PRI_lWakeTime = entry.WakeTime;
				}
			}
		}
		
		/// <summary>  Dispatches the notification of the object that is on the callout queue.
		/// The notification may either be synchronously with respect to the callout queue
		/// processing thread or may be on a new thread altogether.
		/// 
		/// </summary>
		/// <param name="oEntry">the CallOutEntry containing the event to dispatch.
		/// </param>
		protected internal virtual void dispatch(CallOutEntry oEntry)
		{
			// An asynchronous entry gets its own background thread, named event_handler:N. A
			// synchronous entry runs on the scheduler thread, and its exceptions are swallowed so
			// that one failing handler does not stop generate.
			if (oEntry.handleAsync())
			{
                Thread thread;
				thread = new Thread(new EventHandler(this, oEntry).Run);
				String name = "event_handler:" + PRI_iAsyncHandler++;
				thread.Name = name;
				OMMisc.OMaddToProcGroup(thread);
			    thread.Priority = OMTags.DEFAULT_PRIORITY;
				thread.IsBackground = true;
				thread.Start();
			}
			else
			{
                
				try
				{
					handle(oEntry.Object, oEntry.Context);
				}
				catch (System.Exception)
				{
				}
			}
		}
				
		/// <summary> This function is recognized by OMCallOut to allow doing other thing with the object Based on the context.
		/// 
		/// </summary>
		/// <param name="oObj">The object that will be passed from the OMinsert() method
		/// </param>
		/// <param name="oContext">The context that will be passed from the OMinsert() method
		/// </param>
		protected internal virtual void handle(System.Object oObj, System.Object oContext)
		{
		    // Objects that are not Observable are only logged; subclasses may override this to
		    // handle other types.
		    try {
		        Observable oObserverble = (Observable)oObj;
		        oObserverble.notifyObservers(oContext);
		    } catch (InvalidCastException invcex) {
		        OMMisc.OMlog("Casting error : "+invcex);
		    }
		}
		
		/// <summary>
		/// Only the structure for the chosen mode is created: the OMList when duplicates are
		/// allowed, otherwise the Hashtable. The scheduler starts before PRI_bRunning is set, and
		/// inserts made before then throw OM_ILLEGAL_STATE.
		/// </summary>
		protected internal virtual void  initCallOut(bool bAllowDups)
		{
			this.PRI_oMeters = new OMCallOutMeters();
			this.PRI_lShift = 0;
			this.PRI_lWakeTime = Scheduler.FOREVER;
			this.PRI_oEntryList = new ArrayList();
			this.PRI_bAllowDups = bAllowDups;
			
			if (bAllowDups)
			{
				this.PRI_oEntryHash = new OMList();
			}
			else
			{
				this.PRI_oEntryMap = new Hashtable();  
			}
			
            Thread thread = new Thread(new Scheduler(this).Run);
			String name = "event_table:" + PRI_iInstance++;
            thread.Name = name;
			OMMisc.OMaddToProcGroup(thread);
			PRI_oScheduler = thread;
			PRI_oScheduler.Priority = OMTags.CALLOUT_PRIORITY;
			PRI_oScheduler.Start();
			PRI_bRunning = true;
		}
	}
}
