/*
 * Adds HTTP tunnel framing to OMServerStream. Before each incoming message, an HTTP request header
 * is read one byte at a time until OMHttp recognises its end, and then the base framing reads the
 * message itself. Outgoing messages carry the HTTP response header only on the first write, and
 * later writes have an empty prefix. initServerStream sets up the header array, accumulation
 * buffer, OMHttp parser and first-write flag, then calls the base initialisation.
 */
using System;

namespace com.prideren.omne.om
{
  /// <summary>
  /// Subclasses OMServerStream in order to provide the wrapMessage and
  /// unwrapMessage logic specific to an HTTP tunnel
  /// </summary>
  [Obsolete("These Coping3 NM protocol classes are Obsolete, please consider moving to the Coping4 NM protocol classes")]
  public class OMTnlServerStream : OMServerStream
  {

    /// <summary>
    /// Limits the header scan in unwrapMessage. Its loop runs from 1 to length minus 1, so it reads
    /// at most 4095 bytes before rejecting the request.
    /// </summary>
    protected internal const int HTTP_TUNNEL_HEADER_MAX_LEN = 4096;

    protected internal const int HTTP_TYPE_SERVER = 1;
    protected internal const int HTTP_TYPE_CLIENT = 2;
	
    protected internal OMByteBuffer PRO_oBuffer;
    internal OMHttp PRO_oHttpHdr;
    protected internal byte[] PRO_ayHttpTnlHeader;

    // Used to hang onto the response header
    // until the first message is written
    protected internal bool PRO_bFirst;

    public OMTnlServerStream(System.Net.Sockets.Socket oSock, string sName)
		 : base(oSock, sName)
		
    {
    }

      
    public OMTnlServerStream(System.Net.Sockets.Socket oSock, String[] asAuthNames, String sName, int iAuthFlag)
		 : base(oSock, asAuthNames, sName, iAuthFlag)
    {
    }

    protected internal override OMByteBuffer wrapMessage(OMMessage oMsg)
    {
      OMByteBuffer oWrappedMessage = null;
      OMByteBuffer oUnWrappedMessage = null;
      String sHeader = null;
      // The response header goes out once, ahead of the first message. Clearing PRO_bFirst means
      // later messages use only the base framing.
      if (PRO_bFirst)
      {
	sHeader = PRO_oHttpHdr.OMgetRpHdr();
	PRO_bFirst = false;
      }
      else
      {
	sHeader = "";
      }
            
      oUnWrappedMessage = base.wrapMessage(oMsg);
      oWrappedMessage = new OMByteBuffer();
      oWrappedMessage.OMappend(sHeader);
      oWrappedMessage.OMappend(oUnWrappedMessage);
      return oWrappedMessage;

    }

    protected internal override OMByteBuffer unwrapMessage()
    {
      bool bEndFound = false;

      // Resetting the buffer drops text from the previous request, so OMcheckRq sees only the
      // current header.
      PRO_oBuffer.OMreset();

      for (int i = 1; i < PRO_ayHeader.Length; i++)
      {
	// A failed read ends the scan with null rather than an error.
	if (!OMreadBuffered(PRO_ayHeader, 1))
	{
	  return null;
	}
            	
	/* Check for end of request */
	PRO_oBuffer.OMappend(PRO_ayHeader,1);
	
	// The whole accumulated text is rechecked after every byte until the end of the request is
	// recognised.
	if ( PRO_oHttpHdr.OMcheckRq(PRO_oBuffer.OMgetDataString()) )
	{
	  bEndFound = true;
	  break;
	}
      }

      if (!bEndFound)
      {
	/* request line was too long */
	throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA,
                                this, 
                                "unwrapMessage");
      }
      else
      {
	return base.unwrapMessage();
      }
    }

    protected internal override void initServerStream(System.Net.Sockets.Socket oSock,
						String[] asAuthNames, 
						String sName, 
						int iAuthFlag)
    {
      //create larger buffer for http header parsing
      PRO_ayHeader = new byte[HTTP_TUNNEL_HEADER_MAX_LEN];
      // The header array and buffer share one length, which sets the scan limit used by
      // unwrapMessage.
      PRO_oBuffer = new OMByteBuffer(HTTP_TUNNEL_HEADER_MAX_LEN);
      PRO_bFirst = true;
      PRO_oHttpHdr =  new OMHttp();
      base.initServerStream(oSock, asAuthNames, sName, iAuthFlag);
    }
    
  }
}
