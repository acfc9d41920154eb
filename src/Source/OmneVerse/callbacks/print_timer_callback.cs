using System;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;

/**
 * An example of a time based callback.
 *
 * Callback simply prints a message.
*/
namespace com.prideren.omne.callbacks
{
    public class print_timer_callback : OMStdTimerCB
    {
        public print_timer_callback()
            : base()
        {
        }

        /// <summary>
        /// Prints the calling device name on each call; the context is not used.
        /// </summary>
        public override void OMcall(string sDeviceName, Object oContext)
        {
            Console.Out.WriteLine("Device " + sDeviceName + " calls...");
        }
    }
}
