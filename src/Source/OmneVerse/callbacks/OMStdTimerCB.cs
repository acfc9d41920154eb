/*
 * Timer callback that registers as TIMER_CALLBACK type and does nothing unless a subclass
 * overrides OMcall.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class OMStdTimerCB : OMStdCB, OMTimerCallback
    {
        public OMStdTimerCB() : base()
        {
            OMsetType(OMCallback_Fields.TIMER_CALLBACK);
        }

        public virtual void OMcall(string sDeviceName,
                                   Object oContext)
        {
        }
    }
}
