using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class OMStdTimerCB : OMStdCB, OMTimerCallback
    {
        public OMStdTimerCB() : base()
        {
            OMsetType(2);
        }

        public virtual void OMcall(string sDeviceName,
                                   Object oContext)
        {
        }
    }
}
