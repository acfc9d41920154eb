using System;

namespace com.prideren.omne.callbacks
{
	using OMErrors = com.prideren.omne.om.OMErrors;
	using OMMessage = com.prideren.omne.om.OMMessage;
	using OMNEVerse = com.prideren.omne.om.OMNEVerse;
	using OMDeviceInfo = com.prideren.omne.om.OMDeviceInfo;
	/// <summary>
	/// Stream callback that forwards each received message unchanged to the device named as related
	/// to the incoming one.
	/// </summary>
	public class redirect_stream_callback:OMStdStreamCB
	{
		/// <summary> Construct a new callback.
		/// </summary>
		
		public redirect_stream_callback()
		{
		}
		
		/// <summary>
		/// Actual do the stream call. This stream just writes the stream out to
		/// the related device, not caring about the data that is within it.
		/// </summary>
		/// <param name="sDeviceName">Name of the device you are coming in on.</param>
		/// <param name="oReadMsg">Stream message received.</param>
		/// <param name="oContext">
		/// Context callback gave you.
		/// </param>
		
		public override void  OMcall(System.String sDeviceName, OMMessage oReadMsg, System.Object oContext)
		{
			OMDeviceInfo oDevStrm = null;
			OMDeviceInfo oDevReal = null;
			
			// The incoming device must be registered, otherwise the call throws.
			oDevStrm = PRO_oVerse.OMgetDeviceInState(sDeviceName, OMNEVerse.OMINIT, OMNEVerse.OMEXACT, false);
			if (oDevStrm == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_ARG, this, "redirect_stream_callback");
			}
			oDevReal = PRO_oVerse.OMgetDeviceInState(oDevStrm.OMgetRelatedDevice(), OMNEVerse.OMINIT, OMNEVerse.OMEXACT, false);
			// A related device that cannot be found drops the message silently instead of failing.
			if (oDevReal != null)
			{
				PRO_oVerse.OMsendMessage(oDevReal.OMgetDeviceName(), oReadMsg);
			}
		}
	}
}
