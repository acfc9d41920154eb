/*
 * Adds three 64-bit counters (insertions, deletions and activations) to the base meters. Callers
 * bump each counter with its inc method and read it with its getter. OMreset zeroes all three and
 * then lets the base class reset its own meters.
 */
namespace com.prideren.omne.om {
    public class OMCallOutMeters : OMMeters {

        //////////

        private     long     PRI_lInsertions;

        private     long     PRI_lDeletions;

	    private     long     PRI_lActivations;

        //////////

        public OMCallOutMeters() : base() {

            // Initialise all the meters to zero.
            PRI_lInsertions = 0;
            PRI_lDeletions = 0;
            PRI_lActivations = 0;
        }

        //////////

        public virtual void OMincInsertions() {

            PRI_lInsertions++;
        }

        public virtual void OMincDeletions() {

            PRI_lDeletions++;
        }

        public virtual void OMincActivations() {

            PRI_lActivations++;
        }

        public virtual long OMgetInsertions() {

            return PRI_lInsertions;
        }

        public virtual long OMgetDeletions() {

            return PRI_lDeletions;
        }

        public virtual long OMgetActivations() {

            return PRI_lActivations;
        }

        public override void OMreset() {

            PRI_lInsertions = 0;
            PRI_lDeletions = 0;
            PRI_lActivations = 0;

            base.OMreset();
        }

        //////////
    }
} 
