/*
 * Holds per-stream counters: byte totals, logical and physical read and write counts, the largest
 * sizes seen in each direction, the last physical read and write times, and the local and peer
 * addresses. The inc and set methods are the only places in this class that change them. OMreset
 * zeroes the counts and largest sizes but keeps the last times and addresses, then lets OMMeters
 * reset its own fields. The copy constructor takes a snapshot of another meter, including the base
 * creation and reset times.
 */
using System;

namespace com.prideren.omne.om
{
	public class OMStreamMeters : OMMeters 
	{
		protected internal OMAddress PRO_oLocalAddress;
		protected internal OMAddress PRO_oPeerAddress;
        
        protected internal long PRO_lBytesRecv;
        protected internal long PRO_lBytesSent;
        protected internal long PRO_lLogicalReads;
        protected internal long PRO_lPhysicalReads;
        protected internal long PRO_lLogicalWrites;
        protected internal long PRO_lPhysicalWrites;
        
        protected internal long PRO_lLargestPhysicalRcvd;
        protected internal long PRO_lLargestLogicalRcvd;
        protected internal long PRO_lLargestPhysicalSent;
        protected internal long PRO_lLargestLogicalSent;
        /// <summary>
        /// Stored in milliseconds measured from the OMTags.CLR_FIME_TICKS offset rather than as
        /// DateTime ticks; the value stays 0 until the first physical read or write.
        /// </summary>
        protected internal long PRO_lLastReadTime;
        protected internal long PRO_lLastWriteTime;
		
        public OMStreamMeters()
        {
            PRO_lBytesRecv = 0;
            PRO_lBytesSent = 0;
            PRO_lLogicalReads = 0;
            PRO_lPhysicalReads = 0;
            PRO_lLogicalWrites = 0;
            PRO_lPhysicalWrites = 0;
            PRO_lLargestLogicalRcvd = 0;
            PRO_lLargestPhysicalRcvd = 0;
            PRO_lLargestLogicalSent = 0;
            PRO_lLargestPhysicalSent = 0;
		    PRO_lLastReadTime = 0;
		    PRO_lLastWriteTime = 0;
		    PRO_oLocalAddress = null;
		    PRO_oPeerAddress = null;
        }

        /// <summary>
        /// DateTime values are rebuilt from their Ticks, and each address is copied through the
        /// OMAddress constructor only when it is non-null; otherwise it stays null.
        /// </summary>
        public OMStreamMeters(OMStreamMeters oMeters)
        {
            PRO_lResetCount = oMeters.OMgetResetCount();
            PRO_lBytesRecv = oMeters.OMgetBytesRecv();
            PRO_lBytesSent = oMeters.OMgetBytesSent();
            PRO_lLogicalReads = oMeters.OMgetLogicalReads();
            PRO_lPhysicalReads = oMeters.OMgetPhysicalReads();
            PRO_lLogicalWrites = oMeters.OMgetLogicalWrites();
            PRO_lPhysicalWrites = oMeters.OMgetPhysicalWrites();
            PRO_lLargestLogicalRcvd = oMeters.OMgetLargestLogicalRcvd();
            PRO_lLargestPhysicalRcvd = oMeters.OMgetLargestPhysicalRcvd();
            PRO_lLargestLogicalSent = oMeters.OMgetLargestLogicalSent();
            PRO_lLargestPhysicalSent = oMeters.OMgetLargestPhysicalSent();
		    PRO_lLastReadTime = oMeters.OMgetLastReadTime();
		    PRO_lLastWriteTime = oMeters.OMgetLastWriteTime();
            PRO_oCreationTime = new DateTime(oMeters.OMgetCreationTime().Ticks);
            PRO_oResetTime = new DateTime(oMeters.OMgetResetTime().Ticks);

            if (oMeters.OMgetLocalAddress() != null)
                PRO_oLocalAddress = new OMAddress(oMeters.OMgetLocalAddress());
            
            if (oMeters.OMgetPeerAddress() != null)
		        PRO_oPeerAddress = new OMAddress(oMeters.OMgetPeerAddress());
		}

		public virtual void OMsetLocalAddress(OMAddress oAddr)
		{
		    PRO_oLocalAddress = oAddr;
		}
		
	    public virtual void OMsetPeerAddress(OMAddress oAddr)
	    {
			PRO_oPeerAddress = oAddr;
	    }
		
		public virtual OMAddress OMgetLocalAddress()
		{
			return PRO_oLocalAddress;
		}
		
		public virtual OMAddress OMgetPeerAddress()
		{
			return PRO_oPeerAddress;
		}

        public virtual long OMgetLargestLogicalRcvd()
        {
            return PRO_lLargestLogicalRcvd;
        }
		
		public virtual long OMgetLargestPhysicalRcvd()
		{
		    return PRO_lLargestPhysicalRcvd;
		}
		
		public virtual void OMsetLargestPhysicalRcvd(long lLen)
		{
		    PRO_lLargestPhysicalRcvd = lLen;
		}
		
		public virtual void OMsetLargestLogicalRcvd(long lLen)
		{
		    PRO_lLargestLogicalRcvd = lLen;
		}

        public virtual long OMgetLargestLogicalSent()
        {
            return PRO_lLargestLogicalSent;
        }
		
        public virtual long OMgetLargestPhysicalSent()
        {
            return PRO_lLargestPhysicalSent;
        }

        public virtual void OMsetLargestPhysicalSent(long lLen)
        {
            PRO_lLargestPhysicalSent = lLen;
        }

        public virtual void OMsetLargestLogicalSent(long lLen)
        {
            PRO_lLargestLogicalSent = lLen;
        }
		
        public virtual long OMgetBytesRecv()
        {
            return PRO_lBytesRecv;
        }

        public virtual void OMincBytesRecv(long lBytes)
        {
            PRO_lBytesRecv += lBytes;
        }

        public virtual long OMgetBytesSent()
        {
            return PRO_lBytesSent;
        }

        public virtual void OMincBytesSent(long lBytes)
        {
            PRO_lBytesSent += lBytes;
        }

        public virtual long OMgetLogicalReads()
        {
            return PRO_lLogicalReads;
        }

        public virtual long OMgetPhysicalReads()
        {
            return PRO_lPhysicalReads;
        }

        public virtual long OMgetLogicalWrites()
        {
            return PRO_lLogicalWrites;
        }

        public virtual long OMgetPhysicalWrites()
        {
            return PRO_lPhysicalWrites;
        }
		
        public virtual void OMincLogicalReads()
        {
            PRO_lLogicalReads++;
        }

        public virtual void OMincLogicalWrites()
        {
            PRO_lLogicalWrites++;
        }

        public virtual void OMincPhysicalReads()
        {
            PRO_lPhysicalReads++;
            // DateTime ticks are 100 ns each, so subtracting the offset and dividing by 10000
            // gives milliseconds; for example, 25,000,000 ticks past the offset becomes 2,500.
            PRO_lLastReadTime = (DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
        }

        public virtual void OMincPhysicalWrites()
        {
            PRO_lPhysicalWrites++;
            PRO_lLastWriteTime = (DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
        }

	    public virtual long OMgetLastReadTime()
	    {
	        return PRO_lLastReadTime;
	    }
	
	    public virtual long OMgetLastWriteTime()
	    {
	        return PRO_lLastWriteTime;
	    }
	
	    public virtual string OMgetFmtLastReadTime()
	    {
            // Reverses the stored conversion: multiply by 10000 and add the offset back. A stored
            // 0 gives a DateTime equal to the offset itself.
            DateTime d = new DateTime(PRO_lLastReadTime * 10000 + OMTags.CLR_FIME_TICKS);
		    return OMMisc.OMgetFmtTime(d, OMTags.TM_FORMAT_TIME);
	    }
	
	    public virtual string OMgetFmtLastReadDate()
	    {
            DateTime d = new DateTime(PRO_lLastReadTime * 10000 + OMTags.CLR_FIME_TICKS);
		    return OMMisc.OMgetFmtTime(d, OMTags.TM_FORMAT_DATE);
	    }
	
	    public virtual string OMgetFmtLastWriteTime()
	    {
	        DateTime d = new DateTime(PRO_lLastWriteTime * 10000 + OMTags.CLR_FIME_TICKS);
		    return OMMisc.OMgetFmtTime(d, OMTags.TM_FORMAT_TIME);
	    }
	
	    public virtual string OMgetFmtLastWriteDate()
	    {
	        DateTime d = new DateTime(PRO_lLastWriteTime * 10000 + OMTags.CLR_FIME_TICKS);
		    return OMMisc.OMgetFmtTime(d, OMTags.TM_FORMAT_DATE);
	    }

	    /// <summary>
	    /// The last read and write times and both addresses survive a reset.
	    /// </summary>
	    public override void OMreset() 
        {
            PRO_lBytesRecv = 0;
            PRO_lBytesSent = 0;
            PRO_lLogicalReads = 0;
            PRO_lPhysicalReads = 0;
            PRO_lLogicalWrites = 0;
            PRO_lPhysicalWrites = 0;
            PRO_lLargestLogicalRcvd = 0;
            PRO_lLargestPhysicalRcvd = 0;
            PRO_lLargestLogicalSent = 0;
            PRO_lLargestPhysicalSent = 0;
	    	base.OMreset();
	    }
	}
}
