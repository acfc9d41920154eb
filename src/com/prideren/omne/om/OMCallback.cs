using System;

namespace com.prideren.omne.om
{	
	/// <summary> common base of every callback interface</summary>
	public interface OMCallback
	{
	}

	public interface OMCallOutCallback:OMCallback
	{
		void OMcall(System.Object oContext);
	}
	
	/// <summary>
	/// Numeric codes for each callback kind, numbered 1 to 5; keep them distinct when adding a
	/// kind.
	/// </summary>
	public struct OMCallback_Fields
	{
        public const int CONNECTOR_CALLBACK = 1; /* Server connection callback */
        public const int TIMER_CALLBACK = 2; /* Server timer callback */
        public const int STREAM_CALLBACK = 3; /* Server stream callback */
        public const int NM_CALLBACK = 4; /* Network management callback */
        public const int OPEN_CLOSE_CALLBACK = 5; /* Open / close callback */
	}
}
