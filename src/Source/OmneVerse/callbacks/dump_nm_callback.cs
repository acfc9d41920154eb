using System;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;

/**
 * An example that shows how to use callbacks. This is a callback that dumps
 * the NM to the console.
*/
namespace com.prideren.omne.callbacks
{
    public class dump_nm_callback : OMStdNmCB
    {
        public dump_nm_callback() : base()
        {
        }

        /// <summary>
        /// Dumps each received NM; the device name and context are not used.
        /// </summary>
        public override void OMcall(string sDeviceName, OMNM oReadNm, Object oCtx)
        {
            oReadNm.OMdump();
        }
    }
}
