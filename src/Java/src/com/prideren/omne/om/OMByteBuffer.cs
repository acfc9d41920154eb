/*
 * Implements a growable byte buffer that tracks two lengths: how many bytes hold data
 * (PRO_iCurrentLen) and how large the backing array is (PRO_iPhysicalLen). Every OMappend overload
 * funnels into the three-argument one, which builds a fresh exact-size array, copies into spare
 * room, or reallocates through growAndCopy. Of the readers, OMgetDataString and OMdump stop at the
 * current length but OMgetData does not.
 */
using System;
using System.Text;

namespace com.prideren.omne.om
{
	public class OMByteBuffer : OMPrimal
	{
		
		//*** PRO ***
		
		protected internal int  PRO_iCurrentLen;
		protected internal int  PRO_iPhysicalLen;
		protected internal byte [] PRO_ayData;
		
		//*** PUB ***
		
		public OMByteBuffer()
		{
			initByteBuffer();
		}
		
		public OMByteBuffer(int iLen)
		{
			initByteBuffer(iLen);
		}
		
		public OMByteBuffer(byte [] ayInData)
		{
			initByteBuffer(ayInData);
		}
		
		public OMByteBuffer(byte [] ayInData, int iLen, bool bCopy)
		{
			if (bCopy)
			{
				initByteBuffer(ayInData, iLen);
			}
			else
			{
				// Without copying, the buffer shares the caller's array, so a later change on
				// either side is seen by the other, and capacity is the whole array even when iLen
				// is smaller.
				PRO_ayData = ayInData;
				PRO_iCurrentLen = iLen;
				PRO_iPhysicalLen = ayInData.Length;
			}
		}
		
		public OMByteBuffer(OMByteBuffer oBuffer)
		{
			OMappend(oBuffer);
		}
		
		public OMByteBuffer(byte [] ayInData, int iOffset, int iLength)
		{
			// The arguments are reordered here: this constructor takes the offset before the
			// length, while OMappend takes the length before the offset.
			OMappend(ayInData, iLength, iOffset);
		}
		
		public virtual void  OMappend(byte [] ayInData)
		{
			OMappend(ayInData, ayInData.Length, 0);
		}
		
		public virtual void  OMappend(System.String sInData)
		{
			if (sInData == null)
			{
				throw OMErrors.OMcreate(11, this, "OMappend");
			}
			byte[] ayData = OMMisc.OMtoBytes(sInData);
			OMappend(ayData, ayData.Length, 0);
		}
		
		
		public virtual void  OMappend(byte [] ayInData, int iLen)
		{
			OMappend(ayInData, iLen, 0);
		}
		
		public virtual void  OMappend(OMByteBuffer oInData)
		{
			if (oInData == null)
			{
				throw OMErrors.OMcreate(11, this, "OMappend");
			}
			OMappend(oInData.PRO_ayData, oInData.PRO_iCurrentLen);
		}
		
		public virtual void  OMappend(byte [] ayInData, int iLen, int iOffset)
		{
			if (ayInData == null)
			{
				throw OMErrors.OMcreate(11, this, "OMappendBuffer");
			}
			if (iLen + iOffset > ayInData.Length)
			{
				throw OMErrors.OMcreate(6, this, "OMappendBuffer");
			}
			// A buffer with no capacity, such as a new default one, gets a new array exactly iLen
			// long, which replaces any previous array.
			if (PRO_iPhysicalLen == 0)
			{
				initByteBuffer(ayInData, iLen, iOffset);
			}
			else if (PRO_iPhysicalLen >= PRO_iCurrentLen + iLen)
			{
				for (int iLoop = 0; iLoop < iLen; iLoop++)
				{
					PRO_ayData[PRO_iCurrentLen + iLoop] = ayInData[iLoop + iOffset];
				}
				PRO_iCurrentLen += iLen;
			}
			else if (PRO_iPhysicalLen * 2 >= PRO_iCurrentLen + iLen)
			{
				// Growth rule: with capacity 8 and 6 bytes used, appending 5 needs 11, which fits
				// in double the capacity, so the array grows to 16. Appending 20 instead needs 26,
				// which is more than 16, so the next branch sizes the array to exactly 26.
				growAndCopy(PRO_iPhysicalLen * 2, ayInData, iOffset, iLen);
			}
			else if (PRO_iPhysicalLen * 2 < PRO_iCurrentLen + iLen)
			{
				growAndCopy(PRO_iCurrentLen + iLen, ayInData, iOffset, iLen);
			}
		}
		
		public virtual byte [] OMgetData()
		{
			// Returns the backing array itself, not a copy, and it may be longer than the data;
			// read only the first OMgetCurLen bytes.
			return PRO_ayData;
		}
		
		public virtual System.String OMgetDataString()
		{
			if (PRO_iCurrentLen > 0)
			{
				return OMMisc.OMtoString(PRO_ayData, 0, PRO_iCurrentLen);
			}
			else
			{
				return "";
			}
		}
		
		public virtual void  OMreset()
		{
			// Keeps the array and its capacity, so the buffer can be refilled without
			// reallocating.
			PRO_iCurrentLen = 0;
		}
		
		public virtual int OMgetCurLen()
		{
			return PRO_iCurrentLen;
		}
		
		public virtual void  OMsetCurLen(int iLen)
		{
			if (iLen > PRO_iPhysicalLen || iLen < 0)
			{
				throw OMErrors.OMcreate(6, this, "OMsetCurLen");
			}
			PRO_iCurrentLen = iLen;
		}
		
		public virtual int OMgetPhysLen()
		{
			return PRO_iPhysicalLen;
		}
		
		public virtual int OMgetAvailable()
		{
			return PRO_iPhysicalLen - PRO_iCurrentLen;
		}
		
		public virtual void  OMgrow(int iLen)
		{
			int iLoop;
			// The new capacity is the current length plus iLen, so bytes beyond the current length
			// are dropped and the buffer can shrink: with 10 used of 32, OMgrow(4) leaves capacity
			// 14.
			byte [] ayTemp = new byte[PRO_iCurrentLen + iLen];
			for (iLoop = 0; iLoop < PRO_iCurrentLen; iLoop++)
			{
				ayTemp[iLoop] = PRO_ayData[iLoop];
			}
			PRO_iPhysicalLen = PRO_iCurrentLen + iLen;
			PRO_ayData = ayTemp;
		}
		
		public override System.String ToString()
		{
			StringBuilder oBuf = new StringBuilder();
			OMdump(oBuf);
			return oBuf.ToString();
		}
		
		public virtual void  OMdump()
		{
			StringBuilder oBuf = new StringBuilder();
			OMdump(oBuf);
			System.Console.Out.WriteLine(oBuf.ToString());
		}
		
		public virtual void  OMdump(StringBuilder oBuf)
		{
			oBuf.Append("OMByteBuffer <");
			oBuf.Append(String.Format("{0,10}", this.GetHashCode()));
			oBuf.Append("> : (");
			oBuf.Append(PRO_iCurrentLen + ", ");
			oBuf.Append(PRO_iPhysicalLen + ") ");
			oBuf.Append("[");
			for (int i = 0; i < PRO_iCurrentLen; i++)
			{
				// Bytes are written as decimal numbers with no separator, so the bytes 1,23 and
				// 12,3 both print as 123.
				oBuf.Append(PRO_ayData[i]);
			}
			oBuf.Append("]");
		}

		
		//*** PRO ***

		protected internal virtual void  initByteBuffer()
		{
			PRO_iCurrentLen = 0;
			PRO_iPhysicalLen = 0;
			PRO_ayData = null;
		}
		
		protected internal virtual void  initByteBuffer(int iLen)
		{
			initByteBuffer();
			PRO_ayData = new byte[iLen];
			PRO_iPhysicalLen = iLen;
		}
		
		protected internal virtual void  initByteBuffer(byte [] ayInData)
		{
			initByteBuffer(ayInData, ayInData.Length);
		}
		
		protected internal virtual void  initByteBuffer(byte [] ayInData, int iLen)
		{
			initByteBuffer(ayInData, iLen, 0);
		}
		
		protected internal virtual void  initByteBuffer(byte [] ayInData, int iLen, int iOffset)
		{
			initByteBuffer();
			PRO_ayData = new byte[iLen];
			for (int iLoop = 0; iLoop < iLen; iLoop++)
			{
				PRO_ayData[iLoop] = ayInData[iLoop + iOffset];
			}
			PRO_iCurrentLen = iLen;
			PRO_iPhysicalLen = iLen;
		}
		
		protected internal virtual void  growAndCopy(int iNewLen, byte [] ayInData, int iOffset, int iCurLen)
		{
			int iLoop;
			byte [] ayTemp = new byte[iNewLen];
			// Existing data is copied first, and the new bytes are placed right after it, starting
			// at the old current length.
			for (iLoop = 0; iLoop < PRO_iCurrentLen; iLoop++)
			{
				ayTemp[iLoop] = PRO_ayData[iLoop];
			}
			for (iLoop = 0; iLoop < iCurLen; iLoop++)
			{
				ayTemp[PRO_iCurrentLen + iLoop] = ayInData[iLoop + iOffset];
			}
			PRO_iCurrentLen += iCurLen;
			PRO_iPhysicalLen = iNewLen;
			PRO_ayData = ayTemp;
		}
	}
}
