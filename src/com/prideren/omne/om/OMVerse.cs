/*
 * Groups device constants into three sets: four literal device kinds, four io kinds taken from
 * OMIODeviceInfo, and six device states taken from OMStatus.
 */
namespace com.prideren.omne.om
{
	/// <summary> device types, io types and device states</summary>
	public static class OMVerse
	{
		public const int OMDV_TIMER_TYPE       = 1;
		public const int OMDV_IO_TYPE          = 2;
		public const int OMDV_CONNECTOR_TYPE   = 3;
		public const int OMDV_QUEUE_TYPE       = 4;

		public const int OMDV_CLIENT           = OMIODeviceInfo.CLIENT_TYPE;
		public const int OMDV_SERVER           = OMIODeviceInfo.SERVER_TYPE;
		public const int OMDV_INPUT_FILE       = OMIODeviceInfo.INPUT_FILE_TYPE;
		public const int OMDV_OUTPUT_FILE      = OMIODeviceInfo.OUTPUT_FILE_TYPE;

		/// <summary>
		/// The names differ from OMStatus: OPEN_DV_PENDING maps to finish-open in progress,
		/// CLOSE_PENDING to start-close in progress, and CLOSE_DV_PENDING to close in progress.
		/// </summary>
		public const int OMDV_CLOSED           = OMStatus.DEVICE_CLOSED;
		public const int OMDV_OPEN_PENDING     = OMStatus.DEVICE_OPEN_IN_PROGRESS;
		public const int OMDV_OPEN_DV_PENDING  = OMStatus.DEVICE_FINISH_OPEN_IN_PROGRESS;
		public const int OMDV_OPEN             = OMStatus.DEVICE_OPEN;
		public const int OMDV_CLOSE_PENDING    = OMStatus.DEVICE_START_CLOSE_IN_PROGRESS;
		public const int OMDV_CLOSE_DV_PENDING = OMStatus.DEVICE_CLOSE_IN_PROGRESS;
	}
}
