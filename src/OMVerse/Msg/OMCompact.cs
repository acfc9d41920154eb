/*
 * Compresses a stream of OMNM messages (each a set of fields, each field an id with optional data)
 * into bytes and back. It keeps a dictionary of field id and data pairs already seen, so a
 * repeated pair is sent as a short index. OMpack runs prepareEntries, which turns each field into
 * a run of ItemEntry records through addFld; encodeIndicators then writes the entry count and a
 * 2-bit size code per entry, and encodeEntries writes the numbers and raw data. OMunpack mirrors
 * this with decodeIndicators and decodeEntries over a buffer given to OMsetPackedData. Both
 * directions change the same dictionary and field-id list, so a packer and an unpacker agree only
 * if each instance processes the same messages in the same order, trims included.
 */
using System;
using System.Collections;

namespace com.prideren.omne.om
{
    /// <summary>
    /// Each field is sent in one of two forms. A known pair is a single entry holding its
    /// dictionary index. A new pair is an escape (size code 0), then a second escape if its id is
    /// not yet in the field list, then the id or its list position, then the data length followed
    /// by the data.
    /// </summary>
    public class OMCompact : OMPrimal
    {
        /// <summary>
        /// iHashSize is the initial Hashtable capacity and must be positive; iTrimFreq counts new
        /// dictionary entries between trims, and 0 turns trimming off.
        /// </summary>
        public OMCompact(int iHashSize, int iTrimFreq)
        {
            initOMCompact(iHashSize, iTrimFreq);
        }

        /// <summary>
        /// Uses the prime DEF_DICT_SIZE as hash capacity and trims when the count of new entries is
        /// a multiple of TRIM_FREQUENCY at the end of a message.
        /// </summary>
        public OMCompact()
        {
            initOMCompact(DEF_DICT_SIZE, TRIM_FREQUENCY);
        }

        /// <summary>
        /// Must be called before OMunpack; the cursor starts at 0 and only OMgetCurLen bytes of the
        /// array from OMgetData are parsed, so any capacity beyond that length is ignored.
        /// </summary>
        public void OMsetPackedData(OMByteBuffer oBuf)
        {
            if (oBuf == null) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_PARM, this, "OMsetPackedData");
            }

            PRO_oBufToUnpack = oBuf;
            PRO_ayData = oBuf.OMgetData();
            PRO_iCurPos = 0;
            PRO_iLeftToParse = oBuf.OMgetCurLen();
        }

        /// <summary>
        /// Decodes the next message at the cursor into oNm and returns true, or returns false once
        /// no bytes are left, so repeated calls walk through messages packed back to back. A short
        /// or inconsistent buffer throws ERR_MSG_TRUNCATED with oNm and the cursor partly advanced.
        /// </summary>
        public Boolean OMunpack(OMNM oNm)
        {
            if (oNm == null) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_PARM, this, "OMunpack");
            }

            if (PRO_iLeftToParse == 0) {
                return false;
            }

            oNm.OMreset();
            decodeIndicators();
            decodeEntries(oNm);

            // The && keeps the modulo from running when trimming is off and PRO_iTrimFreq is 0.
            // PRO_lUpdates only grows in addToDict and is zeroed by trimDict, so a message that
            // adds no new entry after a trim also passes the test, since 0 % n is 0.
            if (PRO_bTrim == true && (PRO_lUpdates % PRO_iTrimFreq) == 0) {
                trimDict();
            }

            return true;
        }

        /// <summary>
        /// Appends one packed message to oBuf after whatever it already holds; the trim check
        /// matches OMunpack's so both sides renumber their dictionaries at the same message.
        /// </summary>
        public void OMpack(OMNM oNm, OMByteBuffer oBuf)
        {
            if (oNm == null || oBuf == null) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_PARM, this, "OMpack");
            }

            // The indicator block needs the complete entry list, so all fields are turned into
            // entries before anything is written.
            prepareEntries(oNm);
            encodeIndicators(oBuf);
            encodeEntries(oBuf);
            if (PRO_bTrim == true && (PRO_lUpdates % PRO_iTrimFreq) == 0) {
                trimDict();
            }
        }

        /// <summary>
        /// Rebuilds PRO_oCurEntries with one addFld call per field in iteration order; that order
        /// decides dictionary order, which the decoder reproduces.
        /// </summary>
        protected internal void prepareEntries(OMNM oNm)
        {
            OMField oFld;
            OMField[] oFlds;
            int i;
            int j;
            int iNumFlds;

            PRO_oCurEntries.Clear();

            if (PRO_bSort == true) { // make sure all new field ids will be in the current fields list
                // Fields are first copied into an array sized by OMgetNumberOfFields; with zero
                // fields nothing is added.
                if ((iNumFlds = (int) oNm.OMgetNumberOfFields()) > 0) {
                    oFlds = new OMField[iNumFlds];
                    j = 0;
                    for (oFld = oNm.OMgetFirstField(); oFld != null; oFld = oNm.OMgetNextField()) {
                        oFlds[j] = oFld;
                        j++;
                    }
                    for (i = 0; i < iNumFlds; i++) {
                        addFld(oFlds[i]);
                    } 
                }
            }
            else {
                for (oFld = oNm.OMgetFirstField(); oFld != null; oFld = oNm.OMgetNextField()) {
                    addFld(oFld);
                }
            }
        }

        /// <summary>
        /// Writes the body: for each entry with a nonzero size code, its number in that many
        /// big-endian bytes, then for length entries the raw field data. Escape entries (code 0)
        /// write nothing here; they exist only in the indicator block.
        /// </summary>
        protected internal void encodeEntries(OMByteBuffer oBuf)
        {
            object[] oEntryArray;
            int iEntryCount = PRO_oCurEntries.Count;
            ItemEntry oEntry;

            int i;

            oEntryArray = null;
            // The copy gives indexed access to the IList; with no entries the array stays null and
            // the loop never runs.
            if (iEntryCount > 0) {
                oEntryArray = new object[iEntryCount];
                PRO_oCurEntries.CopyTo(oEntryArray, 0);
            }

            for (i = 0; i < iEntryCount; i++) {
                oEntry = (ItemEntry)(oEntryArray[i]);

                if (oEntry.PRO_iBitVal != 0) {
                    encodeNum(oEntry.PRO_iBitVal, oEntry.PRO_iNum, oBuf);
                } 
                // A zero-length field still has its length written as one zero byte, but no data
                // follows.
                if (oEntry.PRO_oData != null && oEntry.PRO_oData.OMgetCurLen() > 0) {
                    oBuf.OMappend(oEntry.PRO_oData);
                }
            }
        }

        /// <summary>
        /// Writes the header: the entry count, then one 2-bit size code per entry, four per byte
        /// with the first entry in the top bits. A final partial byte holds its codes in the low
        /// bits, e.g. 6 entries with codes 0,0,1,1,2,1 give 0x05 then (2&lt;&lt;2)+1 = 0x09.
        /// </summary>
        protected internal void encodeIndicators(OMByteBuffer oBuf)
        {
            object[] oEntryArray;
            int iEntryCount = PRO_oCurEntries.Count;

            byte[] ayData;
            int iByteCount;
            int i;
            int iIndicators;
            int iExtraBits;

            oEntryArray = null;
            if (iEntryCount > 0) {
                oEntryArray = new object[iEntryCount];
                PRO_oCurEntries.CopyTo(oEntryArray, 0);
            }

            // Counts up to 254 fit one byte; 255 is the marker for a 3-byte count, e.g. 1000
            // entries are written 255, 0x00, 0x03, 0xE8.
            if (iEntryCount <= MAX_ENTRIES_IN_SINGLE_BYTE) {
                encodeNum(1, iEntryCount, oBuf);
            }
            else {
                encodeNum(1, MULTIPLE_BYTE_NUM, oBuf);
                encodeNum(3, iEntryCount, oBuf);
            }

            // iEntryCount fields require iEntryCount bit-pairs ... iEntryCount/4 bytes + one byte for the remainder
            iByteCount = iEntryCount / 4;
            iExtraBits = iEntryCount % 4;
            int iByteIndex;
            if (iExtraBits == 0) {
                iByteIndex = iByteCount;
            }
            else {
                iByteIndex = iByteCount + 1;
            }
            ayData = new byte[iByteIndex];

            for (i = 0; i < iByteCount; i++) {
                iIndicators = 0;
                iIndicators += ((ItemEntry)(oEntryArray[4 * i])).PRO_iBitVal;
                iIndicators <<= 2;
                iIndicators += ((ItemEntry)(oEntryArray[4 * i + 1])).PRO_iBitVal;
                iIndicators <<= 2;
                iIndicators += ((ItemEntry)(oEntryArray[4 * i + 2])).PRO_iBitVal;
                iIndicators <<= 2;
                iIndicators += ((ItemEntry)(oEntryArray[4 * i + 3])).PRO_iBitVal;
                ayData[i] = (byte)iIndicators;
            }

            // Remainder codes are not shifted up to fill the byte, so they sit in its low bits,
            // which is where decodeIndicators reads them.
            iIndicators = 0;
            iByteIndex = iByteCount;
            switch (iExtraBits) {
                case 3:
                    iIndicators += ((ItemEntry)(oEntryArray[4 * iByteIndex])).PRO_iBitVal;
                    iIndicators <<= 2;
                    iIndicators += ((ItemEntry)(oEntryArray[4 * iByteIndex + 1])).PRO_iBitVal;
                    iIndicators <<= 2;
                    iIndicators += ((ItemEntry)(oEntryArray[4 * iByteIndex + 2])).PRO_iBitVal;
                    ayData[iByteIndex] = (byte)iIndicators;
                    break;
                case 2:
                    iIndicators += ((ItemEntry)(oEntryArray[4 * iByteIndex])).PRO_iBitVal;
                    iIndicators <<= 2;
                    iIndicators += ((ItemEntry)(oEntryArray[4 * iByteIndex + 1])).PRO_iBitVal;
                    ayData[iByteIndex] = (byte)iIndicators;
                    break;
                case 1:
                    iIndicators += ((ItemEntry)(oEntryArray[4 * iByteIndex])).PRO_iBitVal;
                    ayData[iByteIndex] = (byte)iIndicators;
                    break;
                case 0:
                    break;
                default:
                    break;
            }

            // With zero entries ayData is empty and the count byte 0 is the whole header.
            oBuf.OMappend(ayData);
        }

        /// <summary>
        /// Reads the header written by encodeIndicators into new ItemEntry records that carry only
        /// size codes; decodeEntries later reads the numbers and data straight from the buffer.
        /// </summary>
        protected internal void decodeIndicators()
        {
            int iFlds;
            int iExtraFlds;
            int iBytes;
            int iVal;
            int iBits;
            PRO_oCurEntries.Clear();

            if (PRO_iLeftToParse == 0) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeIndicators");
            }

            iFlds = decodeNum(1);
            if (iFlds == MULTIPLE_BYTE_NUM) {
                iFlds = decodeNum(3);
            }

            int i;
            iExtraFlds = iFlds % 4;
            iBytes = iFlds / 4;
            int iIndicatorBytes;
            if (iExtraFlds == 0) {
                iIndicatorBytes = iBytes;
            }
            else {
                iIndicatorBytes = iBytes + 1;
            }

            // All indicator bytes are checked as one block, so the reads below stay within the
            // parsed length.
            if (PRO_iLeftToParse < iIndicatorBytes) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeIndicators");
            }

            for (i = 0; i < iBytes; i++) {
                // Adding 256 and taking % 256 keeps a byte value unchanged in 0..255.
                iVal = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                iBits = (iVal & 0xC0) >> 6;
                PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                iBits = (iVal & 0x30) >> 4;
                PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                iBits = (iVal & 0x0C) >> 2;
                PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                iBits = (iVal & 0x03);
                PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                PRO_iCurPos++;
                PRO_iLeftToParse--;
            }

            // Only the low bit pairs of the last byte are read, matching the layout
            // encodeIndicators uses for a partial byte.
            switch (iExtraFlds) {
                case 3:
                    iVal = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                    iBits = (iVal & 0x30) >> 4;
                    PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                    iBits = (iVal & 0x0C) >> 2;
                    PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                    iBits = (iVal & 0x03);
                    PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                    PRO_iCurPos++;
                    PRO_iLeftToParse--;
                    break;
                case 2:
                    iVal = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                    iBits = (iVal & 0x0C) >> 2;
                    PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                    iBits = (iVal & 0x03);
                    PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                    PRO_iCurPos++;
                    PRO_iLeftToParse--;
                    break;
                case 1:
                    iVal = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                    iBits = (iVal & 0x03);
                    PRO_oCurEntries.Add(new ItemEntry(iBits, -1, null));
                    PRO_iCurPos++;
                    PRO_iLeftToParse--;
                    break;
                case 0:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Walks the size codes in order, reading numbers and data from the buffer, and rebuilds
        /// each field into oNm. A code of 0 starts a new pair exactly as addFld emitted it; any
        /// other code is the byte count of a dictionary index. Each step to the next code checks
        /// that one remains, so codes that end mid-field throw ERR_MSG_TRUNCATED.
        /// </summary>
        protected internal void decodeEntries(OMNM oNm)
        {
            object[] oEntryArray;
            int iEntryCount = PRO_oCurEntries.Count;
            DictEntry oDictEntry;
            ItemEntry oEntry;
            OMByteBuffer oData;
            int iIndex;
            int iBytes;
            int iFldId;
            int i;

            oEntryArray = null;
            if (iEntryCount > 0) {
                oEntryArray = new object[iEntryCount];
                PRO_oCurEntries.CopyTo(oEntryArray, 0);
            }

            for (i = 0; i < iEntryCount; i++) {
                oEntry = (ItemEntry)(oEntryArray[i]);

                // this is a new field
                if (oEntry.PRO_iBitVal == 0) {
                    oData = null;

                    i++;
                    if (i >= iEntryCount) {
                        throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeEntries");
                    }
                    oEntry = (ItemEntry)(oEntryArray[i]);
                    // The id is appended to the field list here just as the encoder did, so later
                    // list positions agree on both sides.
                    if (oEntry.PRO_iBitVal == 0) {  // a new field identifier
                        i++;
                        if (i >= iEntryCount) {
                            throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeEntries");
                        }
                        oEntry = (ItemEntry)(oEntryArray[i]);
                        iFldId = decodeNum(oEntry.PRO_iBitVal);
                        // Ids must fit the 65535-slot reverse index, so 0..65534.
                        if (iFldId < 0 || iFldId >= PRO_aiFldIndices.Length) {
                            throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeEntries");
                        }
                        addFldToIndex(iFldId);
                    }
                    else {              // an identifier from previous fields list
                        // Otherwise the number is a position in the field list, e.g. 2 picks the
                        // third id in the current list.
                        iIndex = decodeNum(oEntry.PRO_iBitVal);
                        if (iIndex < 0 || iIndex >= PRO_iNumCurFlds) {
                            throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeEntries");
                        }
                        iFldId = PRO_aiCurFlds[iIndex];
                    }
                    i++;
                    if (i >= iEntryCount) {
                        throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeEntries");
                    }
                    oEntry = (ItemEntry)(oEntryArray[i]);
                    // The length's size code comes from numBits, so a zero length still arrives as
                    // one zero byte and takes the else branch.
                    iBytes = decodeNum(oEntry.PRO_iBitVal);

                    if (iBytes > PRO_iLeftToParse) {
                        throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeEntries");
                    }

                    // The data buffer is built over PRO_ayData at the cursor, and the cursor then
                    // moves past it.
                    if (iBytes > 0) {
                        oData = new OMByteBuffer(PRO_ayData, PRO_iCurPos, iBytes);
                        PRO_iCurPos += iBytes;
                        PRO_iLeftToParse -= iBytes;
                        oNm.OMaddData(new OMField(iFldId, oData));
                    }
                    else {
                        // An empty field is added by id only, but the dictionary still gets an
                        // entry so its index lines up with the encoder's addToDict call.
                        oData = new OMByteBuffer ();
                        oNm.OMaddField(iFldId);
                    }
                    addToDict(iFldId, oData);
                }
                else {   // this is a previously defined field
                    // updateDict throws for an index past the dictionary's end and adds a hit,
                    // mirroring the encoder's updateDict(DictEntry) so trims keep the same entries
                    // on both sides.
                    iIndex = decodeNum(oEntry.PRO_iBitVal);
                    oDictEntry = updateDict(iIndex);
                    oNm.OMaddData(oDictEntry.PRO_oFld);
                }
            }
        }

        /// <summary>
        /// Emits the entry run for one field and changes the dictionary the same way decodeEntries
        /// will. E.g. a first-time field id 300 with 5 data bytes gives codes 0,0,2,1 and writes
        /// 0x01 0x2C, then 0x05, then the data.
        /// </summary>
        protected internal void addFld(OMField oFld)
        {
            int iFldId;
            int iFldIndex;
            int iFldLen;
            int iIndex;
            DictEntry oDictEntry;
            OMByteBuffer oFldData;

            // The lookup uses oFld as a Hashtable key against the OMField keys stored by
            // addToDict, so a match depends on how OMField compares for equality and hashing.
            oDictEntry = (DictEntry)(PRO_oDict[oFld]);
            if (oDictEntry == null) {
                iFldId = oFld.OMgetFieldId();
                oFldData = oFld.OMgetData();
                iFldLen = oFldData.OMgetCurLen();
                PRO_oCurEntries.Add(new ItemEntry(0, -1, null));
                // Field ids outside 0..65534 make this array access throw.
                if ((iFldIndex = PRO_aiFldIndices[iFldId]) == -1) {
                    addFldToIndex(iFldId);
                    PRO_oCurEntries.Add(new ItemEntry(0, -1, null));
                    // The id itself is sent here; a list position is only sent for ids already in
                    // the list.
                    iIndex = iFldId;
                }
                else {
                    iIndex = iFldIndex;
                }
                PRO_oCurEntries.Add(new ItemEntry(numBits(iIndex), iIndex, null));
                PRO_oCurEntries.Add(new ItemEntry(numBits(iFldLen), iFldLen, oFldData));
                addToDict(iFldId, oFldData);
            }
            else {
                // A known pair needs no escape: its nonzero size code alone tells the decoder it
                // is a dictionary index.
                PRO_oCurEntries.Add(new ItemEntry(numBits(oDictEntry.PRO_iListIndex), oDictEntry.PRO_iListIndex, null));
                updateDict(oDictEntry);
            }
        }

        /// <summary>
        /// Appends a field id to the list of known ids, records its position in the reverse index
        /// and returns that position. When the list is full it grows by INCREMENT, e.g. with 4 ids
        /// held and capacity 4 the array grows to 8 and the id goes to position 4.
        /// </summary>
        protected int addFldToIndex(int iFldId)
        {
            int[] aiNewFlds;

            if (PRO_iNumCurFlds == PRO_iMaxCurFlds) {  // we have reached max limit and need to extend the indexing array
                aiNewFlds = new int[PRO_iMaxCurFlds + INCREMENT];
                for (int i = 0; i < PRO_iMaxCurFlds; i++) {
                    aiNewFlds[i] = PRO_aiCurFlds[i];
                }

                // New slots are set to -1; only the first PRO_iNumCurFlds slots are ever read.
                for (int i = 0; i < INCREMENT; i++) {
                    aiNewFlds[PRO_iMaxCurFlds + i] = -1;
                }

                PRO_iMaxCurFlds += INCREMENT;
                PRO_aiCurFlds = aiNewFlds;
            }
            PRO_aiCurFlds[PRO_iNumCurFlds] = iFldId;
            PRO_aiFldIndices[iFldId] = PRO_iNumCurFlds;
            PRO_iNumCurFlds++;
            return (PRO_iNumCurFlds - 1);
        }

        /// <summary>
        /// Appends a new dictionary entry whose index is its list position and whose hit count
        /// starts at 1. Once MAX_DICT_SIZE entries are held nothing is added, but PRO_lUpdates
        /// still counts the call, so both sides keep the same trim timing and the pair goes on
        /// being sent in full.
        /// </summary>
        protected internal void addToDict(int iFldId, OMByteBuffer oData)
        {
            DictEntry oDictEntry;
            OMField oFld;
            int iIndex;

            iIndex = PRO_oItems.Count;
            if (iIndex < MAX_DICT_SIZE) {
                oDictEntry = new DictEntry(iFldId, oData);
                // This new OMField is the Hashtable key and is what decodeEntries adds to oNm on
                // later hits of this entry.
                oFld = new OMField(iFldId, oData);
                oDictEntry.PRO_iListIndex = iIndex;
                oDictEntry.PRO_oFld = oFld;
                PRO_oDict[oFld] = oDictEntry;
                PRO_oItems.Add(oDictEntry);
                oDictEntry.PRO_iHits++;
                oDictEntry.PRO_iHitsSince++;
            }

            PRO_lUpdates++;
        }

        /// <summary>
        /// Drops entries used only once since they were added or since the last trim, renumbers the
        /// rest from 0 in their old order, resets their hit counts to 1 and rebuilds the field list
        /// from their ids in that order. E.g. items with hits 1, 3, 1, 2 keep the second and fourth
        /// as indices 0 and 1.
        /// </summary>
        protected internal void trimDict()
        {
            DictEntry oDictEntry;
            IDictionary oNewDict;
            IList oNewItems;
            int iUnusedCount;
            int iUsedCount;
            int i, j;

            // With trimming off, the dictionary and field list only grow.
            if (PRO_bTrim == false) {
                return;
            }

            // Only ids in the current list have a slot other than -1, so this clears the whole
            // reverse index before it is rebuilt.
            for (i = 0; i < PRO_iNumCurFlds; i++) {
                PRO_aiFldIndices[PRO_aiCurFlds[i]] = -1;
            }

            oNewDict = new Hashtable(DEF_DICT_SIZE);
            oNewItems = new ArrayList(DEF_DICT_SIZE);
            PRO_iNumCurFlds = 0;

            iUnusedCount = 0;
            iUsedCount = 0;

            for (i = 0, j = PRO_oItems.Count; i < j; i++) {
                oDictEntry = (DictEntry)(PRO_oItems[i]);
                if (oDictEntry.PRO_iHits == 1) {   // this dictionary entry was hit only once since last promotion
                    iUnusedCount++;
                    continue;
                }

                oDictEntry.PRO_iListIndex = iUsedCount;
                oDictEntry.PRO_iHits = 1;
                oDictEntry.PRO_iHitsSince = 1;
                // Several entries can share one field id; it joins the list only the first time.
                if (PRO_aiFldIndices[oDictEntry.PRO_iFldId] == -1) {
                    addFldToIndex(oDictEntry.PRO_iFldId);
                }

                oNewDict[oDictEntry.PRO_oFld] = oDictEntry;
                oNewItems.Add(oDictEntry);
                iUsedCount++;
            }

            PRO_oDict = oNewDict;
            PRO_oItems = oNewItems;
            PRO_lUpdates = 0;
        }

        /// <summary>
        /// Counts a reuse of an entry on the encoding side; the decoder's updateDict(int) adds the
        /// same hit.
        /// </summary>
        internal void updateDict(DictEntry oEntry)
        {
            oEntry.PRO_iHits++;
            oEntry.PRO_iHitsSince++;
        }

        /// <summary>
        /// Returns the entry at dictionary position iIndex and counts a hit; an index past the end
        /// throws ERR_MSG_TRUNCATED.
        /// </summary>
        internal DictEntry updateDict(int iIndex)
        {
            DictEntry oDictEntry = null;

            if (iIndex > PRO_oItems.Count - 1) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "updateDict");
            }
            oDictEntry = (DictEntry)(PRO_oItems[iIndex]);

            oDictEntry.PRO_iHits++;
            oDictEntry.PRO_iHitsSince++;
            return oDictEntry;
        }

        /// <summary>
        /// Writes iNum as iBytes big-endian bytes; 0 or any count over 3 writes nothing. E.g. 300
        /// with 2 bytes gives 300 % 256 = 44 and 300 &gt;&gt; 8 = 1, written 0x01 0x2C. Bits above
        /// iBytes bytes are dropped, so iBytes has to come from numBits.
        /// </summary>
        protected internal void encodeNum(int iBytes, int iNum, OMByteBuffer oBuf)
        {
            byte[] ayData = new byte[3];
            int iDataLen = 0;

            switch (iBytes) {
                case 3:
                    ayData[2] = (byte) (iNum % 256);
                    iNum >>= 8;
                    ayData[1] = (byte) (iNum % 256);
                    iNum >>= 8;
                    ayData[0] = (byte) (iNum);
                    iDataLen = 3;
                    break;
                case 2:
                    ayData[1] = (byte) (iNum % 256);
                    iNum >>= 8;
                    ayData[0] = (byte) (iNum);
                    iDataLen = 2;
                    break;
                case 1:
                    ayData[0] = (byte) iNum;
                    iDataLen = 1;
                    break;
                case 0:
                    iDataLen = 0;
                    break;
                default:
                    break;
            }

            if (iDataLen > 0) {
                oBuf.OMappend(ayData, iDataLen);
            }
        }

        /// <summary>
        /// Reads an unsigned big-endian number of iBytes bytes at the cursor and advances it. Code
        /// 0 is the escape and carries no number, so it and any count above 3 throw, as does a
        /// buffer with too few bytes left.
        /// </summary>
        protected internal int decodeNum(int iBytes)
        {
            int iNum = 0;

            switch (iBytes) {
                case 3:
                    if (PRO_iLeftToParse < 3) {
                        throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeNum");
                    }
                    iNum = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                    iNum <<= 8;
                    iNum += (256 + PRO_ayData[PRO_iCurPos + 1]) % 256;
                    iNum <<= 8;
                    iNum += (256 + PRO_ayData[PRO_iCurPos + 2]) % 256;
                    PRO_iCurPos += 3;
                    PRO_iLeftToParse -= 3;
                    break;
                case 2:
                    if (PRO_iLeftToParse < 2) {
                        throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeNum");
                    }
                    iNum = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                    iNum <<= 8;
                    iNum += (256 + PRO_ayData[PRO_iCurPos + 1]) % 256;
                    PRO_iCurPos += 2;
                    PRO_iLeftToParse -= 2;
                    break;
                case 1:
                    if (PRO_iLeftToParse < 1) {
                        throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeNum");
                    }
                    iNum = (256 + PRO_ayData[PRO_iCurPos]) % 256;
                    PRO_iCurPos++;
                    PRO_iLeftToParse--;
                    break;
                case 0:
                    // intentionally fall through
                default:
                    throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "decodeNum");
            }
            return iNum;
        }


        /// <summary>
        /// Picks the byte count, and so the size code, for a number: up to 255 gives 1, up to 65535
        /// gives 2, up to MAX_DICT_SIZE gives 3, so 300 gives 2. It returns 1 to 3 or throws,
        /// keeping 0 free as the escape code.
        /// </summary>
        protected internal int numBits(int iNum)
        {
            if (iNum <= 255) {
                return 1;
            }
            if (iNum <= 65535) {
                return 2;
            }
            if (iNum <= MAX_DICT_SIZE) {
                return 3;
            }

            // if we ever get here, something really bad happened
            throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_BAD_PARM, this, "numBits");
        }

        /// <summary>
        /// Sets the trim policy and the empty state for both constructors. A zero trim frequency
        /// turns trimming off; a negative one or a hash size of 0 or less throws.
        /// </summary>
        protected internal void initOMCompact(int iHashSize, int iTrimFreq)
        {
            if (iHashSize <= 0 || iTrimFreq < 0) {
                throw OMErrors.OMcreate(OMErrors.Verse_Error_Codes.ERR_MSG_TRUNCATED, this, "initOMCompact");
            }

            if (iTrimFreq == 0) {
                PRO_bTrim = false;
                PRO_iTrimFreq = 0;
            }
            else {
                PRO_bTrim = true;
                PRO_iTrimFreq = iTrimFreq;
            }

            PRO_oDict = new Hashtable(iHashSize);
            PRO_oItems = new ArrayList(DEF_DICT_SIZE);
            PRO_oCurEntries = new ArrayList(DEF_LIST_SIZE);

            // Reverse index from field id to list position, with -1 meaning not in the list; its
            // length fixes the id range at 0..65534.
            PRO_aiFldIndices = new int[65535];
            PRO_aiCurFlds = new int[DEF_FIELD_INDICES];
            PRO_iMaxCurFlds = DEF_FIELD_INDICES;
            PRO_iNumCurFlds = 0;
            for (int i = 0; i < PRO_aiFldIndices.Length; i++) {
                PRO_aiFldIndices[i] = -1;
            }
        }

        // constants
        public const int DEF_DICT_SIZE = 100003; // prime
        public const int DEF_LIST_SIZE = 100;
        public const int DEF_FIELD_INDICES = 4;
        public const int INCREMENT = 4;
        /// <summary>
        /// Counted in new dictionary entries and tested only at the end of a message.
        /// </summary>
        public const int TRIM_FREQUENCY = 20000;
        public const int PROMOTE_FREQUENCY = 100;
        public const int MAX_PROMOTION = 100;
        /// <summary>
        /// The largest 3-byte number: the highest index encodeNum can write and the size at which
        /// addToDict stops adding.
        /// </summary>
        private const int MAX_DICT_SIZE = 16777215;
        private const int ESCAPE_BITS = 0;
        private const int ESCAPE_NUM = -1;
        /// <summary>
        /// Entry counts up to this fit the count byte; the next value, 255, marks a 3-byte count.
        /// </summary>
        private const int MAX_ENTRIES_IN_SINGLE_BYTE = 254;
        private const int MULTIPLE_BYTE_NUM = 255;
        private const int BAD_NUMBER = -1;
        private const int NO_INDEX = -1;

        // attributes
        protected internal OMByteBuffer PRO_oBufToUnpack = null;
        /// <summary>
        /// Maps each stored OMField key to its DictEntry for encoder lookups.
        /// </summary>
        protected internal IDictionary PRO_oDict = null;
        /// <summary>
        /// Dictionary entries in index order; an entry's position equals its PRO_iListIndex, the
        /// number sent on the wire.
        /// </summary>
        protected internal IList PRO_oItems = null;
        /// <summary>
        /// Work list of ItemEntry records for one message, cleared at the start of each pack and
        /// unpack.
        /// </summary>
        protected internal IList PRO_oCurEntries = null;
        protected internal byte[] PRO_ayData = null;
        protected internal int[] PRO_aiFldIndices = null;
        /// <summary>
        /// Field ids in the order they were indexed; the first PRO_iNumCurFlds slots are in use and
        /// PRO_iMaxCurFlds is the capacity.
        /// </summary>
        protected internal int[] PRO_aiCurFlds = null;
        protected internal int PRO_iNumCurFlds = 0;
        protected internal int PRO_iMaxCurFlds = 0;
        /// <summary>
        /// Read cursor into PRO_ayData; every read moves it and PRO_iLeftToParse together.
        /// </summary>
        protected internal int PRO_iCurPos = 0;
        protected internal int PRO_iLeftToParse = 0;
        protected internal int PRO_iTrimFreq = 0;
        /// <summary>
        /// Count of addToDict calls since the last trim, tested modulo PRO_iTrimFreq.
        /// </summary>
        protected internal long PRO_lUpdates = 0;
        protected internal Boolean PRO_bPromote = false;
        protected internal Boolean PRO_bSort = false;
        protected internal Boolean PRO_bTrim = true;
    }


    /// <summary>
    /// Dictionary record for one field id and data pair. PRO_iHits starts at 0, becomes 1 when
    /// addToDict stores it and rises on each reuse; trimDict keeps only entries above 1 and sets
    /// them back to 1. PRO_iListIndex is its position in PRO_oItems.
    /// </summary>
    internal class DictEntry
    {
        public DictEntry(int iFldId, OMByteBuffer oFldData) 
        {
            PRO_iHits = 0;
            PRO_iHitsSince = 0;
            PRO_iListIndex = -1;
            PRO_oFld = null;
            PRO_iFldId = iFldId;
            PRO_oFldData = oFldData;
        }

        public override string ToString()
        {
            return ( PRO_iFldId + ":" + PRO_oFldData + " (" + PRO_iListIndex + ", " + PRO_iHits + ", " + PRO_iHitsSince + ")");
        }

        protected internal int PRO_iHits = 0;
        protected internal int PRO_iHitsSince = 0;
        protected internal int PRO_iListIndex = -1;
        protected internal int PRO_iFldId;
        protected internal OMByteBuffer PRO_oFldData;
        protected internal OMField PRO_oFld = null;
    }


    /// <summary>
    /// One unit of the packed form: PRO_iBitVal is the 2-bit size code, 0 for an escape and 1 to 3
    /// for the byte count of PRO_iNum, and PRO_oData is set only on length entries that carry field
    /// data. Decoding fills in only the size code.
    /// </summary>
    internal class ItemEntry
    {
        public ItemEntry(int iBitVal, int iNum, OMByteBuffer oData)
        {
            PRO_iBitVal = iBitVal;
            PRO_iNum = iNum;
            PRO_oData = oData;
        }

        protected internal int PRO_iBitVal; // bit value
        protected internal int PRO_iNum;    // if bitval = 00 => a field id OR = x then it is buf len
        protected internal OMByteBuffer PRO_oData;      // field data
    }
}
