/*
 * Callback given a device name, server stream and caller context.
 */
using System;

namespace com.prideren.omne.om
{	
	public interface OMConnectorCallback:OMTaskCallback
	{
		void OMcall(String sDeviceName, OMServerStream oServer, Object oContext);
	}
}
