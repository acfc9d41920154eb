/*
 * Gives the queue-device state names the same values as the OMStatus device codes.
 */
namespace com.prideren.omne.om
{
	/// <summary> device states used by OMQueueDevice</summary>
	public static class OMState
	{
		public const int CLOSED  = OMStatus.DEVICE_CLOSED;
		public const int OPENING = OMStatus.DEVICE_OPEN_IN_PROGRESS;
		public const int OPENED  = OMStatus.DEVICE_OPEN;
		public const int CLOSING = OMStatus.DEVICE_CLOSE_IN_PROGRESS;
	}
}
