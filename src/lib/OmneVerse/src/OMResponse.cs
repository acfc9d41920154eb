using System.Collections;

namespace com.prideren.omne.om
{
/// <summary>
/// Response information
/// 
/// Client Status: Public
/// Server Status: Private
/// </summary>
    
public class OMResponse
{
    /// <summary>
    /// Code and description stay 0 and null until set by code that fills in the response.
    /// </summary>
    protected internal int PRO_iCode;
    protected internal string PRO_sCode;    
    /// <summary>
    /// Both times stay 0 until set; the request start time is fixed when the response is made.
    /// </summary>
    protected internal long PRO_lStartTime;
    protected internal long PRO_lEndTime;
    protected internal long PRO_lRqStartTime;
    protected internal IList PRO_oRpMsgs;
    protected internal OMNM PRO_oRpCodeMsg;
    protected internal string PRO_sSrvrName;
    protected internal string PRO_sSrvrRpNum;
    
    /// <summary>
    /// Only classes in this assembly or subclasses can create a response.
    /// </summary>
    protected internal OMResponse(System.String sSrvrName, System.String sSrvrRpNum,
                        long lRqStartTime)
    {
        PRO_iCode = 0;
        PRO_sCode = null;
        PRO_lStartTime = 0;
        PRO_lEndTime = 0;
        PRO_lRqStartTime = lRqStartTime;
        // Starts as an empty list, so OMgetRpMsgs never returns null.
        PRO_oRpMsgs = new ArrayList();
        PRO_oRpCodeMsg = null;
        PRO_sSrvrName = sSrvrName;
        PRO_sSrvrRpNum = sSrvrRpNum;
    }
    
    /// <summary>
    /// Get the response code.
    /// @return int    response code value
    /// </summary>
    public int OMgetRpCode()
    {
        return PRO_iCode;
    }
    
    /// <summary>
    /// Get response code description.
    /// @return String    response code description
    /// </summary>
    public System.String OMgetRpCodeDesc()
    {
        return PRO_sCode;
    }
    
    /// <summary>
    /// Get the start time.
    /// @return long
    /// </summary>
    public long OMgetStartTime()
    {
        return PRO_lStartTime;
    }
    
    /// <summary>
    /// Get the end time.
    /// @return long
    /// </summary>
    public long OMgetEndTime()
    {
        return PRO_lEndTime;
    }
    
    /// <summary>
    /// Get the list of response messages.
    /// </summary>
    public IList OMgetRpMsgs()
    {
        // Returns the live list, not a copy, so changes made by callers show up in this response.
        return PRO_oRpMsgs;
    }
    
    /// <summary>
    /// Get the response code message.
    ///
    /// @return OMNM  containing all the response code information
    /// </summary>
    public OMNM OMgetRpCodeMsg()
    {
        // Null until a response code message has been stored.
        return PRO_oRpCodeMsg;
    }

    /// <summary>
    /// Get service name.
    /// @return String
    /// </summary>
    public System.String OMgetSrvrName()
    {
        return PRO_sSrvrName;
    }

    /// <summary>
    /// Get service response number.
    /// @return String
    /// </summary>
    public System.String OMgetSrvrRpNum()
    {
        return PRO_sSrvrRpNum;
    }
}
}
