namespace com.prideren.omne.om
{
	using System;

	/// <summary>
	/// The <B>OMRequest</B> class represents OmneVerse Requests.
	/// <P>
	/// </summary> */
	public class OMRequest:Observable
	{
        /// <summary>
        /// MAX_RP_COUNT equals the default that initRequest sets. OMdump shows a limit of 0 or a
        /// timeout of 0 as unlimited.
        /// </summary>
        public const Int32 MAX_RP_COUNT = 1;
        public const Int32 UNBOUNDED = 0;
        public const Int32 NO_RESPONSE_LIMIT = 0;
        
        /// <summary>
        /// Responses still receiving messages. A response moves to PRI_oFinRpList when its response
        /// code arrives.
        /// </summary>
        private System.Collections.IList PRI_oCurRpList;
        private System.Collections.IList PRI_oFinRpList;
        private Object PRI_oCbObj;
        private bool PRI_bDone;
        private bool PRI_bMatchRqs;
        private bool PRI_bStoreMsgs;
        private bool PRI_bDemuxRps;
        private String PRI_sRequest;
        /// <summary>
        /// Times are milliseconds since OMTags.CLR_FIME_TICKS.
        /// </summary>
        private Int64 PRI_lStartTime;
        private Int64 PRI_lTimeOut;
        private Int64 PRI_lTotalRpMsgs;
        private Int64 PRI_lTotalRps;
        /// <summary>
        /// PRI_sMark is appended to field 32760 of the request. PRI_iMark is the position at which
        /// OMconsume expects to find it in a response.
        /// </summary>
        private String PRI_sMark;
        private Int32 PRI_iMark;
        private Int32 PRI_iRpCount;
        private Int32 PRI_iMaxRpCount;
        private OMMessage PRI_oRqMsg;
        private Object PRI_oContext;
        /// <summary>
        /// Index in PRI_oCurRpList of the response last located by findResponse, or -1. OMconsume
        /// removes that entry when the response completes.
        /// </summary>
        private Int32 PRI_iRpItemIndex;
        private Int32 PRI_iSuspensions;
        private bool PRI_bSuspended;
        private bool PRI_bAutoResume;
        private bool PRI_bAutoResPassThru;
        private String PRI_sSuspKey;
        private String PRI_sSuspSrvr;
        
        /// <summary>
        ///  Create an OMRequest with a specified request key,
        ///  specifying no matching by tags, storing of messages,
        ///  demultiplexing by server name and response number,
        ///  and no associated context information.
        /// </summary>
        /// <param name="sRequest">the request key. This should be non-empty and conform to the syntax requirements of OmneVerse for restricted characters.
        /// </param>
        public OMRequest(String sRequest):this(sRequest, false, true, true, null)
		{
        }
        
        /// <summary> Create an OMRequest with a specified request key and a context object,
        /// specifying no matching by tags, storing of messages and
        /// demultiplexing by server name and response number.
        /// 
        /// </summary>
        /// <param name="sRequest">the request key. This should be non-empty and conform to the syntax requirements of OmneVerse for restricted characters.
        /// </param>
        /// <param name="oContext">user context associated with request.
        /// </param>
        public OMRequest(String sRequest, System.Object oContext):this(sRequest, false, true, true, oContext)
		{
        }
        
        /// <summary> Create an OMRequest with a specified request key,
        /// specifying matching by tags, storing messages,
        /// demultiplexing by differing server name and response number,
        /// and no associated context information.
        /// </summary>
        /// <param name="sRequest">the request key. This should be non-empty and conform to the syntax requirements of OmneVerse for restricted characters.
        /// </param>
        /// <param name="bMatchRqs">option to match by tags.
        /// </param>
        public OMRequest(String sRequest, bool bMatchRqs):this(sRequest, bMatchRqs, true, true, null)
		{
        }
        
        /// <summary>
        /// Create an OMRequest with a specified request key and options.
        /// </summary>
        /// <param name="sRequest">the request key. This should be non-empty and
        /// conform to the syntax requirements of OmneVerse for restricted
        /// characters.</param>
        /// <param name="bMatchRqs">option to perform matching by tags.</param>
        /// <param name="bStoreMsgs">option to store the messages associated with a
        /// request.</param>
        /// <param name="bDemuxRps">option to demultiplex by server name and response
        /// number.</param>
        /// <param name="oContext">user context associated with request.</param>
        public OMRequest(System.String sRequest, bool bMatchRqs, bool bStoreMsgs, bool bDemuxRps, System.Object oContext)
		{
            // Error 11 covers both null and empty keys.
            if (sRequest == null || sRequest.Length == 0)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            initRequest(sRequest, bMatchRqs, bStoreMsgs, bDemuxRps, null, null, oContext);
        }
        
        /// <summary>
        /// Create an OMRequest with a specific network message.
        /// </summary>
        /// <param name="oRqNM">NM request to send.</param>
        public OMRequest(OMNM oRqNM):this(oRqNM, false, true, true, null)
		{
        }
        
        /// <summary>
        /// Create an OMRequest with a specified request key and a network message
        /// to match.
        /// </summary>
        /// <param name="oRqNM">NM request to send.</param>
        /// <param name="oContext">user context associated with request.</param>
        public OMRequest(OMNM oRqNM, System.Object oContext):this(oRqNM, false, true, true, oContext)
		{
        }
        
        /// <summary>
        /// Create an OMRequest with a specific network message and tag matching
        /// option.
        /// </summary>
        /// <param name="oRqNM">NM request to send.</param>
        /// <param name="bMatchRqs">option to perform matching by tags.</param>
        public OMRequest(OMNM oRqNM, bool bMatchRqs):this(oRqNM, bMatchRqs, true, true, null)
		{
        }
        
        /// <summary>
        /// Create an OMRequest with a specific message and options.
        /// </summary>
        /// <param name="oMsg">message request to send.</param>
        /// <param name="bMatchRqs">option to perform matching by tags.</param>
        /// <param name="bStoreMsgs">option to store the messages associated with a
        /// request.</param>
        /// <param name="bDemuxRps">option to demultiplex by server name and response
        /// number.</param>
        /// <param name="oContext">user context associated with request.
        /// </param>
        public OMRequest(OMMessage oMsg, bool bMatchRqs, bool bStoreMsgs, bool bDemuxRps, System.Object oContext):this(new OMNM(oMsg), bMatchRqs, bStoreMsgs, bDemuxRps, oContext)
		{
        }
        
        /// <summary>
        /// Create an OMRequest with a specific network message and options.
        /// </summary>
        /// <param name="oRqNM">NM request to send.</param>
        /// <param name="bMatchRqs">option to perform matching by tags.</param>
        /// <param name="bStoreMsgs">option to store the messages associated with a
        /// request.</param>
        /// <param name="bDemuxRps">option to demultiplex by server name and response
        /// number.</param>
        /// <param name="oContext">user context associated with request.</param>
        public OMRequest(OMNM oRqNM, bool bMatchRqs, bool bStoreMsgs, bool bDemuxRps, System.Object oContext)
		{
            if (oRqNM == null)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            // Error 7 applies when field 0 is absent. The request key is the first value of field
            // 0.
            if (oRqNM.OMgetFieldCount(0) == 0)
            {
                throw OMErrors.OMcreate(7, this, "OMRequest");
            }
            System.String sRequest = oRqNM.OMgetDataString(0, 0);
            // initRequest works on oRqNM itself, so the caller's object also gains the mark and
            // demux field.
            initRequest(sRequest, bMatchRqs, bStoreMsgs, bDemuxRps, oRqNM, null, oContext);
        }
        
        /// <summary>
        /// Create an OMRequest with a specific network message and options.
        /// </summary>
        /// <param name="oRqNM">NM request to send.</param>
        /// <param name="bMatchRqs">option to perform matching by tags.</param>
        /// <param name="bStoreMsgs">option to store the messages associated with a
        /// request.</param>
        /// <param name="bDemuxRps">option to demultiplex by server name and response
        /// number.</param>
        /// <param name="sId">unique ID of request (if needed for key-match management).</param>
        /// <param name="oContext">user context associated with request.</param>
        public OMRequest(OMNM oRqNM, bool bMatchRqs, bool bStoreMsgs, bool bDemuxRps, System.String sId, 
                         System.Object oContext)
		{
            if (oRqNM == null)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            if (oRqNM.OMgetFieldCount(0) == 0)
            {
                throw OMErrors.OMcreate(7, this, "OMRequest");
            }
            System.String sRequest = oRqNM.OMgetDataString(0, 0);
            initRequest(sRequest, bMatchRqs, bStoreMsgs, bDemuxRps, oRqNM, sId, oContext);
        }
        
        /// <summary>
        /// Get the request key for this OMRequest.
        /// </summary>
        public virtual System.String OMgetRequest()
		{
            return PRI_sRequest;
        }
        
        /// <summary>
        /// Determines whether this request has finished.
        /// </summary>
        /// <returns>
        /// <P>
        /// <B>true</B> if this request has finished (a Response Code handled by
        /// OmneVerse has been detected as present), <B>false</B> otherwise.
        /// </returns>
        public virtual bool OMisDone()
		{
            return PRI_bDone;
        }
        
        /// <summary>
        /// Determines whether this request has suspended.
        /// </summary>
        /// <returns>
        /// <P>
        /// <B>true</B> if this request has suspended (a suspension handled by
        /// OmneVerse has been detected as present), <B>false</B> otherwise.
        /// </returns>
        public virtual bool OMisSuspended()
		{
            return PRI_bSuspended;
        }
        
        /// <summary>
        /// Set callback object for this OMRequest.
        /// </summary>
        public virtual void OMsetCbObj(System.Object oCb)
		{
            PRI_oCbObj = oCb;
        }
        
        /// <summary>
        /// Get callback object for this OMRequest.
        /// </summary>
        public virtual System.Object OMgetCbObj()
		{
            return PRI_oCbObj;
        }
        
        /// <summary>
        /// See if auto-resume is enabled.
        /// </summary>
        public virtual bool OMisAutoResuming()
		{
            return PRI_bAutoResume;
        }
        
        /// <summary>
        /// Set auto-resume.
        /// </summary>
        public virtual void OMsetAutoResume(bool bAutoResume)
		{
            PRI_bAutoResume = bAutoResume;
        }
        
        /// <summary>
        /// Set auto-resume pass-thru.
        /// </summary>
        public virtual void OMsetAutoResPassThru(bool bPassThru)
		{
            PRI_bAutoResPassThru = bPassThru;
        }
        
        /// <summary>
        /// See if auto-resume pass-thru is enabled.
        /// </summary>
        public virtual bool OMpassThruAutoRes()
		{
            return PRI_bAutoResPassThru;
        }
        
        /// <summary>
        /// Get timeout value for this OMRequest.
        /// </summary>
        public virtual long OMgetTimeOut()
		{
            return PRI_lTimeOut;
        }
        
        /// <summary>
        /// Get current number of responses to this OMRequest.
        /// </summary>
        public virtual int OMgetRpCount()
		{
            return PRI_iRpCount;
        }
        
        /// <summary>
        /// Get response time in seconds for this OMRequest.
        /// </summary>
        public virtual double OMgetRpTime(int iRpNum)
		{
            if (PRI_oFinRpList.Count < (iRpNum + 1))
            {
                return - 1.0;
            }
            OMResponse oRp = (OMResponse) PRI_oFinRpList[iRpNum];
            // Seconds from request start to the first message of that response. Example: start
            // 1000 ms and first message 3500 ms give 2.5.
            return (oRp.PRO_lStartTime - oRp.PRO_lRqStartTime) / 1000.0;
        }
        
        /// <summary>
        /// Get total response count for this OMRequest.
        /// </summary>
        public virtual long OMgetTotalRpCount()
		{
            return PRI_lTotalRps;
        }
        
        /// <summary>
        /// Get total response message count for this OMRequest.
        /// </summary>
        public virtual long OMgetTotalMsgCount()
		{
            return PRI_lTotalRpMsgs;
        }
        
        /// <summary>
        /// Get user context object for this OMRequest.
        /// </summary>
        public virtual Object OMgetContext()
		{
            return PRI_oContext;
        }
        
        /// <summary>
        /// Get maximum response count for this OMRequest.
        /// </summary>
        public virtual int OMgetMaxRpCount()
		{
            return PRI_iMaxRpCount;
        }
        
        /// <summary>
        /// Get network message associated with the request.
        /// </summary>
        public virtual OMNM OMgetRqNM()
		{
            // A new OMNM is built on each call, so edits to it reach the request only through
            // OMsetRqNM.
            return new OMNM(PRI_oRqMsg);
        }
        
        /// <summary>
        /// Get message associated with the request (can be null).
        /// </summary>
        public virtual OMMessage OMgetRqMsg()
		{
            return PRI_oRqMsg;
        }
        
        /// <summary>
        /// Set network message associated with the request (can not be null).
        /// </summary>
        public virtual void OMsetRqNM(OMNM oNm)
		{
            if (oNm == null)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            // The mark and the demux field are appended to oNm itself, so the caller's object
            // changes. PRI_iMark is not recomputed here, so responses are still read for the mark
            // at the original position.
            if (PRI_bMatchRqs)
            {
                oNm.OMaddData(32760, PRI_sMark);
            }
            if (PRI_bDemuxRps)
            {
                oNm.OMaddField(32747);
            }
            PRI_oRqMsg = oNm.OMwriteMsg();
            setChanged();
        }
        
        /// <summary>
        /// Update network message associated with the request (can not be null).
        /// </summary>
        public virtual void OMupdateRqNM(OMField[] aoFlds)
		{
            if (aoFlds == null)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            // The mark and demux field come from the stored message and are not added again.
            OMNM oRqNM = new OMNM(PRI_oRqMsg);
            for (int iII = 0; iII < aoFlds.Length; iII++)
            {
                oRqNM.OMaddData(aoFlds[iII]);
            }
            PRI_oRqMsg = oRqNM.OMwriteMsg();
            setChanged();
        }
        
        /// <summary>
        /// Create request network message for the request.
        /// </summary>
        public virtual OMNM OMcreateRqNM(OMField[] aoFlds)
		{
            // The result is not stored in this request. The request key is appended last, after
            // the mark and demux field.
            OMNM oRqNm = new OMNM();
            if (aoFlds == null)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            for (int iII = 0; iII < aoFlds.Length; iII++)
            {
                oRqNm.OMaddData(aoFlds[iII]);
            }
            if (PRI_bMatchRqs)
            {
                oRqNm.OMaddData(32760, PRI_sMark);
            }
            if (PRI_bDemuxRps)
            {
                oRqNm.OMaddField(32747);
            }
            oRqNm.OMaddData(0, PRI_sRequest);
            return oRqNm;
        }
        
        /// <summary>
        /// Delete fields from network message associated with the request (can not be null).
        /// </summary>
        public virtual void OMdeleteFromRqNM(OMField[] aoFlds)
		{
            if (aoFlds == null)
            {
                throw OMErrors.OMcreate(11, this, "OMRequest");
            }
            OMNM oRqNM = new OMNM(PRI_oRqMsg);
            for (int iII = 0; iII < aoFlds.Length; iII++)
            {
                oRqNM.OMdeleteData(aoFlds[iII]);
            }
            PRI_oRqMsg = oRqNM.OMwriteMsg();
            setChanged();
        }
        
        /// <summary>
        /// Determines whether this message is suspendable.
        /// </summary>
        /// <returns>
        /// <P>
        /// <B>true</B> if this is a suspendable message, <B>false</B> otherwise.
        /// </returns>
        public static bool OMhasResumeRq(OMNM oNm)
		{
            System.Int32 iRqKey = 32758;
            System.Int32 iFldCount = oNm.OMgetFieldCount(iRqKey);
            // Both a server and a key are required, so a single value in field 32758 counts as not
            // resumable.
            if (iFldCount > 1)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Returns the abort request for a NM request or null if not abortable.
        /// </summary>
        public static OMNM OMgetAbortRq(OMNM oNm)
		{
            System.Int32 iRqKey = 32758;
            System.Int32 iFldCount = oNm.OMgetFieldCount(iRqKey);
            OMNM oRetNm = null;
            // Value 0 is the server, which addresses the abort request. Value 1 is its request
            // key.
            if (iFldCount > 1)
            {
                System.String sServer = oNm.OMgetDataString(iRqKey, 0);
                System.String sKey = oNm.OMgetDataString(iRqKey, 1);
                oRetNm = new OMNM();
                oRetNm.OMaddData(0, sServer);
                oRetNm.OMaddData(OMFieldIds.MNM_REQUEST_KEY, sKey);
                oRetNm.OMaddData(OMFieldIds.MNM_GENERIC_PARAMETER, "abort");
            }
            return oRetNm;
        }
        
        /// <summary>
        /// Get auto-resume request.
        /// </summary>
        public OMNM OMgetResumeRq()
		{
            // Both values come from the latest suspension seen by OMconsume. The resume request is
            // the abort request without the "abort" parameter.
            if (PRI_sSuspSrvr == null || PRI_sSuspKey == null)
            {
                return null;
            }
            OMNM oResNm = new OMNM();
            oResNm.OMaddData(0, PRI_sSuspSrvr);
            oResNm.OMaddData(OMFieldIds.MNM_REQUEST_KEY, PRI_sSuspKey);
            return oResNm;
        }
        
        /// <summary>
        /// Get default "abort suspend" request.
        /// </summary>
        public OMNM OMgetAbortRq()
		{
            if (PRI_sSuspSrvr == null || PRI_sSuspKey == null)
            {
                return null;
            }
            OMNM oResNm = new OMNM();
            oResNm.OMaddData(0, PRI_sSuspSrvr);
            oResNm.OMaddData(OMFieldIds.MNM_REQUEST_KEY, PRI_sSuspKey);
            oResNm.OMaddData(OMFieldIds.MNM_GENERIC_PARAMETER, "abort");
            return oResNm;
        }
        
        /// <summary>
        /// Set maximum response count for this OMRequest.
        /// </summary>
        public virtual void OMsetMaxRpCount(int iMaxRpCount)
		{
            // Zero is allowed; OMdump shows it as unlimited.
            if (iMaxRpCount < 0)
            {
                throw OMErrors.OMcreate(6, this, "OMsetMaxRpCount");
            }
            PRI_iMaxRpCount = iMaxRpCount;
        }
        
        /// <summary>
        /// Set timeout for this OMRequest.
        /// </summary>
        /// <param name="lTimeOut">timeout in milliseconds (0 for none).
        /// </param>
        public virtual void OMsetTimeOut(long lTimeOut)
		{
            if (lTimeOut < 0)
            {
                throw OMErrors.OMcreate(6, this, "OMsetTimeOut");
            }
            PRI_lTimeOut = lTimeOut;
        }
        
        /// <summary>
        /// Start time clock to now.
        /// </summary>
        public virtual void OMstartClock()
		{
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds. Example: 25,000,000 ticks
            // past the epoch gives 2500. Only responses created afterwards take this start time.
            PRI_lStartTime = (System.DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
        }
        
        /// <summary>
        /// Get tag ID for this OMRequest.
        /// </summary>
        public System.String OMgetId()
		{
            return PRI_sMark;
        }
        
        /// <summary>
        /// Get suspend key for this OMRequest.
        /// </summary>
        public System.String OMgetSuspKey()
		{
            return PRI_sSuspKey;
        }
        
        /// <summary>
        /// Determine if request matchesby tags.
        /// </summary>
        public bool OMmatchingRqs()
		{
            return PRI_bMatchRqs;
        }
        
        /// <summary>
        /// Determine if request stores response messages.
        /// </summary>
        public bool OMstoringRpMsgs()
		{
            return PRI_bStoreMsgs;
        }
        
        /// <summary>
        /// Determine if request demultiplexes by Server Name and Response
        /// Number.
        /// </summary>
        public bool OMDemuxingRps()
		{
            return PRI_bDemuxRps;
        }
        
        /// <summary>
        /// Consume a response.
        /// </summary>
        public bool OMconsume(OMNM oRpNM)
		{
            lock (this)
            {
                if (oRpNM == null)
                {
                    throw OMErrors.OMcreate(11, this, "OMconsume");
                }
                
                // A message without a response key in field 32767 is not a response. It is refused
                // without changing any state.
                System.String sRpKey = oRpNM.OMgetDataString(32767, 0);
                if (sRpKey == null)
                {
                    return false;
                }
                
                if (PRI_bMatchRqs)
                {
                    // Compares the value at PRI_iMark, the position this request's mark took in
                    // its own message. A response without it is ignored.
                    System.String sMark = oRpNM.OMgetDataString(32760, PRI_iMark);
                    if (sMark == null || sMark.CompareTo(PRI_sMark) != 0)
                    {
                        return false;
                    }
                }
                
                System.String sSrvrName;
                System.String sSrvrRpNum;
                // Both server name and response number are needed to demultiplex. Otherwise every
                // message falls into a single response keyed by two empty strings.
                if (oRpNM.OMgetFieldCount(32747) >= 2)
                {
                    sSrvrName = oRpNM.OMgetDataString(32747, 0);
                    sSrvrRpNum = oRpNM.OMgetDataString(32747, 1);
                    
                    if (sSrvrName == null)
                    {
                        return false;
                    }
                    if (sSrvrRpNum == null)
                    {
                        sSrvrRpNum = "";
                    }
                }
                else
                {
                    sSrvrName = "";
                    sSrvrRpNum = "";
                }
                
                // findResponse sets PRI_iRpItemIndex, which the completion branch passes to
                // RemoveAt. Nothing may change PRI_oCurRpList between the two.
                OMResponse oRp = findResponse(sSrvrName, sSrvrRpNum);
                
                System.Int32 iCodeCount = oRpNM.OMgetFieldCount(OMFieldIds.MNM_RESPONSE_CODE);
                // Cleared on every accepted message, so it reflects only the latest one.
                PRI_bSuspended = false;
                
                if (iCodeCount > 0)
                {
                    System.String sCode = oRpNM.OMgetDataString(OMFieldIds.MNM_RESPONSE_CODE, 0);
                    // With two values, the first must parse as an integer; Convert.ToInt32 throws
                    // FormatException otherwise. With one value, the response counts as code 0,
                    // and that value is ignored.
                    if (iCodeCount > 1)
                    {
                        oRp.PRO_iCode = System.Convert.ToInt32(sCode);
                        oRp.PRO_sCode = oRpNM.OMgetDataString(OMFieldIds.MNM_RESPONSE_CODE, 1);
                    }
                    else
                    {
                        oRp.PRO_iCode = 0;
                        oRp.PRO_sCode = OMErrors.OMgetErrorDesc(0);
                    }
                    // If a response code arrives with no earlier message, the start time equals
                    // the end time.
                    oRp.PRO_lEndTime = (System.DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
                    if (oRp.PRO_lStartTime == 0)
                    {
                        oRp.PRO_lStartTime = oRp.PRO_lEndTime;
                    }
                    if (PRI_bStoreMsgs)
                    {
                        oRp.PRO_oRpCodeMsg = oRpNM.OMcopy();
                    }
                    // A later data message for another response sets this back to false.
                    // PRI_iRpCount is cleared by OMreset, while PRI_lTotalRps keeps counting. The
                    // code message is kept apart from PRO_oRpMsgs and is not counted in
                    // PRI_lTotalRpMsgs.
                    PRI_bDone = true;
                    PRI_iRpCount++;
                    PRI_lTotalRps++;
                    PRI_oFinRpList.Add(oRp);
                    PRI_oCurRpList.RemoveAt(PRI_iRpItemIndex);
                    setChanged();
                }
                else
                {
                    System.Int32 iFldCount;
                    System.Int32 iSuspFldInd = 32758;
                    iFldCount = oRpNM.OMgetFieldCount(iSuspFldInd);
                    if (iFldCount > 0)
                    {
                        // Cleared first so that a suspension carrying only a server leaves no key
                        // from an earlier one.
                        PRI_sSuspKey = null;
                        PRI_sSuspSrvr = null;
                        PRI_bSuspended = true;
                        PRI_iSuspensions++;
                        if (iFldCount > 0)
                        {
                            PRI_sSuspSrvr = oRpNM.OMgetDataString(iSuspFldInd, 0);
                        }
                        if (iFldCount > 1)
                        {
                            PRI_sSuspKey = oRpNM.OMgetDataString(iSuspFldInd, 1);
                        }
                        if (PRI_bStoreMsgs)
                        {
                            oRp.PRO_oRpMsgs.Add(oRpNM.OMcopy());
                        }
                        // Returns early, so a suspension neither counts as a response message nor
                        // sets the start time nor changes PRI_bDone. Any response it created stays
                        // in the current list.
                        return true;
                    }
                    
                    // The first data message of a response sets its start time.
                    PRI_bDone = false;
                    if (oRp.PRO_lStartTime == 0)
                    {
                        oRp.PRO_lStartTime = (System.DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
                    }
                    if (PRI_bStoreMsgs)
                    {
                        oRp.PRO_oRpMsgs.Add(oRpNM.OMcopy());
                    }
                    PRI_lTotalRpMsgs++;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Get response stored at specified index.
        /// </summary>
        public OMResponse OMgetRp(int iRpIndex)
		{
            // Indexes finished responses in completion order. An index past the end throws
            // ArgumentOutOfRangeException from the list.
            if (iRpIndex < 0)
            {
                throw OMErrors.OMcreate(6, this, "OMgetRp");
            }
            OMResponse oRp;
            lock (this)
            {
                oRp = (OMResponse) PRI_oFinRpList[iRpIndex];
            }
            return oRp;
        }
        
        /// <summary>
        /// Overrides base class definition to describe OmneVerse request
        /// representation.
        /// </summary>
        public override System.String ToString()
		{
            System.Text.StringBuilder sBuf = new System.Text.StringBuilder();
            sBuf.Append("<OMRequest '");
            sBuf.Append(PRI_sRequest);
            sBuf.Append("'").Append(PRI_lTotalRps).Append(",").Append(PRI_lTotalRpMsgs);
            sBuf.Append(" (" + GetHashCode() + ")>");
            return sBuf.ToString();
        }
        
        /// <summary>
        /// Dump contents for debugging.
        /// </summary>
        public virtual void  OMdump(bool bDumpMsgs)
		{
            System.Text.StringBuilder sBuf = new System.Text.StringBuilder();
            OMdump(bDumpMsgs, sBuf);
            System.Console.Out.WriteLine(sBuf.ToString());
        }
        
        /// <summary>
        /// Dump contents into buffer for debugging.
        /// </summary>
        public void  OMdump(bool bDumpMsgs, System.Text.StringBuilder oBuf)
		{
            OMResponse oRp;
            System.Collections.IList oMsgs;
            OMNM oTmpNm;
            double dTmp;
            System.String sTmp;
            System.Int32 iMsgCount;
            System.Int32 iMsgX;
            System.Int32 iRpX;
            System.Int32 iRpCount;
            
            lock (this)
            {
                oBuf.Append("<OMRequest> (" + GetHashCode() + ")\n");
                oBuf.Append("                Request : " + PRI_sRequest + "\n");
                oBuf.Append("              Responses : " + PRI_iRpCount + "\n");
                oBuf.Append("        Total Responses : " + PRI_lTotalRps + "\n");
                oBuf.Append("Total Response Messages : " + PRI_lTotalRpMsgs + "\n");
                if (PRI_iMaxRpCount == 0)
                {
                    oBuf.Append("          Max responses : unlimited\n");
                }
                else
                {
                    oBuf.Append("          Max responses : " + PRI_iMaxRpCount + "\n");
                }
                if (PRI_lTimeOut == 0)
                {
                    oBuf.Append("                Timeout : unlimited\n");
                }
                else
                {
                    oBuf.Append("                Timeout : " + (PRI_lTimeOut / 1000.0f) + " seconds\n");
                }
                oBuf.Append("        Store responses : " + PRI_bStoreMsgs + "\n");
                oBuf.Append("        Match responses : " + PRI_bMatchRqs + "\n");
                oBuf.Append("  Demultiplex responses : " + PRI_bDemuxRps + "\n");
                oBuf.Append("            Auto resume : " + PRI_bAutoResume + "\n");
                oBuf.Append("  Auto resume pass thru : " + PRI_bAutoResPassThru + "\n");
                oBuf.Append("              Suspended : " + PRI_bSuspended + "\n");
                oBuf.Append("            Suspend key : " + PRI_sSuspKey + "\n");
                oBuf.Append("         Suspend server : " + PRI_sSuspSrvr + "\n");
                oBuf.Append("            Suspensions : " + PRI_iSuspensions + "\n\n");
                
                // Times are shown in seconds relative to the request start time held by each
                // response.
                for (iRpX = 0, iRpCount = PRI_oFinRpList.Count; iRpX < iRpCount; iRpX++)
                {
                    oRp = (OMResponse) PRI_oFinRpList[iRpX];
                    oBuf.Append("      Response code # " + iRpX + " : " + oRp.PRO_iCode + " (" + oRp.PRO_sCode + ")\n");
                    oBuf.Append("     Server unique name : ");
                    if (oRp.PRO_sSrvrName != null)
                    {
                        oBuf.Append(oRp.PRO_sSrvrName);
                    }
                    oBuf.Append("\n");
                    oBuf.Append(" Server response number : ");
                    if (oRp.PRO_sSrvrRpNum != null)
                    {
                        oBuf.Append(oRp.PRO_sSrvrRpNum);
                    }
                    oBuf.Append("\n");
                    dTmp = (oRp.PRO_lStartTime - oRp.PRO_lRqStartTime) / 1000.0;
                    sTmp = OMMisc.OMfmtDbl(dTmp, 6);
                    oBuf.Append("    Response start time : " + sTmp + " seconds\n");
                    dTmp = (oRp.PRO_lEndTime - oRp.PRO_lRqStartTime) / 1000.0;
                    sTmp = OMMisc.OMfmtDbl(dTmp, 6);
                    oBuf.Append("      Response end time : " + sTmp + " seconds\n");
                    
                    if (PRI_bStoreMsgs)
                    {
                        oMsgs = oRp.PRO_oRpMsgs;
                        if (oMsgs == null)
                        {
                            iMsgCount = 0;
                        }
                        else
                        {
                            iMsgCount = oMsgs.Count;
                        }
                        oBuf.Append("          Message count : " + iMsgCount + "\n\n");
                        if (bDumpMsgs && iMsgCount > 0)
                        {
                            for (iMsgX = 0; iMsgX < oMsgs.Count; iMsgX++)
                            {
                                oTmpNm = (OMNM) oMsgs[iMsgX];
                                if (oTmpNm != null)
                                {
                                    oTmpNm.OMdump(oBuf);
                                    oBuf.Append("\n");
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Reset state of this OMRequest.
        /// </summary>
        public void  OMreset()
		{
            lock (this)
            {
                // Totals, mark, stored request message, suspension state, context and max count
                // are kept. Only per-run state and the timeout are reset, and the clock restarts.
                setChanged();
                PRI_oCurRpList.Clear();
                PRI_oFinRpList.Clear();
                PRI_bDone = false;
                PRI_lTimeOut = 0;
                PRI_iRpCount = 0;
                PRI_iRpItemIndex = - 1;
                PRI_lStartTime = (System.DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
            }
        }
        
        /// <summary>
        /// Find a matching response (if exists already) / not for this OMRequest.
        /// </summary>
        protected internal OMResponse findResponse(System.String sSrvrName, System.String sSrvrRpNum)
		{
            OMResponse oRp = null;
            bool bFound;
            System.Int32 iCurRpListSz;
            System.Int32 iRpX;
            
            bFound = false;
            // Linear search by server name and response number. The caller must hold the lock,
            // because both the list and PRI_iRpItemIndex change here.
            for (iRpX = 0, iCurRpListSz = PRI_oCurRpList.Count; iRpX < iCurRpListSz; iRpX++)
            {
                oRp = (OMResponse) PRI_oCurRpList[iRpX];
                if (oRp.PRO_sSrvrName.CompareTo(sSrvrName) == 0 && oRp.PRO_sSrvrRpNum.CompareTo(sSrvrRpNum) == 0)
                {
                    bFound = true;
                    PRI_iRpItemIndex = iRpX;
                    break;
                }
            }
            if (!bFound)
            {
                // The new response is stamped with the current request start time.
                oRp = new OMResponse(sSrvrName, sSrvrRpNum, PRI_lStartTime);
                PRI_oCurRpList.Add(oRp);
                PRI_iRpItemIndex = PRI_oCurRpList.Count - 1;
            }
            
            return oRp;
        }
        
        /// <summary>
        /// Initialize request.
        /// </summary>
        protected internal virtual void  initRequest(System.String sRequest, bool bMatchRqs, bool bStoreMsgs, bool bDemuxRps, OMNM oRqNM, System.String sId, System.Object oContext)
		{
            PRI_sRequest = sRequest;
            PRI_bMatchRqs = bMatchRqs;
            PRI_bStoreMsgs = bStoreMsgs;
            PRI_bDemuxRps = bDemuxRps;
            PRI_bDone = false;
            // Defaults are auto-resume on, at most 1 response and no timeout.
            PRI_bAutoResume = true;
            PRI_iRpCount = 0;
            PRI_iMaxRpCount = 1;
            PRI_oContext = oContext;
            PRI_lTimeOut = 0;
            PRI_lTotalRps = 0;
            PRI_lTotalRpMsgs = 0;
            PRI_iRpItemIndex = - 1;
            PRI_oCurRpList = new System.Collections.ArrayList();
            PRI_oFinRpList = new System.Collections.ArrayList();
            
            OMNM oNm;
            if (oRqNM == null)
            {
                oNm = new OMNM();
                oNm.OMaddData(0, sRequest);
            }
            else
            {
                oNm = oRqNM;
            }
            if (bMatchRqs)
            {
                // The count before appending is the number of marks the message already carried.
                // Example: a request already holding one mark gives PRI_iMark 1.
                PRI_iMark = oNm.OMgetFieldCount(32760);
                if (sId == null)
                {
                    // Hash codes are not guaranteed unique, so pass sId when marks must be
                    // distinct.
                    PRI_sMark = System.Convert.ToString(GetHashCode());
                }
                else
                {
                    PRI_sMark = sId;
                }
                oNm.OMaddData(32760, PRI_sMark);
            }
            else
            {
                PRI_sMark = null;
                PRI_iMark = 0;
            }
            if (bDemuxRps)
            {
                // Added with no value. Responses carry server name and response number in this
                // field.
                oNm.OMaddField(32747);
            }
            
            PRI_oRqMsg = oNm.OMwriteMsg();
            // Set last, so the clock starts once the request message is complete.
            PRI_lStartTime = (System.DateTime.Now.Ticks - OMTags.CLR_FIME_TICKS) / 10000;
            setChanged();
        }
    }
}
