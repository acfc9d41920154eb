using System;

namespace com.prideren.omne.om
{	
	/*
	* Represents callbacks triggered before and after calls to DDM_mDeviceCommand
	* that are meant to close or destroy a device.
	*/
	public interface OMNotifier
	{
		/// <summary>
		/// OMIOClientDevice stops its stream input here before the base handling.
		/// </summary>
		void OMpreNotify(System.String sDeviceName);
		
		void OMpostNotify(System.String sDeviceName);
	}
}
