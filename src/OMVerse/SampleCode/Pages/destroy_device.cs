using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    /// <summary>
    /// The request a peer sends on close (OMMisc.OMcreateDestroyRequest): closes and removes
    /// the server device it came in on; nothing is answered on the device that is gone.
    /// </summary>
    public class destroy_device : OMPage
    {
        public destroy_device()
        {
            OMsetHelp("\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
            oVerse.OMcloseServer(sCurDevice);
            oVerse.OMremoveServer(sCurDevice);
            oWriteMsg.OMsetType(OMMessage.OMSHUTOFF);
        }
    }
}
