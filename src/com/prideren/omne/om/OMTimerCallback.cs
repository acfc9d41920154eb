using System;

namespace com.prideren.omne.om
{
	/*
	* Represents a callback for timers.
	*/
	public interface OMTimerCallback:OMCallback
	{
		/// <summary>
		/// Same shape as OMOpenCloseCallback: device name and caller context.
		/// </summary>
		void OMcall(System.String sDeviceName, System.Object oContext);
	}
}
