using System;
namespace com.prideren.omne.om
{
	/// <summary> Holder for Device Meters
	/// 
	/// </summary>
	public class OMDeviceMeters : OMMeters
	{
		/// <summary>
		/// Counts kept on top of the base timestamps. OMreset here clears both counts, then the
		/// base stamps the reset time and adds one to the reset count.
		/// </summary>
		protected internal long PRO_lSrvcCount;
		
		protected internal long PRO_lUnsrvcCount;
		/// <summary> constructor
		/// 
		/// </summary>
		public OMDeviceMeters()
		{
			initOMDeviceMeters();
		}
		
		/// <summary> copy constructor</summary>
        public OMDeviceMeters(OMDeviceMeters oMeters)
		{
			// The base constructor has already run, so the reset time is now and the reset count
			// is 0. Only the two counts and the creation time come from oMeters.
			PRO_lSrvcCount = oMeters.OMgetSrvcCount();
			PRO_lUnsrvcCount = oMeters.OMgetUnsrvcCount();
			
			PRO_oCreationTime = oMeters.OMgetCreationTime();
		}
		
		/// <summary> returns how many messages this device has serviced</summary>
        public virtual long OMgetSrvcCount()
		{
			return PRO_lSrvcCount;
		}
		
		/// <summary> increments the count of serviced messages</summary>
        public virtual void  OMincSrvcCount()
		{
			PRO_lSrvcCount++;
		}
		
		/// <summary> returns how many messages this device has not serviced</summary>
        public virtual long OMgetUnsrvcCount()
		{
			return PRO_lUnsrvcCount;
		}
		
		/// <summary> increments the count of unserviced messages</summary>
        public virtual void  OMincUnsrvcCount()
		{
			PRO_lUnsrvcCount++;
		}
		
		/// <summary> resets the meter
		/// 
		/// </summary>
		/// <seealso cref="com.prideren.omne.om.OMMeters.OMreset()">
		/// </seealso>
		public override void  OMreset()
		{
			// The counts are cleared before base.OMreset stamps the reset time.
			PRO_lSrvcCount = 0;
			PRO_lUnsrvcCount = 0;
			base.OMreset();
		}
		
		/// <summary> internal only</summary>
        protected internal virtual void  initOMDeviceMeters()
		{
			PRO_lSrvcCount = 0;
			PRO_lUnsrvcCount = 0;
		}
	}
}
