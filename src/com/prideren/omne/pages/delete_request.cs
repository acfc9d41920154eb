/*
 * Handles a request to remove one queued request from a device whose callback keeps a request
 * list. It reads the device name, a request id and a numeric key from the incoming message, then
 * looks up the device info. It removes the matching entry from the callback's list. When the
 * callback is not a request handler, an explanation is sent back as text.
 */
using System.Text;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.pages {

	/// <fdesc>
	/// Deletes requests from request handlers.
	/// </fdesc>
	public class delete_request: OMPage{

    public delete_request() {
      OMsetHelp("MNM_DEVICE_NAME 1 data "+
                "MNM_REQUEST 1 data " +
                "    MNM_REQUEST_KEY 1 data\n");
    }

    public override void OMrunPage(OMNEVerse oVerse,
                                   string sDeviceName,
                                   OMNM oReadNM,
                                   OMMessage oWriteMsg,
                                   string sLang) {
      StringBuilder                  oData = new StringBuilder(8192);
      OMNM                           oErrorNM = new OMNM();
      string                         sReqName = null;
      string                         sReqId = null;
      string                         sRqKey = null;
      OMDeviceInfo                   oDevInfo = null;
      OMCallback                     oCallback = null;
      OMList                         rqList = null;
      request_handler_callback       oRql = null;

      // Only English is served; for any other language the method returns without writing
      // anything.
      if (sLang.CompareTo("english") != 0) return;

      //----------------
      //Read the device name from the message.
      //---------------
      sReqName = getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);

      //----------------
      //Read the request id from the message.
      //---------------
      sReqId = getParam(oReadNM, 0, 1);

      // The key is parsed later with int.Parse, so a non-numeric key throws at that point.
      sRqKey = getParam (oReadNM, OMFieldIds.MNM_REQUEST_KEY);


      oDevInfo = oVerse.OMgetDeviceInState(sReqName,
                                           OMDeviceInfo.ANY,
                                           6,
                                           false);
      // An unknown device is reported as an error instead of an empty reply.
      if (oDevInfo == null)
        throw OMErrors.OMcreate(7, this, "delete_request");

      if ((oCallback = oDevInfo.OMgetCallback()) != null) {
        // A callback of another type leaves oRql null and adds the explanation to the reply. A
        // device with no callback gets an empty reply.
        try {
          oRql = (request_handler_callback)oCallback;
        }
        catch (System.InvalidCastException)  {
          oData.Append("The device " + sReqName + " does not have " +
                       "a service routine that handles request queueing.\n");
        }

        if (oRql != null) {
          rqList = oRql.OMgetRqList();
          // Without a list nothing is removed, and the method returns before writing any reply.
          if( rqList == null ) return;
          rqList.OMremove( sReqId , int.Parse( sRqKey ));
        }
      }
      //--------------
      //Send the result back.
      //--------------
      appendText(oWriteMsg, oErrorNM, oData.ToString());
    }//end OMrunPage
	}
}
