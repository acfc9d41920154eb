/*
 * An open/close callback that, whenever it runs, throws OMErrors code 1009 for any device name.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
public class open_close_error_callback : OMStdOpenCloseCB {
  public open_close_error_callback() {
  }

  public override void OMcall(string sDeviceName, object oContext) {
    throw OMErrors.OMcreate(1009, this, "open_close_error_callback");
  }

} // open_close_error_callback

} // com.prideren.omne.callbacks
