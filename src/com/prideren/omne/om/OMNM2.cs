using System;
using System.Collections;

namespace com.prideren.omne.om
{
  /// <summary>
  /// This class extends OMNM to provide a code path that is optimized for throughput.
  /// Results are not guaranteed to be better under all circumstances.
  /// However, most programmers should find it a drop-in replacement for OMNM.
  /// 
  /// Notable inefficiencies in OMNM that have been addressed here:
  /// All method calls are essentially O(1) with the exception of OMgetFirstField,
  /// OMgetNextField, OMgetFieldList and OMgetFieldItems which are O(n).
  /// 
  /// Current restrictions include:
  /// Same restrictions as OMNM except field id's must be unique and &lt; 65536.
  /// Should not be used in any case where OMNM is being
  /// extended (e.g. org.opensource.Message extends OMNM),
  /// </summary>  
  [Obsolete("These Coping3 NM protocol classes are Obsolete, please consider moving to the Coping4 NM protocol classes")]
  public class OMNM2 : OMNM
  {
    #region Constants

    /// <summary>
    /// MNM fields are restricted to 16-bit field Ids.  FIELD_ARRAY_SIZE 
    /// represents the greatest number of allowable fields.
    /// </summary>
    protected internal const int FIELD_ARRAY_SIZE = 0x10000;
    /// <summary>
    /// Constant denoting no index.
    /// </summary>
    protected internal const int NO_INDEX = -1;

    /// <summary>
    /// Extra space in bytes to allocate for each built output buffer
    /// </summary>
    
    protected internal const int EXTRA_SPACE = 512;

    #endregion

    #region Private fields

    /// <summary>
    /// The internal buffer used to hold build of fields
    /// </summary>
    protected OMByteBuffer PRO_oBuildBuf;
    /// <summary>
    /// Internal buffer used to hold a vector of
    /// vectors of fields indexed by Field Id
    /// </summary>
    protected System.Collections.IList PRO_oFldList;
    /// <summary>
    /// Vector used to index (find) fields
    /// </summary>
    protected int[] PRO_aiFldIndex;
    /// <summary>
    /// Vector used to track which fields are actually in use
    /// </summary>
    protected int[] PRO_aiFldsInUse;
    /// <summary>
    /// Number of fields in use for fast resets
    /// </summary>
    protected int PRO_iNumFldsInUse;
    /// <summary>
    /// cur buffer location to start from in OMNM parsing
    /// </summary>
    protected int PRO_iStartPtr;
    /// <summary>
    /// have we built before?
    /// </summary>
    protected bool PRO_bHaveBuilt;
    /// <summary>
    /// if we've built before we don't need rebuild again unless something changes.
    /// </summary>
    protected bool PRO_bNeedToWrite;
    /// <summary>
    /// Current list of fields to iterate items over
    /// </summary>
    protected System.Collections.IList PRO_oCurItemList;
    /// <summary>
    /// Current item pointer to make few calls to simply iterate over all fields
    /// </summary>
    protected int PRO_iCurItemIndex;
    /// <summary>
    /// Current field pointer to make few calls to simply iterate over all fields
    /// </summary>
    protected int PRO_iCurFldIndex;
    /// <summary>
    /// Stored so we don't have to re-derive to iterate over all fields
    /// </summary>
    protected int PRO_iItemCount;
    /// <summary>
    /// Stored so we don't have to re-derive to iterate over all fields
    /// </summary>
    protected int PRO_iFldCount;

    /// <summary>
    /// Extra space in bytes to allocate for each built output buffer
    /// </summary>
    protected int PRO_iExtraSpace;

    #endregion

    /// <summary>
    /// Specifies amount of exta space to leave in out putted buffer beside what is nessecary to hold data.
    /// Typically should be left unchanged but it is necessary to increase if writing messages to file where
    /// the size of the message length field per message must be predictable
    /// </summary>
    /// <param name="iExtra">  amount of extra space in bytes </param>
    public OMNM2(int iExtra)
    {
      // A negative iExtra throws OME_INVALID_DATA. The value only sizes buffers built after this
      // point.
      OMsetExtraSpace(iExtra);
    }
    
    /// <summary>
    /// sets up empty OMNM for processing
    /// </summary>
    public OMNM2()
    {
      //Handled by super constructor throws OMException
    }
    /// <summary>
    /// create an object and use it to parse the supplied message,
    /// note that there is no clone operation of OMNM objects.
    /// </summary>
    /// <param name="oMsgToParse"> the message to be parsed into an OMNM object </param>
    public OMNM2(OMMessage oMsgToParse) : base(oMsgToParse)
    {
      //Handled by super constructor throws OMException
    }

    /// <summary>
    /// create an object that is set to parse the message
    /// starting at the current location of the OMByteBuffer. Once the OMNM 
    /// object has been set to walk over any new messages in this buffer (i.e.,
    /// that appear after the current point in the buffer), it will stay in
    /// walk-mode until OMreset(). Non-message data
    /// is just ignored. This constructor assures that the OMByteBuffer does
    /// ref into the byte array in the returned message.
    /// The created OMMessage counts the ref in the OMByteBuffer.
    /// One ref based on the oBufToParse, no double counting.
    /// </summary>
    /// <param name="oBufToParse"> the message to be parsed into an OMNM object </param>

    public OMNM2(OMByteBuffer oBufToParse) : base(oBufToParse)
    {
      //Handled by super constructor throws OMException
    }

    /// <summary>
    /// attempt to set up the next message within the OMByteBuffer for parsing
    /// or building.
    /// </summary>
    /// <returns> true if another OMNM was set up, otherwise false. </returns>

    public override bool OMnext()
    {
      // Without walk mode there is nothing to step to, so false is returned and the current fields
      // are left as they are.
      if (!PRO_bWalkEnabled)
      {
        return false;
      }

      if (!OMmore())
      {
        return false;
      }
      // Passing false keeps the parse position. resetAll then sets PRO_iStartPtr to PRO_iCurPtr,
      // so this message's bytes are counted from where the previous one ended.
      resetAll(false);
      checkID();

      /* Compare the number of fields actually present against how many we 
       * expect just to be on the safe side. This number not transferred over 
       * the write this operation is not 1 to 1.
       */
      PRO_lNumFields = getFieldCount();
      // Deleted fields count toward the header's total. Each parseField call must therefore raise
      // PRO_lCurFields or PRO_lDelFields, or this loop never ends.
      while (PRO_lCurFields + PRO_lDelFields < PRO_lNumFields)
      {
        /* the following call will trap buffer overflow to IndexOutOfBoundsException */
        parseField();
      }

      PRO_lTotalMessages++;
      return true;
    }

    /// <summary>
    /// add the data to the end of the buffer.
    /// </summary>
    /// <param name="iFieldId"> the FID for the MNM_field to be added </param>
    /// <param name="ayData">  the actual data to add </param>
    /// <exception cref="OMException"> if there is an OMError, such as a bad fieldId </exception>
    public override void OMaddData(int iFieldId, byte[] ayData)
    {
      // The field covers the whole array from offset 0. A null array throws NullReferenceException
      // here.
      OMField oFld = new OMField(iFieldId, ayData, ayData.Length, 0);
      // insertField runs first so that PRO_lCurFields already includes this field when buildFld
      // rewrites the count in the header.
      insertField(oFld);
      if (PRO_bHaveBuilt)
      {
        // Append in place only when the spare space holds both the field header and its data. For
        // example, with 40 bytes spare, a field of 30 data bytes fits only if FLD_HEADER_SIZE is
        // 10 or less.
        if (PRO_oBuildBuf.OMgetAvailable() >= OMField.FLD_HEADER_SIZE + oFld.OMgetCurLen())
        {
          buildFld(oFld);
          return;
        }
        {
          // Otherwise every field is rebuilt into a new buffer sized to the current totals, which
          // restores PRO_iExtraSpace of slack for later in-place appends.
          PRO_oBuildBuf = buildBuf(true);
          PRO_bHaveBuilt = true;
          PRO_bNeedToWrite = false;
        }
        return;
      }
      {
        // This is the first add after a parse or reset. The parsed fields and the new one are all
        // written into a fresh build buffer, so later writes no longer slice the input.
        PRO_oBuildBuf = buildBuf(true);
        PRO_bHaveBuilt = true;
        PRO_bNeedToWrite = false;
      }
    }

    /// <summary>
    /// adds some data to the end of the buffer.
    /// Data will be placed at the end of the message, regardless of fid
    /// </summary>
    /// <param name="iFieldId"> the FID for the MNM_field to be added </param>
    /// <param name="sData"> the actual data to add </param>
    /// <exception cref="OMException"> if there is an OMError, such as a bad fieldId </exception>
    public override void OMaddData(int iFieldId, String sData)
    {
      byte[] ay = OMMisc.OMtoBytes(sData);
      OMaddData(iFieldId, ay);
    }

    /// <summary> adds an empty field (a flag) to the end of buffer, as the other adds do</summary>
    public override void OMaddField(int iFieldId)
    {
      // A zero-length field goes through the same build path, and buildFld then writes only its
      // header.
      OMaddData(new OMField(iFieldId));
    }

    /// <summary>
    /// add the data to the end of buffer.
    /// </summary>
    /// <param name="oField">  the FID, length, and actual data to add </param>
    /// <exception cref="OMException"> if there is an OMError, such as a bad fieldId </exception>
    public override void OMaddData(OMField oField)
    {
      // Same flow as the byte-array overload. The caller's OMField itself is stored, and any build
      // repoints its data into the build buffer.
      insertField(oField);
      if (PRO_bHaveBuilt)
      {
        if (PRO_oBuildBuf.OMgetAvailable() >= OMField.FLD_HEADER_SIZE + oField.OMgetCurLen())
        {
          buildFld(oField);
          return;
        }
        {
          PRO_oBuildBuf = buildBuf(true);
          PRO_bHaveBuilt = true;
          PRO_bNeedToWrite = false;
        }
        return;
      }
      {
        PRO_oBuildBuf = buildBuf(true);
        PRO_bHaveBuilt = true;
        PRO_bNeedToWrite = false;
      }
    }
    /// <summary>
    /// delete all fields with this fid
    /// </summary>
    /// <param name="iFieldId"> the field id of fields to be deleted </param>
    /// <exception cref="OMException">  if no data or INDEX out of range or fid
    /// not found. </exception>

    public override void OMdeleteField(int iFieldId)
    {
      OMField oFld = null;
      if (iFieldId < 0 || iFieldId > MAX_FIELD_ID)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMdeleteField");
      }
      System.Collections.IList oPL;
      int iFldPos = PRO_aiFldIndex[iFieldId];
      if (iFldPos == NO_INDEX)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMdeleteField");
      }
      oPL = (System.Collections.IList)PRO_oFldList[iFldPos];
      int iCount = oPL.Count;

      /* remove all fields with this index */
      for (int i = 0; i < iCount; i++)
      {
        oFld = (OMField)oPL[i];
        PRO_lTotalDataBytes = PRO_lTotalDataBytes - oFld.OMgetCurLen();
        PRO_lCurFields = PRO_lCurFields - 1;
      }
      // The emptied list and its index entry stay. A later add of this fid refills the same group
      // position, and deleting this fid again succeeds without throwing.
      oPL.Clear();
      // Forces OMwriteMsg and OMwriteBuf to rebuild, since the build buffer still holds the
      // removed fields.
      PRO_bNeedToWrite = true;
      // Dropping the sequence list loses addition order, so iteration and later builds fall back
      // to grouping by fid.
      PRO_oSeqList = null;
    }

    /// <summary>
    /// delete the next field of the indicated field and return what you deleted.
    /// </summary>
    /// <param name="iFieldId"> the FID of the first fieldId occurrence to find </param>
    /// <param name="iIndex"> number of occurrences to let go by </param>
    /// <returns> the OMfield that was deleted, may be 0 length  </returns>    
    /// <exception cref="OMException">  if no data or INDEX out of range or fid
    /// not found. </exception>
    public override OMField OMdeleteData(int iFieldId, int iIndex)
    {		
      OMField oFld = null;
      if (iFieldId < 0 || iFieldId > MAX_FIELD_ID || iIndex < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMdeleteData");
      }
      System.Collections.IList oPL;
      int iFldPos = PRO_aiFldIndex[iFieldId];
      if (iFldPos == NO_INDEX)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMdeleteData");
      }
      oPL = (System.Collections.IList)PRO_oFldList[iFldPos];
      // iIndex counts occurrences from 0, so a fid with 2 occurrences allows iIndex 0 and 1 only.
      if (oPL.Count < iIndex + 1)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMdeleteData");
      }
      oFld = (OMField)oPL[iIndex];
      PRO_lTotalDataBytes = PRO_lTotalDataBytes - oFld.OMgetCurLen();
      PRO_lCurFields = PRO_lCurFields - 1;
      PRO_bNeedToWrite = true;
      PRO_oSeqList = null;
      oPL.RemoveAt(iIndex);
      oFld.OMgetDataString();
      return oFld;
    }

    /// <summary>
    /// get the next field of the indicated field id and return it.
    /// note that here we return the mnm field... not just the data .
    /// </summary>
    /// <param name="iFieldId">  the FID of the first fieldId occurrence to find </param>
    /// <param name="iIndex">  number of occurrences to let go by </param>
    /// <returns> the OMfield that was found </returns>    
    /// <exception cref="OMException">  if no data or INDEX out of range or fid
    /// not found. </exception>
    public override OMField OMgetData(int iFieldId, int iIndex)
    {		
      if (iFieldId < 0 || iFieldId > MAX_FIELD_ID || iIndex < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMgetData");
      }
      System.Collections.IList oPL;
      int iFldPos = PRO_aiFldIndex[iFieldId];
      if (iFldPos == NO_INDEX)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMgetData");
      }

      oPL = (System.Collections.IList)PRO_oFldList[iFldPos];
      if (oPL.Count < iIndex + 1)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMgetData");
      }
      return (OMField)oPL[iIndex];
    }

    /// <summary>
    /// Replaces the data of specified field Id and index with an OMField.
    /// </summary>
    /// <param name="iFieldId"> the fieldId to replace the data in </param>
    /// <param name="iIndex"> the index into that field id </param>
    /// <param name="oFld"> the OMField to load into this position </param>
    /// <exception cref="OMException">  if no data or INDEX out of range or fid
    /// not found. </exception>

    public override void OMreplaceData(int iFieldId, int iIndex, OMField oFld)
    {			
      OMField oSavedFld = null;
      if (iFieldId < 0 || iFieldId > MAX_FIELD_ID || iIndex < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMreplaceData");
      }
      System.Collections.IList oPL;
      int iFldPos = PRO_aiFldIndex[iFieldId];
      if (iFldPos == NO_INDEX)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMreplaceData");
      }
      oPL = (System.Collections.IList)PRO_oFldList[iFldPos];
      if (oPL.Count < iIndex + 1)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMreplaceData");
      }
      oSavedFld = (OMField)oPL[iIndex];
      // Removing and inserting at the same index keeps the replacement in the old field's
      // position, and the field count is unchanged.
      oPL.RemoveAt(iIndex);
      oPL.Insert(iIndex, oFld);
      // The byte total moves by the size difference. For example, replacing 20 bytes with 8 lowers
      // it by 12.
      PRO_lTotalDataBytes = PRO_lTotalDataBytes - oSavedFld.OMgetCurLen();
      PRO_lTotalDataBytes = PRO_lTotalDataBytes + oFld.OMgetCurLen();
      PRO_bNeedToWrite = true;
      PRO_oSeqList = null;
    }

    /// <summary>
    /// Get the number of data occurrences with this fid in this OMNM object.
    /// </summary>
    /// <param name="iField"> the fid of all occurrences this method should count </param>
    /// <returns>  the count of this fid in this message </returns>	
    /// <exception cref="OMException">  if the OMNM is not set up to parse a message, or
    /// if fid is invalid. </exception>

    public override int OMgetFieldCount(int iField)
    {
      if (iField < 0 || iField > MAX_FIELD_ID)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA,
                                this, 
                                "OMgetFieldCount");
      }
      int iPos = PRO_aiFldIndex[iField];
      // A fid not added since the last reset counts 0 rather than throwing.
      if (iPos == NO_INDEX)
      {
        return 0;
      }
      else
      {
        IList oFields = (IList)PRO_oFldList[iPos];
        return oFields.Count;
      }
    }

    /// <summary>
    /// get a list of all the data ocurrences in this OMNM with the supplied 
    /// fid.
    /// </summary>
    /// <param name="iField"> indicates which fid to search and return </param>
    /// <returns> list of Bytebufs </returns>
    /// <exception cref="OMException">  if the OMNM is not set up to parse a message, or
    /// if fid is invalid. </exception>
    public override System.Collections.IList OMgetFieldItems(int iField)
    {
      if (iField < 0 || iField > MAX_FIELD_ID)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMgetFieldItems");
      }
      int iPos = PRO_aiFldIndex[iField];
      if (iPos == NO_INDEX)
      {
        return new System.Collections.ArrayList();
      }
      else
      {
        System.Collections.IList oPL = (System.Collections.IList)PRO_oFldList[iPos];
        // The returned list is a copy, so adding or removing entries leaves the message alone. The
        // OMField objects in it are shared.
        return new System.Collections.ArrayList(oPL);
      }
    }

    /// <summary>
    /// get an ArrayList of field ids that this OMNM contains.
    /// </summary>
    /// <returns> ArrayList of field ids in any random order </returns> 	  
    public override System.Collections.IList OMgetFieldList()
    {		
      System.Collections.IList oFldIds = new System.Collections.ArrayList();
      {
        System.Collections.IList oPL;
        OMField oFld;
        int i = 0;
        // Groups come in the order each fid was first added since the last reset. Groups emptied
        // by deletion are skipped because their fid is read from the first element.
        for (int m = PRO_oFldList.Count; i < m; i++)
        {
          oPL = (System.Collections.IList)PRO_oFldList[i];
          if (oPL.Count > 0)
          {
            oFld = (OMField)oPL[0];
            oFldIds.Add(oFld.OMgetFieldId());
          }
        }
      }
      return oFldIds;
    }

    /// <summary>
    /// Get a String representation of the nth field of a specified field ID
    /// </summary>
    /// <param name="iField">  fid field ID to match on </param>
    /// <param name="iIndex">  counter of occurrences of fid to skip </param>
    /// <returns>  a String representation of the fid data; null if not found. </returns>	
    /// <exception cref="OMException">  if the OMNM is not set up to parse a message, or
    /// if fid is invalid. </exception>
    public override String OMgetDataString(int iField, int iIndex)
    {
      if (iField < 0 || iField > MAX_FIELD_ID || iIndex < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMgetDataString");
      }
      System.Collections.IList oPL;
      int iFldPos = PRO_aiFldIndex[iField];
      // Unlike OMgetData, a missing fid or occurrence gives null here rather than an exception.
      if (iFldPos == NO_INDEX)
      {
        return null;
      }
      else
      {
        oPL = (System.Collections.IList)PRO_oFldList[iFldPos];
        if (oPL.Count < iIndex + 1)
        {
          return null;
        }
        return ((OMField)oPL[iIndex]).OMgetDataString();
      }
    }
    
    /// <summary>
    /// get a pointer to the buffer for the nth field
    /// of a particular message with this fid.
    /// </summary>
    /// <param name="iField">  fid field ID to match on </param>
    /// <param name="iIndex">  counter of occurrences of fid to skip </param>
    /// <returns> OMByteBuffer the data of the nth occurrence of the fid; null if
    /// fid or index is invalid </returns>
    /// <exception cref="OMException">  if the OMNM is not set up to parse a message, or
    /// if fid is invalid. </exception>
    public override OMByteBuffer OMgetDataItem(int iField, int iIndex)
    {
      if (iField < 0 || iField > MAX_FIELD_ID || iIndex < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "OMgetDataItem");
      }
      System.Collections.IList oPL;
      int iFldPos = PRO_aiFldIndex[iField];
      // A missing fid or occurrence gives null, as in OMgetDataString.
      if (iFldPos == NO_INDEX)
      {
        return null;
      }
      else
      {
        oPL = (System.Collections.IList)PRO_oFldList[iFldPos];
        if (oPL.Count < iIndex + 1)
        {
          return null;
        }
        else
        {
          return ((OMField)oPL[iIndex]).OMgetData();
        }
      }
    }

    /// <summary>
    /// Allow this OMNM instance to be garbage collected by clearing out the arrays
    /// </summary>
    public override void OMreset()
    {
      // Passing true differs from OMnext, which passes false to keep its place in the buffer.
      resetAll(true);
    }

    /// <summary>
    /// allow an OMNM message to be set up while it is being parsed (for
    /// internal use only)
    /// </summary>
    /// <param name="oMsgToParse"> the OMMessage to initialize this OMNM with </param>
    /// <exception cref="OMException">  if the supplied message is null </exception>
    public override void OMsetMsg(OMMessage oMsgToParse)
    {
      if (oMsgToParse == null)
      {
        throw OMErrors.OMcreate(OMErrors.OME_NULL_OBJECT, this, "OMsetMsg");
      }
      // An empty message is refused before setMsg runs.
      if (oMsgToParse.OMgetMsgLen() == 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMsetMsg");
      }
      setMsg(oMsgToParse);
    }

    /// <summary>
    /// allow an OMNM message to be set up while it is being parsed (for
    /// internal use only)
    /// </summary>
    /// <param name="oBufToParse"> the OMByteBuffer to initialize this OMNM with </param>
    /// <exception cref="OMException">  if the supplied bytebuffer is null </exception> 
    public override void OMsetBuf(OMByteBuffer oBufToParse)
    {
      if (oBufToParse == null)
      {
        throw OMErrors.OMcreate(OMErrors.OME_NULL_OBJECT, this, "OMsetBuf");
      }
      if (oBufToParse.OMgetCurLen() == 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, "OMsetBuf");
      }
      setBuf(oBufToParse);
    }

    /// <summary>
    /// get the current OMMessage in preparation for writing to a device.
    /// </summary>
    /// <returns> OMMessage the current OMMessage. </returns>  
    public override OMMessage OMwriteMsg()
    {
      // Nothing has changed since the last build or parse, so what exists is reused rather than
      // rebuilt.
      if (!PRO_bNeedToWrite)
      {
        if (!PRO_bHaveBuilt)
        {
          // Never built: the message is the parsed input from PRO_iStartPtr up to PRO_iCurPtr. For
          // example, 100 to 160 gives 60 bytes.
          OMByteBuffer oByteBuf = new OMByteBuffer(PRO_ayMsg, PRO_iStartPtr,
                                                      PRO_iCurPtr - PRO_iStartPtr);
          return new OMMessage(oByteBuf, false);
        }
        else
        {		
          return new OMMessage(PRO_oBuildBuf, true);
        }
      }
      else
      {
        // A delete or replace left the build buffer stale, so all fields are written out again.
        PRO_oBuildBuf = buildBuf(true);
        PRO_bHaveBuilt = true;
        PRO_bNeedToWrite = false;
        return new OMMessage(PRO_oBuildBuf, true);
      }
    }

    /// <summary>
    /// get the current OMMessage in Bytebuffer form in preparation for writing
    /// to a device.
    /// </summary>
    /// <returns> OMByteBuffer the OMMessage with the current additions parsed
    ///         into this OMNM in OMByteBuffer form. </returns>
    public override OMByteBuffer OMwriteBuf()
    {
      // Same three states as OMwriteMsg.
      if (!PRO_bNeedToWrite)
      {
        if (!PRO_bHaveBuilt)
        {
          OMByteBuffer oBuf = new OMByteBuffer(PRO_ayMsg, 
                                                 PRO_iStartPtr,
                                                 PRO_iCurPtr - PRO_iStartPtr);
	  return oBuf;
        }
        else
        {		
          return new OMByteBuffer(PRO_oBuildBuf);
        }
      }
      else
      {
        PRO_oBuildBuf = buildBuf(true);
        PRO_bHaveBuilt = true;
        PRO_bNeedToWrite = false;
        return new OMByteBuffer(PRO_oBuildBuf);
      }
    }

    /// <summary>
    /// returns the first mnm field.
    /// </summary>
    /// <returns> OMField the first field in an OMNM. </returns>
    public override OMField OMgetFirstField()
    {
      // Once a sequence list exists, iteration follows addition order. Otherwise fields come
      // grouped by fid.
      if (PRO_oSeqList != null)
      {
        PRO_iSeqCount = PRO_oSeqList.Count;
        PRO_iCurItem = 0;
        return OMgetNextField();
      }
      else
      {
        if (PRO_lCurFields == 0)
        {
          return null;
        }
        // Group and item counts are taken now, so fid groups created after this call are not
        // visited by OMgetNextField.
        PRO_iFldCount = PRO_oFldList.Count;
        if (PRO_iFldCount == 0)
        {
          return null;
        }
        PRO_iCurFldIndex = 0;
        // Starts at group 0 even if it is empty, because OMgetNextField skips empty groups.
        PRO_oCurItemList = (System.Collections.IList)PRO_oFldList[PRO_iCurFldIndex];
        PRO_iItemCount = PRO_oCurItemList.Count;
        PRO_iCurItemIndex = 0;
        return OMgetNextField();
      }
    }

    /// <summary>
    /// returns the next mnm field from an OMNM, 
    /// note this is forward only iteration
    /// </summary>
    /// <returns>  OMField the next OMField in an OMNM.  if null is returned, you
    /// are at the end of mnm fields. </returns>	
    public override OMField OMgetNextField()
    {
      if (PRO_oSeqList != null) //sequential has been called iterate over everything loading into PL
      {
	      if (PRO_iCurItem < PRO_iSeqCount)
	      {
	        System.Collections.IList oPointers = PRO_oSeqList;
	        return (OMField)oPointers[PRO_iCurItem++];
	      }
	      else
	      {
	        return null;
	      }
      }
      else
      {
        // Must follow OMgetFirstField, which sets up the cursor fields. The current group is used
        // up, so move to the next non-empty one.
        if (PRO_iCurItemIndex == PRO_iItemCount)
        {
          //need new collection to go through
          //find it
          bool bLocated = false;
          {
            while (!bLocated)
            {
              // Past the last group, iteration ends and further calls keep returning null.
              if (PRO_iCurFldIndex == PRO_iFldCount - 1)
              {
                return null;
              }
              else
              {
                PRO_iCurFldIndex++;
                PRO_oCurItemList = (System.Collections.IList)PRO_oFldList[PRO_iCurFldIndex];
                PRO_iItemCount = PRO_oCurItemList.Count;
                PRO_iCurItemIndex = 0;
                if (PRO_iItemCount > 0)
                {
                  bLocated = true;
                }
              }
            }
          }
        }
        System.Collections.IList oPointers = PRO_oCurItemList;
        return (OMField)oPointers[PRO_iCurItemIndex++];
      }
    }


    /// <summary>
    /// Specify amount of extra space in bytes to leave in built output buffers
    /// after the message information. Should only be changed when using this class
    /// to write message to files where the message length must be known in advance
    /// </summary>
    /// <param name="iExtra"> extra space in bytes </param>
    public virtual void OMsetExtraSpace(int iExtra)
    {
      // Only later builds use the new value. An existing build buffer keeps its size until
      // rebuilt.
      if (iExtra < 0)
      {
        throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA,
                                this, "OMsetExtraSpace");
      }
      PRO_iExtraSpace = iExtra;
    }

    /* internal methods */

    /// <summary>
    /// build the buffer if necssary to reflect the current key state
    /// </summary>
    /// <param name="bResetFlds"> reset the pointers into the resulting buffer </param>
    /// <returns> OMByteBuffer the output buffer. </returns>
    protected internal virtual OMByteBuffer buildBuf(bool bResetFlds)
    {
      // Size is exact for the fields plus slack. For example, 3 fields with 50 data bytes and
      // default extra space need HEADER_SIZE + 3 * FLD_HEADER_SIZE + 50 + 512 bytes.
      OMByteBuffer oOutPutBuf = new OMByteBuffer(OMNM.HEADER_SIZE + 
                                               (int)(PRO_lCurFields * OMField.FLD_HEADER_SIZE) + 
                                               (int)PRO_lTotalDataBytes + PRO_iExtraSpace);
      OMField oFld;
      byte[] ay = oOutPutBuf.OMgetData();
      int iCurPtr = OMNM.HEADER_SIZE; 
      writeID(ay, 0);
      // The field count sits at offset 2, after the id written at offset 0.
      writeUInt(PRO_lCurFields, ay, 2);
      // Walking with OMgetFirstField and OMgetNextField moves the shared cursor, so a caller's
      // iteration in progress does not survive a rebuild.
      for(oFld = OMgetFirstField();oFld != null;oFld = OMgetNextField())
      {
        writeFieldId(ay, iCurPtr, oFld.OMgetFieldId());
        // Each field header is a 2-byte fid followed by a 4-byte length.
        iCurPtr+=2;
        writeUInt(oFld.OMgetCurLen(), ay, iCurPtr);
        iCurPtr+=4;
        // The length is set past the header first so that OMappend writes the data right after it.
        oOutPutBuf.OMsetCurLen(iCurPtr);
        if (oFld.OMgetCurLen() > 0)
        {
           oFld.OMappend(oOutPutBuf);
        }
        // Repointing happens after the copy, since OMappend reads from the field's old storage.
        // From then on, the field reads from this buffer's array.
        if (bResetFlds)
        {
          oFld.PRO_ayData = ay;
          oFld.PRO_iOffSet = iCurPtr;
        }
        iCurPtr = iCurPtr + oFld.PRO_iLen;
      }
      return oOutPutBuf;
    }

    /// <summary>
    /// append a field in build mode
    /// </summary>
    /// <param name="oFld"> the field to build </param>
    protected internal virtual void buildFld(OMField oFld)
    {
      byte[] ay = PRO_oBuildBuf.OMgetData();
      // Writes start at the buffer's current length. The caller has already checked that there is
      // room.
      int iCurPtr = PRO_oBuildBuf.OMgetCurLen();
      writeFieldId(ay, iCurPtr, oFld.OMgetFieldId());
      iCurPtr += 2;
      writeUInt(oFld.OMgetCurLen(), ay, iCurPtr);
      iCurPtr += 4;
      PRO_oBuildBuf.OMsetCurLen(iCurPtr);
      if (oFld.OMgetCurLen() > 0)
      {
        oFld.OMappend(PRO_oBuildBuf);
      }
      // From here on, the field's data is read from the build buffer rather than the caller's
      // array.
      oFld.PRO_ayData = ay;
      oFld.PRO_iOffSet = iCurPtr;
      // The header count is rewritten because insertField has already raised PRO_lCurFields.
      writeUInt(PRO_lCurFields, ay, 2);
    }

    /// <summary>
    /// insert an OMField into this OMNM
    /// </summary>
    /// <param name="oField">  the field to simply add to the end ** no sorting **. </param>
    protected internal override void insertField(OMField oField)
    {
      int iFldId = oField.OMgetFieldId();
      // No range check is made here. A fid outside 0 to 65535 throws IndexOutOfRangeException from
      // this lookup.
      int iPos = PRO_aiFldIndex[iFldId];
      System.Collections.IList oPL;
      if (iPos == NO_INDEX)
      {			
        // A new fid gets its group at the end of PRO_oFldList and is logged in PRO_aiFldsInUse.
        // Each fid is logged once per reset and fids stay below 65536, so that array cannot
        // overflow.
        iPos = PRO_oFldList.Count;
        oPL = new ArrayList();
        PRO_oFldList.Add(oPL);
        PRO_aiFldIndex[iFldId]=iPos;
        PRO_aiFldsInUse[PRO_iNumFldsInUse]= iFldId;
        PRO_iNumFldsInUse++;
      }
      else
      {
        oPL = (System.Collections.IList)PRO_oFldList[iPos];
      }
      oPL.Add(oField);
      // Keeping the sequence list in step lets addition-order iteration include this field.
      if (PRO_oSeqList != null)
      {
        PRO_oSeqList.Add(oField);
      }
      PRO_lCurFields = PRO_lCurFields + 1;
      PRO_lTotalDataBytes = PRO_lTotalDataBytes + oField.OMgetCurLen();
    }

    /// <summary>
    /// allow an OMNM instance to be cleared out for garbage collection purposes..
    /// </summary>
    protected internal override void resetAll(bool bResetPtr)
    {
      base.resetAll(bResetPtr);
      PRO_oFldList.Clear();
      {
        int iFldId;
        int i = 0;
        // Only the fids logged in PRO_aiFldsInUse are cleared, so a reset costs the number of fids
        // used rather than all 65536 entries.
        for (; i < PRO_iNumFldsInUse; i++)
        {
          iFldId = PRO_aiFldsInUse[i];
          PRO_aiFldIndex[iFldId]=NO_INDEX;
        }
      }
      PRO_iNumFldsInUse = 0;
      PRO_oBuildBuf = null;
      // Set after the base reset so the next message's start matches the pointer the base leaves.
      PRO_iStartPtr = PRO_iCurPtr;
      PRO_bHaveBuilt = false;
      PRO_bNeedToWrite = false;
      PRO_oCurItemList = null;
      // NO_INDEX marks the cursor as unset until OMgetFirstField runs.
      PRO_iCurItemIndex = NO_INDEX;
      PRO_iCurFldIndex = NO_INDEX;
      PRO_iItemCount = 0;
      PRO_iFldCount = 0;
    }

    /// <summary>
    /// this is a protected method only to OMNM (and objects that extend it).
    /// this must only be used within the context of instantiating an OMNM.
    /// </summary>
    /// <param name="bCreateStore">  flag indicating if you should create the store. </param>
    protected internal override void initOMNM(bool bCreateStore)
    {
      // The base is always told false. Fields in this class live in PRO_oFldList and
      // PRO_aiFldIndex.
      base.initOMNM(false);
      // The arrays are allocated once per instance: two arrays of 65536 ints, 262144 bytes each at
      // 4 bytes per int.
      if (PRO_aiFldIndex == null)
      {
        PRO_oFldList = new ArrayList();
        PRO_aiFldIndex = new int[FIELD_ARRAY_SIZE];
        PRO_aiFldsInUse = new int[FIELD_ARRAY_SIZE];
        PRO_iNumFldsInUse = 0;
        PRO_iExtraSpace = EXTRA_SPACE;
        // Every entry starts as NO_INDEX because 0 is a valid group position.
        for (int i = 0; i < FIELD_ARRAY_SIZE; i++)
        {
          PRO_aiFldIndex[i]=NO_INDEX;
        }
      }
      PRO_iStartPtr = PRO_iCurPtr;
    }
  }
}
