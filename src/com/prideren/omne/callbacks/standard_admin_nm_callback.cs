using System;

namespace com.prideren.omne.callbacks
{
	using OMNM = com.prideren.omne.om.OMNM;

	/// <summary>
	/// The NM-callback twin of standard_admin_callback: the NM handed over is
	/// served (request, response or else) as standard_admin_callback serves an NM of a stream.
	/// </summary>
	public class standard_admin_nm_callback:OMStdNmCB
	{
		public standard_admin_nm_callback():base()
		{
		}

		public override void  OMcall(System.String sDeviceName, OMNM oReadNm, System.Object oContext)
		{
			// A new admin callback is made for every call, sharing this callback's verse and page
			// encapsulator; the NM is written back into a message so it follows the stream path.
			standard_admin_callback oAdmin = new standard_admin_callback();

			oAdmin.OMsetController(PRO_oVerse);
			oAdmin.OMsetPageEnc(PRO_oPageEnc);
			oAdmin.OMcall(sDeviceName, oReadNm.OMwriteMsg(), oContext);
		}
	}
}
