using System;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;
namespace com.prideren.omne.pages
{
	/// <summary> Run a page encapsulation</summary>
	public class run_page:OMPage
	{
		public run_page():base()
		{

            this.OMsetHelp("MNM_REQUEST 1 data...\n");
		}

		/// <summary>  Runs the requested page through the page encapsulation of the device's callback.</summary>
		/// <param name="oVerse">OMNEVerse object of caller.
		/// </param>
		/// <param name="sDeviceName">device originating call
		/// </param>
		/// <param name="oReadNM">netMessage caller.
		/// </param>
		/// <param name="oWriteMsg">OMMessage calling.
		/// </param>
		/// <param name="sLang">Language Interface Used.
		/// </param>
		public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			OMDeviceInfo oDvInfo = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false);
			
			// Get parameters
			System.String sPage = getParam(oReadNM, 0,  1);

			// The device must be described by an OMIODeviceInfo; any other kind makes this cast
			// throw InvalidCastException.
			OMIODeviceInfo oIODeviceInfo = (OMIODeviceInfo) oDvInfo;
			OMStdCB oCallback = (OMStdCB) oIODeviceInfo.OMgetCallback();
			OMPageEnc oPgEnc = null;
			
			// With no callback nothing is run and nothing is written to oWriteMsg. The page runs
			// under the requesting device's name.
			if (oCallback != null)
			{
				oPgEnc = oCallback.OMgetPageEnc();
				oPgEnc.OMrunPage(sDeviceName, sPage, oReadNM, oWriteMsg, sLang);
			}
		}
	}
}
