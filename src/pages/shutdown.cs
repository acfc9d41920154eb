/*
 * Answers a shutdown request by appending two records to the reply: a farewell text, and a record
 * whose field 32767 holds "shutdown" plus a response-code field without data. The reply is sent to
 * the requesting device, and only then is the verse stopped, on a new thread after OMpause(1000).
 */
using System;
using System.Threading;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    /// <summary> This file implements the shutdown callback used to stop the process.</summary>
    public class shutdown : OMPage
    {


        public shutdown() : base()
        {
        }
        public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM,
                OMMessage oWriteMsg, System.String sLang)
        {
            OMNM oNM = new OMNM();

            oNM.OMaddData(OMFieldIds.MNM_TEXT, "So long, then....\n");
            oWriteMsg.OMappendMsg(oNM.OMwriteMsg());

            /*
            *  Send a response to the executer
            */
            oNM = new OMNM();
            oNM.OMaddData(32767, "shutdown");
            oNM.OMaddField(OMFieldIds.MNM_RESPONSE_CODE);
            oWriteMsg.OMappendMsg(oNM.OMwriteMsg());
            // Any exception from sending is swallowed, so the shutdown goes ahead even when the
            // reply can't be delivered.
            try
            {
                oVerse.OMsendMessage(sDeviceName, oWriteMsg);
            }
            catch (System.Exception)
            {
            }
            // shut down from a separate thread after a short pause
            Atropos a = new Atropos(oVerse);
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // Snipper returns.
            Thread t = new Thread(new ThreadStart(a.Snipper));
            t.Start();
        }
    }

    /// <summary>
    /// Holds the verse so the thread entry point Snipper can reach it.
    /// </summary>
    class Atropos
    {
        private OMNEVerse PRI_oVerse;

        internal Atropos(OMNEVerse oVerse)
        {
            PRI_oVerse = oVerse;
        }
        public void Snipper()
        {
            // Only OMException from the pause or from OMshutdown is caught; any other exception
            // type escapes the thread.
            try
            {
                OMMisc.OMpause(1000);
                PRI_oVerse.OMshutdown();
            }
            catch (OMException)
            {
            }
        }
    }
}
