/*
 * NM callback whose OMcall accepts the device name, read message and context and does nothing.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	public class silent_nm_callback: OMStdNmCB
	{
		public silent_nm_callback() {}
		public override void  OMcall(System.String sDeviceName, OMNM oReadNm, System.Object oContext)
		{
		}
	}
}
