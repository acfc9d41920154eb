using com.prideren.zenberix.om;

namespace com.prideren.zenberix.pages
{
    public class ok : OMPage 
    {
        public ok() : base() {}

        public override void OMrunPage(DorbeMex oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
        }
    }
}
