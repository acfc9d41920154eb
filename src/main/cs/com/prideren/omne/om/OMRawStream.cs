using System;

namespace com.prideren.omne.om
{
	public class OMRawStream:OMPrimal
	{
		protected internal int PRO_iType;
		protected internal const int IN = OMTags.INPUT_TAG, OUT = OMTags.OUTPUT_TAG;	// PRO_iType: 1 read, 2 write, 3 both
		/// <summary>
		/// This is the read position in PRO_oRawBuffer. Bytes from here to the buffer's current
		/// length have been read from the stream but not yet handed out.
		/// </summary>
		protected internal int PRO_iOffset;
		protected internal System.IO.Stream PRO_oIn;
		protected internal System.IO.Stream PRO_oOut;
		protected internal OMStreamMeters PRO_oMeters;
		protected internal OMByteBuffer PRO_oRawBuffer;
		protected internal System.String PRO_sName;

		/// <summary>
		/// Basic default constructor. Does not allocate anything. Can hang around if
		/// we need a temporary raw stream. Go with garbage collection for now.
		/// </summary>
		public OMRawStream()
		{
			initOMRawStream();
		}
		
		/// <summary>
		/// <pre>
		/// Pass in a wrapped C# input or output stream. Everything else is
		/// available through the underlying System.IO streams. We can
		/// later enhance more methods here such as timeouts, lower level
		/// I/O calls etc. (These methods actually serve to transfer
		/// the data between remote hosts). The object returned has  metering
		/// functions for monitoring purposes and to initialize the input
		/// and output routines to temporary metering.
		/// Also special methods to shorten number of data copy calls are
		/// part of this class.
		/// </pre> 
		/// </summary>
		
		public OMRawStream(System.IO.StreamReader oIn)
		{
			// Init our local buf
			initOMRawStream(oIn);
		}
		
		
		public OMRawStream(System.IO.StreamWriter oOut)
		{
			// Init our local buf
			initOMRawStream(oOut);
		}
		
		public OMRawStream(System.IO.StreamReader oIn, System.IO.StreamWriter oOut)
		{
			// Init our local buf
			initOMRawStream(oIn, oOut);
		}




		// Meter Related Methods 

		/// <summary>
		/// Get the meter name 
		/// </summary>
		/// <returns> String unique name that identifies the object </returns>
		
		public virtual System.String OMgetName()
		{
			return PRO_sName;
		}
		
		public virtual void  OMsetName(System.String sName)
		{
			PRO_sName = sName;
		}
		
		/// <summary>
		/// Get the meter object, where User can get at the stream names; can get it
		/// at   sample  times
		/// </summary>
		/// <returns> OMStreamMeters object that can be used to get stats about stream </returns>
		
		public virtual OMStreamMeters OMgetMeters()
		{
			return PRO_oMeters;
		}
		
		public virtual void  OMresetMeters()
		{
			PRO_oMeters.OMreset();
		}
		
		public virtual OMByteBuffer OMgetRawBuffer()
		{
			return PRO_oRawBuffer;
		}
		
		/// <summary>
		/// Close the input stream and release the Stream object pointing to
		/// input C# stream
		/// </summary>
		
		public virtual void  OMcloseInputStream()
		{
			// The checks run in order: a stream of the wrong type gives error 6, and an already
			// closed one gives error 11.
			try
			{
				// write only stream
				if (PRO_iType == 2)
				{
					throw OMErrors.OMcreate(6, this, "OMcloseInputStream");
				}
				if (PRO_oIn == null)
				{
					throw OMErrors.OMcreate(11, this, "OMcloseInputStream");
				}
				
				try
				{
					PRO_oIn.Close();
				}
				catch (System.IO.IOException)
				{
					throw OMErrors.OMcreate(1001, this, "OMcloseInputStream");
				}
				// The field is nulled only after Close succeeds, so a repeated call reports error
				// 11 and the finalizer does not close the stream again.
				PRO_oIn = null;
			}
			catch (System.SystemException oExcp)
			{
				OMMisc.OMlog("" + this + " RuntimeException : " + oExcp);
			}
		}
		
		/// <summary>
		/// Close the output stream and release the Stream object pointing to
		/// output C# stream
		/// </summary>
		
		public virtual void  OMcloseOutputStream()
		{
			try
			{
				// read only stream
				if (PRO_iType == 1)
				{
					throw OMErrors.OMcreate(6, this, "OMcloseOutputStream");
				}
				
				if (PRO_oOut == null)
				{
					throw OMErrors.OMcreate(11, this, "OMcloseInputStream");
				}
				
				try
				{
					PRO_oOut.Close();
				}
				catch (System.IO.IOException)
				{
					throw OMErrors.OMcreate(1001, this, "OMcloseOutputStream");
				}
				PRO_oOut = null;
			}
			catch (System.SystemException oExcp)
			{
				OMMisc.OMlog("" + this + " RuntimeException : " + oExcp);
			}
		}
		




		/// <summary>
		/// <pre>
		/// Allocate the input and output buffers. Check for environment
		/// vars like MML_INIT_INBUF_SIZE (which is how much we read in at the time).
		/// If we take a char, then we have to handle all the input
		/// buffers & counters and flags ourselves .
		/// Defaults are 8K for buffers for both raw bytes
		/// Might want to make other methods for custom writes and reads
		/// There are no sync methods, adding sync to a read or write method
		/// will cause some performance degradation especially when we do not
		/// do any kind of asynchrony at this point.
		/// </pre>  
		/// </summary>
		
		protected internal virtual void  initOMRawStream()
		{
			// OMC_RawStream initialization
			
			// Initialize input and output buffer sizes here
			System.String sStrVal;


            int iDefVal;
            // MML_INIT_INBUF_SIZE sets only the starting size of the buffer, which OMreadBuffered
            // may grow later. A value Convert.ToInt32 cannot parse throws here.
            if ((sStrVal = OMMisc.OMgetEnv("MML_INIT_INBUF_SIZE")) != null)
            {
                iDefVal = System.Convert.ToInt32(sStrVal);
            }
            else
            {
                // Default size is 8K
                iDefVal = 8192;
            }


            PRO_oMeters = new OMStreamMeters();

            PRO_oRawBuffer = new OMByteBuffer(iDefVal);


		}
		
		/// <summary>
		/// <pre>
		/// output stream init, inBufSize is at least 8K.
		/// </pre>  
		/// </summary>
		/// <param name="oOut">     User supplied output writer </param>
		
		protected internal virtual void  initOMRawStream(System.IO.StreamWriter oOut)
		{
			
			if (oOut == null)
			{
				throw OMErrors.OMcreate(11, this, "initOMRawStream");
			}
			
			// Init the buffer sizes
			initOMRawStream();
			
			PRO_oIn = null;
			
			// Indicate Stream is Write only
			oOut.AutoFlush = true;
			// Raw bytes go to the writer's BaseStream and bypass the writer. AutoFlush makes text
			// written through the writer itself reach that stream after each write instead of
			// waiting in the writer's buffer.
			PRO_oOut = oOut.BaseStream;
			PRO_iType = 2;
			
		}



        /// <summary>
        /// <pre>
        /// Input Stream init, InBufSize is at least 8K.
        /// </pre>  
        /// </summary>
        /// <param name="oIn">     User supplied input reader </param>

        protected internal virtual void  initOMRawStream(System.IO.StreamReader oIn)
        {

            if (oIn == null)
            {
                throw OMErrors.OMcreate(11, this, "initOMRawStream");
            }

            // Init the buffer sizes
            initOMRawStream();

            PRO_oIn = oIn.BaseStream;
            PRO_oOut = null;
            // Read only
            PRO_iType = 1;

        }

        /// <summary>
        /// <pre>
        /// Input/Output Stream init, inputBufSize as at least 8K
        /// </pre>  
        /// </summary>
        /// <param name="oIn">     User supplied input reader </param>
        /// <param name="oOut">     User supplied output writer </param>
        protected internal virtual void  initOMRawStream(System.IO.StreamReader oIn, System.IO.StreamWriter oOut)
        {

            if (oIn == null || oOut == null)
            {
                throw OMErrors.OMcreate(11, this, "initOMRawStream");
            }

            // Init the buffer sizes
            initOMRawStream();

            oOut.AutoFlush = true;

            PRO_oIn = oIn.BaseStream;
            PRO_oOut = oOut.BaseStream;
            // Read and write
            PRO_iType = 3;

        }
		
		// Depends on who does the nulling 
		// since we are not created by us in some cases
		
		~OMRawStream()
		{
			// These are the base streams of the caller's reader and writer, so collection closes
			// them under the caller as well. Exceptions are dropped because nothing can handle
			// them during finalization.
			if (PRO_oIn != null)
			// Nuke the wrapped streams 
			// Main resources come from them
			{
				try
				{
					PRO_oIn.Close();
				}
				catch (System.Exception)
				{
				}
				PRO_oIn = null;
			}
			if (PRO_oOut != null)
			{
				try
				{
					PRO_oOut.Close();
				}
				catch (System.Exception)
				{
				}
				PRO_oOut = null;
			}
		}
		
		/// <summary>
		/// Basic write mechanism for the stream, writes to 
		/// the underlying C# stream from a byte array.
		/// This method is private and should be called only by
		/// other closed API calls that the stream provides. 
		/// </summary>
		/// <param name="ayData"> the data that is to be written on the output </param>
		
		protected internal virtual void  writeBytes(byte[] ayData)
		{
			try
			{
				// Meters change only after Write and Flush both return, so a failed write is not
				// counted.
				PRO_oOut.Write(ayData, 0, ayData.Length);
				PRO_oOut.Flush();	// the file streams buffer: what is written must reach the file now
				if (ayData.Length > PRO_oMeters.OMgetLargestPhysicalSent())
				{
					PRO_oMeters.OMsetLargestPhysicalSent(ayData.Length);
				}
				
				PRO_oMeters.OMincPhysicalWrites();
				PRO_oMeters.OMincBytesSent(ayData.Length);
			}
			catch (System.NullReferenceException)
			{
				// PRO_oOut is null on a read-only or closed stream, and the resulting
				// NullReferenceException becomes error 1001.
				throw OMErrors.OMcreate(1001, this, "writeBytes");
			}
			catch (System.IO.IOException)
			{
				throw OMErrors.OMcreate(1001, this, "initOMRawStream");
			}
			
			return ;
		}
		
		/// <summary>
		/// Basic write mechanism for the stream, writes to 
		/// the underlying C# stream from a byte array.
		/// The length is specified so we write directly
		/// from the array.
		/// This method is private and should be called only by
		/// other closed API calls that the stream provides.
		/// </summary>
		/// <param name="ayData"> the data that is to be written on the output </param>
		/// <param name="iLen"> the number of bytes to be written </param>
		
		protected internal virtual void  writeBytes(byte[] ayData, int iLen)
		{
			// A length past the array end is rejected with error 6 before anything is written.
			// Bytes are always taken from index 0.
			if (iLen > ayData.Length)
			{
				throw OMErrors.OMcreate(6, this, "writeBytes");
			}
			
			try
			{
				PRO_oOut.Write(ayData, 0, iLen);
				PRO_oOut.Flush();
				if (iLen > PRO_oMeters.OMgetLargestPhysicalSent())
				{
					PRO_oMeters.OMsetLargestPhysicalSent(iLen);
				}
				
				PRO_oMeters.OMincPhysicalWrites();
				PRO_oMeters.OMincBytesSent(iLen);
			}
			catch (System.IO.IOException)
			{
				throw OMErrors.OMcreate(1001, this, "writeBytes");
			}
			
			return ;
		}
		
		/// <summary>
		/// <pre>
		/// Basic read mechanism for the stream, reads buffered bytes 
		/// starting at 0 offset
		/// </pre>
		/// 
		/// </summary>
		/// <param name="ayData"> buffer to hold read data (can't miss, contract) </param>
		/// <param name="iLength"> the number of bytes to be read </param>
		/// <returns> true if buffer was entirely filled, false if EOF or size mismatch
		/// </returns>
		
		public virtual bool OMreadBuffered(byte[] ayData, int iLength)
		{
			// The raw buffer holds bytes from 0 to its current length, and those before
			// PRO_iOffset are already consumed. Both are rewound to 0 whenever everything held has
			// been handed out.
			int iNeedData, iReadBytes, iCurLen, iByteAv, iSwitch, iTotalRead, iPhysLen, iChunkAv;
			
			
			// Used by both cases we need this info
			iCurLen = PRO_oRawBuffer.OMgetCurLen();
			
			iByteAv = iCurLen - PRO_iOffset; // Remember we can be anywhere in this buffer
											 // Therefore, we should use offset not curlen to
											 // determine # available

			byte[] abYourData;
			
			// First case, data we need is less than phys len, we
			// can optimize here by just reading that much more data
			if (iByteAv >= iLength)
			// Take what we want, we have available in our buffer (&offSet)
			{
				// Here we have enough data for the buffer
				byte[] abData = PRO_oRawBuffer.OMgetData(); //data;
				
				// Transfer data to user buffer from  buffer  upto length required
				
				System.Array.Copy(abData, PRO_iOffset, ayData, 0, iLength);
				
				// Reset buffer offsets after the transfer
				
				PRO_iOffset = PRO_iOffset + iLength;
				
				// check if buffer needs to be cleared
				// to ensure we do not go OutOfBounds
				
				if (PRO_iOffset == iCurLen)
				{
					// Rewinding together with the buffer reset lets the next fill start at index
					// 0, so the whole physical length is free again.
					PRO_oRawBuffer.OMreset();
					PRO_iOffset = 0;
				}
				
				// everything went fine !
				return true;
			}
			else
			{
				// Get Physical length of the buffer, that is the allocated memory, not
				// what is in use right now.
				iPhysLen = PRO_oRawBuffer.OMgetPhysLen();
				
				// get the rest of the data here from the underlying
				// input stream
				iNeedData = iLength - iByteAv;
				// The loop target is only the missing bytes, even though each Read may take in
				// more.
				iReadBytes = iNeedData;
				iSwitch = 0;
				
				// need something from the stream
				if ((iNeedData) > (iPhysLen - iCurLen)) // need more than space available
				{
					// Hand over what the buffer holds, then dump
					// everything and read afresh.
					abYourData = PRO_oRawBuffer.OMgetData();
					// The new bytes will not fit after the held ones. The held bytes go to the
					// caller now, iSwitch counts them, and the buffer is emptied so reading
					// restarts at index 0. Example: physical 8192, current 8000, offset 7900,
					// length 500: 100 bytes are copied here and at least 400 more are read.
					System.Array.Copy(abYourData, PRO_iOffset, ayData, 0, iByteAv);
					iSwitch = iByteAv;
					
					PRO_oRawBuffer.OMreset();
					PRO_iOffset = 0;
					iCurLen = 0;
					
					// Isn't the whole data going to fit in our buffer ?
					if (iNeedData > iPhysLen)
					{
						// grow buffer to accommodate request
						int iChunkSize;
						// The buffer grows to double when that is enough, otherwise to exactly the
						// request. With physical 8192, a need of 10000 gives 16384 and a need of
						// 20000 gives 20000. Growth happens only after the reset, so no held bytes
						// have to be kept.
						if (iNeedData <= 2 * iPhysLen)
						{
							iChunkSize = 2 * iPhysLen;
						}
						else
						{
							iChunkSize = iNeedData;
						}

                        PRO_oRawBuffer.OMgrow(iChunkSize);

                        iPhysLen = PRO_oRawBuffer.OMgetPhysLen();
						iCurLen = PRO_oRawBuffer.OMgetCurLen();
					}
				}
				
				// From here iNeedData is the free space, not the shortfall. Each Read may fill all
				// of that space, so bytes past the request stay buffered for later calls. The
				// shortfall never exceeds the free space, so the count passed to Read stays above
				// zero until the loop ends.
				iNeedData = iPhysLen - iCurLen;
				
				abYourData = PRO_oRawBuffer.OMgetData();  // Used in the read in the underlying streams
				iTotalRead = 0;
				while (iTotalRead < iReadBytes)
				{
					try
					{
                        iChunkAv = PRO_oIn.Read(abYourData, iCurLen, iNeedData);
                        
						// A zero-byte Read means end of stream. The current length is saved so the
						// bytes read so far stay in the buffer. The offset does not move, nothing
						// more is copied to ayData, and the caller gets false.
						if (iChunkAv == 0)
						{
							// Need to store this in the buffer
							// for possible recv later on
							PRO_oRawBuffer.OMsetCurLen(iCurLen);
							return false; // EOF now
						}
						else
						{
							// Meters count each Read call that returned data, not each
							// OMreadBuffered call. The largest single Read is kept as a high-water
							// mark.
							PRO_oMeters.OMincPhysicalReads();
							PRO_oMeters.OMincBytesRecv(iChunkAv);
							
							// set value to record new recv HWM
							if (iChunkAv > PRO_oMeters.OMgetLargestPhysicalRcvd())
							{
								PRO_oMeters.OMsetLargestPhysicalRcvd(iChunkAv);
							}
						}
					}
					catch (System.NullReferenceException)
					{
						// PRO_oIn is null on a write-only or closed stream, and that case is
						// reported as error 1001 just like an I/O failure.
						throw OMErrors.OMcreate(1001, this, "OMreadBuffered");
					}
					catch (System.IO.IOException)
					{
						throw OMErrors.OMcreate(1001, this, "OMreadBuffered");
					}
					iCurLen += iChunkAv; // Total data recd so far
					iTotalRead += iChunkAv; // total recd this round
					iNeedData -= iChunkAv; // space remaining to read into
				}
				
				// store current after the read
				PRO_oRawBuffer.OMsetCurLen(iCurLen);
				
				// Copy from buffer to user supplied array
				// just the remainder of what he wants
				
				System.Array.Copy(abYourData, PRO_iOffset, ayData, iSwitch, iLength - iSwitch);
				// The offset moves only by the part taken from the buffer. After a flush it starts
				// at 0 and iSwitch bytes were already delivered. Without a flush iSwitch is 0 and
				// the copy spans old and new bytes. Example: current 1000, offset 900, length 300:
				// 200 more are read at 1000, 300 are copied from 900, and the offset becomes 1200.
				PRO_iOffset = PRO_iOffset + iLength - iSwitch;
				if (PRO_iOffset == iCurLen) // All my data has been consumed
				{
					PRO_oRawBuffer.OMreset();
					PRO_iOffset = 0;
				}
				
				return true;
			}
		}


        /// <summary>
        /// basic read mechanism for the stream, 
        /// reads buffered bytes into the user buffer from offset
        /// </summary>
        /// <param name="ayData">     buffer to hold read data (can't miss, contract) </param>
        /// <param name="iOffSet">     offset in the user buffer to read into </param>
        /// <param name="iLength">     the number of bytes to be read </param>
        /// <returns>     true 
        /// 
        /// if buffer was entirely filled false if EOF or size mismatch </returns>
        
        public virtual bool OMreadBuffered(byte[] ayData, int iOffSet, int iLength)
		{
			// The buffering rules match the two-argument overload. Every copy into ayData is
			// shifted by iOffSet, so ayData needs iOffSet + iLength bytes.
			int iNeedData, iReadBytes, iCurLen, iByteAv, iSwitch, iTotalRead, iPhysLen, iChunkAv;
			
			
			// Used by both cases we need this info
			iCurLen = PRO_oRawBuffer.OMgetCurLen();
			
			iByteAv = iCurLen - PRO_iOffset; // Remember we can be anywhere in this buffer
											 // Therefore, we should use offset not curlen to
											 // determine # available

            byte[] abYourData;
            
            
            // First case, data we need is less than phys len, we
			// can optimize here by just reading that much more data
			if (iByteAv >= iLength)
			// Take what we want, we have available in our buffer (&offSet)
			{
				// Here we have enough data for the buffer
				byte[] abData = PRO_oRawBuffer.OMgetData(); //data;

				// Transfer data to user buffer from  buffer  upto length required
				
				System.Array.Copy(abData, PRO_iOffset, ayData, iOffSet, iLength);
				
				// Reset buffer offsets
				
				PRO_iOffset = PRO_iOffset + iLength;
				
				// check if buffer needs to be cleared
				// to ensure we do not go OutOfBounds
				
				if (PRO_iOffset == iCurLen)
				{
					PRO_oRawBuffer.OMreset();
					PRO_iOffset = 0;
				}
				
				// everything went fine !
				return true;
			}
			else
			{
				// Get Physical length of the buffer, that is the allocated memory, not
				// what is in use right now.
				iPhysLen = PRO_oRawBuffer.OMgetPhysLen();
				
				// get the rest of the data here from the underlying
				// input stream
				iNeedData = iLength - iByteAv;
				iReadBytes = iNeedData;
				iSwitch = 0;
				
				// need something from the stream
				if ((iNeedData) > (iPhysLen - iCurLen)) // need more than space available
				{
					// Hand over what the buffer holds, then dump
					// everything and read afresh.
					byte[] abData = PRO_oRawBuffer.OMgetData();
					System.Array.Copy(abData, PRO_iOffset, ayData, iOffSet, iByteAv);
					iSwitch = iByteAv;
					
					PRO_oRawBuffer.OMreset();
					PRO_iOffset = 0;
					iCurLen = 0;
					
					// Isn't the whole data going to fit in our buffer ?
					if (iNeedData > iPhysLen)
					{
						// grow buffer to accommodate request
						int iChunkSize;
						if (iNeedData <= 2 * iPhysLen)
						{
							iChunkSize = 2 * iPhysLen;
						}
						else
						{
							iChunkSize = iNeedData;
						}

						PRO_oRawBuffer.OMgrow(iChunkSize);

                        iPhysLen = PRO_oRawBuffer.OMgetPhysLen();
						iCurLen = PRO_oRawBuffer.OMgetCurLen();
					}
				}
				
				
				iNeedData = iPhysLen - iCurLen;
                
				abYourData = PRO_oRawBuffer.OMgetData(); // Used in the read in the underlying streams
				iTotalRead = 0;
				while (iTotalRead < iReadBytes)
				{
					try
					{
						iChunkAv = PRO_oIn.Read(abYourData, iCurLen, iNeedData);
						if (iChunkAv == 0)
						{
							// Need to store this in the buffer
							// for possible recv later on
							PRO_oRawBuffer.OMsetCurLen(iCurLen);
							return false; // EOF now
						}
						else
						{
							PRO_oMeters.OMincPhysicalReads();
							PRO_oMeters.OMincBytesRecv(iChunkAv);
							
							// set value to record new recv HWM
							if (iChunkAv > PRO_oMeters.OMgetLargestPhysicalRcvd())
							{
								PRO_oMeters.OMsetLargestPhysicalRcvd(iChunkAv);
							}
						}
					}
					catch (System.NullReferenceException)
					{
						throw OMErrors.OMcreate(1001, this, "OMreadBuffered");
					}
					catch (System.IO.IOException)
					{
						throw OMErrors.OMcreate(1001, this, "OMreadBuffered");
					}
					iCurLen += iChunkAv; // Total data recd so far
					iTotalRead += iChunkAv; // total recd this round
					iNeedData -= iChunkAv; // space remaining to read into
				}
				
				// store current after the read
				PRO_oRawBuffer.OMsetCurLen(iCurLen);
				
				// Copy from buffer to user supplied array
				// just the remainder of what he wants

				System.Array.Copy(abYourData, PRO_iOffset, ayData, iSwitch + iOffSet, iLength - iSwitch);
				PRO_iOffset = PRO_iOffset + iLength - iSwitch;
				if (PRO_iOffset == iCurLen)
				{
					PRO_oRawBuffer.OMreset();
					PRO_iOffset = 0;
				}
				
				return true;

			}
		}


		
		
		/// <summary>
		/// Direct read but bypass the buffering mechanism
		/// Used primarily for very large read sizes
		/// </summary>
		/// <param name="ayData"> user buffer to hold read data (can't miss, contract) </param>
		/// <param name="iLength"> the number of bytes to be read </param> 
		/// <returns> true if buffer was entirely filled, false if EOF or size mismatch </returns>
		
		public virtual bool OMreadDirect(byte[] ayData, int iLength)
		{
			// This reads straight into ayData and ignores PRO_oRawBuffer, so bytes that
			// OMreadBuffered already pulled into that buffer are not returned. Switch to direct
			// reads only once that buffer is drained. The loop is needed because Read may return
			// fewer bytes than asked.
			int iChunkAv, iNeedData, iTotalRead, iIndex;

            iNeedData = iLength;
			iTotalRead = 0;
			iIndex = 0;
			while (iTotalRead < iLength)
			{
				try
				{
					iChunkAv = PRO_oIn.Read(ayData, iIndex, iNeedData);
					if (iChunkAv == 0)
					{
						// On end of stream the bytes already placed in ayData stay there, but how
						// many were read is not reported.
						return false; // EOF or size mismatch
					}
					else
					{
						PRO_oMeters.OMincPhysicalReads();
						PRO_oMeters.OMincBytesRecv(iChunkAv);
						
						// set largest physical recv'd
						
						if (iChunkAv > PRO_oMeters.OMgetLargestPhysicalRcvd())
						{
							PRO_oMeters.OMsetLargestPhysicalRcvd(iChunkAv);
						}
					}
				}
				catch (System.NullReferenceException)
				{
					throw OMErrors.OMcreate(1001, this, "OMreadDirect");
				}
				catch (System.IO.IOException)
				{
					throw OMErrors.OMcreate(1001, this, "OMreadDirect");
				}
				iIndex += iChunkAv;
				iTotalRead += iChunkAv;
				iNeedData -= iChunkAv;
			}
			
			return true; // Total data receive call
		}
		
		/// <summary>
		/// Direct read but bypass the buffering mechanism
		/// Used primarily for very large read sizes
		/// </summary>
		/// <param name="ayData"> user buffer to hold read data (can't miss, contract) </param>
		/// <param name="iOffSet">     offset in the user buffer to read into </param>
		/// <param name="iLength"> the number of bytes to be read </param> 
		/// <returns> true if buffer was entirely  filled , false if EOF or size mismatch </returns>
		
		public virtual bool OMreadDirect(byte[] ayData, int iOffSet, int iLength)
		{
			// This works like the overload above, with bytes placed from ayData[iOffSet] on.
			// iIndex is relative to iOffSet.
			int iChunkAv, iNeedData, iTotalRead, iIndex;

            iNeedData = iLength;
			iTotalRead = 0;
			iIndex = 0;
			while (iTotalRead < iLength)
			{
				try
				{
					iChunkAv = PRO_oIn.Read(ayData, iOffSet + iIndex, iNeedData);
					if (iChunkAv == 0)
					{
						return false; // EOF or size mismatch
					}
					else
					{
						PRO_oMeters.OMincPhysicalReads();
						PRO_oMeters.OMincBytesRecv(iChunkAv);
						
						// set largest physical recv'd
						if (iChunkAv > PRO_oMeters.OMgetLargestPhysicalRcvd())
						{
							PRO_oMeters.OMsetLargestPhysicalRcvd(iChunkAv);
						}
						
						
					}
				}
				catch (System.NullReferenceException)
				{
					throw OMErrors.OMcreate(1001, this, "OMreadDirect");
				}
				catch (System.IO.IOException)
				{
					throw OMErrors.OMcreate(1001, this, "OMreadDirect");
				}
				iIndex += iChunkAv;
				iTotalRead += iChunkAv;
				iNeedData -= iChunkAv;
			}
			
			return true; // Total data receive call
		}
		
		


	}
}
