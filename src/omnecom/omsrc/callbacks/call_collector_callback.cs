/*
 * Timer callback whose OMcall forces a full garbage collection and ignores its arguments.
 */
using System;

namespace com.prideren.omne.callbacks
{
    public class call_collector_callback : OMStdTimerCB
    {
        public call_collector_callback()
        {
        }

        public override void OMcall(String sDeviceName, Object oContext)
        {
            System.GC.Collect();
        }
    }
}
