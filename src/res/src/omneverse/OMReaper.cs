using System;
using System.Collections;
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary>
	/// Background thread, woken by OMtrigger, that recovers IO devices flagged for recovery.
	/// </summary>
	internal class OMReaper : OMPrimal
	{
		protected internal OMNEVerse PRO_oVerse;
		protected internal Thread PRO_oThread;
		protected internal bool PRO_bOkToRun;
		protected internal OMRendezvous PRO_oTrigger;
		
		public OMReaper(OMNEVerse oVerse)
		{
			if (oVerse == null)
			{
				throw OMErrors.OMcreate(11, this, 
					"OMReaper");
			}

			string sName = "grim reaper";
			
			PRO_bOkToRun = true;
			PRO_oVerse = oVerse;
			PRO_oTrigger = new OMRendezvous();
			
			PRO_oThread = new Thread(new ThreadStart(Run));
			PRO_oThread.Name = sName;
			OMMisc.OMaddToProcGroup(PRO_oThread);
			PRO_oThread.Priority = OMTags.REAPER_PRIORITY;
			PRO_oThread.IsBackground = true;
			PRO_oThread.Start();
		}
		
		public virtual void OMtrigger()
		{
			PRO_oTrigger.OMsignal(0, 1, true);
		}
		
		public virtual void OMstop()
		{
			// The flag is cleared before the wake-up. The thread still makes one more recovery
			// pass and then leaves its loop.
			PRO_bOkToRun = false;
			OMtrigger();
		}

		protected internal virtual void recoverDevices()
		{
			IEnumerator e = null;
			OMDeviceInfo oDevInfo = null;
			OMIODeviceInfo oIOInfo = null;
			string sTimer = null;
			bool gotIt = true;

			bool More = true;
			
			// When gotIt is set, the device list is fetched again and the scan restarts from its
			// first entry. It is set after a timer is added or a server is removed.
			while(More)
			{
				if(gotIt)
				{
					e = PRO_oVerse.OMgetDeviceList().GetEnumerator();
					gotIt = false;
				}
				
				if(!e.MoveNext())
				{
					More = false;
				}
				else
				{
					oDevInfo = (OMDeviceInfo)e.Current;
					
					// Do this first for quick exit if possible.
					lock (oDevInfo)
					{
						if(oDevInfo.OMgetType() != OMDeviceInfo.IO ||
							!oDevInfo.OMgetRecoveryFlag())
						{
							continue;
						}
					}
				
					// Otherwise, it is an IO with a recovery flag.
					// Note that this is okay since we know its a IO if
					// we made it here.
					oIOInfo = (OMIODeviceInfo)oDevInfo;
				
					if(oIOInfo.OMgetIOType() == OMIODeviceInfo.CLIENT_TYPE)
					{
						try
						{
							// Try to free up any locks the device may old in light
							// of the fact that there may be a a thread that overran
							// the time limit.
					
							try
							{
								PRO_oVerse.OMdisableInput(oIOInfo.OMgetDeviceName());
							}
							catch (Exception e1)
							{
							}
					
							try
							{
								PRO_oVerse.OMdisableOutput(oIOInfo.OMgetDeviceName());
							}
							catch (Exception e2)
							{
							}
					
							// Without a salvager, continue also skips the flag clear below, so the
							// device stays flagged.
							if(oIOInfo.OMgetSalvager() == null ||
								oIOInfo.OMgetSalvager().Length == 0)
							{
								continue;
							}
					
							// Now spawn a timer for recovery.
							// Note that its not worth the effort to attempt to
							// make sure that we get rid of this for the given
							// user since they just had a badness happen and will
							// likely exit in a non-permissible manner anyway.
					
							sTimer = oIOInfo.OMgetDeviceName() + ":recover";
						
							// An earlier timer of the same name is removed first so the add does
							// not collide with it.
							extinguishTimer(sTimer);
						
							try
							{
								PRO_oVerse.OMaddTimer(
									sTimer, // Device to add.
									oIOInfo.OMgetDeviceName(), // Child dev.
									oIOInfo.OMgetRecoverFrequency(), // Frequency.
									"callbacks_encyclopaedia", // Taxonomy.
									oIOInfo.OMgetSalvager(), // Function name.
									null, null, // Editor ref.
									oIOInfo.OMgetContext());
								PRO_oVerse.OMopenTimer(sTimer);
								PRO_oVerse.OMenableTimer(sTimer);
							}
							catch(OMException oEx)
							{
								throw oEx;
							}
						
							OMMisc.OMlog("A timer device " + sTimer +
								" has been established to attempt recovery every " +
								oIOInfo.OMgetRecoverFrequency() + 
								" milliseconds.");
						
							gotIt = true;
						}
						catch(OMException oRecoverEx)
						{
							OMMisc.OMlog(this + " : " + oRecoverEx);
						}

						oIOInfo.OMclearRecoveryFlag();
					}
					else if(oIOInfo.OMgetIOType() == OMIODeviceInfo.SERVER_TYPE)
					{
						// Try to free up any locks the device may old in light
						// of the fact that there may be a a thread that overran
						// the time limit.
				
						try
						{
							PRO_oVerse.OMdisableInput(oIOInfo.OMgetDeviceName());
						}
						catch (Exception e1)
						{
						}
				
						try
						{
							PRO_oVerse.OMdisableOutput(oIOInfo.OMgetDeviceName());
						}
						catch (Exception e2)
						{
						}

						try
						{
							PRO_oVerse.OMcloseServer(oIOInfo.OMgetDeviceName());
						}
						catch (Exception e3)
						{
						}
			
						// A failed removal clears the flag. A successful one leaves the flag to
						// the list refresh forced below.
						try
						{				
							try
							{
								PRO_oVerse.OMremoveServer(
									oIOInfo.OMgetDeviceName());
							}
							catch(OMException e4)
							{
								OMMisc.OMlog(this + " : " + e4);
								oIOInfo.OMclearRecoveryFlag();
							}
						}
						finally
						{
							gotIt = true;
						}
					}
					else
					{
						// Just clear the flag for custom objects for now.
						oIOInfo.OMclearRecoveryFlag();
					}
				}
			} // end while more.
		}


		// The main method of this service.
		public void Run()
		{
			while(PRO_bOkToRun)
			{
				// Wakeup periodically and do stuff.
				PRO_oTrigger.OMsignal(1, -1, false);
				
				try
				{	
					recoverDevices();
				}
				catch(SystemException e)
				{
					OMMisc.OMlog(this + "(" + Thread.CurrentThread + ")" + 
						" RuntimeException : " + e);
				}
				catch(ApplicationException e)
				{
					OMMisc.OMlog(this + "(" + Thread.CurrentThread + ")" + 
						" Error : " + e);
				}
				catch(Exception e)
				{
					OMMisc.OMlog(this + "(" + Thread.CurrentThread + ")" + 
						" Exception : " + e);
				}
			}
			
			OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
		}
		
		/// <summary>
		/// Shortcut to check for a device and if it exists , attempt a cleanup. For
		/// use by recoverDevices since it throws an exception on failure and 
		/// performs all the right actions for standard recovery of devices.
		/// Be carefull that the parent and client devices involved are never
		/// devices recovered through this mechanism.
		/// </summary>
		
		protected internal void extinguishTimer(string sTimer)
		{	
			OMDeviceInfo oDevInfo = 
				PRO_oVerse.OMgetDeviceInState(sTimer, 
				OMDeviceInfo.ANY, OMDeviceInfo.TIMER, false);
					
			// No timer of this name means there is nothing to tear down.
			if(oDevInfo == null)
			{
				return;
			}
			
			try
			{
				PRO_oVerse.OMdisableTimer(sTimer);
			}
			catch(OMException e)
			{
				// Listed error codes are tolerated so teardown goes on; any other is thrown out to
				// recoverDevices, where that device's recovery is logged as failed.
				if(e.OMgetLastError() != 8 &&
					e.OMgetLastError() != 7 &&
					e.OMgetLastError() != 11)
				{
					throw e;
				}
			}
			
			try
			{
				PRO_oVerse.OMcloseTimer(sTimer);
			}
			catch(OMException e)
			{
				// Close also tolerates 9.
				if(e.OMgetLastError() != 8 &&
					e.OMgetLastError() != 7 &&
					e.OMgetLastError() != 9 &&		
					e.OMgetLastError() != 11)
				{
					throw e;
				}
			}
			
			try
			{
				PRO_oVerse.OMremoveTimer(sTimer);
			}
			catch(OMException e)
			{
				// Remove tolerates 7, 11 and 9, but not 8.
				if(e.OMgetLastError() != 7 &&		
					e.OMgetLastError() != 11 &&		
					e.OMgetLastError() != 9)
				{
					throw e;
				}
			}
		}
	}
}
