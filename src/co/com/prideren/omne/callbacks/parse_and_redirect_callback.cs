using System;
using com.prideren.omne.om;
namespace com.prideren.omne.callbacks
{
	/*! \file parse_and_redirect_callback.cs
		\ingroup stdDevCBs
		@brief Parses the input handler's message and redirects it to the relatedDevice of the input handler's device.
		
	<HR>
	\par Protocol Role:				<b>none</b>
	<HR>
	\par org.prideren.omne.callbacks.parse_and_redirect_callback()
	
	This callback parses its input handler's messages and redirects
	the original message to its <i>relatedDevice<i/>.	
	
	<HR>
	\par See Also:
	OMVERSE, \ref OMDevice "OMDEVICE", \ref OMmsgs "Messages"
	*/
	
	/// <summary> Parses the input handler's message and redirects it to the relatedDevice
	/// of the input handler's device
	/// 
	/// </summary>
	public class parse_and_redirect_callback:OMStdStreamCB
	{
		// used to parse each input message
		private OMNM PRI_oReadNM;
		
		/// <summary> Constructs a parse_and_redirect_callback. 
		/// 
		/// </summary>
		public parse_and_redirect_callback():base()
		{
			// A single parser is kept and reused for every message this callback handles, rather
			// than being created per message.
			PRI_oReadNM = new OMNM();
		}
		
		/// <summary> Parses all the input handler's messages and redirects it to the
		/// relatedDevice of the input handler's device.
		/// 
		/// </summary>
		/// <param name="sDeviceName">Name of device with which the callback is associated.
		/// </param>
		/// <param name="oReadMsg">The message read from OMStream.
		/// </param>
		/// <param name="oContext">User Supplied object, OMContext.
		/// </param>
		public override void  OMcall(string sDeviceName, OMMessage oReadMsg, System.Object oContext)
		{
			// oRelInfo stays null when the related device is not an opened stream device. The
			// message is then dropped without error; otherwise the original, unparsed message is
			// sent on.
			OMDeviceInfo oInfo = null;
			OMDeviceInfo oRelInfo = null;
			
			
			// Check that we have a valid OMStreamDeviceInfo
			oInfo = PRO_oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.OPENED, OMDeviceInfo.STREAM, false);
			
			// The caller's device must itself be an opened stream device; otherwise an error is
			// raised before anything is parsed or forwarded.
			if (oInfo == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_BADOEBJREF, this, "parse_and_redirect_callback");
			}
			
			// Set the message to be parsed
			PRI_oReadNM.OMsetMsg(oReadMsg);
			
			// Parse each of the messages in oReadMsg
			while (PRI_oReadNM.OMnext())
			{
			}
			
			// Check for broadcast device
			if ((oRelInfo = PRO_oVerse.OMgetDeviceInState(oInfo.OMgetRelatedDevice(), OMDeviceInfo.OPENED, OMDeviceInfo.STREAM, false)) != null)
			{
				// Broadcast the input message
				PRO_oVerse.OMsendMessage(oRelInfo.OMgetDeviceName(), oReadMsg);
			}
		}
	}
}
