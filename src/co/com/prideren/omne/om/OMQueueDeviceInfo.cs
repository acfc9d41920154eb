namespace com.prideren.omne.om
{
	/*! \file OMQueueDeviceInfo.cs
		@brief Defines device information for an OMQueueDevice.
	*/
	/// <summary> The device descriptor adds the ability to use the verse to find
	/// and manage an OMQueueDevice. An <b>OMQueueDeviceInfo</b> contains the device
	/// name, the related device and a reference to an
	/// <b>OMQueueDevice</b> if one currently exists.
	/// 
	/// </summary>
	public class OMQueueDeviceInfo:OMDeviceInfo
	{
		// the queue device, if one currently exists
		protected internal OMQueueDevice PRO_oDevice;
		
		/// <summary> Constructs a device descriptor given the device information.
		/// This will always return a valid <b>OMQueueDeviceInfo</b> unless an error occurs.
		/// 
		/// </summary>
		/// <param name="sDeviceName">Device name
		/// </param>
		/// <param name="sRelatedDevice">Name of the related device.
		/// </param>
		/// <param name="oCallback">callback method
		/// </param>
		/// <param name="oFinishOpen">callback method
		/// </param>
		/// <param name="oStartClose">callback method
		/// </param>
		/// <param name="oContext">user object
		/// </param>
		/// <param name="oController">user callback
		/// </param>
		/// <exception cref="OMException">Related is is empty or null, or length is erroneous.
		/// </exception>
		protected internal OMQueueDeviceInfo(string sDeviceName, string sRelatedDevice, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, System.Object oContext, OMNotifier oController):base(sDeviceName, null, sRelatedDevice, null, QUEUE, oCallback, oFinishOpen, oStartClose, oContext, oController)
		{
		}
		
		
		/// <summary> Constructs a device descriptor given the device information.
		/// This will always return a valid <b>OMQueueDeviceInfo</b> unless an error occurs.
		/// The userCallback will be set to null with this constructor.
		/// 
		/// </summary>
		/// <param name="sDeviceName">Device name
		/// </param>
		/// <param name="sRelatedDevice">Name of the related device.
		/// </param>
		/// <param name="oCallback">callback method
		/// </param>
		/// <param name="oFinishOpen">callback method
		/// </param>
		/// <param name="oStartClose">callback method
		/// </param>
		/// <param name="oContext">user object
		/// </param>
		/// <exception cref="OMException">Related is is empty or null, or length is erroneous.
		/// </exception>
		protected internal OMQueueDeviceInfo(string sDeviceName, string sRelatedDevice, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, System.Object oContext):base(sDeviceName, null, sRelatedDevice, null, QUEUE, oCallback, oFinishOpen, oStartClose, oContext, null)
		{
		}
		
		/// <summary> Sets the device reference.
		/// 
		/// </summary>
		/// <param name="oDevice">the device.
		/// </param>
		public virtual void  OMsetDevice(OMQueueDevice oDevice)
		{
			// Passing null detaches the device; OMgetQueueMeters then returns null.
			PRO_oDevice = oDevice;
		}

		/// <summary> Gets the device reference.
		/// 
		/// </summary>
		/// <returns> The device.
		/// </returns>
		public override OMDevice OMgetDevice()
		{
			// Returns the queue device typed as OMDevice, or null when none is attached.
			return PRO_oDevice;
		}
		
		/// <summary> Gets the device meters.
		/// 
		/// </summary>
		/// <returns> The device meters
		/// </returns>
		public virtual OMQueueMeters OMgetQueueMeters()
		{
			// Meters are available only while a device is attached. The cast assumes that device's
			// meters are OMQueueMeters.
			if (PRO_oDevice != null)
				return (OMQueueMeters) PRO_oDevice.OMgetDeviceMeters();
			
			return null;
		}
		
		/// <summary> Resets the device reference.
		/// 
		/// </summary>
		public override void  OMclear()
		{
			// The device reference is dropped along with the base fields, so OMgetDevice and
			// OMgetQueueMeters return null after a clear.
			OMsetDevice(null);
			base.OMclear();
		}
	}
}
