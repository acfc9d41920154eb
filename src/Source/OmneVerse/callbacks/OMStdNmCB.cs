/*
 * Callback for read NMs that registers as NM_CALLBACK type and does nothing unless a subclass
 * overrides OMcall.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class OMStdNmCB : OMStdCB, OMNmCallback
    {
        public OMStdNmCB() : base()
        {
            OMsetType(OMCallback_Fields.NM_CALLBACK);
        }

        public virtual void OMcall(string sDeviceName,
                                   OMNM oReadNm, Object oContext)
        {
        }
    }
}
