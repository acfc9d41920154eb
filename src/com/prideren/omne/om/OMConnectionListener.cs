
namespace com.prideren.omne.om
{
	/// <summary>
	/// Defines an interface for receiving connection events
	/// </summary>
	public interface OMConnectionListener
	{
		/// <summary>
		/// Receives each connection event given to this listener.
		/// </summary>
		void  statusChange(OMConnectionEvent oEvent);
	}
}
