using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> Enables a connector device.</summary>
    public class enable_connector : OMPage
    {

    
		public enable_connector():base()
		{			
		}
	 	/// <summary> this callback is used to enable the connector named in the request</summary>
		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			
			// Enables the connector named in the request's MNM_DEVICE_NAME, not the device the
			// request came from.
			oVerse.OMenableConnector(getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME));
		}
	}
}
