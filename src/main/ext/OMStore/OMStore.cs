namespace com.prideren.omne.om;

using System;
using System.IO;

/*
  This class implements a random access file, where each record
  is of a constant length.  Records are numbered starting with 0
  and putting or getting a record beyond the end of file will
  result in the file being extended as necessary.  Allowable open 
  types are provided by constants RD, RW, and RC.  RD and RW permit 
  read-only and read-write access respectively.  RC permits access 
  but no use is allowed until reset is called which effectively 
  re-creates the file.

  Methods:
  public OMStore(String sDir, String sFile, int iType, int iRecLen)

  public OMStore(String sFile, int iRecLen)

  public synchronized void OMreset()
    effectively deletes the existing OMStore file and
    creates a new one.  The type of the existing file
    remains the same.

  public synchronized void OMdelete()
    delete the OMStore file.

  public synchronized void OMrename(String sName)
    renames an OMStore file.

  public synchronized void OMclose()
    closes an OMStore.  The Random Access file is closed; the
    basic control information remains and some functionality
    still exists.  This is mostly designed for finishing up
    work before termination and isn't mandatory.

  public synchronized void OMrename(String sName)

  public synchronized OMByteBuffer OMgetRec(long lRec)

  public synchronized void OMgetRec(long lRec, OMByteBuffer oBuffer)
     returns either the contents of the oBuffer passed in, or a reference 
     to an internal buffer.

  public synchronized void OMputRec(long lRec, OMByteBuffer oBuffer)

  public int OMgetRecLen()

  public long OMgetNumRecs()

  public int OMgetType()

  public String OMgetName()

  public OMStoreMeters OMgetMeters()
    get the meters.  resetting should be
    accomplished via OMresetMeters or calling OMreset.

  public void OMresetMeters()

  protected void getRec(long lRec, OMByteBuffer oBuffer)

  protected void putRec(long lRec, OMByteBuffer oBuffer)
*/

public class OMStore: OMPrimal {
    private int    PRI_iType;
    private int    PRI_iRecLen;
    /// <summary>
    /// Always file length / record length. Only a put beyond the end raises it.
    /// </summary>
    private long   PRI_lNumRecs;
    
    private FileInfo       PRI_oFile;
    private FileStream     PRI_oRAFile;
    /// <summary>
    /// Shared buffer returned by OMgetRec(long). Its content is overwritten by the next such call.
    /// </summary>
    private OMByteBuffer   PRI_oBuffer;
    private OMStoreMeters  PRI_oMeters;

    /// <summary>
    /// No directory (relative to the current directory) and read-write mode.
    /// </summary>
    public OMStore(string sFile, int iRecLen) 
        : this(null, sFile, OMPrimal.RW, iRecLen) {
    }


    public OMStore(string sDir, string sFile, int iType, int iRecLen)  {

	if (sFile == null || sFile.Length==0) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "OMStore");
	}
	if (iRecLen <= 0) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMStore");
	}

        if (sDir != null && sDir.Length>0) {
            PRI_oFile  = new FileInfo(Path.Combine(sDir, sFile));
        }
        else {
            PRI_oFile  = new FileInfo(sFile);
	}
	long length;

	try {
	    // Every mode opens with OpenOrCreate, so a missing file is created rather than reported.
	    switch (iType) {
		case OMPrimal.RD: 
		    PRI_oRAFile = new FileStream(PRI_oFile.FullName, 
   		        FileMode.OpenOrCreate,
			FileAccess.Read);
		    break;
		case OMPrimal.RW:
		// RC opens exactly like RW. Its restriction is that OMgetRec refuses to read.
		case OMPrimal.RC:
		    PRI_oRAFile = new FileStream(PRI_oFile.FullName, 
   		        FileMode.OpenOrCreate,
			FileAccess.ReadWrite);
		    break;
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMStore");
	    }
	}
	catch (ArgumentException e) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMStore");
	}
	catch (FileNotFoundException e) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "OMStore");
	}
	catch (System.Security.SecurityException e) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_SECURITY_MANAGER, this, "OMStore");
	}

	try {
	    length = PRI_oRAFile.Length;
	}
	catch (IOException e) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_IO_ERROR, this, "OMStore");
	}
	// An existing file must hold whole records. With iRecLen 100, a 300-byte file gives 3 records
	// and a 250-byte file is rejected.
	if (length  % iRecLen!=0) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMStore");
	}
	PRI_oBuffer = new OMByteBuffer(iRecLen);
	PRI_oMeters = new OMStoreMeters();

	PRI_iType   = iType;
	PRI_iRecLen = iRecLen;
	PRI_lNumRecs= length/iRecLen;
    }


    /// <summary>
    /// Deletes and recreates the file empty under the same directory and name. The type is kept, so
    /// an RC store still cannot be read through OMgetRec afterwards, and RD is refused.
    /// </summary>
    public virtual void OMreset() {
	string dirname, filename;
	  
	lock (this) {
	    switch (PRI_iType) {
		case OMPrimal.RD: 
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMreset");
		case OMPrimal.RW:
		case OMPrimal.RC:
		    break;
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMreset");
	    }

	    dirname = PRI_oFile.DirectoryName;
	    filename = PRI_oFile.Name;

	    // OMdelete takes the same lock, which is reentrant. It closes the stream and nulls it
	    // before the file is reopened.
	    OMdelete();
		
	    PRI_oFile = new FileInfo(Path.Combine(dirname, filename));
	    try {
		PRI_oRAFile = new FileStream(PRI_oFile.FullName, 
		    FileMode.OpenOrCreate, 
		    FileAccess.ReadWrite);
	    }
	    catch (ArgumentException e) {
	        throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMreset");
	    }
	    catch (FileNotFoundException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "OMreset");
	    }
	    catch (System.Security.SecurityException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_SECURITY_MANAGER, this, "OMreset");
	    }

	    // The count must match the new empty file, or getRec would accept indexes past its end.
	    PRI_lNumRecs = 0;		
	    PRI_oMeters.OMreset();
	}
    }//reset()


    public virtual void OMdelete() {
	lock (this) {
	    switch (PRI_iType) {
		case OMPrimal.RD: 
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMdelete");
		case OMPrimal.RW:
		case OMPrimal.RC:
		    break;
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMdelete");
	    }

	    if (PRI_oRAFile != null) {
		try {
		    PRI_oRAFile.Close();
		}
		catch (IOException e) {
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_IO_ERROR, this, "OMdelete");
		}
	    }

	    try {
		if (System.IO.File.Exists(PRI_oFile.FullName)) {
		    System.IO.File.Delete(PRI_oFile.FullName);
		}
	    }
	    catch(System.Security.SecurityException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_SECURITY_MANAGER, this, "OMdelete");
	    }
	    
	    PRI_oRAFile=null;
	}
    }//delate()


    public virtual void OMrename(string sName) {
	string     fullName; 
	lock (this) {
	    switch (PRI_iType) {
		case OMPrimal.RD: 
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMrename");
		case OMPrimal.RW:
		case OMPrimal.RC:
		    break;
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMrename");
	    }
		
	    if (sName == null || sName.Length == 0) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "OMrename");
	    }
		
	    try {
		if (System.IO.File.Exists(sName)) {
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_FILE_EXISTS, this, "OMrename");
		}
		
		fullName = Path.Combine(PRI_oFile.DirectoryName, sName);

		//close this opened file for the stream and change the file type information
		PRI_oRAFile.Close();
		
		try {
		    System.IO.File.Move(PRI_oFile.FullName, fullName);
		}
		catch (Exception) {
		    //the file keeps its old name, so open it again
		    PRI_oRAFile = new FileStream(PRI_oFile.FullName, 
			FileMode.OpenOrCreate, 
			FileAccess.ReadWrite);
		    throw;
		}
		// PRI_oFile moves to the new name only after a successful move.
		PRI_oFile = new FileInfo(fullName);  //active file is changed
		PRI_oRAFile= new FileStream(PRI_oFile.FullName, 
		    FileMode.OpenOrCreate, 
		    FileAccess.ReadWrite);
	    }
	    catch(System.Security.SecurityException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_SECURITY_MANAGER, this, "OMrename");
	    }
	    catch(IOException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_IO_ERROR, this, "OMrename");
	    }
	    catch(UnauthorizedAccessException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMrename");
	    }
	    catch(NotSupportedException e) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMrename");
	    }
	}
    }//OMrename()


    /// <summary>
    /// Only the stream is released. Name, type, count and meters remain, and any get or put
    /// afterwards fails on the null stream.
    /// </summary>
    public virtual void OMclose() {
	lock (this) {
	    if (PRI_oRAFile != null) {
		try {
		    PRI_oRAFile.Close();
		}
		catch (IOException e) {
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_IO_ERROR, this, "OMclose");
		}
	    }
	    PRI_oRAFile = null;
	}
    }//close()


    /// <summary>
    /// Returns the internal buffer, reset to hold just this record. The lock is released before
    /// return, so another call can overwrite it before the caller reads it.
    /// </summary>
    public virtual OMByteBuffer OMgetRec(long lRec) {
	OMByteBuffer buf;
	lock (this) {
	    switch (PRI_iType) {
		case OMPrimal.RD: 
		    break;
		case OMPrimal.RW:
		    break;
		case OMPrimal.RC:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMgetRec");
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMgetRec");
	    }

	    PRI_oBuffer.OMreset();
	    getRec(lRec, PRI_oBuffer);
	    buf = PRI_oBuffer;
	}
	return buf;
    }//OMgetRec()


    /// <summary>
    /// Appends the record after the caller's current content instead of replacing it. A buffer
    /// holding 10 bytes with iRecLen 100 ends with the record at offset 10 and a length of 110.
    /// </summary>
    public virtual void OMgetRec(long lRec, OMByteBuffer oBuffer) {
	lock (this) {
	    switch (PRI_iType) {
		case OMPrimal.RD: 
		    break;
		case OMPrimal.RW:
		    break;
		case OMPrimal.RC:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMgetRec");
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMgetRec");
	    }

	    if (oBuffer == null) {
		throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "OMgetRec");
	    }
	    getRec(lRec, oBuffer);
	}
    }//getRec()


    public virtual void OMputRec(long lRec, OMByteBuffer oBuffer) {
	lock (this) {
	    switch (PRI_iType) {
		case OMPrimal.RD: 
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMputRec");
		case OMPrimal.RW:
		case OMPrimal.RC:
		    if (oBuffer == null) {
			throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "OMputRec");
		    }
		    putRec(lRec, oBuffer);
		    break;
		default:
		    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "OMputRec");
	    }
	}
    }//putRec()


    public virtual int OMgetRecLen() {
	return PRI_iRecLen;
    }//OMgetRecLen()


    public virtual long OMgetNumRecs() {
	return PRI_lNumRecs;
    }//OMgetNumRecs()


    public virtual int OMgetType() {
	return PRI_iType;
    }//OMgetType()


    public virtual string OMgetName() {
	return PRI_oFile.Name;
    }//OMgetName()


    public virtual OMStoreMeters OMgetMeters() {
	return PRI_oMeters;
    }


    public virtual void OMresetMeters() {
	PRI_oMeters.OMreset();
    }


    protected internal virtual void getRec(long lRec, OMByteBuffer oBuffer) {
	if (PRI_oRAFile == null) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "getRec");
	}
	// Valid indexes are 0 to PRI_lNumRecs-1. Reads never extend the file, and an empty store
	// rejects every index.
	if (lRec > PRI_lNumRecs-1) {
	    throw OMErrors.OMcreate(7, this, "getRec");
	}
	if (lRec<0) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "getRec");
	}

	int orig_len=oBuffer.OMgetCurLen();
	
	//space left in buffer
	if (oBuffer.OMgetPhysLen()-orig_len < PRI_iRecLen) {
	    oBuffer.OMgrow(PRI_iRecLen);
	}
	
	try {
	    // The byte offset is computed in long. For example, iRecLen 64 and record 3 seek to 192.
	    PRI_oRAFile.Seek(PRI_iRecLen * lRec, SeekOrigin.Begin);
	    PRI_oRAFile.Read(oBuffer.OMgetData(), orig_len, PRI_iRecLen);
	}
	catch (EndOfStreamException e) {
	    throw OMErrors.OMcreate(7, this, "getRec");
	}
	catch (IOException e) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_IO_ERROR, this, "getRec");
	}
	oBuffer.OMsetCurLen(orig_len+PRI_iRecLen);
	PRI_oMeters.OMincFetches();
    }//getRec()


    protected internal virtual void putRec(long lRec, OMByteBuffer oBuffer) {
	if (PRI_oRAFile == null) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_NULL_PARAMETER, this, "putRec");
	}
	// The buffer must hold exactly one record. Writing past the end is allowed: record 10 in a
	// 3-record store sets the count to 11.
	if (lRec < 0 || oBuffer.OMgetCurLen()!= PRI_iRecLen) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_INT_RANGE, this, "putRec");
	}
	
	try {
	    PRI_oRAFile.Seek(PRI_iRecLen * lRec, SeekOrigin.Begin);
	    PRI_oRAFile.Write(oBuffer.OMgetData(), 0, PRI_iRecLen);
	}
	catch (IOException e) {
	    throw OMErrors.OMcreate(OMErrors.OM_ISE_IO_ERROR, this, "putRec");
	}
	
	if (lRec > PRI_lNumRecs-1) {
	    PRI_lNumRecs = lRec + 1;
	}
	PRI_oMeters.OMincStores();
    }//putRec


    /// <summary>
    /// Called from the finalizer, so close errors are swallowed rather than thrown.
    /// </summary>
    protected internal virtual void extinguish() {
	if (PRI_oRAFile != null) {
	    try {
		PRI_oRAFile.Close();
		PRI_oRAFile = null;
	    }
	    catch (Exception e) {}
	}
    }//extinguish()


    //from Object
    ~OMStore() {
	extinguish();
    }
}
