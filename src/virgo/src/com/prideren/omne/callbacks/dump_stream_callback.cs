/*
 * Walks each entry of the received stream message with OMfirst and OMnext, calling OMdump on each
 * until OMnext returns false.
 */
using com.prideren.omne.om;


namespace com.prideren.omne.callbacks
{
public class dump_stream_callback : OMStdStreamCB {
  public dump_stream_callback() {
  }

  public override void OMcall(string sDeviceName, 
			      OMMessage oReadMsg, object oContext) {
    OMNM oNM = new OMNM(oReadMsg);

    bool bValid = oNM.OMfirst();
    
    while (bValid) {
      oNM.OMdump();
      bValid = oNM.OMnext();
    }

  }

} // class dump_stream_callback

}
