/*
 * Sends a fixed four-byte message to the named device, pausing before and after the send and
 * printing entry and exit lines to the console.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class finish_open_fail_callback : OMStdOpenCloseCB 
    {
        public finish_open_fail_callback() : base() {}

        public override void OMcall(string sDeviceName, object oContext)
        {
            OMByteBuffer oBuf;
            // Each char is cast to a byte to build the payload.
            byte[] buf = new byte[4] {(byte) 'X', (byte) 'X', (byte) '0', (byte) '0'};
            oBuf = new OMByteBuffer(buf);

            // just send XX00
            Console.WriteLine( sDeviceName + " entering finish open" );
            OMMisc.OMpause( 1000 );
            PRO_oVerse.OMsendMessage( sDeviceName, new OMMessage( oBuf ));
            OMMisc.OMpause( 1000 );
            Console.WriteLine( sDeviceName + " exiting finish open" );
        }
    }
}
