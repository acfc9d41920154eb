/*
 * A page with no help text whose handler reads the request's field count for
 * OMNEVerse.OM_TARGET_TAG.
 */
using com.prideren.omne.om;


namespace com.prideren.omne.pages
{
public class set_io_device_remote_info : OMPage {
  public set_io_device_remote_info() {
  }

  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice,
			 OMNM oReadNM, OMMessage oWriteMsg, string sLang) {

    int iCnt;

    iCnt = oReadNM.OMgetFieldCount(OMNEVerse.OM_TARGET_TAG);
  }

} // set_io_device_remote_info

} // com.prideren.omne.pages
