using System;

using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class silent_stream_callback : OMStdStreamCB 
    {
        public silent_stream_callback() : base() {}

        /// <summary>
        /// Consumes each message by walking its fields and discarding them; nothing is sent back.
        /// </summary>
        public override void OMcall(string sDeviceName, OMMessage oReadMsg, object oContext)
        {
            OMNM oNm = new OMNM(oReadMsg); // don't need a reset for the first field.
            Boolean bGotField = false;

            bGotField = oNm.OMfirst();

            while (bGotField == true) { // go through all the fields but don't do anything with them.
                bGotField = oNm.OMnext();
            }
        }
    }
}
