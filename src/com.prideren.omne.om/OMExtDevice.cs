using System;
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary>
	///  Abstraction for an extended device.
	///  <para>
	///  This is a separate class because an extended device is managed by the main
	///  engine. It inherits from OMDevice, thereby having access
	///  to more common device methods (as well as the final
	///  implementation of the OMinputClose and OMinputOpen, OMclose and
	///  OMopen). There are additional methods to run and signal the various
	///  stage of opening and closing of an extended device, as well as to run
	///  the extended device itself.</para>
	/// </summary>
	public class OMExtDevice : OMDevice
	{
		protected internal String PRO_sExtParam;
		/// <summary>
		///  Constructor.<p>
		///  This object is created internally.</p>
		/// </summary>
		public OMExtDevice()
		{}
		/// <summary>
		///  Will be called when an extended device is opened, after initialization.<p>
		///  You must define this method and OMcloseExternal, as well
		///  as the OMrunExternal method to run the extended device through its lifecycle.
		///  This is the last step before firing the finishOpen callback. This is defined
		///  thusly to accommodate C++ providers who cannot override this or throw any of the
		///  OM exceptions.
		/// </summary>
		/// <param name="sExtParam">parameters defined for the extended device</param>
		public virtual void OMopenExternal(String sExtParam){}
		/// <summary>
		///  Called when the device should run continually (or periodically).<p>
		///  This defines the behavior of the extended device while it is enabled
		///  and opened. This function is called repeatedly from the device thread
		///  assigned to this extended device.
		/// </summary>
		/// <param name="sExtParam">parameters defined for the extended device</param>
		public virtual void OMrunExternal(String sExtParam){}
		/// <summary>
		///  Will be invoked when the device is closed, prior to firing the appropriate callback.<p>
		///  You must define this method and OMopenExternal, as well as the
		///  OMrunExternal method to run the extended device through its lifecycle.
		///  This is the last step before firing calling the finishClose callback or exiting
		///  the device thread. This is defined in this manner to accommodate C++ providers
		///  who cannot override this or throw any of the OM exceptions.
		/// </summary>
		/// <param name="sExtParam">parameters defined for the extended device</param>
		public virtual void OMcloseExternal(String sExtParam){}
		/// <summary>
		/// Runs OMopenExternal, then the finishOpen callback. Only after both succeed is the device
		/// attached and the info marked open. If either step fails, the state goes back to close,
		/// any waiter is signalled and OPEN_FAILED is thrown. In that case the open count is not
		/// incremented.
		/// </summary>
		protected override void doOpen()
		{
			OMExtDeviceInfo oEDI;

			// Without device info nothing is opened and no exception is raised.
			if((oEDI = (OMExtDeviceInfo)OMgetDeviceInfo()) != null)
				{
				oEDI.OMsetState(OMDeviceInfo.STATE_EXTOPENING);
				// Cleared first, so the check in finally sees only a failure from this step.
				PRO_oEx = null;
				try
					{
					OMopenExternal(oEDI.OMgetExtParam());
					}
				catch(OMException e1)
					{
					PRO_oEx = e1;
					}
				catch(Exception e2)
					{
					PRO_oEx = OMErrors.OMcreate(OMErrors.EXOPEN_FAILED, this, "Exception : " + e2);
					}
				finally
					{
					// Failures are collected above and reported here in a single place.
					if(PRO_oEx != null)
						{
						oEDI.OMsetState(OMDeviceInfo.STATE_CLOSE);			
						// Releases a caller waiting on the rendezvous before throwing, so it does
						// not wait forever.
						doSignal();
						throw OMErrors.OMcreate(OMErrors.OPEN_FAILED, this, "doOpen");
						}
					}
				String sNme = oEDI.OMgetDeviceName();
				OMOpenCloseCallback oCB = oEDI.OMgetFinishOpen();
				// Reset again so an earlier value cannot be mistaken for a callback failure.
				PRO_oEx = null;
				if(oCB != null)
					{
					try
						{
						oCB.OMcall(sNme, oEDI.OMgetContext());
						}
					catch(OMException e3)
						{
						PRO_oEx = e3;
						}
					catch(Exception e4)
						{
						PRO_oEx = OMErrors.OMcreate(OMErrors.EXOPEN_FAILED, this, "Exception : " + e4);
						}
					finally
						{
						// Failures are collected above and reported here in a single place.
						if(PRO_oEx != null)
							{
							oEDI.OMsetState(OMDeviceInfo.STATE_CLOSE);			
							doSignal();
							throw OMErrors.OMcreate(OMErrors.OPEN_FAILED, this, "doOpen");
							}
						}
					}
				// The state becomes open only here, after the device, meters and status have been
				// attached.
				oEDI.OMsetDevice(this);
				oEDI.OMsetDeviceMeters(OMgetDeviceMeters());
				oEDI.OMsetStatus(OMgetStatus());
				oEDI.OMincOpenCount();
				oEDI.OMsetState(OMDeviceInfo.STATE_OPEN);
				}
		}
		/// <summary>
		/// The startClose callback and OMcloseExternal both run even if the first one fails. The
		/// info is always reset to closed when present. If the device is disabled it is re-enabled
		/// afterwards. The last recorded close failure is rethrown, and it replaces any failure
		/// from enable.
		/// </summary>
		protected override void doClose()
		{
			bool bThrowException = false; 
			OMException oEx = null;
			OMExtDeviceInfo oEDI;
			if((oEDI = (OMExtDeviceInfo)OMgetDeviceInfo()) != null)
				{
				oEDI.OMsetState(OMDeviceInfo.STATE_EXCLOSING);
				String sNme = oEDI.OMgetDeviceName();
				OMOpenCloseCallback oCB = oEDI.OMgetStartClose();
				if(oCB != null)
					{
					try
						{
						oCB.OMcall(sNme, oEDI.OMgetContext());
						}
					catch(OMException e1)
						{
						bThrowException = true;
						oEx = e1;
						}
					catch(Exception e2)
						{
						bThrowException = true;
						oEx = OMErrors.OMcreate(OMErrors.EXCLOSE_FAILED, this, "Exception : " + e2);
						}
					}
				try
					{
					OMcloseExternal(oEDI.OMgetExtParam());
					}
				catch(OMException e1)
					{
					bThrowException = true;
					oEx = e1;
					}
				catch(Exception e2)
					{
					bThrowException = true;
					oEx = OMErrors.OMcreate(OMErrors.EXCLOSE_FAILED, this, "Exception : " + e2);
					}
				oEDI.OMincCloseCount();
				oEDI.OMsetDevice(null);
				oEDI.OMsetDeviceMeters(null);
				oEDI.OMsetState(OMDeviceInfo.STATE_CLOSE);
				}
			try
				{
				if(!PRO_oStatus.OMisEnabled())
					{
					enable();
					}
				}
			catch(OMException e1)
				{
				if(bThrowException)
					{
					throw oEx;
					}
				throw e1;
				}
			finally
				{
				if(bThrowException)
					{
					throw oEx;
					}
				}
		}
		/// <summary>
		/// Signals the rendezvous supplied to initExtDevice. Does nothing if none was supplied.
		/// </summary>
		protected override void doSignal()
		{
			if(PRO_oLock != null)
				{
				PRO_oLock.OMsignal(0, 1, true);
				}
		}
		/// <summary>
		///  Runs the extended device once.<p>
		///  This method allows executing the behaviors defined for the extended
		///  device exactly once during its enabled and open cycle. The implementation
		///  _must_ call the OMrunExternal but may also perform operations before
		///  and after this method is executed.
		/// </summary>
		public override void OMrun()
		{
			// When running is no longer allowed, the status is set to disabled and OMrunExternal
			// is skipped. When the device is only disabled, this pass is skipped.
			try
				{
				if(!PRO_bOkToRun)
					{
					PRO_oStatus.OMsetDisable();
					return;
					}
				if(!PRO_bEnabled)
					{
					return;
					}
				OMrunExternal(PRO_sExtParam);
				}
			catch(Exception e)
				{
				// Failures are logged only while running is still allowed. Failures after that are
				// dropped silently.
				if(PRO_bOkToRun)
					{
					OMMisc.OMlog(this + "(" + OMgetDeviceName() + ") : " + e);
					}
				}
		}
		/// <summary>
		///  Attaches the proper callbacks for opening and closing the extended device,
		///  instantiates the OMRendezvous object used to signal the caller once the
		///  the open or close are done and starts the device thread.<p>
		///  This method is only used when the main engine is created with
		///  the internal device monitor turned off.
		/// </summary>
		/// <param name="sName">name of the device</param>
		/// <param name="oLock">OMRendezvous object used to signal the continuation of 
		///     any open and close done on the device</param>
		/// <param name="iPriority">thread priority for the device thread</param>
		protected internal virtual void initExtDevice(String sName, OMRendezvous oLock, ThreadPriority iPriority)
		{
			// These fields are set before Start so the new thread sees them. The device info must
			// be an OMExtDeviceInfo or the cast throws.
			PRO_oLock = oLock;
			PRO_sExtParam = ((OMExtDeviceInfo)OMgetDeviceInfo()).OMgetExtParam();
			PRO_oThread = new Thread(new ThreadStart(Run));
			PRO_oThread.Name = sName;
			OMMisc.OMaddToProcGroup(PRO_oThread);
			PRO_oThread.Priority = iPriority;
			PRO_oThread.Start();
		}
	}
}
