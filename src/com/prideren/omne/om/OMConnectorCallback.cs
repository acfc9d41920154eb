using System;

namespace com.prideren.omne.om
{	
	public interface OMConnectorCallback:OMCallback
	{
		void OMcall(String sDeviceName, OMServerStream oServer, Object oContext);
	}
}
