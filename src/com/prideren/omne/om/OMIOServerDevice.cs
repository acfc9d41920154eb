/*
 * Creates a two-way socket device whose physical name is its name. On return its stream devices
 * run and its info is open; otherwise an exception has been thrown.
 */
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary> IO device over a socket a connector accepted</summary>
	public class OMIOServerDevice : OMIODevice
	{
		public OMIOServerDevice(string sName, OMServerStream oStream, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, object oContext, OMNotifier oController, OMIODeviceInfo oDeviceInfo, ThreadPriority iPriority) : base(3, sName, sName, oCallback, oController, oContext)
		{
			// A null stream fails with 11 before the info is touched.
			if (oStream == null)
			{
				throw OMErrors.OMcreate(11, this, "OMIOServerDevice");
			}
			oDeviceInfo.OMsetState(OMStatus.DEVICE_OPEN_IN_PROGRESS);
			openStreamIO(oStream, oCallback, oFinishOpen, oContext, oDeviceInfo, iPriority);
		}
	}
}
