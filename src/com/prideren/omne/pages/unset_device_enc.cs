using System;

using System.Xml.XPath;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

using com.prideren.omne.pages;

namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:unset_device_enc page.
 </summary>
*/
public class unset_device_enc : OMPage
{
  /** constructors **/
  public unset_device_enc()
  {
    OMsetHelp("MNM_DEVICE_NAME 1 data\n");
  }


  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
    OMMessage oWriteMsg, String sLang)
  {
    /**
     <summary>
     This method executes the page. It is identified by its sLexRef.
     </summary>
     <param name="oVerse">
     The first parameter is OmneVerse object .
     </param>
     <param name="oReadNM">
     The second parameter is handle on the OMNM to read from. If applicable,
     the function called extracts information from this object.
     </param>
     <param name="oWriteMsg">
     The third parameter is a handle to the OMMessage object where the function
     writes. This object is reset before the function call.
     </param>
     <param name="sLang">
     The fourth parameter is the language selected. OMPageCallback are language
     dependant.
     </param>
     <exception cref="System.Exception">
     Generic thrown exception.
     Thrown when the operation fails.
     </exception>
    */

    string              sDeviceName = "";
    OMDeviceInfo        oDvInfo     = null;
    OMStdCB             oCallback   = null;
    OMStdCnnctrCB       oStdCnnctrCb = null;
    OMNM		oRetNM		= null;

    sDeviceName = getParam(oReadNM, OMNMTags.MNM_DEVICE_NAME);

    // An unknown device throws error 7 before any callback is touched.
    if ((oDvInfo = oVerse.OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false)) == null)
    {
      throw OMErrors.OMcreate(7, this, "unset_device_enc");
    }

    switch (oDvInfo.OMgetType())
    {
      case OMVerse.OMDV_TIMER_TYPE:
      case OMVerse.OMDV_IO_TYPE:
      case OMVerse.OMDV_QUEUE_TYPE:

            oCallback = (OMStdCB)oDvInfo.OMgetCallback();

	    // The callback's encyclopaedia is handed back through OMputEncRef before the callback is
	    // cleared. Reversing the order would lose the reference to hand back.
	    if (oCallback.OMgetPageEnc() != null)
	    {
              oVerse.OMputEncRef((OMEnc)oCallback.OMgetPageEnc());
	    }

            oCallback.OMsetPageEnc(null);
	    break;

      case OMVerse.OMDV_CONNECTOR_TYPE:

            oStdCnnctrCb = (OMStdCnnctrCB)oDvInfo.OMgetCallback();
            // For a connector, only the stream encyclopaedia is unset. No reference is handed back
            // here.
            oStdCnnctrCb.OMunsetStreamEnc();
	    break;

      default:
	    // Any other device type throws error 6.
	    throw OMErrors.OMcreate(6, this, "unset_device_enc");
    }

    if (sLang.CompareTo(OMTags.DEFAULT_LANGUAGE) == 0)
    {
      oRetNM = new OMNM();
      // The confirmation goes in MNM_ERR_MESSAGE even on success.
      oRetNM.OMaddData(OMNMTags.MNM_ERR_MESSAGE, "The encyclopaedia for " +
        sDeviceName + " has been unset.\n");
      oWriteMsg.OMappendMsg(oRetNM.OMwriteMsg());
    }
  }
}
}
