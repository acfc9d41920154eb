/*
 * Holds the settings of a timer device: a positive frequency, a callback and open/close hooks
 * passed to the base info with the OM_TIMER type, and the timer device once one is attached. Both
 * constructors route the frequency through OMsetFrequency. A value of zero or less therefore
 * throws OMBAD_VALUE and no object is built.
 */
namespace com.prideren.omne.om
{
	public class OMTimerDeviceInfo : OMDeviceInfo
	{
		//
		// DOCHEADER
		//	NAME
		//		OMTimerDeviceInfo - timer type device information
		//
		//	WARNING
		//		1. A frequency less than or equal to zero (0) is not valid.
		//

		internal protected long PRO_lFrequency;
		internal protected OMTimerDevice PRO_oDevice;

		internal protected OMTimerDeviceInfo(System.String sDeviceName, System.String sRelatedDevice, long lFrequency, OMTimerCallback oCallback, OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, System.Object oContext, OMNotifier oController) : base(sDeviceName, null, sRelatedDevice, null, OMDeviceInfo.OM_TIMER, oCallback, oFinishOpen, oStartClose, oContext, oController)
		{
			OMsetFrequency(lFrequency);
		}

		/// <summary>
		/// Passes null as the controller to the base.
		/// </summary>
		internal protected OMTimerDeviceInfo(System.String sDeviceName, System.String sRelatedDevice, long lFrequency, OMTimerCallback oCallback, OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, System.Object oContext) : base(sDeviceName, null, sRelatedDevice, null, OMDeviceInfo.OM_TIMER, oCallback, oFinishOpen, oStartClose, oContext, null)
		{
			OMsetFrequency(lFrequency);
		}

		public virtual void  OMsetDevice(OMTimerDevice oDevice)
		{
			PRO_oDevice = oDevice;
		}

		public virtual long OMgetFrequency()
		{
			return PRO_lFrequency;
		}

		public virtual void  OMsetFrequency(long lFrequency)
		{
			if (lFrequency <= 0)
				throw OMErrors.OMcreate(OMErrors.OMBAD_VALUE, this, "OMsetFrequency");
			PRO_lFrequency = lFrequency;
		}

		public override OMDevice OMgetDevice()
		{
			return PRO_oDevice;
		}

		/// <summary>
		/// Drops the device reference before the base clears the rest.
		/// </summary>
		public override void  OMclear()
		{
			OMsetDevice(null);
			base.OMclear();
		}
	}
}
