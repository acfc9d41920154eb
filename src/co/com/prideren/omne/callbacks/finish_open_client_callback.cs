using System;
using com.prideren.omne.om;
namespace com.prideren.omne.callbacks
{
	/*! \file finish_open_client_callback.cs 
		\ingroup stdDevCBs
		@brief Performs application initialization.
		
	<HR>
	\par Protocol Role:				<b>none</b>
	<HR>
	\par org.prideren.omne.callbacks.finish_open_client_callback()
	
	This callback is called when a client device is opened. 
	The system typically is interested in obtaining a description of 
	the operating environment.  This is obtained by issuing a device_info_request message.
	Developers are especially interested in getting hardware and/or system configuration information.  
	Types of queries that can be made are defined in OMtags.
	Other useful information is available through the generic device interface.
	
	<HR>
	\par See Also:
	OMVERSE, \ref OMDevice "OMDEVICE", \ref OMmsgs "Messages"
	*/
	
	// <summary> This file sends out a device_info_request as soon as it
	// is opened.
	//
	// </summary>
	public class finish_open_client_callback:OMStdOpenCloseCB
	{
		/// <summary> Constructs a finish_open_client_callback. 
		/// 
		/// </summary>
		public finish_open_client_callback():base()
		{
		}
		
		
		/// <summary> @brief Queues a device_info_request.
		/// Creates a device_info_request and queues it for output. 
		/// 
		/// </summary>
		/// <param name="sDeviceName">The device name.
		/// </param>
		/// <param name="oContext">User-specified context.
		/// </param>
		/// <seealso cref="pages.device_info_request">
		/// </seealso>
		public override void  OMcall(string sDeviceName, System.Object oContext)
		{
			// The request is built for, and queued to, the device that was just opened. Nothing
			// else happens on open, and the reply is not waited for here.
			PRO_oVerse.OMqueueMessage(sDeviceName, OMMisc.OMcreateDeviceInfoRequest(PRO_oVerse, sDeviceName));
		}
	}
}
