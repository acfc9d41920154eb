/*
 * A page that does nothing: it reads no parameters and leaves the reply message unchanged.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class ok : OMPage 
    {
        public ok() : base() {}

        public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
        }
    }
}
