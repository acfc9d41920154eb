/*
 * Holds a sparse grid of byte values: a list of rows, each a list of TblVal cells, with a parallel
 * list of per-row column counts and a running count of defined cells. A format file names the
 * columns in order and may give defaults. An ini file then adds rows of name = value pairs mapped
 * to those columns. OMloadFmt must come before OMloadIni and cannot be repeated until OMclearFmt.
 * Tables are saved and restored as per-row messages that list the row id and each defined column's
 * id, length and bytes, either plain or passed through an OMCodec built from a key.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.prideren.omne.om
{
    public class OMTbl : OMPrimal
    {
        /// <summary>
        /// Separates a column name from its value inside an ini row.
        /// </summary>
        public const string TBL_VALUE_SEPARATOR = "=";
        /// <summary>
        /// In a format file, the token after a column name that announces a default value.
        /// </summary>
        public const string TBL_DEFAULT_SEPARATOR = ":";
        /// <summary>
        /// Token that starts each row in an ini file.
        /// </summary>
        public const string TBL_ROW_INITIALIZER = "/";

        /// <summary>
        /// FmtVal entries in column order; the position in this list is the column index used when
        /// loading ini rows.
        /// </summary>
        protected internal ArrayList PRO_oFormat;
        protected internal ArrayList PRO_oTable;
        /// <summary>
        /// Boxed column count for each row, kept in step with PRO_oTable; its Count is the row
        /// count.
        /// </summary>
        protected internal ArrayList PRO_oColCount;
        protected internal OMTokenizer PRO_oTokenizer;
        protected internal FileStream PRO_oFmtFile;
        protected internal FileStream PRO_oIniFile;
        protected internal OMFileStream PRO_oTblFile;
        /// <summary>
        /// Holds the whole text of the last format or ini file read, until loadFmt or loadIni
        /// tokenizes it.
        /// </summary>
        protected internal OMByteBuffer PRO_oBuffer;
        /// <summary>
        /// One shared undefined cell used to fill every gap, so cells must be checked with
        /// isDefined before Val is read.
        /// </summary>
        protected internal TblVal PRO_oEmptyVal;
        protected internal bool PRO_yLoadedFmt;
        /// <summary>
        /// Number of defined cells across the whole table, kept by updateItem, OMdeleteItem and
        /// OMclearTbl.
        /// </summary>
        protected internal int PRO_iNumItems;
        /// <summary>
        /// Width given to new rows, both rows created to reach a higher index and rows reset by
        /// OMdeleteRow.
        /// </summary>
        protected internal const int DEF_COLS = 2;
        protected internal const int KEY_SEED_LEN = 64;

        public OMTbl()
        {
            initTbl();
        }

        /// <summary>
        /// Error 8 means a format is already loaded; call OMclearFmt before loading another one.
        /// </summary>
        public virtual void OMloadFmt(string sFileName)
        {
            if (sFileName == null)
            {
                throw OMErrors.OMcreate(11, this, "OMloadFmt");
            }

            if (PRO_yLoadedFmt)
            {
                throw OMErrors.OMcreate(8, this, "OMloadFmt");
            }

            readFmtFile(sFileName);

            try
            {
                loadFmt();
            }
            catch (OMException e)
            {
                throw OMErrors.OMappend(e, 6, this, "OMloadFmt");
            }

            // Set only after parsing succeeds; entries added before a parse error stay in
            // PRO_oFormat.
            PRO_yLoadedFmt = true;
        }

        public virtual void OMloadIni(string sFileName)
        {
            if (sFileName == null)
            {
                throw OMErrors.OMcreate(11, this, "OMloadIni");
            }

            // Ini rows are matched to columns by name, so a format must be loaded first (error 7).
            if (!PRO_yLoadedFmt)
            {
                throw OMErrors.OMcreate(7, this, "OMloadIni");
            }

            readIniFile(sFileName);

            try
            {
                loadIni();
            }
            catch (OMException e)
            {
                throw OMErrors.OMappend(e, 6, this, "OMloadIni");
            }

            return;
        }

        public virtual void OMloadTbl(string sFileName)
        {
            OMMessage oMsg = null;

            if (sFileName == null)
            {
                throw OMErrors.OMcreate(11, this, "OMloadTbl");
            }

            // Each message read from the file holds one row, in the layout that writeRowFromTbl
            // produces.
            PRO_oTblFile = new OMFileStream(1, sFileName, "input_table_file");

            while ((oMsg = PRO_oTblFile.OMgetMessage()) != null)
            {
                loadRowFromTbl(oMsg);
            }

            PRO_oTblFile.OMcloseStream();

            return;
        }

        /// <summary>
        /// Reads a file written by OMwriteTbl with the same key; the codec arguments 2 and 4 must
        /// match those used for writing.
        /// </summary>
        public void OMloadTbl(string sFileName, string sKey)
        {
            OMCodec oCodec = null;
            OMByteBuffer oEncoded = null;
            OMByteBuffer oBuf = null;

            if ((sFileName == null) ||
                (sKey == null))
            {
                throw OMErrors.OMcreate(11, this, "OMloadTbl");
            }

            oBuf = new OMByteBuffer(128);
            oCodec = new OMCodec(sKey, 2, 4);

            PRO_oTblFile = new OMFileStream(1, sFileName, "input_table_file");

            // The first buffer holds the random seed the writer put first; it is decoded and then
            // discarded by the reset that follows.
            oCodec.OMdecode(PRO_oTblFile.OMgetBuf(), oBuf);

            oBuf.OMreset();

            while ((oEncoded = PRO_oTblFile.OMgetBuf()) != null)
            {
                oCodec.OMdecode(oEncoded, oBuf);
                loadRowFromTbl(new OMMessage(oBuf, false));
                // The buffer is reset after each row so that decoded rows do not accumulate.
                oBuf.OMreset();
            }

            PRO_oTblFile.OMcloseStream();

            return;
        }

        /// <summary>
        /// Rows with no defined cell produce no message; because each message stores its row id,
        /// reloading puts rows back at their original indices.
        /// </summary>
        public virtual void OMwriteTbl(string sFileName)
        {
            if (sFileName == null)
            {
                throw OMErrors.OMcreate(11, this, "OMwriteTbl");
            }

            PRO_oTblFile = new OMFileStream(2, sFileName, "output_table_file");
            int iI;

            for (iI = 0; iI < OMgetNumRows(); iI++)
            {
                writeRowFromTbl(iI);
            }

            PRO_oTblFile.OMcloseStream();
        }

        public void OMwriteTbl(string sFileName, string sKey)
        {
            OMCodec oCodec = null;
            RandomNumberGenerator oRand = null;
            Byte[] ayKeySeed = null;
            OMByteBuffer oBuf = null;
            OMByteBuffer oOutBuf = null;

            if (sFileName == null)
            {
                throw OMErrors.OMcreate(11, this, "OMwriteTbl");
            }

            oBuf = new OMByteBuffer();
            oOutBuf = new OMByteBuffer();

            // A fresh KEY_SEED_LEN-byte random value is encoded and written ahead of the rows, so
            // encrypting the same table twice gives files that begin differently.
            ayKeySeed = new byte[KEY_SEED_LEN];
            oRand = RandomNumberGenerator.Create();
            oCodec = new OMCodec(sKey, 2, 4);

            PRO_oTblFile = new OMFileStream(2, sFileName, "output_table_file");

            oRand.GetBytes(ayKeySeed);
            oBuf.OMappend((byte[])ayKeySeed);

            oCodec.OMencode(oBuf, oOutBuf);

            PRO_oTblFile.OMputBuf(oOutBuf);

            for (int iI = 0, iLen = OMgetNumRows(); iI < iLen; iI++)
            {
                writeRowFromTbl(iI, oCodec);
            }

            PRO_oTblFile.OMcloseStream();

            return;
        }

        /// <summary>
        /// Rows already loaded keep their values; only the column names and defaults are forgotten.
        /// </summary>
        public virtual void OMclearFmt()
        {
            PRO_oFormat = new ArrayList();
            PRO_yLoadedFmt = false;

            return;
        }

        /// <summary>
        /// Rows and cell counts are emptied, but the format stays loaded.
        /// </summary>
        public virtual void OMclearTbl()
        {
            PRO_oTable = new ArrayList();
            PRO_oColCount = new ArrayList();
            PRO_iNumItems = 0;

            return;
        }

        public virtual string OMgetItem(int iRow, int iCol)
        {
            // The || checks stop early, so OMgetNumCols is called only for a row index already
            // known to be in range.
            if ((iRow < 0) ||
                (iCol < 0) ||
                (iRow > OMgetNumRows() - 1) ||
                (iCol > OMgetNumCols(iRow) - 1))
            {
                throw OMErrors.OMcreate(6, this, "OMgetItem");
            }

            ArrayList oCol = (ArrayList)PRO_oTable[iRow];
            TblVal oVal = (TblVal)oCol[iCol];

            // A cell inside the row bounds that was never set or was deleted gives error 7 rather
            // than a value.
            if (!oVal.isDefined())
            {
                throw OMErrors.OMcreate(7, this, "OMgetItem");
            }

            return oVal.Val.OMgetDataString();
        }

        /// <summary>
        /// Returns false instead of throwing when the indices are out of range.
        /// </summary>
        public virtual bool OMisDefined(int iRow, int iCol)
        {
            if ((iRow < 0) ||
                (iCol < 0) ||
                (iRow > OMgetNumRows() - 1) ||
                (iCol > OMgetNumCols(iRow) - 1))
            {
                return false;
            }

            ArrayList oCol = (ArrayList)PRO_oTable[iRow];
            TblVal oVal = (TblVal)oCol[iCol];

            if (!oVal.isDefined())
            {
                return false;
            }

            return true;
        }

        public virtual void OMupdateItem(int iRow, int iCol, string sValue)
        {
            if (sValue == null)
            {
                throw OMErrors.OMcreate(11, this, "OMupdateItem");
            }

            // Only negative indices are rejected; larger indices make the table grow in
            // updateItem.
            if ((iRow < 0) ||
                (iCol < 0))
            {
                throw OMErrors.OMcreate(6, this, "OMupdateItem");
            }

            updateItem(iRow, iCol, OMMisc.OMtoBytes(sValue));

            return;
        }

        public virtual void OMupdateItem(int iRow, int iCol, byte[] ayArr)
        {
            if (ayArr == null)
            {
                throw OMErrors.OMcreate(11, this, "OMupdateItem");
            }

            if ((iRow < 0) ||
                (iCol < 0))
            {
                throw OMErrors.OMcreate(6, this, "OMupdateItem");
            }

            updateItem(iRow, iCol, ayArr);

            return;
        }

        /// <summary>
        /// The cell becomes the shared empty value; the row keeps its width.
        /// </summary>
        public virtual void OMdeleteItem(int iRow, int iCol)
        {
            if ((iRow < 0) ||
                (iCol < 0) ||
                (iRow > OMgetNumRows() - 1) ||
                (iCol > OMgetNumCols(iRow) - 1))
            {
                throw OMErrors.OMcreate(6, this, "OMdeleteItem");
            }

            ArrayList oCol = (ArrayList)PRO_oTable[iRow];
            TblVal oVal = (TblVal)oCol[iCol];

            if (!oVal.isDefined())
            {
                throw OMErrors.OMcreate(7, this, "OMdeleteItem");
            }

            oCol[iCol] = PRO_oEmptyVal;
            PRO_iNumItems--;

            return;
        }

        /// <summary>
        /// Deletes each defined cell, then replaces the row with DEF_COLS empty cells; the row
        /// count does not change, so later rows keep their indices.
        /// </summary>
        public virtual void OMdeleteRow(int iRow)
        {
            if ((iRow < 0) ||
                (iRow > OMgetNumRows() - 1))
            {
                throw OMErrors.OMcreate(6, this, "OMdeleteRow");
            }

            for (int iI = 0; iI < OMgetNumCols(iRow); iI++)
            {
                try
                {
                    OMdeleteItem(iRow, iI);
                }
                catch (OMException e)
                {
                    // Error 7 is the normal result for cells that were already undefined and is
                    // skipped; any other error stops the loop.
                    if (e.OMgetLastError() != 7)
                    {
                        throw e;
                    }

                    continue;
                }
            }

            ArrayList oCols = new ArrayList(DEF_COLS);

            for (int iI = 0; iI < DEF_COLS; iI++)
            {
                oCols.Add(PRO_oEmptyVal);
            }

            PRO_oTable[iRow] = oCols;

            PRO_oColCount[iRow] = DEF_COLS;

            return;
        }

        /// <summary>
        /// Counts every row, including rows that hold no defined cell.
        /// </summary>
        public virtual int OMgetNumRows()
        {
            return PRO_oColCount.Count;
        }

        public virtual int OMgetNumItems()
        {
            return PRO_iNumItems;
        }

        public virtual int OMgetNumCols(int iRow)
        {
            ArrayList oCol = null;

            if (iRow < 0)
            {
                throw OMErrors.OMcreate(6, this, "OMgetNumCols");
            }

            // Row indices at or past the row count give error 7, which is separate from error 6
            // for a negative index.
            if (iRow + 1 > PRO_oColCount.Count)
            {
                throw OMErrors.OMcreate(7,
                                        this,
                                        "OMgetNumCols");
            }

            oCol = (ArrayList)PRO_oTable[iRow];

            return oCol.Count;
        }

        public virtual void OMdump()
        {
            StringBuilder oBuf = new StringBuilder();
            OMdump(oBuf);
            Console.Out.WriteLine(oBuf.ToString());
        }

        /// <summary>
        /// Lists only rows with at least one defined cell, labelling each cell with its format name
        /// when a loaded format covers that column and with "col N" otherwise.
        /// </summary>
        public virtual void OMdump(StringBuilder oBuf)
        {
            oBuf.Append("<OMTbl> (" + GetHashCode() + ")\n");

            for (int iI = 0; iI < PRO_oColCount.Count; iI++)
            {
                int iLen = (int)PRO_oColCount[iI];
                string sFmt;
                FmtVal oFmt;
                TblVal oVal;
                ArrayList oCol = (ArrayList)PRO_oTable[iI];
                bool yPrintRow = false;

                for (int iJ = 0; iJ < iLen; iJ++)
                {
                    oVal = (TblVal)oCol[iJ];
                    if (oVal.isDefined())
                    {
                        if (!yPrintRow)
                        {
                            oBuf.Append("row " + iI + " : \n");
                            yPrintRow = true;
                        }

                        if (PRO_yLoadedFmt)
                        {
                            if (PRO_oFormat.Count >= iJ + 1)
                            {
                                oFmt = (FmtVal)PRO_oFormat[iJ];
                                sFmt = "\t" + oFmt.Fmt;
                            }
                            else
                            {
                                sFmt = "\tcol " + iJ;
                            }
                        }
                        else
                        {
                            sFmt = "\tcol " + iJ;
                        }

                        oBuf.Append(sFmt + " : " +
                                    oVal.Val.OMgetDataString() + "\n");
                    }
                }
            }
        }

        public virtual void OMdumpFmt()
        {
            StringBuilder oBuf = new StringBuilder();

            OMdumpFmt(oBuf);

            Console.Out.WriteLine(oBuf.ToString());

            return;
        }

        public virtual void OMdumpFmt(StringBuilder oBuf)
        {
            for (int iI = 0; iI < PRO_oFormat.Count; iI++)
            {
                FmtVal oFmt = (FmtVal)PRO_oFormat[iI];

                oBuf.Append("Format # " + iI + "  : " + oFmt.Fmt +
                            "\nhas default : " + oFmt.hasDef() +
                            "\nDefault     : " + oFmt.Def + "\n\n\n");
            }
        }

        /// <summary>
        /// Grows the table as needed and stores a defined cell. For example, with 2 rows and iRow
        /// 4, the loop adds 3 rows of DEF_COLS cells (indices 2 to 4); then with 2 columns and iCol
        /// 5, it adds empty cells at indices 2 to 4 and the value at 5, making the count 6.
        /// </summary>
        protected internal virtual void updateItem(int iRow, int iCol,
                                                   byte[] ayValue)
        {
            TblVal oCur = null;
            TblVal oNew = null;
            OMByteBuffer oBuf = null;
            ArrayList oCols = null;

            oBuf = new OMByteBuffer(ayValue);

            if (iRow > PRO_oColCount.Count - 1)
            {
                int iOldRowCount = PRO_oColCount.Count;

                // The <= adds iRow - iOldRowCount + 1 rows, which is just enough to make index
                // iRow exist.
                for (int iI = 0; iI <= iRow - iOldRowCount; iI++)
                {
                    addRow(DEF_COLS); /* Default table cols is 2 */
                }
            }

            oCols = (ArrayList)PRO_oTable[iRow];
            int iNumCols = (int)PRO_oColCount[iRow];

            if (iCol > iNumCols - 1)
            {
                for (int iI = 0; iI < iCol - iNumCols; iI++)
                {
                    oCols.Add(PRO_oEmptyVal);
                }

                oNew = new TblVal(oBuf, true);

                oCols.Add(oNew);

                // An appended cell is always new, so the defined count always goes up here.
                PRO_iNumItems++;

                PRO_oColCount[iRow] = iCol + 1;
            }
            else
            {
                oNew = new TblVal(oBuf, true);

                oCur = (TblVal)oCols[iCol];

                oCols[iCol] = oNew;

                // Overwriting a cell that is already defined leaves the count unchanged; only
                // filling an empty cell adds one.
                if (!oCur.isDefined())
                {
                    PRO_iNumItems++;
                }
            }

            return;
        }

        protected internal virtual void addRow(int iNumCols)
        {
            int iI;
            ArrayList oCols = new ArrayList(iNumCols);

            /*
             * add iNumCols cols to 2d vector filling in default values
             */
            for (iI = 0; iI < iNumCols; iI++)
            {
                oCols.Add(PRO_oEmptyVal);
            }

            PRO_oTable.Add(oCols);

            PRO_oColCount.Add(iNumCols);
        }

        /// <summary>
        /// Reads the whole file into PRO_oBuffer with one Read of the file's length.
        /// FileNotFoundException is caught before IOException because it derives from it, giving
        /// error 7 instead of 1001.
        /// </summary>
        protected internal virtual void readFmtFile(string sFileName)
        {
            int iFileSize;

            try
            {

                PRO_oFmtFile = new FileStream(sFileName,
                                              FileMode.Open,
                                              FileAccess.Read);

                iFileSize = (int)PRO_oFmtFile.Length;

                PRO_oBuffer = new OMByteBuffer(iFileSize);

                PRO_oFmtFile.Read(PRO_oBuffer.OMgetData(), 0, iFileSize);
                PRO_oBuffer.OMsetCurLen(iFileSize);

                PRO_oFmtFile.Close();
            }
            catch (FileNotFoundException)
            {
                throw OMErrors.OMcreate(7, this, "readFmtFile");
            }
            catch (IOException)
            {
                throw OMErrors.OMcreate(1001, this, "readFmtFile");
            }

            return;
        }

        /// <summary>
        /// Same whole-file read as readFmtFile, leaving the ini text in PRO_oBuffer.
        /// </summary>
        protected internal virtual void readIniFile(string sFileName)
        {
            int iFileSize;

            try
            {
                PRO_oIniFile = new FileStream(sFileName,
                                              FileMode.Open,
                                              FileAccess.Read);

                iFileSize = (int)PRO_oIniFile.Length;

                PRO_oBuffer = new OMByteBuffer(iFileSize);

                PRO_oIniFile.Read(PRO_oBuffer.OMgetData(), 0, iFileSize);
                PRO_oBuffer.OMsetCurLen(iFileSize);

                PRO_oIniFile.Close();
            }
            catch (FileNotFoundException)
            {
                throw OMErrors.OMcreate(7, this, "readIniFile");
            }
            catch (IOException)
            {
                throw OMErrors.OMcreate(1001, this, "readIniFile");
            }

            return;
        }

        /// <summary>
        /// Each token becomes one column. A column name followed by a ":" token takes the next
        /// token as its default. For example, the tokens host : localhost port give a column host
        /// with default localhost and a column port with no default.
        /// </summary>
        protected internal virtual void loadFmt()
        {
            string sCurTok, sNextTok, sDefTok;
            FmtVal oFmt;
            bool yHasDef = false;

            sDefTok = null;

            /*
             * First set the input stream
             */
            PRO_oTokenizer.OMsetStream(PRO_oBuffer.OMgetDataString());

            while (PRO_oTokenizer.OMhasMoreTokens())
            {
                yHasDef = false;
                sDefTok = null;

                sCurTok = PRO_oTokenizer.OMgetNextToken();

                if (PRO_oTokenizer.OMhasMoreTokens())
                {
                    sNextTok = PRO_oTokenizer.OMpeekNextToken();

                    // The separator must come back from the tokenizer as a token of its own; it is
                    // matched only by whole-token comparison.
                    if (sNextTok.CompareTo(TBL_DEFAULT_SEPARATOR) == 0)
                    {
                        // Consume the default separator token
                        PRO_oTokenizer.OMgetNextToken();

                        if (PRO_oTokenizer.OMhasMoreTokens())
                        {
                            sDefTok = PRO_oTokenizer.OMgetNextToken();
                        }
                        else
                        {
                            // A ":" at the end of the input, with no default after it, makes the
                            // format invalid.
                            throw OMErrors.OMcreate(6,
                                                    this,
                                                    "OMloadFmt");
                        }

                        yHasDef = true;
                    }
                }

                if (yHasDef)
                {
                    oFmt = new FmtVal(sCurTok, true, sDefTok);
                }
                else
                {
                    oFmt = new FmtVal(sCurTok, false, null);
                }

                PRO_oFormat.Add(oFmt);
            }

            return;
        }

        /// <summary>
        /// Each row must begin with "/"; loadRowFromIni reads up to the next "/" and leaves it
        /// unread for this loop.
        /// </summary>
        protected internal virtual void loadIni()
        {
            string sTok;

            /*
             * First set the input stream
             */
            PRO_oTokenizer.OMsetStream(PRO_oBuffer.OMgetDataString());

            while (PRO_oTokenizer.OMhasMoreTokens())
            {
                sTok = PRO_oTokenizer.OMgetNextToken();

                if (sTok.CompareTo(TBL_ROW_INITIALIZER) != 0)
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadIni");
                }

                loadRowFromIni();
            }

            return;
        }

        /// <summary>
        /// Reads a 4-byte row id, then repeats col id, length and value until the message ends. For
        /// example, 15 bytes hold a row id, one col id, a length of 3 and 3 value bytes. Each step
        /// first checks that enough bytes remain and gives error 6 if not.
        /// </summary>
        protected internal virtual void loadRowFromTbl(OMMessage oMsg)
        {
            /*
             * oMsg has the following format
             * [RowID ColId Len Value ] +
             * RowId and ColId are stored in 4 bytes
             * Len is also stored in 4 bytes
             */
            long lRow, lCol, lLen;
            String sDat;
            int iI = 0, iSize;
            byte[] ayTmp = new byte[4];

            if (oMsg.OMgetMsgLen() < 4)
            {
                throw OMErrors.OMcreate(6,
                                        this,
                                        "loadRowFromTbl");
            }

            /*
             * The Row ID has been read
             */
            byte[] ayData = oMsg.OMgetData();
            iSize = oMsg.OMgetMsgLen();

            for (int iJ = 0; iJ < 4; iJ++)
            {
                ayTmp[iJ] = ayData[iI + iJ];
            }

            lRow = OMMisc.OMconvertBytesToUInt(ayTmp);

            iI = iI + 4;

            while (iI < iSize)
            {
                if (iSize - iI < 4)
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadRowFromTbl");
                }

                for (int iJ = 0; iJ < 4; iJ++)
                {
                    ayTmp[iJ] = ayData[iI + iJ];
                }

                lCol = OMMisc.OMconvertBytesToUInt(ayTmp);

                iI = iI + 4;

                if (iSize - iI < 4)
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadRowFromTbl");
                }

                for (int iJ = 0; iJ < 4; iJ++)
                {
                    ayTmp[iJ] = ayData[iI + iJ];
                }

                lLen = OMMisc.OMconvertBytesToUInt(ayTmp);

                iI = iI + 4;

                // The declared length must fit in the bytes that remain, so a truncated value is
                // rejected before it is copied.
                if (iSize - iI < lLen)
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadRowFromTbl");
                }

                /*
                 * The Column ID and Value has been read
                 */
                sDat = OMMisc.OMtoString(ayData, iI, (int)lLen);

                iI = iI + (int)lLen;

                // Goes through OMupdateItem, so rows and columns missing from the table are
                // created as needed.
                OMupdateItem((int)lRow, (int)lCol, sDat);
            }

            return;
        }

        /// <summary>
        /// Parses name = value triples into a new row at index PRO_oColCount.Count, stopping at the
        /// next "/" or at the end of input. Names not found in the format are consumed but ignored.
        /// A row that sets nothing and has no defaults adds no row, because no cell is written.
        /// </summary>
        protected internal virtual void loadRowFromIni()
        {
            /*
             * Read one row instruction from Ini file and load it into PRO_oTable
             */
            string sTok = null;
            string sTok2 = null;
            string sTok3 = null;
            FmtVal oFmt = null;
            int iI, iJ; // Loop variables
            int iRow;
            iRow = PRO_oColCount.Count;

            while (PRO_oTokenizer.OMhasMoreTokens())
            {
                sTok = null;
                sTok3 = null;
                // Peek rather than read, so that the "/" of the next row is left for loadIni.
                sTok2 = PRO_oTokenizer.OMpeekNextToken();

                if (sTok2.CompareTo(TBL_ROW_INITIALIZER) == 0)
                {
                    break;
                }

                sTok2 = PRO_oTokenizer.OMgetNextToken();

                if (!PRO_oTokenizer.OMhasMoreTokens())
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadIni");
                }

                sTok = PRO_oTokenizer.OMgetNextToken();

                if (sTok.CompareTo(TBL_VALUE_SEPARATOR) != 0)
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadIni");
                }

                if (!PRO_oTokenizer.OMhasMoreTokens())
                {
                    throw OMErrors.OMcreate(6,
                                            this,
                                            "loadIni");
                }

                sTok3 = PRO_oTokenizer.OMgetNextToken();

                iI = PRO_oFormat.Count;

                // Only the first format entry with a matching name gets the value; the row flag
                // records that the column was set explicitly.
                for (iJ = 0; iJ < iI; iJ++)
                {
                    oFmt = (FmtVal)PRO_oFormat[iJ];

                    if (oFmt.Fmt.CompareTo(sTok2) == 0)
                    {
                        OMupdateItem(iRow, iJ, sTok3);
                        oFmt.setRowFlag();
                        break;
                    }
                }
            }

            iI = PRO_oFormat.Count;

            // Columns not set in this row but having a default receive it. The flag is then
            // cleared on every entry so the next row starts fresh.
            for (iJ = 0; iJ < iI; iJ++)
            {
                oFmt = (FmtVal)PRO_oFormat[iJ];

                if (!oFmt.hasRow() && oFmt.hasDef())
                {
                    OMupdateItem(iRow, iJ, oFmt.Def);
                }

                oFmt.clearRowFlag();
            }

            return;
        }

        protected internal virtual void writeRowFromTbl(int iRow)
        {
            writeRowFromTbl(iRow, null);
        }

        /// <summary>
        /// Builds one row message: the row id, then col id, length and bytes for each defined cell.
        /// With a codec, the message is encoded and written as a raw buffer, matching how the keyed
        /// OMloadTbl reads it back.
        /// </summary>
        protected internal virtual void writeRowFromTbl(int iRow, OMCodec oCodec)
        {
            OMByteBuffer oBuf = new OMByteBuffer();
            OMByteBuffer oOutBuf = new OMByteBuffer();
            TblVal oVal;
            ArrayList oCol;
            int iRowLen, iLen;
            bool yRowDefined = false;

            oCol = (ArrayList)PRO_oTable[iRow];

            /*
             * First append the row
             */
            oBuf.OMappend(OMMisc.OMconvertIntToBytes(iRow));

            iRowLen = OMgetNumCols(iRow);

            for (int iJ = 0; iJ < iRowLen; iJ++)
            {
                oVal = (TblVal)oCol[iJ];

                if (oVal.isDefined())
                {
                    yRowDefined = true;
                    iLen = oVal.Val.OMgetCurLen();

                    /*
                     * Now append the column and the string size
                     */
                    oBuf.OMappend(OMMisc.OMconvertIntToBytes(iJ));
                    oBuf.OMappend(OMMisc.OMconvertIntToBytes(iLen));

                    /*
                     * Finally append the data
                     */
                    oBuf.OMappend(oVal.Val);
                }
            }

            // Rows with no defined cell are not written, so a reload leaves them as gaps that
            // later writes fill.
            if (yRowDefined)
            {
                if (oCodec == null)
                {
                    PRO_oTblFile.OMputMessage(new OMMessage(oBuf, false));
                }
                else
                {
                    oCodec.OMencode(oBuf, oOutBuf);
                    PRO_oTblFile.OMputBuf(oOutBuf);
                }
            }

            return;
        }

        protected internal virtual void initTbl()
        {
            try
            {
                PRO_oFormat = new ArrayList();
                PRO_oColCount = new ArrayList();
                PRO_oTable = new ArrayList();

                PRO_oTokenizer = new OMTokenizer();

                // The shared empty cell carries a null buffer, which is safe only because every
                // reader checks isDefined first.
                PRO_oEmptyVal = new TblVal(null, false);
                PRO_oBuffer = null;
                PRO_oFmtFile = null;
                PRO_oIniFile = null;
                PRO_oTblFile = null;

                PRO_yLoadedFmt = false;
                PRO_iNumItems = 0;
            }
            catch (OMException e)
            {
                throw OMErrors.OMappend(e, 1004, this, "initTbl");
            }

            return;
        }
    }

    /// <summary>
    /// One format column: its name, an optional default, and a per-row flag that loadRowFromIni
    /// uses to tell set columns from ones needing the default.
    /// </summary>
    class FmtVal
    {
        private string PRI_sFmt;
        private string PRI_sDef;
        private bool PRI_yHasDef;
        private bool PRI_yHasRow;
        public virtual string Fmt
        {
            get { return PRI_sFmt; }
        }
        public virtual string Def
        {
            get { return PRI_sDef; }
        }

        public FmtVal(string sFmt, bool yHasDef, string sDef)
        {
            PRI_sFmt = sFmt;
            PRI_yHasDef = yHasDef;
            PRI_sDef = sDef;
            PRI_yHasRow = false;
        }

        public virtual bool hasDef()
        {
            return PRI_yHasDef;
        }

        public virtual void setRowFlag()
        {
            PRI_yHasRow = true;
        }

        public virtual void clearRowFlag()
        {
            PRI_yHasRow = false;
        }

        public virtual bool hasRow()
        {
            return PRI_yHasRow;
        }
    }

    /// <summary>
    /// One table cell: a byte buffer and whether it holds a value. The shared undefined instance
    /// has a null buffer.
    /// </summary>
    public class TblVal
    {
        private OMByteBuffer PRI_oVal;
        private bool PRI_yisDefined;
        public virtual OMByteBuffer Val
        {
            get { return PRI_oVal; }
        }

        public TblVal(OMByteBuffer oVal, bool yisDefined)
        {
            PRI_oVal = oVal;
            PRI_yisDefined = yisDefined;
        }

        public virtual bool isDefined()
        {
            return PRI_yisDefined;
        }
    }
}
