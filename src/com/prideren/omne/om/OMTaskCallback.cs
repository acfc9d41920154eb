namespace com.prideren.omne.om
{
	/// <summary> callback run as a task of a device (the connector callbacks)</summary>
	public interface OMTaskCallback:OMCallback
	{
	}
}
