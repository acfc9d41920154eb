/*
 * Pairs a License with an integer state that starts at 1.
 */
namespace com.prideren.omne.om
{
	internal class LicState
		{
		internal int oState;
		internal License oLic;
		
		internal LicState(License oLic)
			{
			oState = 1;
			this.oLic = oLic;
			}
		}
}
