/*
 * Holds one message field: a numeric id checked against the OMFieldIds range, plus a byte payload
 * described by an array, an offset and a length. It also keeps a cached string form of the
 * payload, built lazily. Every public data setter replaces the payload, resets the offset to 0 and
 * clears or refreshes the cache, so the cache never disagrees with the bytes. OMappend copies the
 * payload slice into a caller's buffer and OMgetData wraps the slice in a new OMByteBuffer. Equals
 * and GetHashCode are both based on the id and the payload bytes.
 */
using System;

namespace com.prideren.omne.om {
    public class OMField : OMPrimal {

        public const int FLD_HEADER_SIZE = 6;     // 2-byte field id + 4-byte data length

        ///////////////////

        protected internal   byte[]          PRO_ayData;

        protected internal   int             PRO_iFieldId;

        protected internal   int             PRO_iOffSet;

        protected internal   int             PRO_iLen;

        /// <summary>
        /// The payload decoded as a string, filled on first read by OMgetDataString.
        /// </summary>
        protected internal   String          PRO_sData;

        ///////////////////

        public OMField(int iFieldId) {

            OMsetFieldId(iFieldId);
        }

        public OMField(int iFieldId, byte[] ayData) {

            OMsetFieldId(iFieldId);

            OMsetData(ayData);
        }

        public OMField(int iFieldId, String sData) {

            OMsetFieldId(iFieldId);

            OMsetData(sData);
        }

        public OMField(int iFieldId, OMByteBuffer oData) {

            OMsetFieldId(iFieldId);

            OMsetData(oData);
        }

        ///////////////////

        public virtual void OMsetFieldId(int iFieldId) {

            // Valid ids run from 0 to 65535 inclusive; for example, 65536 or -1 throws.
            if (iFieldId < OMFieldIds.MNM_MIN_FIELD_ID || 
                iFieldId > OMFieldIds.MNM_MAX_FIELD_ID) {
                    throw OMErrors.OMcreate(6, this, "OMsetFieldId");
            }

            PRO_iFieldId = iFieldId;
        }

        public virtual void OMsetData(OMByteBuffer oData) {

            if (oData == null) {
                throw OMErrors.OMcreate(11, this, "OMsetData");
            }

            // Only the first OMgetCurLen bytes of the buffer's array count as payload; anything
            // beyond that is ignored.
            PRO_ayData = oData.OMgetData();
            PRO_iLen = oData.OMgetCurLen();
            PRO_iOffSet = 0;
            PRO_sData = null;
        }

        public virtual void OMsetData(byte[] ayData) {

            if (ayData == null) {
                throw OMErrors.OMcreate(7, this, "OMsetData");
            }

            // The array is stored by reference, so later changes the caller makes to it show
            // through this field.
            PRO_ayData = ayData;
            PRO_iLen = ayData.Length;
            PRO_iOffSet = 0;
            PRO_sData = null;
        }

        public virtual void OMsetData(String sData) {

            if (sData == null) {
                throw OMErrors.OMcreate(7, this, "OMsetData");
            }

            PRO_ayData = OMMisc.OMtoBytes(sData);
            PRO_iLen = PRO_ayData.Length;
            PRO_iOffSet = 0;
            // The given string becomes the cache, so OMgetDataString returns it without decoding
            // the bytes.
            PRO_sData = sData;
        }

        public virtual int OMgetFieldId() {

            return PRO_iFieldId;
        }

        public int OMgetCurLen() {

            return PRO_iLen;
        }

        public void OMappend(OMByteBuffer oBuf) {

            // An empty payload appends nothing, leaving the buffer unchanged.
            if (PRO_iLen > 0) {
                oBuf.OMappend(PRO_ayData, PRO_iLen, PRO_iOffSet);
            }
        }

        public virtual OMByteBuffer OMgetData() {

            if (PRO_iLen == 0) {
                return new OMByteBuffer();
            }
            return new OMByteBuffer(PRO_ayData, PRO_iOffSet, PRO_iLen);
        }

        public virtual String OMgetDataString() {

            if (PRO_sData != null) {
                return PRO_sData;
            }

            // An empty payload caches an empty string; otherwise the slice is decoded once and
            // reused by later calls.
            if (PRO_iLen == 0) {
                PRO_sData = "";
            } else {
                PRO_sData = OMMisc.OMtoString(PRO_ayData, PRO_iOffSet, PRO_iLen);
            }
            return PRO_sData;
        }

        public override int GetHashCode() 
        {
            // Starts from the id, then for each byte computes result = result*31 + byte, wrapping
            // on int overflow. Example: id 5 with bytes {1, 2} gives 5*31+1 = 156, then 156*31+2 =
            // 4838.
            int result = PRO_iFieldId;

            for (int i = 0; i < PRO_iLen; i++) {
                result *= 31;
                result += PRO_ayData[PRO_iOffSet + i];
            }

            return result;
        }

        public override bool Equals(object oObj) {
            // Two fields are equal only if both are OMField with the same id, the same length and
            // the same bytes within their own slices. Offsets and cached strings are not compared.
            OMField oField = oObj as OMField;

            if (oField != null) {
                if (PRO_iFieldId == oField.PRO_iFieldId) {
                    if (PRO_iLen == oField.PRO_iLen) {
                        for (int i = 0; i < PRO_iLen; i++) {
                            if (PRO_ayData[PRO_iOffSet + i] != oField.PRO_ayData[oField.PRO_iOffSet + i]) {
                                return false;
                            }
                        }

                        return true;
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return false;
            }
        }

        ///////////////////

        protected internal OMField(int iFieldId, byte[] ayData, int iLen, int iOffSet) {

            // Skips the id range check and takes the slice exactly as given. Note the argument
            // order is length then offset, unlike the (data, offset, length) order used with
            // OMByteBuffer in OMgetData.
            PRO_iFieldId = iFieldId;

            PRO_ayData = ayData;
            PRO_iLen = iLen;
            PRO_iOffSet = iOffSet;

            PRO_sData = null;
        }

        ///////////////////
    }
} 
