using System;
using System.IO;
using System.Net;
using ComponentAce.Compression.Libs.zlib;

namespace com.prideren.omne.om 
{
	// The OMNeVersal stream type.
	public class OMStream : OMRawStream 
	{
		
	public const int NO_ENCODING				= 1;
	public const int DFL_ENCODING				= 2;
	public const int LOC_DFL_ENCODING		= 3;
	
	// this is the (up to) blocking timeout for the handshake.
	protected internal	const	long		DEF_OPEN_TIMEOUT														= 10000;
	protected internal	const	int		OS_HEADER_LEN																= 4;																	// header is 4 chars.
	
	protected internal	byte[]						PRO_ayHeader;																										// messages have a 4 byte header describing length.
	protected internal	byte[]						PRO_ayZipOutData;																								// data buffereds for various things.
	protected internal	byte[]						PRO_ayZipInData;
	
	protected internal	int							PRO_iEncoding;										// what encoding type we're in.
	
	protected internal	bool							PRO_bInitEnc					= false;													// have we initialized encoding structures?
	
	
	// these encoding classes are owned exclusively by the streams.
	protected internal	ZOutputStream			PRO_oZipInflate				= null;															// shared zip inflater for this stream.
	protected internal	ZOutputStream			PRO_oZipDeflate				= null;															// shared zip deflater for this stream.
	protected internal OMCompact				PRO_oLocInflate				= null;															// shared inflater for this stream.
	protected internal OMCompact				PRO_oLocDeflate				= null;															// shared deflater for this stream.
	
	protected internal OMNM					PRO_oLocNm					= null;															// shared namevalue structure for this stream.
	internal MemStream		PRO_oMemInflate				= null;															// shared byte in for zip inflater.
	internal MemStream		PRO_oMemDeflate				= null;															// shared byte out for zip deflater.

	protected internal bool							PRO_bTrace;																					// should we trace timing and socket state?
	
	//
	// operational constructors
	//
	public OMStream() : base() 
	{
		initOMStream(NO_ENCODING);
	}
	
	public OMStream(StreamReader oIn, int iEncoding) : base(oIn)
	{
		initOMStream(iEncoding);
	}
	
	public OMStream(StreamWriter oOut, int iEncoding) : base(oOut)
	{
		initOMStream(iEncoding);
	}
	
	public OMStream(StreamReader oIn, StreamWriter oOut, int iEncoding) : base(oIn, oOut)
	{
		initOMStream(iEncoding);
	}

	public virtual OMMessage OMgetMessage()
	{
		OMMessage		oMsg					= null;
		OMByteBuffer	oBuf					= null;

		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "OMgetMessage"));
		
		oBuf = unwrapMessage();
		
		if (oBuf == null)			// no messages.
			return null;
			
		oMsg = new OMMessage(oBuf, false);		// message doesn't own buffer.
		
		PRO_oMeters.OMincLogicalReads();
		
		return oMsg;
	}
	
	public virtual OMByteBuffer OMgetBuf()
	{
		OMByteBuffer	oBuf				= null;
		
		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "OMgetBuf"));


		oBuf = unwrapMessage();
		
		if (oBuf == null)				// no messages.
			return null;
			
		PRO_oMeters.OMincLogicalReads();
			
		return oBuf;
	}
	
	public virtual bool OMgetBuf(OMByteBuffer oBuf)
	{
		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "OMgetBuf"));

		if (!unwrapMessage(oBuf))
			return false;
		
		PRO_oMeters.OMincLogicalReads();
			
		return true;
	}

	public virtual OMMessage OMgetMsgDirect()
	{
		OMMessage		oMsg					= null;
		OMByteBuffer	oBuf					= null;

		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "OMgetMsgDirect"));
		
		oBuf = unwrapMessageDirect();
		
		if (oBuf == null)			// no messages.
			return null;
			
		oMsg = new OMMessage(oBuf, false);		// message doesn't own buffer.
		
		PRO_oMeters.OMincLogicalReads();
		
		return oMsg;
	}
	
	public virtual OMByteBuffer OMgetBufDirect()
	{
		OMByteBuffer	oBuf				= null;
		
		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "OMgetBufDirect"));


		oBuf = unwrapMessageDirect();

		if (oBuf == null)				// no messages.
			return null;
			
		PRO_oMeters.OMincLogicalReads();
			
		return oBuf;
	}
	
	public virtual bool OMgetBufDirect(OMByteBuffer oBuf)
	{
		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "OMgetBufDirect"));

		if (!unwrapMessageDirect(oBuf))
			return false;
		
		PRO_oMeters.OMincLogicalReads();
			
		return true;
	}
	
	public virtual void OMputMessage(OMMessage oMsg)
	{
		OMByteBuffer	oBuf					= null;
			
		if (PRO_iType == IN)
			throw (OMErrors.OMcreate(6, this, "OMputMessage"));
			
		if (oMsg == null)
			throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMputMessage"));

		oBuf = wrapMessage(oMsg);
		
		writeBytes(oBuf.OMgetData(), oBuf.OMgetCurLen());
		
		PRO_oMeters.OMincLogicalWrites();
	}

	public virtual void OMputBuf(OMByteBuffer oBuf)
	{
		OMByteBuffer	oMsgBuf					= null;

		if (PRO_iType == IN)
			throw (OMErrors.OMcreate(6, this, "OMputBuf"));

		if (oBuf == null)
			throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMputBuf"));
		
		oMsgBuf = wrapMessage(oBuf);
		
		writeBytes(oMsgBuf.OMgetData(), oMsgBuf.OMgetCurLen());
		
		PRO_oMeters.OMincLogicalWrites();
	}
	
	public virtual void OMputBufRaw(OMByteBuffer oBuf)
	{
		if (PRO_iType == IN)
			throw (OMErrors.OMcreate(6, this, "OMputBufRaw"));

		if (oBuf == null)
			throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMputBufRaw"));
			
		writeBytes(oBuf.OMgetData(), oBuf.OMgetCurLen());
		
		PRO_oMeters.OMincLogicalWrites();
	}
	
	public virtual void OMcloseStream()
	{
		if (PRO_oIn != null)
			OMcloseInputStream();
			
		if (PRO_oOut != null)
			OMcloseOutputStream();
	}
	
	protected internal OMMessage getMsgNoLoc()
	{
		OMMessage		oMsg					= null;
		OMByteBuffer	oBuf					= null;

		if (PRO_iType == OUT)
			throw (OMErrors.OMcreate(6, this, "getMsgNoLoc"));
		
		oBuf = unwrapMsgNoLoc();

		if (oBuf == null)			// no messages.
			return null;
			
		oMsg = new OMMessage(oBuf, false);		// message doesn't own buffer.
		
		PRO_oMeters.OMincLogicalReads();
		
		return oMsg;
	}
	
	protected internal void putMsgNoLoc(OMMessage oMsg)
	{
		OMByteBuffer	oBuf					= null;
			
		if (PRO_iType == IN)
			throw (OMErrors.OMcreate(6, this, "putMsgNoLoc"));
			
		if (oMsg == null)
			throw (OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "putMsgNoLoc"));

		oBuf = wrapMsgNoLoc(oMsg);
		
		writeBytes(oBuf.OMgetData(), oBuf.OMgetCurLen());
		
		PRO_oMeters.OMincLogicalWrites();
	}
	
	protected internal OMByteBuffer unwrapMsgNoLoc()
	{
		OMByteBuffer	oBuf	= null;
		
		PRO_iEncoding = DFL_ENCODING;		// push machine specific compression off.
					
		oBuf = unwrapMessage();

		PRO_iEncoding = LOC_DFL_ENCODING;	// reset it back for general use.
		
		return oBuf;
	}
	
	protected internal OMByteBuffer wrapMsgNoLoc(OMMessage oMsg)
	{
		OMByteBuffer	oBuf	= null;

		PRO_iEncoding = DFL_ENCODING;		// push machine specific compression off.
		
		oBuf = wrapMessage(oMsg);
		
		PRO_iEncoding = LOC_DFL_ENCODING;	// reset it back for general use.
		
		return oBuf;
	}
	
	///////////////////////////////////////////////////////////////////////
	// Internal methods:												 //
	///////////////////////////////////////////////////////////////////////

	protected internal virtual OMByteBuffer wrapMessage(OMMessage oMsg)
	{
		int				iLen	= 0;
		byte[]			ayHdr	= null;
		OMByteBuffer	oBuf	= null;
		OMByteBuffer	oEncoded	= null;

		oEncoded = encode(oMsg.OMgetBuffer());
		
		iLen	= oEncoded.OMgetCurLen();		// length of the message.
		ayHdr	= OMMisc.OMconvertIntToBytes(iLen);

		oBuf = new OMByteBuffer(iLen + OS_HEADER_LEN);
		
		oBuf.OMappend(ayHdr);
		oBuf.OMappend(oEncoded);

		if (iLen > PRO_oMeters.OMgetLargestLogicalSent())
			PRO_oMeters.OMsetLargestLogicalSent(iLen);
		
		return oBuf;
	}

	protected internal virtual OMByteBuffer wrapMessage(OMByteBuffer oBuf)
	{
		int				iLen	= 0;
		byte[]			ayHdr	= null;
		OMByteBuffer	oMsgBuf	= null;
		OMByteBuffer	oEncoded	= null;

		oEncoded = encode(oBuf);
		
		iLen	= oEncoded.OMgetCurLen();		// length of the message.
		ayHdr	= OMMisc.OMconvertIntToBytes(iLen);

		oMsgBuf = new OMByteBuffer(iLen + OS_HEADER_LEN);
		
		oMsgBuf.OMappend(ayHdr);
		oMsgBuf.OMappend(oEncoded);

		if (iLen > PRO_oMeters.OMgetLargestLogicalSent())
			PRO_oMeters.OMsetLargestLogicalSent(iLen);
		
		return oMsgBuf;
	}

	// wait until a message header length can be determined. then wait until
	// that many bytes are present in our acquisition buffer.  re-init that buffer
	// and return a decoded buffer.
	//
	// returns null when a read does not complete; the caller must determine
	// what went wrong.
	protected internal virtual OMByteBuffer unwrapMessage()
	{
		long				lLen			= 0;
		int				iLen			= 0;
		OMByteBuffer	oBuf			= null;


		if (!OMreadBuffered(PRO_ayHeader, OS_HEADER_LEN))
			return null;
		
		lLen = OMMisc.OMconvertBytesToUInt(PRO_ayHeader);

		if (lLen > Int32.MaxValue)				// silly message, or they're sending lots of larges...
			throw (OMErrors.OMcreate(OMErrors.OM_LENGTH_TOO_LARGE, this, "unwrapMessage"));
			
		iLen	= (int) lLen;
		oBuf	= new OMByteBuffer(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));	// allocate a buffer to store it; it grows as the data comes.

		if (lLen > PRO_oMeters.OMgetLargestLogicalRcvd())
			PRO_oMeters.OMsetLargestLogicalRcvd(lLen);
			
		if (!readGrowing(oBuf, iLen, false))
			return null;
	
		if (PRO_iEncoding != NO_ENCODING)		// if encoding need to decode it.
			return decode(oBuf);
		
		return oBuf;
	}
	
	protected internal virtual bool unwrapMessage(OMByteBuffer oBuffer)
	{
		long				lLen			= 0;
		int				iLen			= 0;
		int				iCurLen		= 0;
		OMByteBuffer	oBuf			= null;

		if (!OMreadBuffered(PRO_ayHeader, OS_HEADER_LEN))
			return false;
		
		lLen = OMMisc.OMconvertBytesToUInt(PRO_ayHeader);

		if (lLen > Int32.MaxValue)				// silly message, or they're sending lots of larges...
			throw (OMErrors.OMcreate(OMErrors.OM_LENGTH_TOO_LARGE, this, "unwrapMessage"));
			
		iLen	= (int) lLen;	
		iCurLen = oBuffer.OMgetCurLen();			// current length.
		if (iLen > (oBuffer.OMgetPhysLen() - iCurLen))
			oBuffer.OMgrow(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));	// the rest as the data comes.
			
		if (lLen > PRO_oMeters.OMgetLargestLogicalRcvd())
			PRO_oMeters.OMsetLargestLogicalRcvd(lLen);
			
		if (PRO_iEncoding != NO_ENCODING) 
		{
			oBuf = new OMByteBuffer(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));
					
			if (!readGrowing(oBuf, iLen, false))
				return false;
	
			decode(oBuf, oBuffer);
		}
		else
		{
			if (!readGrowing(oBuffer, iLen, false))
				return false;
		}
			
		return true;
	}
	
	// wait until a message header length can be determined. then wait until
	// that many bytes are present.  return a decoded buffer.
	//
	// returns null when a read does not complete; the caller must determine
	// what went wrong.
	protected internal virtual OMByteBuffer unwrapMessageDirect()
	{
		long				lLen			= 0;
		int				iLen			= 0;
		OMByteBuffer	oDecodeBuf		= null;
		OMByteBuffer	oBuf			= null;


		if (!OMreadDirect(PRO_ayHeader, OS_HEADER_LEN))
			return null;
		
		lLen = OMMisc.OMconvertBytesToUInt(PRO_ayHeader);

		if (lLen > Int32.MaxValue)				// silly message, or they're sending lots of larges...
			throw (OMErrors.OMcreate(OMErrors.OM_LENGTH_TOO_LARGE, this, "unwrapMessageDirect"));
			
		iLen	= (int) lLen;

		if (lLen > PRO_oMeters.OMgetLargestLogicalRcvd())
			PRO_oMeters.OMsetLargestLogicalRcvd(lLen);
			
		if (PRO_iEncoding != NO_ENCODING) 
		{
			oDecodeBuf = new OMByteBuffer(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));
					
			if (!readGrowing(oDecodeBuf, iLen, true))
				return null;
	
			oBuf = decode(oDecodeBuf);
		}
		else
		{
			oBuf = new OMByteBuffer(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));
			
			if (!readGrowing(oBuf, iLen, true))
				return null;
		}
			
		return oBuf;
	}
		
	protected internal virtual bool unwrapMessageDirect(OMByteBuffer oBuffer)
	{
		long				lLen			= 0;
		int				iLen			= 0;
		int				iCurLen		= 0;
		OMByteBuffer	oDecodeBuf		= null;

		if (!OMreadDirect(PRO_ayHeader, OS_HEADER_LEN))
			return false;
		
		lLen = OMMisc.OMconvertBytesToUInt(PRO_ayHeader);

		if (lLen > Int32.MaxValue)				// silly message, or they're sending lots of larges...
			throw (OMErrors.OMcreate(OMErrors.OM_LENGTH_TOO_LARGE, this, "unwrapMessageDirect"));
			
		iLen	= (int) lLen;	
		iCurLen = oBuffer.OMgetCurLen();			// current length.
		if (iLen > (oBuffer.OMgetPhysLen() - iCurLen))
			oBuffer.OMgrow(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));	// the rest as the data comes.
			
		if (lLen > PRO_oMeters.OMgetLargestLogicalRcvd())
			PRO_oMeters.OMsetLargestLogicalRcvd(lLen);
			
		if (PRO_iEncoding != NO_ENCODING) 
		{
			oDecodeBuf = new OMByteBuffer(Math.Min(iLen, OMTags.DEFAULT_BUFFER_SIZE));
					
			if (!readGrowing(oDecodeBuf, iLen, true))
				return false;
	
			decode(oDecodeBuf, oBuffer);
		}
		else
		{
			if (!readGrowing(oBuffer, iLen, true))
				return false;
		}
			
		return true;
	}
	
	// read iLen bytes onto the end of oBuf, growing it as they come in and not
	// ahead of them on the word of the peer's header.
	protected internal virtual bool readGrowing(OMByteBuffer oBuf, int iLen, bool bDirect)
	{
		int				iCurLen		= 0;
		int				iChunk		= 0;

		for (; iLen > 0; iLen -= iChunk)
		{
			iCurLen	= oBuf.OMgetCurLen();
			iChunk	= Math.Min(iLen, Math.Max(iCurLen, OMTags.DEFAULT_BUFFER_SIZE));	// doubles the buffer at most.

			if (iChunk > (oBuf.OMgetPhysLen() - iCurLen))
				oBuf.OMgrow(iChunk);

			if (!(bDirect ? OMreadDirect(oBuf.OMgetData(), iCurLen, iChunk) : OMreadBuffered(oBuf.OMgetData(), iCurLen, iChunk)))
				return false;

			oBuf.OMsetCurLen(iCurLen + iChunk);
		}
		return true;
	}
		
	protected internal void setAddresses(IPEndPoint oLocEndPoint, IPEndPoint oRemEndPoint)
	{
		IPAddress		oHost			= null;
		IPAddress		oAddr			= null;
		string		asHost			= null;
		string		asAddr			= null;
		int			iPort			= 0;
		
		oHost = oLocEndPoint.Address;
		iPort = oLocEndPoint.Port;
		
		asAddr = oHost.ToString();
		asHost = System.Net.Dns.GetHostByAddress(oHost).HostName;
		
		PRO_oMeters.OMsetLocalAddress(new OMAddress(asHost, asAddr, iPort, oHost));
	
		oAddr	= oRemEndPoint.Address;
		iPort	= oRemEndPoint.Port;
		
		asAddr = oAddr.ToString();
		asHost = "unknown";
		
		try 
		{
			asHost = OMMisc.OMresolve(asAddr).HostName;
		} 
		catch (Exception) {}				// not the end of the world.
		
		PRO_oMeters.OMsetPeerAddress(new OMAddress(asHost, asAddr, iPort, oAddr));
	}

	protected internal virtual void initOMStream(int iEncoding)
	{
		string asTrace = null;
		
		PRO_ayHeader	= new byte[OS_HEADER_LEN];		
		
		PRO_iEncoding = iEncoding;
	
		// going to do some (borderline) timing checks.
		if ((asTrace = OMMisc.OMgetEnv("MML_TRACE_TIMED_DEVICE_OPENING")) == null)
		{
			PRO_bTrace = false;
		}
		else if (asTrace.CompareTo("yes") == 0)
		{
			PRO_bTrace = true;
		}
		else if (asTrace.CompareTo("no") == 0)
		{
			PRO_bTrace = false;
		}
		else
		{
			throw (OMErrors.OMcreate(OMErrors.OM_INVALID_ENV_VAR_VALUE, this, "initOMStream"));
		}
	}
	
	protected internal void initEncoding(int iEncoding)
	{
		if (PRO_bInitEnc)
			return;
			
		PRO_iEncoding	= iEncoding;
		PRO_bInitEnc	= true;
		
		if ((iEncoding == DFL_ENCODING) || (iEncoding == LOC_DFL_ENCODING)) 
		{
			PRO_oMemInflate		= new MemStream();											// in data to zip inflater
			PRO_oZipInflate		= new ZOutputStream(PRO_oMemInflate);		// zip inflater

			PRO_oMemDeflate		= new MemStream();											// out data to zip deflater
			PRO_oZipDeflate		= new ZOutputStream(PRO_oMemDeflate, 6);	// level 6 zip deflater
			
			PRO_ayZipInData		= new byte[4096];
			PRO_ayZipOutData	= new byte[4096];

			if (iEncoding == LOC_DFL_ENCODING) 
			{
				PRO_oLocInflate	= new OMCompact();					// local inflation codec.
				PRO_oLocDeflate	= new OMCompact();					// local deflation codec.
				PRO_oLocNm		= new OMNM();						// local nmv object to support output
			}
		}
	}
	
	/////////////////////////////////////////////////
	// requirements mean encoding into another buffer...  :

	protected internal OMByteBuffer encode(OMByteBuffer oBufIn)
	{
		OMByteBuffer	oBufOut				= null;
		OMByteBuffer	oBufInCmp				= null;
		OMByteBuffer	oBufOutCmp			= null;

		try 
		{
			if (PRO_iEncoding == NO_ENCODING) 		// no encoding
			{
				oBufOut = oBufIn;
				
			} 
			else if (PRO_iEncoding == DFL_ENCODING) 	// standard mode...
			{
				byte[]				ayIn		= null;
				int					iInLen		= 0;
				
				ayIn		= oBufIn.OMgetData();
				iInLen		= oBufIn.OMgetCurLen();
				oBufOut	= new OMByteBuffer(iInLen);
				
				int				iUnitLen			= 0;
				int				iOutLen;
				
				iUnitLen				= PRO_ayZipOutData.Length;	// for no good reason there is no nice support
																		// for full commonly used writes...
				// important. use SYNC_FLUSH for each write, as otherwise, a zipstream
				// will operate on some other algorithm whose boundaries may not be on
				// the frags written into it.
				PRO_oZipDeflate.FlushMode = zlibConst.Z_SYNC_FLUSH;
				PRO_oZipDeflate.Write(ayIn, 0, iInLen);
				PRO_oZipDeflate.Flush();
				while ((iOutLen = PRO_oMemDeflate.Read(PRO_ayZipOutData, 0, iUnitLen)) > 0)
				{
					oBufOut.OMappend(PRO_ayZipOutData, iOutLen, 0);
				}
			} 
			else if (PRO_iEncoding == LOC_DFL_ENCODING) 	// encoding needed - optionally tolerates no consistent machine image.
			{
				byte[]				ayIn			= null;
				bool					bVal			= false;
				int					iInLen			= 0;
				int					iUnitLen		= 0;
				int					iOutLen			= 0;
				
				ayIn			= oBufIn.OMgetData();
				iInLen			= oBufIn.OMgetCurLen();
				oBufInCmp		= new OMByteBuffer(ayIn, iInLen, false);
				oBufOutCmp		= new OMByteBuffer(iInLen);
				
				PRO_oLocNm.OMsetBuf(oBufInCmp);				// a mite dicey, but we'll see if there are any problems...

				bVal = PRO_oLocNm.OMfirst();
				while (bVal == true) 		// pack each nmv message into this one...
				{
					PRO_oLocDeflate.OMpack(PRO_oLocNm, oBufOutCmp);

					bVal = PRO_oLocNm.OMnext();
				}

				oBufOut	= new OMByteBuffer(iInLen);	// find some amortized value based on this envelope and the nmv buffer...
				iUnitLen		= PRO_ayZipOutData.Length;	// for no good reason there is no nice support
																// for full commonly used writes...
				PRO_oZipDeflate.FlushMode = zlibConst.Z_SYNC_FLUSH;
				PRO_oZipDeflate.Write(oBufOutCmp.OMgetData(), 0, oBufOutCmp.OMgetCurLen());
				PRO_oZipDeflate.Flush();
				while ((iOutLen = PRO_oMemDeflate.Read(PRO_ayZipOutData, 0, iUnitLen)) > 0)
				{
					oBufOut.OMappend(PRO_ayZipOutData, iOutLen, 0);
				}
			} 
			else 
			{
				throw (OMErrors.OMcreate(OMErrors.OM_NO_SUCH_ENCODING, this, "encode"));
			}
		} 
		catch (ZStreamException) 
		{
			throw (OMErrors.OMcreate(1001, this, "encode"));
		}
		
		return oBufOut;
	}

	// wrapper to allow encode() to remain largely fixed.
	protected internal OMByteBuffer decode(OMByteBuffer oBufIn)
	{
		OMByteBuffer 	oBufOut		= null;

		oBufOut = new OMByteBuffer(oBufIn.OMgetCurLen() * 12);	// prealloc for normal size of growth...

		decode(oBufIn, oBufOut);
		
		return (oBufOut);
	}
	
	protected internal void decode(OMByteBuffer oBufIn, OMByteBuffer oBufOut)
	{
		try 
		{
			if (PRO_iEncoding == DFL_ENCODING) 	// standard mode...
			{
				int				iByteCt		= 0;
				
				PRO_oZipInflate.FlushMode = zlibConst.Z_SYNC_FLUSH;
				PRO_oZipInflate.Write(oBufIn.OMgetData(), 0, oBufIn.OMgetCurLen());
				
				int				iUnitLen			= 0;
				
				iUnitLen				= PRO_ayZipInData.Length;	// for no good reason there is no nice support
																		// for full commonly used writes...
																		
				while ((iByteCt = PRO_oMemInflate.Read(PRO_ayZipInData, 0, iUnitLen)) > 0)
				{
					oBufOut.OMappend(PRO_ayZipInData, iByteCt, 0);
				}
			}
			else if (PRO_iEncoding == LOC_DFL_ENCODING) 	// encoding needed - needs no consistant machine image.
			{
				int				iByteCt		= 0;
				OMByteBuffer 	oBufInCmp	= null;
				
				PRO_oZipInflate.FlushMode = zlibConst.Z_SYNC_FLUSH;
				PRO_oZipInflate.Write(oBufIn.OMgetData(), 0, oBufIn.OMgetCurLen());
				
				int				iUnitLen			= 0;
				iUnitLen				= PRO_ayZipInData.Length;	// for no good reason there is no nice support

				// inflate here, then do unpack.
				oBufInCmp		= new OMByteBuffer(oBufIn.OMgetCurLen() * 12);
				
				while ((iByteCt = PRO_oMemInflate.Read(PRO_ayZipInData, 0, iUnitLen)) > 0) 
				{
					oBufInCmp.OMappend(PRO_ayZipInData, iByteCt, 0);
				}
				
				PRO_oLocNm.OMreset();				// prepare to unpack into message for writing.
				PRO_oLocInflate.OMsetPackedData(oBufInCmp);

				while (PRO_oLocInflate.OMunpack(PRO_oLocNm) == true)
				{
					oBufOut.OMappend(PRO_oLocNm.OMwriteBuf());							// accumulate unpacked buffers...
				}
			}
			else 
			{
				throw (OMErrors.OMcreate(OMErrors.OM_NO_SUCH_ENCODING, this, "decode"));
			}
		} 
		catch (ZStreamException) 
		{
			throw (OMErrors.OMcreate(1001, this, "decode"));
		}
	}
	
	protected internal void dumpBuffer(OMByteBuffer oBuf)
	{
		byte[]	ayTmp	= oBuf.OMgetData();
		int		iLen	= oBuf.OMgetCurLen();
		
		Console.Out.Write("\n buffer dump [");
		
		for (int i = 0; i < iLen; i++)
			Console.Out.Write((int) ayTmp[i]);
			
		Console.Out.WriteLine("]\n");
	}

	protected internal long timeOutRequired()
	{
		string 		asTmp	= null;
		long		lVal	= 0;
							
		if ((asTmp = OMMisc.OMgetEnv("MML_DV_OPEN_TIMEOUT")) == null) 
		{
			return DEF_OPEN_TIMEOUT;
		} 
		else 
		{
			lVal = Convert.ToInt32(asTmp);
			if (lVal < 0)
				throw (OMErrors.OMcreate(6, this, "timeOutRequired"));
			return lVal;
		}
	}
}
}
