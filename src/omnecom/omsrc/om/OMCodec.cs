/*
 * Reversible byte codec keyed by a pass phrase. Encoding adds a key byte to each clear byte and
 * appends the result to the code buffer, and decoding subtracts the same key byte, both with byte
 * wrap-around. Algorithm 1 rekeys through mutateKey1 by remixing a doubled pass phrase with recent
 * code bytes. Algorithm 2 rekeys through mutateKey2 by hashing code bytes and the pass phrase with
 * SHA-1. File mode restarts key state on each call and frames output with an 8-byte header. Stream
 * mode carries key state across calls, so each result depends on the order and split of earlier
 * calls.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.om
{
	/// <summary> Allows for encoding and decoding in various modes (advanced ver.)</summary>
    public class OMCodec : OMPrimal
    {
        #region public_constants // Public Section
        //************************************************************************
        // Public Constants
        //************************************************************************
        public const Int32 CODEC_MIN_PASSPHRASE_LEN = 8;
        #endregion // public_constants
        #region protected_constants // Protected Section
        //************************************************************************
        // Protected Constants
        //************************************************************************
        protected internal const Int32 CODEC_ALGORITHM_FIRST = 1;
        protected internal const Int32 CODEC_ALGORITHM_SECOND = 2;
        /// <summary>
        /// FIRST and LAST bound the algorithm checks in initCodec and OMencode. An accepted value
        /// with no matching branch in OMencode or OMdecode would leave the buffers unchanged apart
        /// from growth.
        /// </summary>
        protected internal const Int32 CODEC_ALGORITHM_LAST = 2;
        protected internal const Int32 CODEC_ALGORITHM_DEFAULT = 2;

        protected internal const Int32 CODEC_DIRECTION_NONE = 0;
        protected internal const Int32 CODEC_DIRECTION_ENCODE = 1;
        protected internal const Int32 CODEC_DIRECTION_DECODE = 2;

        /// <summary>
        /// These are the only mode values initCodec accepts; any other value raises
        /// OM_ILLEGAL_ARGUMENT.
        /// </summary>
        protected internal const Int32 CODEC_FILE_MODE = 3;
        protected internal const Int32 CODEC_STREAM_MODE = 4;

        protected internal const Int32 CODEC_EVOLUTE_MAGIC_1 = 7;

        /// <summary>
        /// The file-mode header is the 4 magic bytes, a 2-byte algorithm number and 2 flag bytes,
        /// which are written as zero.
        /// </summary>
        protected internal const Int32 CODEC_HEADER_SIZE = 8;

        // Used to test if stream is encoded by this codec
        protected internal static Byte[] CODEC_MAGIC = { 0xc0, 0xde, 0xed, 0x0c };
        #endregion // protected_constants
        #region private_variables // Private Section
        //************************************************************************
        // Private Variables
        //************************************************************************
        private String PRI_sPassPhrase;
        /// <summary>
        /// Holds the current key bytes, read at PRI_iKeyIndex. It is created up front only for
        /// algorithm 2; otherwise mutateKey1 or mutateKey2 creates it lazily.
        /// </summary>
        private OMByteBuffer PRI_oCodePhrase;
        /// <summary>
        /// For algorithm 1, this holds recent code bytes, each in slot (call position mod pass
        /// phrase length). For algorithm 2, it holds the hash input that mutateKey2 assembles.
        /// </summary>
        private OMByteBuffer PRI_oEntropy;
        /// <summary>
        /// The buffers of the current call are kept in fields so the private encode, decode and
        /// rekey steps can reach them.
        /// </summary>
        private OMByteBuffer PRI_oClearBuf;
        private OMByteBuffer PRI_oCodeBuf;

        /// <summary>
        /// Counts key mutations so far; 0 makes the next mutation build the key from the pass
        /// phrase alone.
        /// </summary>
        private Int64 PRI_lMutationNum;

        private Int32 PRI_iAlgorithm;
        private Int32 PRI_iMode;
        private Int32 PRI_iKeyIndex;
        /// <summary>
        /// For algorithm 1, counts the bytes processed in this call. For algorithm 2, it is the
        /// code-buffer position that mutateKey2 advances and reads from.
        /// </summary>
        private Int32 PRI_iCurIndex;
        private Int32 PRI_iDirection;
        /// <summary>
        /// Used by algorithm 2 only: the key bytes left before a rekey. Its default of 0 makes the
        /// first byte trigger mutateKey2.
        /// </summary>
        private Int32 PRI_iEntropy;
        /// <summary>
        /// Records the key index at the start of an algorithm 2 call; mutateKey2 uses the
        /// difference from it to locate code bytes.
        /// </summary>
        private Int32 PRI_iKeyStart;


        #endregion // private_variables
        #region constructors // Constructor Section
        //************************************************************************
        // Class Constructors
        //************************************************************************
        public OMCodec(String sPassPhrase)
        {
            // Defaults to algorithm 2 in stream mode.
            initCodec(sPassPhrase, CODEC_ALGORITHM_DEFAULT, CODEC_STREAM_MODE);
        }

        public OMCodec(String sPassPhrase, Int32 iMode)
        {
            initCodec(sPassPhrase, CODEC_ALGORITHM_DEFAULT, iMode);
        }

        public OMCodec(String sPassPhrase, Int32 iAlgorithm, Int32 iMode)
        {
            initCodec(sPassPhrase, iAlgorithm, iMode);
        }

        private void initCodec(String sPassPhrase, Int32 iAlgorithm, Int32 iMode)
        {
            if (sPassPhrase == null)
            {
                throw OMErrors.OMcreate(OMTags.OM_ERROR_HANDLE, this, "OMCodec");
            }
            if (sPassPhrase.Length < CODEC_MIN_PASSPHRASE_LEN)
            {
                throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_ARGUMENT, this, "OMCodec");
            }

            if (iMode != CODEC_FILE_MODE && iMode != CODEC_STREAM_MODE)
            {
                throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_ARGUMENT, this, "OMCodec");
            }
            if (iAlgorithm < CODEC_ALGORITHM_FIRST || iAlgorithm > CODEC_ALGORITHM_LAST)
            {
                throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_ARGUMENT, this, "OMCodec");
            }
            PRI_sPassPhrase = sPassPhrase;
            // The entropy buffer is sized to the pass phrase; for algorithm 1 this matches the
            // slot count that encode1 and decode1 fill.
            PRI_oEntropy = new OMByteBuffer(PRI_sPassPhrase.Length);
            if (iAlgorithm == CODEC_ALGORITHM_SECOND)
            {
                PRI_oCodePhrase = new OMByteBuffer(PRI_sPassPhrase.Length);
            }

            PRI_iMode = iMode;
            PRI_iAlgorithm = iAlgorithm;

            // Starting at mutation 0 makes the first rekey use the pass phrase alone in either
            // algorithm.
            PRI_lMutationNum = 0;

            PRI_iKeyIndex = 0;
            PRI_iCurIndex = 0;
            PRI_iDirection = CODEC_DIRECTION_NONE;
        }
        #endregion // constructors
        #region public_methods // Public Section
        //************************************************************************
        // Public Methods
        //************************************************************************
						
		/// <summary> encodes a clear buffer and copies encoded bytes to a code buffer</summary>
		public void OMencode(OMByteBuffer oClearBuf, OMByteBuffer oCodeBuf)
		{
			OMencode(oClearBuf, oCodeBuf, PRI_iAlgorithm);
		}

		/// <summary>Force encode algorithm (overrides initialized encode algorithm). Legal values are CODEC_ALGORITHM_FIRST and CODEC_ALGORITHM_SECOND</summary>
		public void OMencode(OMByteBuffer oClearBuf, OMByteBuffer oCodeBuf, Int32 iAlgorithm)
		{
			Int32 wbufsiz = 0;
			if (oClearBuf == null || oCodeBuf == null)
			{
				throw OMErrors.OMcreate(OMTags.OM_ERROR_HANDLE, this, "OMencode");
			}
			else if (iAlgorithm < CODEC_ALGORITHM_FIRST || iAlgorithm > CODEC_ALGORITHM_LAST)
			{
				throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_ARGUMENT, this, "OMencode");
			}
			// New code bytes are appended after oCodeBuf's existing content rather than
			// overwriting it.
			PRI_oClearBuf = oClearBuf;
			PRI_oCodeBuf = oCodeBuf;

			PRI_iDirection = CODEC_DIRECTION_ENCODE;

			// File mode resets the key state, so each call's output decodes on its own. The
			// required size counts the existing code, the new clear bytes and the header.
			if (PRI_iMode == CODEC_FILE_MODE)
			{
				PRI_lMutationNum = 0;
				PRI_iKeyIndex = 0;
				PRI_iCurIndex = 0;
				PRI_iEntropy = 0;

				wbufsiz = oClearBuf.OMgetCurLen() + oCodeBuf.OMgetCurLen() + CODEC_HEADER_SIZE;
			}
			else if (PRI_iMode == CODEC_STREAM_MODE)
			{
				wbufsiz = oClearBuf.OMgetCurLen() + oCodeBuf.OMgetCurLen();
			}

			// Example: 100 clear bytes into an empty code buffer in file mode need 108 bytes; if
			// the physical length is 64, the buffer grows by 108 - 0.
			if (wbufsiz > oCodeBuf.OMgetPhysLen())
			{
				oCodeBuf.OMgrow(wbufsiz - oCodeBuf.OMgetCurLen());
			}

			if (PRI_iMode == CODEC_FILE_MODE)
			{
				// The header is appended before encoding so the code bytes land after it.
				writeHeader(iAlgorithm);
			}

			// A caller-chosen algorithm overrides PRI_iAlgorithm for this call only. In file mode
			// the header records it, so the decoder picks the matching routine.
			if (iAlgorithm == CODEC_ALGORITHM_FIRST)
			{
				encode1();
			}
			else if (iAlgorithm == CODEC_ALGORITHM_SECOND)
			{
				encode2();
			}
		}

        /// <summary>decodes a code buffer and copies decoded bytes to a clear buffer</summary>
        public void OMdecode(OMByteBuffer oCodeBuf, OMByteBuffer oClearBuf)
        {
            Int32 iAlgorithm = CODEC_DIRECTION_NONE;
            Int32 rbufsiz = 0;
            if (oCodeBuf == null || oClearBuf == null)
            {
                throw OMErrors.OMcreate(OMTags.OM_ERROR_HANDLE, this, "OMdecode");
            }
            PRI_oClearBuf = oClearBuf;
            PRI_oCodeBuf = oCodeBuf;

            PRI_iDirection = CODEC_DIRECTION_DECODE;

            if (PRI_iMode == CODEC_FILE_MODE)
            {
                PRI_lMutationNum = 0;
                PRI_iKeyIndex = 0;
                PRI_iCurIndex = 0;
                PRI_iEntropy = 0;
                // The header is not decoded, so a 108-byte file-mode code buffer yields 100 clear
                // bytes.
                rbufsiz = oClearBuf.OMgetCurLen() + oCodeBuf.OMgetCurLen() - CODEC_HEADER_SIZE;
            }
            else if (PRI_iMode == CODEC_STREAM_MODE)
            {
                rbufsiz = oClearBuf.OMgetCurLen() + oCodeBuf.OMgetCurLen();
            }

            if (rbufsiz > oClearBuf.OMgetPhysLen())
            {
                oClearBuf.OMgrow(rbufsiz - oClearBuf.OMgetCurLen());
            }

            if (PRI_iMode == CODEC_FILE_MODE)
            {
                // In file mode the header chooses the decoder and ignores the constructor's
                // algorithm. An unknown value runs neither decoder and adds no clear bytes.
                iAlgorithm = readHeader();
            }
            else
            {
                iAlgorithm = PRI_iAlgorithm;
            }

            if (iAlgorithm == CODEC_ALGORITHM_FIRST)
            {
                decode1();
            }
            else if (iAlgorithm == CODEC_ALGORITHM_SECOND)
            {
                decode2();
            }
        }

        #endregion // public_methods
        #region private_methods // Private Section
        //************************************************************************
        // Private Methods
        //************************************************************************

        private void decode1()
        {
            Byte[] codeBytes = null;
            Byte[] clearBuf = null;
            Byte[] pSequence = null;
            Byte[] pEntropy = null;
			
            Int32 passLen = PRI_sPassPhrase.Length;
            Int32 headOff;
			
            if (PRI_iMode != CODEC_FILE_MODE)
            {
                headOff = 0;
            }
            else
            {
                // Code bytes are read from past the header, while PRI_iCurIndex still counts from
                // 0.
                headOff = CODEC_HEADER_SIZE;
            }

            PRI_iCurIndex = 0;

            while (PRI_iCurIndex < (PRI_oCodeBuf.OMgetCurLen() - headOff))
            {
                // The key is advanced before every byte, exactly as in encode1, so both directions
                // step through identical key bytes.
                mutateKey1();
                codeBytes = PRI_oCodeBuf.OMgetData();
                clearBuf = PRI_oClearBuf.OMgetData();
                pSequence = PRI_oCodePhrase.OMgetData();
                pEntropy = PRI_oEntropy.OMgetData();

                Int32 cindex = PRI_iCurIndex + headOff;
                // Decoded bytes are appended after the clear buffer's existing content.
                Int32 rindex = PRI_iCurIndex + PRI_oClearBuf.OMgetCurLen();
                Int32 pindex = (PRI_iCurIndex % passLen);

                // Subtraction wraps mod 256 and undoes encode1's addition: 44 - 100 gives 200.
                clearBuf[rindex] = (Byte)(codeBytes[cindex] - pSequence[PRI_iKeyIndex]);
                // The code byte is stored, as encode1 stores it, so the next remix in mutateKey1
                // sees the same entropy on both sides.
                pEntropy[pindex] = codeBytes[cindex];

                PRI_iCurIndex++;
            }
            // The length is raised only after the loop, so rindex keeps offsetting from the old
            // length.
            PRI_oClearBuf.OMsetCurLen(PRI_oClearBuf.OMgetCurLen() + PRI_iCurIndex);
        }

        private void decode2()
        {
            Byte[] codeBytes = null;
            Byte[] clearBuf = null;
            Byte[] pSequence = null;

            Int32 headOff;

            if (PRI_iMode != CODEC_FILE_MODE)
            {
                headOff = 0;
            }
            else
            {
                headOff = CODEC_HEADER_SIZE;
            }

            // PRI_iCurIndex starts at the first code byte past any header, and mutateKey2 advances
            // it as key bytes are consumed.
            PRI_iCurIndex = headOff;
            PRI_iKeyStart = PRI_iKeyIndex;

            Int32 x;
            Int32 cindex;
            Int32 rindex;
            for (x = 0; x < (PRI_oCodeBuf.OMgetCurLen() - headOff); x++)
            {
                // Rekeys when the previous digest's key bytes are used up. From fresh state, bytes
                // 0, 20 and 40 of a 50-byte input trigger rekeys.
                if (PRI_iEntropy == 0)
                {
                    mutateKey2();
                }
                
                codeBytes = PRI_oCodeBuf.OMgetData();
                clearBuf = PRI_oClearBuf.OMgetData();
                pSequence = PRI_oCodePhrase.OMgetData();

                cindex = x + headOff;
                rindex = (x + PRI_oClearBuf.OMgetCurLen());
                clearBuf[rindex] = (Byte)(codeBytes[cindex] - pSequence[PRI_iKeyIndex]);

                PRI_iKeyIndex++;
                PRI_iEntropy--;
            }
            // x ends equal to the number of bytes decoded.
            PRI_oClearBuf.OMsetCurLen(PRI_oClearBuf.OMgetCurLen() + x);
        }

        private void encode1()
        {
            Byte[] codeBytes = null;
            Byte[] clearBuf = null;
            Byte[] pSequence = null;
            Int32 passLen = PRI_sPassPhrase.Length;

            // The counter restarts each call, so each code byte's entropy slot depends on its
            // position within this call.
            PRI_iCurIndex = 0;
            while (PRI_iCurIndex < PRI_oClearBuf.OMgetCurLen())
            {
                // mutateKey1 advances the key index before it is read. With an 8-character pass
                // phrase, bytes 0 to 7 use key slots 1 to 7 and then 0, and a remix runs before
                // bytes 0, 8, 16 and so on.
                mutateKey1();
                clearBuf = PRI_oClearBuf.OMgetData();
                codeBytes = PRI_oCodeBuf.OMgetData();
                pSequence = PRI_oCodePhrase.OMgetData();

                Int32 rindex = PRI_iCurIndex; // this has to be there because OMgrow
                Int32 cindex = PRI_iCurIndex + PRI_oCodeBuf.OMgetCurLen(); // might have changed the address pointed
                Int32 pindex = (PRI_iCurIndex % passLen); // to by the clear buffer and code buffer

                // Addition wraps mod 256: clear 200 with key 100 stores 44.
                codeBytes[cindex] = (Byte)(clearBuf[rindex] + pSequence[PRI_iKeyIndex]);
                PRI_oEntropy.OMgetData()[pindex] = codeBytes[cindex];

                PRI_iCurIndex++;
            }
            // The code length is extended only after the loop, so cindex offsets from the length
            // before this call's bytes.
            PRI_oCodeBuf.OMsetCurLen(PRI_oCodeBuf.OMgetCurLen() + PRI_iCurIndex);
        }

        private void encode2()
        {
            Byte[] codeBytes = null;
            Byte[] clearBuf = null;
            Byte[] pEntropy = null;
            Byte[] pSequence = null;
            Int32 passLen = PRI_sPassPhrase.Length;

            // In algorithm 2, PRI_iCurIndex starts at the code buffer's length, past any header
            // and earlier content, and mutateKey2 reads already-written code bytes relative to it.
            PRI_iCurIndex = PRI_oCodeBuf.OMgetCurLen();
            PRI_iKeyStart = PRI_iKeyIndex;

            Int32 x;
            Int32 rindex;
            Int32 cindex;

            for (x = 0; x < PRI_oClearBuf.OMgetCurLen(); x++)
            {
                if (PRI_iEntropy == 0)
                {
                    mutateKey2();
                }
                clearBuf = PRI_oClearBuf.OMgetData();
                codeBytes = PRI_oCodeBuf.OMgetData();
                pSequence = PRI_oCodePhrase.OMgetData();
                pEntropy = PRI_oEntropy.OMgetData();

                rindex = x;
                cindex = (x + PRI_oCodeBuf.OMgetCurLen());
                // Each code byte is written before any later rekey, so mutateKey2 can read it from
                // the code buffer.
                codeBytes[cindex] = (Byte)(clearBuf[rindex] + pSequence[PRI_iKeyIndex]);

                PRI_iKeyIndex++;
                PRI_iEntropy--;
            }
            PRI_oCodeBuf.OMsetCurLen(PRI_oCodeBuf.OMgetCurLen() + x);
        }

        private void mutateKey1()
        {
            OMByteBuffer oPhBuf;
            Int32 seed = 0;
            Byte temp;
            Byte[] pSequence;
            Byte[] pEntropy;
            Int32 passPhraseLen = PRI_sPassPhrase.Length;
            Int32 x;
            // The first mutation builds the phrase as the pass phrase twice and adds 128 mod 256
            // to every odd-indexed byte, so 65 at index 1 becomes 193.
            if (PRI_lMutationNum == 0)
            {
                if (PRI_oCodePhrase == null)
                {
                    PRI_oCodePhrase = new OMByteBuffer(passPhraseLen * 2);
                }
                PRI_oCodePhrase.OMreset();
                PRI_oCodePhrase.OMappend(PRI_sPassPhrase);
                PRI_oCodePhrase.OMappend(PRI_sPassPhrase);
                oPhBuf = PRI_oCodePhrase;

                pSequence = oPhBuf.OMgetData();
                for (x = 0; x < oPhBuf.OMgetCurLen(); x++)
                {
                    if ((x % 2) != 0)
                    {
                        pSequence[x] = (Byte)((pSequence[x] + 128) % 256);
                    }
                }
            }

            oPhBuf = PRI_oCodePhrase;
            pSequence = oPhBuf.OMgetData();
            pEntropy = PRI_oEntropy.OMgetData();

            // Remixes only when the key index has wrapped to 0, which happens once every
            // pass-phrase-length bytes.
            if (PRI_iKeyIndex == 0)
            {
                // After the first round, the first pass-phrase-length key bytes are replaced by
                // the code bytes kept in PRI_oEntropy.
                if (PRI_lMutationNum > 0)
                {
                    for (Int32 i = 0; i < passPhraseLen; i++)
                    // Get any entropy out of the key
                    {
                        pSequence[i] = pEntropy[i];
                    }
                }
                // Add up key for shift power
                for (x = 0; x < oPhBuf.OMgetCurLen(); x++)
                {
                    // The seed is the byte sum mod 256; adding 256 leaves that result unchanged.
                    seed += pSequence[x];
                    seed += 256;
                    seed %= 256;
                }
                // Take a deep breath
                if ((seed % 64) == 0)
                {
                    // Seeds divisible by 64 are moved up by 7, for example 128 becomes 135, so the
                    // shift is never 0, 64, 128 or 192.
                    seed += 7;
                    seed %= 256;
                }
                // Shift the buffer by seed
                for (x = 0; x < oPhBuf.OMgetCurLen(); x++)
                {
                    // Byte addition wraps mod 256.
                    pSequence[x] += (Byte)seed;
                }
                // Shuffle in place
                for (x = 0; x < oPhBuf.OMgetCurLen(); x++)
                {
                    // Each position swaps with the position named by its current byte mod the
                    // phrase length. Because targets depend on earlier swaps, the loop order
                    // shapes the result.
                    Int32 swap = (pSequence[x] + 256) % oPhBuf.OMgetCurLen();
                    temp = pSequence[swap];
                    pSequence[swap] = pSequence[x];
                    pSequence[x] = temp;
                }
            }
            PRI_lMutationNum++;
            PRI_iKeyIndex++;
            // The key index wraps at the pass phrase length, so only the first half of the doubled
            // phrase is read as key bytes, although the whole phrase feeds the seed and the
            // shuffle.
            PRI_iKeyIndex %= passPhraseLen;
        }

        private void mutateKey2()
        {
            // Both buffers are rebuilt from scratch on every rekey.
            PRI_oEntropy.OMreset();
            if (PRI_oCodePhrase == null)
            {
                PRI_oCodePhrase = new OMByteBuffer(PRI_sPassPhrase.Length);
            }
            PRI_oCodePhrase.OMreset();
            // The first rekey hashes the pass phrase alone; later rekeys hash a slice of the code
            // buffer followed by the pass phrase.
            if (PRI_lMutationNum == 0)
            {
                PRI_oEntropy.OMappend(PRI_sPassPhrase);
            }
            else
            {
                Int32 end = PRI_iCurIndex;
                // The slice start is the number of key bytes consumed since this call began, and
                // the end is PRI_iCurIndex; both are passed unchanged to OMappend.
                Int32 start = PRI_iKeyIndex - PRI_iKeyStart;
                Byte[] bytes = PRI_oCodeBuf.OMgetData();

                PRI_oEntropy.OMappend(bytes, start, end);

                PRI_oEntropy.OMappend(PRI_sPassPhrase);
            }
            // Mangle it
            System.Security.Cryptography.HashAlgorithm digestEngine;
            try
            {
                digestEngine = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            }
            catch (InvalidOperationException)
            {
                throw OMErrors.OMcreate(OMTags.OM_ERROR_HANDLE, this, "mutateKey2");
            }

            // Only the buffer's current length is hashed, since its array can be longer than its
            // content.
            Byte[] digest = digestEngine.ComputeHash(PRI_oEntropy.OMgetData(),0,PRI_oEntropy.OMgetCurLen());


            // A SHA-1 digest is 20 bytes, so each rekey yields 20 key bytes and PRI_iEntropy
            // restarts at 20.
            PRI_oCodePhrase.OMappend(digest);
            // PRI_iCurIndex advances by the key bytes consumed since the last reset, and then the
            // key index restarts at 0.
            PRI_iCurIndex += PRI_iKeyIndex;
            PRI_iKeyIndex = 0;
            PRI_iEntropy = PRI_oCodePhrase.OMgetCurLen();
            PRI_lMutationNum++;
        }

        /// <summary>
        /// Appends the magic, the algorithm number and zero flags. OMencode calls it before
        /// encoding so the header precedes the code.
        /// </summary>
        private void writeHeader(Int32 iAlgorithm)
        {
            Byte[] algorithmBytes = OMMisc.OMconvertShortToBytes((short)iAlgorithm);
            Byte[] flagsBytes = OMMisc.OMconvertShortToBytes(0);
            PRI_oCodeBuf.OMappend(CODEC_MAGIC);
            PRI_oCodeBuf.OMappend(algorithmBytes);
            PRI_oCodeBuf.OMappend(flagsBytes);
        }

        private Int32 readHeader()
        {
            Byte[] bytes = PRI_oCodeBuf.OMgetData();
            Int32 algorithmType = 0;
            Int32 i = 0;

            // verify that we can decode this container
            if (PRI_oCodeBuf.OMgetCurLen() < CODEC_HEADER_SIZE)
            {
                throw OMErrors.OMcreate(OMTags.OM_INVALID_LENGTH, this, "readHeader");
            }

            for (Int32 x = 0; x < CODEC_MAGIC.Length; x++)
            {
                // The magic is compared from index 0 of the data, so file-mode code must start at
                // the very beginning of the buffer.
                if (bytes[x] != CODEC_MAGIC[i + x])
                {
                    throw OMErrors.OMcreate(OMTags.OM_ILLEGAL_ARGUMENT, this, "readHeader");
                }
            }
            i = CODEC_MAGIC.Length;

            // The algorithm number is read high byte first from bytes 4 and 5, so bytes 0 and 2
            // give algorithm 2. The flag bytes are not read.
            algorithmType = ((((Int32)bytes[i]) * 256) + ((Int32)bytes[i + 1]));

            return algorithmType;
        }

        #endregion // private_methods
    }
}
