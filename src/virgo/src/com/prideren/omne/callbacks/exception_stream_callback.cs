/*
 * Defines the base stream callback and a stream callback that throws on a marker value.
 * OMStdStreamCB marks itself as a stream callback in its constructor, and its OMcall does nothing.
 * exception_stream_callback checks the first data string of field 0 in each entry. When that
 * string equals "kill", it prints the current thread and throws NullReferenceException, which
 * leaves the remaining entries unread.
 */
using System;
using System.Threading;

using com.prideren.omne.om;


namespace com.prideren.omne.callbacks
{
public class OMStdStreamCB : OMStdCB, OMStreamCallback {

  public OMStdStreamCB() {
    OMsetType(OMCallback_Fields.STREAM_CALLBACK);
  }

public virtual void OMcall(string sDeviceName, OMMessage oMsg, object oContext) {
}

}

public class exception_stream_callback : OMStdStreamCB {
  public exception_stream_callback() {
  }

  public override void OMcall(string sDeviceName, 
			     OMMessage oReadMsg, object oContext) {

    OMNM oNM = new OMNM(oReadMsg);
    
    bool bValid = oNM.OMfirst();
    
    while (bValid) {

      if (oNM.OMgetFieldCount(0) > 0) {
	
	string sTmp = oNM.OMgetDataString(0, 0);
	
	if (sTmp != null && sTmp.CompareTo("kill") == 0) {
	  Console.Out.WriteLine(Thread.CurrentThread + 
				"  throwing null pointer exception");
	  throw new System.NullReferenceException(); 
	}
      }
      
      bValid =oNM.OMnext();
    }

  }  

} // exception_stream_callback

} // com.prideren.omne.callbacks
