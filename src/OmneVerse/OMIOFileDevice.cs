using System;
using System.IO;

namespace com.prideren.omne.om
{
	/// <summary> This is for read/write from/to the file.</summary>
	public class OMIOFileDevice:OMIODevice
	{
		/// <summary> File Handle</summary>
		protected internal OMFileStream PRO_oFileStream;
		
		/// <summary> Constructor - FileIO</summary>
		protected internal OMIOFileDevice(System.Int32 iType, System.String sName, System.String
            sPhysicalName, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen,
            OMOpenCloseCallback oStartClose, System.Object
            oContext, OMNotifier oController, OMIODeviceInfo oDeviceInfo)
			: base(iType, sName, sPhysicalName, oCallback, oController, oContext)
		{
			initIOFileDevice(iType, sName, sPhysicalName, oCallback,
				oFinishOpen, oStartClose, oContext, oController, oDeviceInfo);
		}
		
		/// <summary> Initialize FileIODevice.
		/// 
		/// </summary>
		/// <param name="iType">
		/// type of IO (1 = input, 2 = output)
		/// </param>
		/// <param name="sName">
		/// name of this IO
		/// </param>
		/// <param name="sPhysicalName">
		/// can't be NULL
		/// </param>
		/// <param name="oCallback">
		/// OMStreamCallback
		/// </param>
		/// <param name="oFinishOpen">
		/// Callback to be called when device opens.
		/// </param>
		/// <param name="oStartClose">
		/// Callback to be called when device closes.
		/// </param>
		/// <param name="oContext">
		/// OMContext
		/// </param>
		/// <param name="oController">
		/// OMOutputDevice* to notify status
		/// </param>
		/// <param name="oDeviceInfo">
		/// it can be NULL
		/// </param>
		/// <returns> No return value.
		/// </returns>
		protected internal virtual void  initIOFileDevice(System.Int32 iType, System.String sName, System.String
            sPhysicalName, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen,
            OMOpenCloseCallback oStartClose, System.Object
            oContext, OMNotifier oController, OMIODeviceInfo oDeviceInfo)
		{
			// The name is checked before DEVICE_OPEN_IN_PROGRESS is set, so a null name leaves the
			// device info state untouched.
			if (sPhysicalName == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "initIOFileDevice");
			}
			try
			{
				if (oDeviceInfo != null) oDeviceInfo.OMsetState(OMStatus.DEVICE_OPEN_IN_PROGRESS);
				if (iType == 1) // input
				{
					PRO_oFileStream = new OMFileStream(1,
						sPhysicalName, sName);
				}
				else if (iType == 2) // output
				{
					PRO_oFileStream = new OMFileStream(2,
						sPhysicalName, sName);
				}
				else
				{
					// Any type other than 1 or 2 is rejected here, and the catch below closes down
					// and rethrows it with OM_MEM_ALLOC appended.
					throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this,
						"initIOFileDevice");
				}
			}
			catch (OMException e)
			{
				// On any failure the info goes back to DEVICE_CLOSED and whatever was built is
				// released before rethrowing, so the device is never left marked as opening.
				if (oDeviceInfo != null) oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
				extinguish();
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this,
					"initIOFileDevice");
			}
			
			//In order to pause open callback until OMIODeviceInfo is correctly
			//initialized, create rendezvous instance.
			OMRendezvous oRendezvous;
			try
			{
				oRendezvous = new OMRendezvous();
				
				// NOTE: Do not want delegate so that callbacks will be identical between
				// inputs and outputs
				if (PRO_iType == 1)
				{
					PRO_oInputDevice = new OMInputDevice(sName, oCallback,
						oContext, PRO_oInputStatus, PRO_oFileStream, this,
						oDeviceInfo, oRendezvous, false, true);
				}
				if (PRO_iType == 2)
				{
					PRO_oOutputDevice = new OMOutputDevice(sName,
						PRO_oOutputStatus, PRO_oFileStream, oController,
						oDeviceInfo, oRendezvous, true);
				}
				
				// OMopenIO runs last, after the device objects exist, because it gets the same
				// rendezvous they were built with.
				OMopenIO(oDeviceInfo, oFinishOpen, oRendezvous, oContext);
			}
			catch (OMException e)
			{
				if (oDeviceInfo != null) oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
				extinguish();
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this,
					"initIOFileDevice");
			}
		}
		
		/// <summary> Destuctor</summary>
		~OMIOFileDevice()
		{
			extinguish();
		}
		/// <summary>
		/// Each close is guarded on its own so one failing step does not skip the rest; on the init
		/// failure paths the devices may not have been created yet.
		/// </summary>
		protected internal virtual void  extinguish()
		{
			try
			{
				PRO_oInputDevice.OMclose();
			}
			catch (System.Exception)
			{
			}
			try
			{
				PRO_oOutputDevice.OMclose();
			}
			catch (System.Exception)
			{
			}
			try
			{
				if (PRO_oFileStream != null)
				{
					PRO_oFileStream.OMcloseStream();
					// Cleared so a later call, such as the finalizer after a failed init, does not
					// close the stream a second time.
					PRO_oFileStream = null;
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
