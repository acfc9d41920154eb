using System;

namespace com.prideren.omne.om
{	
	/*
	* Represents a callback for incoming messages.
	*/
	public interface OMStreamCallback:OMCallback
	{
		/// <summary>
		/// OMIOClientDevice hands this and its context to the input device.
		/// </summary>
		void OMcall(System.String sDeviceName, OMMessage oMsg, System.Object oContext);
	}
}
