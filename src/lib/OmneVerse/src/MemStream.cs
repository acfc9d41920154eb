using System;
using System.IO;

namespace com.prideren.omne.om
{
/// <summary>
/// MemStream class implements a Stream object residing in memory
///
/// Client Status: Private
/// Server Status: Private
/// Audience: Private
/// </summary>

internal class MemStream: Stream
{
    /// <summary>
    /// Bytes before PRI_iPos have already been read; they stay in the buffer until the next Write
    /// drops them.
    /// </summary>
    private OMByteBuffer            PRI_oBuf;
    private int                     PRI_iPos;

    /// <summary>
    /// Default constructor
    /// </summary>
    public MemStream()
    {
        PRI_oBuf = new OMByteBuffer();
        PRI_iPos = 0;
    }

    /// <summary>
    /// Constructor with initial size of the buffer
    /// </summary>
    public MemStream(int iSize)
    {
        // PRI_iPos keeps its default of zero, as in the parameterless constructor.
        PRI_oBuf = new OMByteBuffer(iSize);
    }

    /// <summary>
    /// Read bytes from this buffer
    ///
    /// @param ayData Array of bytes to read to
    /// @param iOffset Index to start reading
    /// @param iCount Amount of bytes to read
    /// @exception IOException If there are any errors
    /// </summary>
    public override int Read(byte[] ayData, int iOffset, int iCount)
    {
        byte[]                 ayOrgData;
        int                    iAmt;
        int                    iOrgLen;
    
        ayOrgData = PRI_oBuf.OMgetData();
        // Unread bytes only, e.g. 10 bytes held with 4 already read leaves 6.
        iOrgLen = PRI_oBuf.OMgetCurLen()-PRI_iPos;
        // Copies at most what is unread, so once everything is read this returns 0, which Stream
        // readers take as end of stream.
        if (iCount < iOrgLen)
            iAmt = iCount;
        else
            iAmt = iOrgLen;

        for (int c = 0; c < iAmt; c++)
            ayData[iOffset+c] = ayOrgData[PRI_iPos+c];

        PRI_iPos += iAmt;
        return iAmt;
    }

    /// <summary>
    /// Write bytes to this buffer
    ///
    /// @param ayData Array of bytes to write from
    /// @param iOffset Index to start writing
    /// @param iCount Amount of bytes to write
    /// @exception IOException If there are any errors
    /// </summary>
    public override void Write(byte[] ayData, int iOffset, int iCount)
    {
        // Once something has been read, the buffer is rebuilt so read bytes are dropped and
        // PRI_iPos can go back to zero.
        if (PRI_iPos > 0)
        {
            OMByteBuffer                oNewBuf;
            byte[]                     ayOrgData;
            int                         iAmt;
            int                         iCurLen;
         
            iCurLen = PRI_oBuf.OMgetCurLen()-PRI_iPos;
            // Unread bytes plus new bytes, e.g. 10 held, 4 read, 3 written gives 6 + 3 = 9.
            iAmt = PRI_oBuf.OMgetCurLen() + iCount - PRI_iPos;

            oNewBuf = new OMByteBuffer(iAmt);
            ayOrgData = PRI_oBuf.OMgetData();
            // Unread part first, so the next Read returns old data before the new.
            oNewBuf.OMappend(ayOrgData, iCurLen, PRI_iPos);
            oNewBuf.OMappend(ayData, iCount, iOffset);
            PRI_oBuf = oNewBuf;
            PRI_iPos = 0;
        }
        else
            PRI_oBuf.OMappend(ayData, iCount, iOffset);
    }

    /// <summary>
    /// Returns whether data are readable
    ///
    /// @return true
    /// </summary>
    public override bool CanRead
    { 
        get { return true; }
    }

    /// <summary>
    /// Returns whether seek operations is supported
    ///
    /// @return false
    /// </summary>
    public override bool CanSeek 
    {
        get {return false; }
    }

    /// <summary>
    /// Returns whether write operations is supported
    ///
    /// @return true
    /// </summary>
    public override bool CanWrite 
    {
        get {return true; }
    }

    /// <summary>
    /// Flushes the buffer
    /// </summary>
    public override void Flush()
    { }

    /// <summary>
    /// Return number of bytes in the buffer
    ///
    /// @return Current length
    /// </summary>
    public override long Length 
    {
        // Counts bytes already read as well, until the next Write rebuilds the buffer.
        get { return PRI_oBuf.OMgetCurLen(); }
    }

    /// <summary>
    /// Return current read position
    ///
    /// @return Current position
    /// </summary>
    public override long Position
    {
        get { return PRI_iPos; }
        set { }
    }

    /// <summary>
    /// Seek a position
    ///
    /// @return 0
    /// </summary>
        public override long Seek(
       /// New position to seek
        long lOffset,
   
        SeekOrigin lOrigin)
    {
        // provide placeholder in case it is inherited
        return 0;
    }

    /// <summary>
    /// Sets length of the buffer
    /// </summary>
    public override void SetLength(
        /// New length
        long lLen)
    {
        // provide placeholder in case it is inherited
    }
}
}
