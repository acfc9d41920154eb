using System;

namespace com.prideren.omne.om
{
	/*
	* Represents a callback for NM responses.
	*/
	public interface OMNmCallback:OMCallback
	{
		/// <summary>
		/// Receives the device name, the OMNM response and the caller context.
		/// </summary>
		void OMcall(String sDeviceName, OMNM oNm, Object oContext);
	}
}
