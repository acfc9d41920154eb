namespace com.prideren.omne.om {

using System;
using System.IO;

/// <summary>
/// Keeps numbered messages in a data file (name + ".d") with a fixed-size index in a separate
/// OMStore (name + ".i"). Each data record is a 12-byte header, the payload and a 4-byte trailer.
/// Each index entry is 12 bytes holding offset, size and flag.
/// </summary>
public class OMMsgStore : OMPrimal {

// BEGIN Constant definitions

public const String DATA_SUFFIX = ".d";
public const String INDEX_SUFFIX = ".i";

/// <summary>
/// Returned by the buffer-filling OMgetFirstRec and OMgetNextRec when no record is left.
/// </summary>
public const long NO_RECORD = -1;

/// <summary>
/// Only these two flag values are legal in a header or index entry; any other value is treated as
/// corruption.
/// </summary>
protected static byte VALID = 1;
protected static byte INVALID = 0;
protected const String TEMP_SUFFIX = "_temporary";

/// <summary>
/// Each field is 4 bytes, but only the first byte of the flag field is ever read or written.
/// </summary>
protected const int IX_OFFSET_LEN = 4;
protected const int IX_SIZE_LEN = 4;
protected const int IX_FLAG_LEN = 4;
protected const int HDR_SIZE_LEN = 4;
protected const int HDR_NUM_LEN = 4;
protected const int HDR_FLAG_LEN = 4;
protected const int TRAILER_SIZE_LEN = 4;

protected const int IX_OFFSET_OFF = 0;
protected static int IX_SIZE_OFF = IX_OFFSET_OFF + IX_OFFSET_LEN;
/// <summary>
/// Index entry: offset at 0, size at 4, flag at 8. Header: size at 0, record number at 4, flag at
/// 8.
/// </summary>
protected static int IX_FLAG_OFF = IX_SIZE_OFF + IX_SIZE_LEN;

protected const int HDR_SIZE_OFF = 0;
protected static int HDR_NUM_OFF = HDR_SIZE_OFF + HDR_SIZE_LEN;
protected static int HDR_FLAG_OFF = HDR_NUM_OFF + HDR_NUM_LEN;

protected const int TRAILER_SIZE_OFF = 0;

protected static int IX_LEN = IX_OFFSET_LEN + IX_SIZE_LEN + IX_FLAG_LEN; // 12
protected static int HDR_LEN = HDR_SIZE_LEN + HDR_NUM_LEN + HDR_FLAG_LEN; // 12
protected static int TRAILER_LEN = TRAILER_SIZE_LEN; //4

/// <summary>
/// Cursor value before the first record. getNextRec increments before reading, so record 0 is
/// examined first.
/// </summary>
protected static long PRE_INDEX = -1;

// END Constant definitions

// BEGIN Property definitions (private members named PRI_xxx)

String PRI_sName;
String PRI_sDir;
System.IO.FileInfo PRI_oFile;
System.IO.FileStream PRI_oData;
OMStore PRI_oIndex;

OMByteBuffer PRI_oIndexBuf;
OMByteBuffer PRI_oDataBuf;
OMByteBuffer PRI_oResBuf;
OMByteBuffer PRI_oHdrBuf;

OMMsgStoreMeters PRI_oMeters;

int PRI_iType;
byte[] PRI_ayIx, PRI_ayData, PRI_ayHdr;
long PRI_lIxOffSet, PRI_lIxSize;
byte PRI_bIxValid;
long PRI_lHdrSize, PRI_lHdrNum;
byte PRI_bHdrValid;
long PRI_lCurRec;

// END Property definitions (private members named PRI_xxx)

public OMMsgStore (String sName)
     : this (null, sName, OMMsgStoreTypes.READ_WRITE, false) { ; }

/// <summary>
/// With bRecreate the index is rebuilt by scanning the data file; without it an existing index is
/// opened as is.
/// </summary>
public OMMsgStore (String sDir, String sName, int iType, bool bRecreate) {

         if (sName == null || sName.Length == 0) {
               throw OMErrors.OMcreate (OMErrors.IO_BAD_NAME, this, "OMMsgStore");
               }

         if (sDir != null && sDir.Length > 0)
              PRI_oFile = new FileInfo (Path.Combine (sDir, sName + DATA_SUFFIX));
         else PRI_oFile = new FileInfo (sName + DATA_SUFFIX);

         try {

              switch (iType) {

                   case OMMsgStoreTypes.READ_ONLY:
                        // If the program wants to recreate it but it's read-only,
                        // throw a bad type exception instead of a read-only one,
                        // since the error of wanting to recreate a read only msg
                        // store is an error in program logic rather than an
                        // exception condition.

                        if (bRecreate)
                             throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMMsgStore");

                        PRI_oData = new System.IO.FileStream (PRI_oFile.FullName, FileMode.OpenOrCreate, FileAccess.Read);
                        break;

                   case OMMsgStoreTypes.READ_WRITE:
                   case OMMsgStoreTypes.TEMP_LAST:
                        PRI_oData = new System.IO.FileStream (PRI_oFile.FullName,
                                      FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        break;

                   default:
                        throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMMsgStore");
                        }

              }
         catch (ArgumentException) {
                    throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMMsgStore");
                    }
         catch (System.IO.FileNotFoundException) {
                    throw OMErrors.OMcreate (OMErrors.IO_BAD_NAME, this, "OMMsgStore");
                    }
         catch (System.Security.SecurityException) {
                    throw OMErrors.OMcreate (OMErrors.IO_SECURITY, this, "OMMsgStore");
                    }

         PRI_sName = sName;
         PRI_sDir = sDir;

         PRI_oIndexBuf = new OMByteBuffer (IX_LEN);
         PRI_oHdrBuf = new OMByteBuffer (HDR_LEN);
         PRI_oDataBuf = new OMByteBuffer ();
         PRI_oResBuf = new OMByteBuffer ();

         PRI_oMeters = new OMMsgStoreMeters ();

         PRI_iType = iType;

         // On every failure below the data file is closed again before rethrowing, so a failed
         // constructor leaves no open data handle.
         if (bRecreate) {
              // Recreate an existing index, if at all possible.
              try { OMrecreateIndex (); }
              catch (OMException e) {
                        try { PRI_oData.Close (); } catch (System.Exception) { ; }
                        throw OMErrors.OMappend (e, OMErrors.I_OM_CREATE, this, "OMMsgStore");
                        }
               }
         else
              // Try to open an existing index.
              try {
                   // Create the existing OMStore. OMStore won't recreate it.
                   PRI_oIndex = new OMStore (sDir, sName + INDEX_SUFFIX, iType, IX_LEN);

                   // However, if the data file is non-empty and the index file
                   // is empty, then the index file has somehow become lost.
                   // In that case, delete the empty index file and fail.
                   if (PRI_oData.Length != 0 && PRI_oIndex.OMgetNumRecs () == 0) {
                         // The store stays unusable. Opening it again with bRecreate set rebuilds
                         // the index from the data file.
                         try { PRI_oIndex.OMdelete (); PRI_oIndex.OMclose (); }
                         catch (System.Exception) { ; }
                         throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "OMMsgStore");
                         }
                   }
              catch (OMException e) {
                        try { PRI_oData.Close (); } catch (System.Exception) { ; }
                        throw OMErrors.OMappend (e, OMErrors.I_OM_CREATE, this, "OMMsgStore");
                        }
         }

public virtual void OMreset () {

         // Resets a message store to its empty state.

         lock (this) {

         String sDir, sName;

         // Read-only stores cannot be reset, deleted, renamed or rebuilt; those methods throw
         // IO_BAD_TYPE for them.
         switch (PRI_iType) {
             case OMMsgStoreTypes.READ_WRITE:
             case OMMsgStoreTypes.TEMP_LAST: break;
             default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMreset");
             }

         // Taken before the file is deleted so the data file can be recreated at the same path.
         sDir = PRI_oFile.DirectoryName;
         sName = PRI_oFile.Name;

         // Close up the data file.
         if (PRI_oData != null)
              try {

                   PRI_oData.Close ();

                   }
              catch (System.IO.IOException) {
                        throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMreset");
                        }

         // Delete the data file.
         try { if (System.IO.File.Exists (PRI_oFile.FullName))
                        System.IO.File.Delete (PRI_oFile.FullName); }

         catch (System.Security.SecurityException) {
                   throw OMErrors.OMcreate (OMErrors.IO_SECURITY, this, "OMreset");
                   }

         // Recreate the data file.
         PRI_oFile = new System.IO.FileInfo (Path.Combine (sDir, sName));

         try { PRI_oData = new System.IO.FileStream (PRI_oFile.FullName,
                              FileMode.OpenOrCreate, FileAccess.ReadWrite); }
          catch (ArgumentException) {
                                        throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMreset");
                                        }
          catch (System.IO.FileNotFoundException) {
                                                      throw OMErrors.OMcreate (OMErrors.IO_BAD_NAME, this, "OMreset");
                                                      }
          catch (System.Security.SecurityException) {
                                                        throw OMErrors.OMcreate (OMErrors.IO_SECURITY, this, "OMreset");
                                                        }

         // Reset the index file.
         try {                                               PRI_oIndex.OMreset (); }
         catch (OMException e) {
                                   // If the index cannot be reset, the new empty data file is
                                   // removed too, so data and index are not left out of step.
                                   try { PRI_oData.Close ();
                                         if (System.IO.File.Exists (PRI_oFile.FullName))
                                                System.IO.File.Delete (PRI_oFile.FullName); }
                                   catch (System.Exception) { ; }
                                   throw OMErrors.OMappend (e, OMErrors.I_OM_CREATE, this, "OMreset");
                                   }

         // Reset the meters.
         PRI_oMeters.OMreset ();

         }
         }

public virtual void OMdelete () {

         // Deletes a message store.
         // If OMdelete throws an exception, the message store may not have been deleted.

         lock (this) {

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_WRITE:
              case OMMsgStoreTypes.TEMP_LAST: break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMdelete");
              }

         // Close up the data file.
         if (PRI_oData != null)
              try {

                   PRI_oData.Close ();

                   }
              catch (System.IO.IOException) {
                        throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMdelete");
                        }

         // Delete the data file.
         try { if (System.IO.File.Exists (PRI_oFile.FullName))
                        System.IO.File.Delete (PRI_oFile.FullName); }

         catch (System.Security.SecurityException) {
                   throw OMErrors.OMcreate (OMErrors.IO_SECURITY, this, "OMdelete");
                   }

         // Delete the index file.
         PRI_oIndex.OMdelete ();
         // With both handles null, later record reads and writes throw IO_NONOPEN.
         PRI_oIndex = null;
         PRI_oData = null;

         }
         }

public virtual void OMclose () {

         // Closes a message store, but does not delete it.

         lock (this) {

         // Close up the data file.
         if (PRI_oData != null)
              try {

                   PRI_oData.Close ();

                   }
              catch (System.IO.IOException) {
                        throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMdelete");
                        }

         // Close up the index file.
         PRI_oIndex.OMclose();
         PRI_oIndex = null;
         PRI_oData = null;

         }
         }

public virtual void OMrename (String sName) {

         // Renames a message store.

         lock (this) {

         String sFullName;

         // Check that the message store actually exists.
         if (PRI_oData == null)
               throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "OMrename");

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_WRITE:
              case OMMsgStoreTypes.TEMP_LAST: break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMrename");
              }

         if (sName == null || sName.Length == 0)
              throw OMErrors.OMcreate (OMErrors.IO_BAD_NAME, this, "OMrename");

         try {

                  // Check that a message store with the new name doesn't already
                  // exist.
                  if (System.IO.File.Exists (sName + DATA_SUFFIX))
                      throw OMErrors.OMcreate (OMErrors.IO_EXISTS, this, "OMrename");

                  // The new name stays in the store's current directory.
                  sFullName = Path.Combine (PRI_oFile.DirectoryName, sName + DATA_SUFFIX);

                  // Close up the data file.
                  PRI_oData.Close ();

                  // Rename it.
                  try {
                       // The data file must be closed before File.Move. If the move fails, the
                       // file is reopened under its old name and the exception goes on to the
                       // catches below, which map it to an OM error.
                       System.IO.File.Move (PRI_oFile.FullName, sFullName);
                       }
                  catch (Exception) {
                       // the file keeps its old name, so open it again
                       PRI_oData = new System.IO.FileStream (PRI_oFile.FullName,
                                        FileMode.OpenOrCreate, FileAccess.ReadWrite);
                       throw;
                       }

                  PRI_oFile = new System.IO.FileInfo (sFullName);

                  // Open the new data file.
                  PRI_oData = new System.IO.FileStream (PRI_oFile.FullName,
                                        FileMode.OpenOrCreate, FileAccess.ReadWrite);

                  }
             catch (System.Security.SecurityException) {
                       throw OMErrors.OMcreate (OMErrors.IO_SECURITY, this, "OMrename");
                       }
             catch (System.IO.IOException) {
                       throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMrename");
                       }
             catch (System.UnauthorizedAccessException) {
                       throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMrename");
                       }
             catch (System.NotSupportedException) {
                       throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMrename");
                       }

         // The index is renamed only after the data file was moved and reopened.
         PRI_oIndex.OMrename (sName + INDEX_SUFFIX);

         }
         }

/// <summary>
/// Rebuilds the index by walking the data file record by record from offset 0. Example: two
/// 100-byte payloads give records of 12 + 100 + 4 = 116 bytes at offsets 0 and 116, for a data
/// length of 232.
/// </summary>
public void OMrecreateIndex () {

         // Recreates the index to a message store.

         lock (this) {

         OMByteBuffer hdr_buf;
         long datalen, off, curlen;
         long hdrsize, hdrnum;
         byte flag;
         byte[] ay_hdr_buf;
         long reqlen;

         // Check that the message store actually exists.
         if (PRI_oData == null) {
               throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "OMrecreateIndex");
               }

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_WRITE:
              case OMMsgStoreTypes.TEMP_LAST: break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMrecreateIndex");
              }

         // Discard any existing index file.
         if (PRI_oIndex != null)
             PRI_oIndex.OMdelete ();

         hdr_buf = new OMByteBuffer (HDR_LEN);
         // The new index uses the same directory, name and type as the data file.
         PRI_oIndex = new OMStore (PRI_sDir, PRI_sName + INDEX_SUFFIX, PRI_iType, IX_LEN);

         try { datalen = PRI_oData.Length; }
         catch (System.IO.IOException) {
                                           throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMrecreateIndex");
                                           }
         off = 0;
         curlen = datalen - off;

         ay_hdr_buf = hdr_buf.OMgetData ();
         hdr_buf.OMsetCurLen (HDR_LEN);

         try { PRI_oData.Seek (0, SeekOrigin.Begin); }
         catch (System.IO.EndOfStreamException) {
                                                    throw OMErrors.OMcreate (OMErrors.IO_NODATA, this, "OMrecreateIndex");
                                                    }
         catch (System.IO.IOException) {
                                           throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMrecreateIndex");
                                           }

         // Read the headers and recreate the index, until there is
         // nothing left to index.

         while (curlen > 0) {

              // If the file is shorter than a header, it is maimed.

              if (curlen < HDR_LEN)
                   throw OMErrors.OMcreate (OMErrors.IO_MAIMED, this, "OMrecreateIndex");

              try {                   PRI_oData.Read (hdr_buf.OMgetData (), 0, HDR_LEN); }
              catch (System.IO.EndOfStreamException) {
                  throw OMErrors.OMcreate (OMErrors.IO_MAIMED, this, "OMrecreateIndex");
                  }
              catch (System.IO.IOException) {
                  throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMrecreateIndex");
                  }

              hdrsize = OMMisc.OMconvertBytesToUInt (ay_hdr_buf, HDR_SIZE_OFF);
              hdrnum = OMMisc.OMconvertBytesToUInt (ay_hdr_buf, HDR_NUM_OFF);
              flag = ay_hdr_buf[HDR_FLAG_OFF];

              // A record's header, payload and trailer must all fit in what remains of the file; a
              // shorter tail means the file is maimed.
              reqlen = HDR_LEN + hdrsize + TRAILER_LEN;
              if (reqlen > curlen)
                   throw OMErrors.OMcreate (OMErrors.IO_MAIMED, this, "OMrecreateIndex");

              // If message is valid, add it into the index.

              if (flag == VALID) {

                    PRI_lIxOffSet = off;
                    PRI_lIxSize = hdrsize;
                    PRI_bIxValid = VALID;

                    // The entry is written at the record number stored in the header, so numbers
                    // survive a rebuild. Invalid records get no entry.
                    writeIndex (hdrnum);

                }
              else if (flag != INVALID)
                  throw OMErrors.OMcreate (OMErrors.IO_MAIMED, this, "OMrecreateIndex");

              // Step to the next message.

              try { PRI_oData.Seek (off+reqlen, SeekOrigin.Begin); }
              catch (System.IO.IOException) {
                   throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "OMrecreateIndex");
                   }
              off = off+reqlen;
              curlen = datalen - off;

             }
         }
         }

/// <summary>
/// Compacts the store. Valid records are copied with their numbers into a fresh temporary store,
/// this store is deleted, and the temporary store is renamed and taken over. Space from deleted or
/// replaced records is freed.
/// </summary>
public void OMrecreateData () {

         // Recreates the data for a message store, which becomes identical to that
         // of this message store.

         lock (this) {

         OMMsgStore temp = null;
         String temp_name;
         int iter = 0;
         bool created = false;
         bool success = false;
         bool rth_error = false;
         OMException rth_exc = null;

         // Check that the message store actually exists.
         if (PRI_oData == null)
               throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "OMrecreateData");

         // This operation can only be done for a read-write message store: otherwise
         // the temporary file which has to be created would add garbage to the store.

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_WRITE:
              case OMMsgStoreTypes.TEMP_LAST: break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMrecreateData");
              }

         try {

         // Create a temporary message store to work on.
         // The message store name is the name of this message store, with
         // the suffix TEMP_SUFFIX attached.

             while (!created) {

                   // Example: for store "q" the candidates are "q_temporary0", "q_temporary1" and
                   // so on. A candidate is used only if both its data and index are empty.
                   temp_name = PRI_sName + TEMP_SUFFIX + iter;
                   temp = new OMMsgStore (PRI_sDir, temp_name, PRI_iType, false);

                   // Check if this temporary message store already existed with
                   // garbage values. If so, keep on trying till we find one the
                   // doesn't already exist.
                   if (temp.PRI_oData.Length == 0 && temp.PRI_oIndex.OMgetNumRecs () == 0)
                            created = true;
                   else { temp.OMclose (); iter++; }
                   }

         // Copy all the messages into the temporary message store, preserving
         // the record numbers.

         PRI_oResBuf.OMreset ();
         // Starts at PRE_INDEX because getNextRec advances before reading. The shared result
         // buffer is emptied after each copy.
         for (PRI_lCurRec = PRE_INDEX; getNextRec (PRI_oResBuf); PRI_oResBuf.OMreset ())
              temp.OMputRec (PRI_lCurRec, PRI_oResBuf);

         // Delete this message store.
         OMdelete ();

         // Rename the temporary message store.
         temp.OMrename (PRI_sName);

         // Assume the identity of the temporary message store.
         PRI_oFile = temp.PRI_oFile;
         PRI_oData = temp.PRI_oData;
         PRI_oIndex = temp.PRI_oIndex;
         temp.PRI_oData = null; temp.PRI_oIndex = null;	// now ours: temp's finalizer must not close them

         // Set only after the handles are transferred, so the finally block deletes the temporary
         // store only on failure.
         success = true;

         OMresetMeters ();

         }
         catch (OMException e) { rth_error = true;
                                // Every failure is rethrown from the finally block as
                                // I_OM_RECREATE, after the temporary store is cleaned up.
                                rth_exc = OMErrors.OMappend (e, OMErrors.I_OM_RECREATE, this, "OMrecreateData");
                               }
         catch (System.Exception) { rth_error = true;
                                    rth_exc = OMErrors.OMcreate (OMErrors.I_OM_RECREATE, this, "OMrecreateData");
                                   }
         finally {
                  if (!success && temp != null)
                           try { temp.OMdelete (); temp.OMclose (); }
                           catch (System.Exception) { ; }

                  if (rth_error)
                      throw rth_exc;
                 }

         }
         }

public virtual String OMgetName () { return PRI_sName; }
public virtual int OMgetType () { return  PRI_iType; }

/// <summary>
/// Returns this store's shared result buffer, which the next buffer-less OMgetRec, OMgetFirstRec or
/// OMgetNextRec overwrites. The read methods reject TEMP_LAST stores.
/// </summary>
public virtual OMByteBuffer OMgetRec (long lRec) {

         // Gets the message with number rec in the message store.
         // If the record does not exist, the returned buffer is empty.

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_ONLY: break;
              case OMMsgStoreTypes.READ_WRITE: break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMgetRec");
              }

         PRI_oResBuf.OMreset ();

         getRec (lRec, PRI_oResBuf);

         return PRI_oResBuf;
         }

public virtual void OMgetRec (long lRec, OMByteBuffer oBuffer) {

         // Gets the message with number rec in the message store.
         // The message is put in oBuffer.
         // If the record does not exist, nothing is done.

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_ONLY: break;
              case OMMsgStoreTypes.READ_WRITE: break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMgetRec");
              }

         // Check that the buffer argument is valid.
         if (oBuffer == null) {
               throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMgetRec");
               }

         // Actually get the message.
         getRec (lRec, oBuffer);

         }

public virtual void OMputRec (long lRec, OMByteBuffer oBuffer) {

         // Puts the message into the message store in the place
         // specified by rec.
         // If rec already exists, the old message is invalidated first.

         switch (PRI_iType) {
              case OMMsgStoreTypes.READ_ONLY:
                                throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMputRec");
              case OMMsgStoreTypes.READ_WRITE:
              case OMMsgStoreTypes.TEMP_LAST:
                 break;
              default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMputRec");
              }

         // Check that the buffer argument is valid.
         if (oBuffer == null) {
               throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMputRec");
               }

         // Actually put the message.
         putRec (lRec, oBuffer);

         }

public virtual bool OMdelRec (long lRec) {

         // Deletes the message with number rec.
         // If the record doesn't exist, returns false.
         // On success, returns true.
         // Throws an exception on failure.

         if (PRI_oData == null) throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "OMdelRec");

         switch (PRI_iType) {
             case OMMsgStoreTypes.READ_WRITE:
             case OMMsgStoreTypes.TEMP_LAST: break;
             default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMdelRec");
             }

         // Negative numbers throw. A number past the end, or one already invalid, returns false.
         if (lRec < 0) throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMdelRec");

         if (!readIndex (lRec)) return false;

         // Invalidate the index entry and replace it.
         PRI_bIxValid = INVALID;
         // The index entry is invalidated before the header; both keep the old offset and size.
         // The payload bytes stay in the file until OMrecreateData.
         writeIndex (lRec);

         // Invalidate the header and replace it.
         PRI_lHdrSize = PRI_lIxSize;
         PRI_lHdrNum = lRec;
         PRI_bHdrValid = INVALID;
         writeHdr (PRI_lIxOffSet);

         // Update the meters.
         PRI_oMeters.OMincDeletions ();

         // There is no need to actually physically delete the message: this can be
         // done later when the message store is recreated.

         return true;
         }

public virtual OMMsgStoreEntry OMgetFirstRec () {

         // Gets the first message in the message store.
         // Returns null if message store is empty.

         switch (PRI_iType) {
             case OMMsgStoreTypes.READ_ONLY: break;
             case OMMsgStoreTypes.READ_WRITE: break;
             default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMgetFirstRec");
             }

         PRI_oResBuf.OMreset ();

         // Rewinds the cursor, so OMgetNextRec continues from the record returned here.
         PRI_lCurRec = PRE_INDEX;
         if (getNextRec (PRI_oResBuf))
             return new OMMsgStoreEntry (PRI_oResBuf, PRI_lCurRec);

         return null;
         }

public virtual long OMgetFirstRec (OMByteBuffer oBuffer) {

         // Gets the first message in the message store.
         // Returns NO_RECORD on failure, otherwise the record number of
         // the message gotten. The message itself is put in oBuffer.

         switch (PRI_iType) {
             case OMMsgStoreTypes.READ_ONLY: break;
             case OMMsgStoreTypes.READ_WRITE: break;
             default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMgetFirstRec");
             }

         // Check that the buffer argument is valid.
         if (oBuffer == null) 
             throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMgetFirstRec");

         PRI_lCurRec = PRE_INDEX;
         if (getNextRec (oBuffer)) return PRI_lCurRec;

         return NO_RECORD;
         }

public virtual OMMsgStoreEntry OMgetNextRec () {

         // Gets the next message in the message store.
         // Returns null if there are no more messages.

         switch (PRI_iType) {
             case OMMsgStoreTypes.READ_ONLY: break;
             case OMMsgStoreTypes.READ_WRITE: break;
             default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMgetNextRec");
             }

         PRI_oResBuf.OMreset ();

         if (getNextRec (PRI_oResBuf))
             return new OMMsgStoreEntry (PRI_oResBuf, PRI_lCurRec);

         return null;
         }

public virtual long OMgetNextRec (OMByteBuffer oBuffer) {

         // Gets the next message in the message store.
         // Returns NO_RECORD on failure, otherwise the record number of
         // the message gotten. The message itself is put in oBuffer.

         switch (PRI_iType) {
             case OMMsgStoreTypes.READ_ONLY: break;
             case OMMsgStoreTypes.READ_WRITE: break;
             default: throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "OMgetNextRec");
             }

         // Check that the buffer argument is valid.
         if (oBuffer == null)
             throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMgetNextRec");

         if (getNextRec (oBuffer)) return PRI_lCurRec;

         return NO_RECORD;
         }

public virtual OMMsgStoreMeters OMgetMeters () { return PRI_oMeters; }
public virtual void OMresetMeters () {PRI_oMeters.OMreset (); }

// "Protected internal" methods: these are accessible from subclasses
// of this class and from all other classes in the same assembly.

//////////////////////////////// protected internal ////////////////////////////////

protected internal virtual bool getRec (long lRec, OMByteBuffer oBuf) {


// Note that you can get a record that isn't visible, i.e., that has been deleted
// or is unfinished. Callers of this method have to check that the record setup is
// valid themselves.

         if (PRI_oData == null)
               throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "getRec");

         if (lRec < 0)
               throw OMErrors.OMcreate (OMErrors.IO_BAD_TYPE, this, "getRec");

         // Read the index entry.
         if (!readIndex (lRec)) return false;

         // Read the data.
         if (!readData (lRec)) return false;

         // Copy data into user buffer.
         // Since readData puts the data in the buffer, the user
         // buffer will not share the storage of the data buffer.
         // if this were not so, subsequent sizes, etc. would be off.
         oBuf.OMappend (PRI_ayData, (int)PRI_lIxSize, HDR_LEN);

         // Update meters.
         PRI_oMeters.OMincFetches ();

         return true;
         }

protected internal virtual void putRec (long lRec, OMByteBuffer oBuf) {

         if (PRI_oData == null)
               throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "putRec");

         // Update the index if possible.

         if (readIndex (lRec)) {

               // Invalidate the header and replace it.
               PRI_lHdrSize = PRI_lIxSize;
               // An existing version keeps its bytes but gets an invalid header; the new version
               // is always appended at the end of the file.
               PRI_lHdrNum = lRec;
               PRI_bHdrValid = INVALID;
               writeHdr (PRI_lIxOffSet);

               }

         // Write the data to the data file.
         writeData (lRec, oBuf);

         // These values fill every gap entry below. Example: with 3 index entries, putting record
         // 6 writes entries 3, 4 and 5 as invalid with offset and size 0, then entry 6.
         PRI_lIxSize = 0;
         PRI_lIxOffSet = 0;
         PRI_bIxValid = INVALID;

         // Start at record one greater than the maximum index in the file, so
         // that all unwritten record entries are filled as invalid.

         for (int i=(int)PRI_oIndex.OMgetNumRecs (); i<(int)lRec; i++)
             writeIndex (i);

         try {
              // The record just appended ends the file, so its start is the length minus header,
              // trailer and payload. Example: a 200-byte file with a 100-byte payload appended is
              // 316 bytes long, and 316 - 12 - 4 - 100 = 200.
              PRI_lIxOffSet = PRI_oData.Length - HDR_LEN - TRAILER_LEN - oBuf.OMgetCurLen ();
             }
         catch (System.IO.IOException) {
                       throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "putRec");
                      }
         PRI_lIxSize = oBuf.OMgetCurLen ();
         // The index entry is written last. If that write never happens, the header is already
         // valid, so OMrecreateIndex still finds the record.
         PRI_bIxValid = VALID;

         // Write the index entry.
         writeIndex (lRec);

         // Update meters.
         PRI_oMeters.OMincStores ();

         }

/// <summary>
/// Returns false for a number past the end of the index or an invalid entry. Throws BAD_CORRUPTION
/// for any other flag, a negative offset, or a size of zero or less.
/// </summary>
protected internal virtual bool readIndex (long lRec) {

         // Reads the index entry into the appropriate property.

         PRI_oIndexBuf.OMreset ();

         try { PRI_oIndex.OMgetRec (lRec, PRI_oIndexBuf); }
         catch (OMException e) {
                      // Only end-of-index becomes false; every other OMException propagates.
                      if (e.OMgetLastError () == OMErrors.EOF_RECORD_NOT_FOUND)
                          return false;

                      throw e;
                      }

         PRI_ayIx = PRI_oIndexBuf.OMgetData ();

         PRI_lIxOffSet = OMMisc.OMconvertBytesToUInt (PRI_ayIx, IX_OFFSET_OFF);
         PRI_lIxSize = OMMisc.OMconvertBytesToUInt (PRI_ayIx, IX_SIZE_OFF);
         PRI_bIxValid = PRI_ayIx[IX_FLAG_OFF];

         // Check that the record is valid.

         if (PRI_bIxValid == INVALID) return false;
         if (PRI_bIxValid != VALID)
             throw OMErrors.OMcreate (OMErrors.BAD_CORRUPTION, this, "readIndex");

         // Check that the record offset and size are actually valid.

         if (PRI_lIxOffSet < 0 || PRI_lIxSize <= 0)
             throw OMErrors.OMcreate (OMErrors.BAD_CORRUPTION, this, "readIndex");

         return true;
         }

protected internal virtual bool readData (long lRec) {

         // This method reads the header and the data. The index will already have been read.

         int totlen;

         // Reset and grow the buffer if needed.

         totlen = HDR_LEN + (int)PRI_lIxSize + TRAILER_LEN;

         PRI_oDataBuf.OMreset ();
         // The shared buffer is grown to hold the whole record; its contents are replaced on each
         // read.
         if (PRI_oDataBuf.OMgetPhysLen () < totlen)
                  PRI_oDataBuf.OMgrow (totlen);

         try {

              PRI_oData.Seek (PRI_lIxOffSet, SeekOrigin.Begin);
              PRI_oData.Read (PRI_oDataBuf.OMgetData (), 0, totlen);

              }
         catch (System.IO.EndOfStreamException) { return false; }

         catch (System.IO.IOException) {
                   throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "readData");
                   }

         // Set the current length as the length of the headers and record-size.
         PRI_oDataBuf.OMsetCurLen (totlen);

         PRI_ayData = PRI_oDataBuf.OMgetData ();

         PRI_lHdrSize = OMMisc.OMconvertBytesToUInt (PRI_ayData, HDR_SIZE_OFF);
         PRI_lHdrNum = OMMisc.OMconvertBytesToUInt (PRI_ayData, HDR_NUM_OFF);
         PRI_bHdrValid = PRI_ayData[HDR_FLAG_OFF];

         // An invalid header is reported as an absent record, not as corruption.
         if (PRI_bHdrValid == INVALID) return false;
         if (PRI_bHdrValid != VALID)
             throw OMErrors.OMcreate (OMErrors.BAD_CORRUPTION, this, "readData");

         // The header must repeat the record number and size from the index; a mismatch means
         // index and data disagree.
         if (PRI_lHdrNum != lRec || PRI_lHdrSize != PRI_lIxSize)
             throw OMErrors.OMcreate (OMErrors.BAD_CORRUPTION, this, "readData");

         return true;
         }

protected internal virtual void writeIndex (long lRec) {

         // Writes the index entry into the index file.

         PRI_ayIx = PRI_oIndexBuf.OMgetData ();

         OMMisc.OMconvertUIntToBytes (PRI_ayIx, IX_OFFSET_OFF, PRI_lIxOffSet);
         OMMisc.OMconvertUIntToBytes (PRI_ayIx, IX_SIZE_OFF, PRI_lIxSize);
         PRI_ayIx[IX_FLAG_OFF] = PRI_bIxValid;

         PRI_oIndexBuf.OMsetCurLen (IX_LEN);
         PRI_oIndex.OMputRec (lRec, PRI_oIndexBuf);

         }

/// <summary>
/// Rewrites only the 12 header bytes at lOffSet; the payload and trailer are left untouched.
/// </summary>
protected internal virtual void writeHdr (long lOffSet) {

         // Writes the header from the properties into the data
         // file. The program must have correctly set up the
         // properties beforehand.

         PRI_ayHdr = PRI_oHdrBuf.OMgetData ();

         OMMisc.OMconvertUIntToBytes (PRI_ayHdr, HDR_SIZE_OFF, PRI_lHdrSize);
         OMMisc.OMconvertUIntToBytes (PRI_ayHdr, HDR_NUM_OFF, PRI_lHdrNum);
         PRI_ayHdr[HDR_FLAG_OFF] = PRI_bHdrValid;

         PRI_oHdrBuf.OMsetCurLen (HDR_LEN);

         try {

                   PRI_oData.Seek (lOffSet, SeekOrigin.Begin);
                   PRI_oData.Write (PRI_ayHdr, 0, HDR_LEN);

                 }
         catch (System.IO.IOException) {
                   throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "writeHdr");
                   }

         }

protected internal virtual void writeData (long lRec, OMByteBuffer oBuf) {

         // Write the data into the data file at the end.

         PRI_oDataBuf.OMreset ();
         if (PRI_oDataBuf.OMgetPhysLen () < HDR_LEN + oBuf.OMgetCurLen () + TRAILER_LEN)
                  PRI_oDataBuf.OMgrow (HDR_LEN + oBuf.OMgetCurLen () + TRAILER_LEN);

         PRI_ayData = PRI_oDataBuf.OMgetData ();

         // The header holds the payload size and record number with flag VALID; the trailer
         // follows the payload directly.
         OMMisc.OMconvertUIntToBytes (PRI_ayData, HDR_SIZE_OFF, oBuf.OMgetCurLen ());
         OMMisc.OMconvertUIntToBytes (PRI_ayData, HDR_NUM_OFF, lRec);
         PRI_ayData[HDR_FLAG_OFF] = VALID;

         PRI_oDataBuf.OMsetCurLen (HDR_LEN);
         PRI_oDataBuf.OMappend (oBuf);
         OMMisc.OMconvertUIntToBytes (PRI_ayData, PRI_oDataBuf.OMgetCurLen (), TRAILER_LEN);
         PRI_oDataBuf.OMsetCurLen (HDR_LEN + oBuf.OMgetCurLen () + TRAILER_LEN);

         try {
              // Always appends at the current end of file, wherever earlier seeks left the
              // position.
              PRI_oData.Seek (PRI_oData.Length, SeekOrigin.Begin);
              PRI_oData.Write (PRI_ayData, 0, PRI_oDataBuf.OMgetCurLen ());
             }
         catch (System.IO.IOException) {
                                           throw OMErrors.OMcreate (OMErrors.IO_BADFILE, this, "writeData");
                                           }


         }

protected internal virtual bool getNextRec (OMByteBuffer oBuf) {

         if (PRI_oData == null)
              throw OMErrors.OMcreate (OMErrors.IO_NONOPEN, this, "getNextRec");

         // Keep reading in next records,
         // until an existing one is hit.

          while (PRI_lCurRec < PRI_oIndex.OMgetNumRecs ()) {

                 // Skips invalid and deleted entries. PRI_lCurRec is incremented before each read,
                 // so it ends on the record returned, or equal to the entry count when none is
                 // left.
                 if (readIndex (++PRI_lCurRec)) break;

                 }

         // End of record reached?

         if (PRI_lCurRec == PRI_oIndex.OMgetNumRecs ()) return false;

         // Once the index has been obtained, read the data:
         // this checks as well that a good record has been formed.

         if (!readData (PRI_lCurRec))
              throw OMErrors.OMcreate (OMErrors.EOF_RECORD_NOT_FOUND, this, "getNextRec");

         // Copy data into user buffer.
         // Since readData puts the data in the buffer, the user
         // buffer will not share the storage of the data buffer.
         // if this were not so, subsequent sizes, etc. would be off.
         oBuf.OMappend (PRI_ayData, (int)PRI_lIxSize, HDR_LEN);

         // Update meters.
         PRI_oMeters.OMincFetches ();

         return true;
         }

/// <summary>
/// Closes the data file and extinguishes the index only if they are still held. OMrecreateData
/// clears its temporary store's handles so this does not close files it took over.
/// </summary>
~OMMsgStore () {

         if (PRI_oData != null)
              try {
                   PRI_oData.Close ();
                   PRI_oData = null;
                   }
              catch (System.Exception) { ; }

         if (PRI_oIndex != null) {
              PRI_oIndex.extinguish ();
              PRI_oIndex = null;
	      }
               
         }
}
}
