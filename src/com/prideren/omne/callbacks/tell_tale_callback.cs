using System;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.callbacks
{
public class tell_tale_callback : OMStdOpenCloseCB
{
  public tell_tale_callback()
  {}


  public override void OMcall(string sDeviceName, object oContext)
  {
    DateTime currentTime = DateTime.Now;
    String myString = currentTime.ToString("r");

    String testString = " open/close callback called for device " + 
      sDeviceName + " at " + myString;
    Console.Out.WriteLine(testString);
    OMMisc.OMlog(testString);
  }
}
}
