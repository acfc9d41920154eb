using System;

namespace com.prideren.omne.om
{
	/*
	* Represents callbacks triggered when a device opens or closes.
	*/
	public interface OMOpenCloseCallback:OMCallback
	{
		/// <summary>
		/// Passed to OMIOClientDevice as oFinishOpen together with the context.
		/// </summary>
		void OMcall(System.String sDeviceName, System.Object oContext);
	}
}
