using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	/// <summary> Base class for standard open/close callback implementations.</summary>
	public class OMStdOpenCloseCB : OMStdCB, OMOpenCloseCallback
	{
		public OMStdOpenCloseCB():base()
		{
			// Marks every instance, subclasses included, as an open/close callback. The base
			// OMcall ignores the event.
			OMsetType(OMCallback_Fields.OPEN_CLOSE_CALLBACK);
		}
		
		// Implementation of open callback
		public virtual void  OMcall(System.String sDeviceName, System.Object oContext)  
		{
			// Do nothing
		}
	}
}
