/*
 * Logs each open or close callback: it builds one line from the device name and the current local
 * time in the "r" format, then writes that line to the console and to OMMisc.OMlog.
 */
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
    String sTime = currentTime.ToString("r");

    String sMsg = " open/close callback called for device " + 
      sDeviceName + " at " + sTime;
    Console.Out.WriteLine(sMsg);
    OMMisc.OMlog(sMsg);
  }
}
}
