/*
 * Base for callbacks, holding the OMNEVerse controller, a page encoder and a type code that
 * subclasses set in their constructors. OMsetController rejects null with error 11.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    public class OMStdCB : OMPrimal
    {
        protected internal OMNEVerse PRO_oVerse;
        protected internal OMPageEnc PRO_oPageEnc;
        protected internal int PRO_iType;

        public OMStdCB()
        {
        }

        public virtual void OMsetType(int iType)
        {
            PRO_iType = iType;
        }

        public virtual int OMgetType()
        {
            return PRO_iType;
        }

        public virtual void OMsetPageEnc(OMPageEnc oEnc)
        {
            PRO_oPageEnc = oEnc;
        }

        public virtual OMPageEnc OMgetPageEnc()
        {
            return PRO_oPageEnc;
        }

        public virtual void OMsetController(OMNEVerse oVerse)
        {
            if (oVerse == null)
            {
                throw OMErrors.OMcreate(11,
                                        this, "OMsetController");
            }

            PRO_oVerse = oVerse;
        }
    }
}
