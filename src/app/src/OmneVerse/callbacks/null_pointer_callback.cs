/*
 * Open/close callback whose only action, when invoked, is to throw a NullReferenceException to its
 * caller.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	public class null_pointer_callback: OMStdOpenCloseCB
	{
		public null_pointer_callback() {}
		public override void  OMcall(System.String sDeviceName, System.Object oContext)
		{
			throw new System.NullReferenceException();
		}
	}
}
