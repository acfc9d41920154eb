using System;
using System.Collections;
using System.Text;

namespace com.prideren.omne.om
{
	/// <summary> A simple Omne Message</summary>
	public class OMNM:OMPrimal
	{
		public const System.Int32 MIN_FIELD_ID = 0;
		/// <summary>
		/// Field ids run from 0 to 65534; 65535 marks a deleted field, which parseField counts and
		/// drops.
		/// </summary>
		public const System.Int32 MAX_FIELD_ID = 65534; // UShort.MaxValue - 1;
		
		protected internal const System.Int32 MESSAGE_TYPE_HEADER_LEN = 2;
		protected internal const System.Int32 FIELD_COUNT_HEADER_LEN = 4;
		
		protected internal const System.Int32 FIELD_HEADER_LEN = 2;
		protected internal const System.Int32 DATA_HEADER_LEN = 4;
		/// <summary>
		/// Wire layout: a 2-byte message type and a 4-byte field count, then for each field a
		/// 2-byte id, a 4-byte data length and the data bytes.
		/// </summary>
		public const int HEADER_SIZE = MESSAGE_TYPE_HEADER_LEN + FIELD_COUNT_HEADER_LEN;
		public const int MOM_LANG = OMFieldIds.MNM_RESPONSE_LANG;
		public const int MOM_REQTIME = OMFieldIds.MNM_REQUEST_TIME;
		public const int MOM_SENDTIME = OMFieldIds.MNM_TIMESTAMP;
		public const int MOM_OMPCONNECT = OMFieldIds.MNM_REQUEST_NODE_INFO;
		public const int MOM_FINISH = OMFieldIds.MNM_RESPONSE_CODE;
		public const int MOM_TXTOUT = OMFieldIds.MNM_TEXT;
		
		/// <summary> Pointer to Hash Table which stores the Fields in this OMNM.
		/// </summary>
		protected internal OMList PRO_oStore;
		
		/// <summary> Messages being parsed </summary>
		protected internal OMMessage PRO_oMsgToParse;
		
		/// <summary> Message Byte Buffers being parsed </summary>
		protected internal OMByteBuffer PRO_oBufToParse;
		
		/// <summary> Current message length. We can either be parsing messages or
		/// Byte Buffers. </summary>
		protected internal long PRO_lMsgLength;
		
		/// <summary> Number of Fields in a parsed Message (NM) </summary>
		protected internal long PRO_lNumFields;
		
		/// <summary> Current number of fields in the OMNM. The OMNM could have been
		/// created by parsing an incoming Message or started from scratch
		/// and having Fields appended to it. </summary>
		protected internal long PRO_lCurFields;
		
		/// <summary> Fields marked for deletion in an OMNM. </summary>
		protected internal long PRO_lDelFields;
		
		/// <summary> Sum total length of all the Data in all the Fields of the OMNM,
		/// excluding the headers. This is maintained dynamically. </summary>
		protected internal long PRO_lTotalDataBytes;
		
		/// <summary> Used for statistics gathering - debugging and needed for
		/// transition from version 1 of Omne to Version 3. </summary>
		protected internal long PRO_lTotalMessages;
		
		/// <summary> Current walk pointer for the NM being parsed.</summary>
		protected internal int PRO_iCurPtr;
		
		/// <summary> Pointer to message data being parsed.</summary>
		protected internal byte[] PRO_ayMsg;
		
		/// <summary> An array which stores the ID for the NM. ID would be unique
		/// for all messages within the same application, AND for all the
		/// applications connected to the Server. </summary>
		protected internal byte[] PRO_ayID;
		
		/// <summary> Internal flag used to enable or disable walk.</summary>
		protected internal bool PRO_bWalkEnabled;
		
		/// <summary> Temporary Store on the side for sequential access </summary>
		protected internal bool PRO_bSeqAccess;
		/// <summary>
		/// Insertion-ordered list of the stored fields, present only while sequential access is on;
		/// deletes and replaces set it to null.
		/// </summary>
		protected internal System.Collections.IList PRO_oSeqList;
		protected internal int PRO_iSeqCount;
		protected internal int PRO_iCurItem;

		/// <summary> Set Internal Message to be used for parsing </summary>
		protected internal virtual void  setMsg(OMMessage oMsgToParse)
		{
			// initOMNM(false) leaves the store null, so OMnext builds a new table sized from the
			// parsed field count. It also re-enables walk, so OMnext below is never refused for a
			// disabled walk.
			initOMNM(false); // Do not initialize hash - reuse hash for efficiency
			
			PRO_oMsgToParse = oMsgToParse;
			PRO_oBufToParse = PRO_oMsgToParse.OMgetBuffer();
			PRO_ayMsg = PRO_oMsgToParse.OMgetData();
			PRO_lMsgLength = PRO_oMsgToParse.OMgetMsgLen();
			// A buffer whose first NM cannot be parsed is rejected here instead of being left
			// half-read.
			if (!OMnext())
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "setMsg");
			}
		}
		
		/// <summary> Set Internal Message to be used for parsing </summary>
		protected internal virtual void  setBuf(OMByteBuffer oBufToParse)
		{
			initOMNM(false); // Do not initialize hash - reuse hash for efficiency
			
			PRO_oMsgToParse = null;
			PRO_oBufToParse = oBufToParse;
			PRO_ayMsg = PRO_oBufToParse.OMgetData();
			// Only the first OMgetCurLen bytes of the buffer's array are treated as message data.
			PRO_lMsgLength = PRO_oBufToParse.OMgetCurLen();
			if (!OMnext())
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "setBuf");
			}
		}
		
		/// <summary> Constructor </summary>
		public OMNM()
		{
			initOMNM(true);
		}
		
		/// <summary> Constructor</summary>
		/// <param name="oMsgToParse">
		/// Null Pointer - {@link OMErrTypes} [0103] [1001] <p> Empty Message -
		/// {@link OMErrTypes} [0107] [1002]<p> Bad Message - {@link
		/// OMErrTypes} [0006] [1003]<p> Out Of Memory - {@link OMErrTypes} [0100]
		/// [1004]<p> Message to be parsed
		/// </param>
		public OMNM(OMMessage oMsgToParse)
		{
			// Null and empty messages are rejected before setMsg resets anything.
			if (oMsgToParse == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMNM");
			}
			if (oMsgToParse.OMgetMsgLen() == 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMNM");
			}
			setMsg(oMsgToParse);
		}
		
		/// <summary> Constructor </summary>
		/// <exception cref="com.prideren.omne.om.OMNMException">: OM_NULL_POINTER - Invalid Parameter Error.<p>
		/// OM_EMPTY_MESSAGE - Data is empty.<p>
		/// OM_INVALID_MESSAGE - Bad message passed for parsing.<p>
		/// OM_OUT_OF_MEMORY - Internal Memory allocation failed.<p>
		/// </exception>
		public OMNM(OMByteBuffer oBufToParse)
		{
			if (oBufToParse == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMNM");
			}
			if (oBufToParse.OMgetCurLen() == 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMNM");
			}
			setBuf(oBufToParse);
		}
		
		/// <summary> Constructor</summary>
		/// <param name="sMsg">
		/// Null Pointer - {@link OMErrTypes} [0103] [1001] <p> Empty Message -
		/// {@link OMErrTypes} [0107] [1002]<p> Bad Message - {@link
		/// OMErrTypes} [0006] [1003]<p> Out Of Memory - {@link OMErrTypes} [0100]
		/// [1004]<p> String representation of a message such as <br>10000 1 2
		/// <br>10010 2 3 aa bb <br>... <br>Where 10000 is a field id, 1 is a
		/// count and 2 is the data.
		/// </param>
		public OMNM(System.String sMsg)
		{
			// A table is created up front because fields are added directly here, not parsed.
			initOMNM(true);
			OMaddAll(sMsg);
		}
		
		/// <summary> Determine if there is more data to parse - a field or more - within
		/// the message.
		/// </summary>
		/// <returns> TRUE : More data present. <br> FALSE : No more data. <br>
		/// Rapid calls to {@link #OMnext OMnext()} on an exhausted message
		/// will still return FALSE.
		/// 
		/// </returns>
		/// <seealso cref="OMnext()">
		/// </seealso>
		/// <seealso cref="OMfirst()">
		/// </seealso>
		/// <seealso cref="OMsetMsg()">
		/// </seealso>
		/// <seealso cref="OMsetBuf()">
		/// </seealso>
		public virtual bool OMmore()
		{
			// After a parse the pointer sits past the last field, so true means another NM follows
			// in the same data.
			return PRO_iCurPtr < PRO_lMsgLength;
		}
		
		
		/// <summary> Parse the next message</summary>
		/// <returns> TRUE : start parsing the new message, FALSE : message can't be
		/// parsed.
		/// </returns>
		/// <seealso cref="OMmore()">
		/// </seealso>
		/// <seealso cref="OMfirst()">
		/// </seealso>
		/// <seealso cref="OMsetMsg()">
		/// </seealso>
		/// <seealso cref="OMsetBuf()">
		/// </seealso>
		public virtual bool OMnext()
		{
			if (!PRO_bWalkEnabled)
			{
				return false;
			}
			if (!OMmore())
			{
				return false;
			}
			// resetAll(false) drops the previous NM's fields but keeps the read pointer, so each
			// call parses the next NM in the data and replaces the last one.
			resetAll(false);
			checkID();
			// checkID and getFieldCount each advance the pointer, so they must run in this order
			// to match the header layout.
			PRO_lNumFields = getFieldCount();
			if (PRO_oStore == null)
			{
				int iTableSize;
				
				// Create a Hash Table with an estimated size. This will get
				// allocated when this method is first called, i.e. when a
				// message is to be parsed. For other methods, we create an
				// empty Hash.
				if (PRO_lNumFields < 32)
				{
					iTableSize = 47;
				}
				else if (PRO_lNumFields < 64)
				{
					iTableSize = 101;
				}
				else if (PRO_lNumFields < 256)
				{
					iTableSize = 499;
				}
				else
				{
					iTableSize = 1009;
				}
				PRO_oStore = new OMList(iTableSize);
			}
			// Deleted fields count toward the header's field count but are not stored, so both
			// tallies are needed to tell when the NM is fully read.
			while (PRO_lCurFields + PRO_lDelFields < PRO_lNumFields)
			{
				parseField();
			}
			PRO_lTotalMessages++;
			return true;
		}
		
		/// <summary> Point to the first message to be parsed for the first time.</summary>
		/// <returns> TRUE : start parsing the first message, FALSE : cannot parse.
		/// </returns>
		/// <seealso cref="OMmore()">
		/// </seealso>
		/// <seealso cref="OMnext()">
		/// </seealso>
		/// <seealso cref="OMsetMsg()">
		/// </seealso>
		/// <seealso cref="OMsetBuf()">
		/// </seealso>
		public virtual bool OMfirst()
		{
			// Moves nothing; always returns true.
			return true;
		}
		
		/// <summary> Parse the given message.<p>
		/// 
		/// In most cases this should be the first method to call on an OMNM object.
		/// 
		/// </summary>
		/// <param name="oMsgToParse">
		/// Null Pointer - {@link OMErrTypes} [0103] [1001] <p> Empty Message -
		/// {@link OMErrTypes} [0107] [1002]<p> Bad Message - {@link
		/// OMErrTypes} [0006] [1003]<p> Out Of Memory - {@link OMErrTypes} [0100]
		/// [1004]<p> Message to be parsed
		/// </param>
		public virtual void  OMsetMsg(OMMessage oMsgToParse)
		{
			// Checked before setMsg resets this object, so a rejected message leaves the current
			// fields intact.
			if (oMsgToParse == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMsetMsg");
			}
			if (oMsgToParse.OMgetMsgLen() == 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMsetMsg");
			}
			setMsg(oMsgToParse);
		}
		
		/// <summary> Parse the given message </summary>
		/// <seealso cref="OMmore()">
		/// </seealso>
		/// <seealso cref="OMnext()">
		/// </seealso>
		/// <seealso cref="OMfirst()">
		/// </seealso>
		/// <param name="oBufToParse">
		/// Null Pointer - {@link OMErrTypes} [0103] [1001] <p> Empty Message -
		/// {@link OMErrTypes} [0107] [1002]<p> Bad Message - {@link
		/// OMErrTypes} [0006] [1003]<p> Out Of Memory - {@link OMErrTypes} [0100]
		/// [1004]<p> Message Buffer to be parsed
		/// </param>
		public virtual void  OMsetBuf(OMByteBuffer oBufToParse)
		{
			// Checked before setBuf resets this object, so a rejected buffer leaves the current
			// fields intact.
			if (oBufToParse == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMsetBuf");
			}
			if (oBufToParse.OMgetCurLen() == 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMsetBuf");
			}
			setBuf(oBufToParse);
		}
		
		/// <summary> Add values to this OMNM based on the string T representation of
		/// the NM.
		/// 
		/// </summary>
		/// <param name="sInput">
		/// String Representation of the message <br> Syntax : &lt;fido>
		/// &lt;count> &lt;data0> ... &lt;datan> <br> Should be space
		/// delimited. Need not use XML syntax here. <p>For example,
		/// 
		/// 6000 2 abc def 7000 1 jack 8000 0 88 88 881 4 sdf sas dew dese <p>
		/// 
		/// Would be interpreted as a T representation of a message with 3
		/// fields - Field with fido 6000 containing 2 data items "abc" and
		/// "def", field with fido 7000 containing 1 data item "jack" and
		/// field with fido 8000 containing no data. p>
		/// 
		/// Note that string "88 88 881 4" will not be treated as a data but as
		/// the next field id and hopefully will complain.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Null Pointer - {@link OMErrTypes} [0103] [1001]
		/// </throws>
		/// <seealso cref="OMnext()">
		/// </seealso>
		/// <seealso cref="OMfirst()">
		/// </seealso>
		/// <seealso cref="OMsetMsg()">
		/// </seealso>
		/// <seealso cref="OMsetBuf()">
		/// </seealso>
		public virtual void  OMaddAll(System.String sInput)
		{
			if (sInput == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMaddAll");
			}
			// Tokens are read as id, count, then count data items; e.g. "6000 2 abc def 7000 0"
			// adds two items under 6000 and one empty field 7000.
			OMTokenizer oTokens = new OMTokenizer(sInput);
			
			// Fields added before a bad token stay in the message; nothing is rolled back.
			while (oTokens.OMhasMoreTokens())
			{
				//get the field id
				System.String sData;
				System.String sFldId = oTokens.OMgetNextToken();
				System.String sSize;
				System.Int32 iCount, iFldId;
				try
				{
					iFldId = System.Int32.Parse(sFldId);
				}
				catch (System.FormatException)
				{
					throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMaddAll");
				}
				
				//get the count
				if (!oTokens.OMhasMoreTokens())
				{
					throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMaddAll");
				}
				sSize = oTokens.OMgetNextToken();
				try
				{
					iCount = System.Int32.Parse(sSize);
				}
				catch (System.FormatException)
				{
					throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMaddAll");
				}
				
				// A zero count still adds one empty field, and a negative count is rejected.
				if (iCount > 0)
				{
					for (System.Int32 i = 0; i < iCount; i++)
					{
						if (!oTokens.OMhasMoreTokens())
						{
							throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMaddAll");
						}
						sData = oTokens.OMgetNextToken();
						//parse data
						OMaddData(iFldId, sData);
					}
				}
				else if (iCount == 0)
				{
					OMaddField(iFldId);
				}
				else
				{
					throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMaddAll");
				}
			}
		}
		
		/// <summary> Add a field to this message.<p>
		/// 
		/// Multiple fields can be added with the same fieldid.
		/// 
		/// </summary>
		/// <param name="iFieldId">
		/// The fieldid <p> Communicates semantic meaning of the field e.g, The
		/// last transaction price = 2 Omne defines some standard fieldids for
		/// some of the most common fields. <p> Fieldids from 0 - 6000 are
		/// reserved. Application Developers can use fieldids in the
		/// range 6001-9999 <p> Applications for general use between multiple applications
		/// can use fieldids in the range 10000-40000 <p> Application
		///  specific messages fieldids in the range 40001-55000.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMaddData(int)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, byte[])">
		/// </seealso>
		/// <seealso cref="OMaddData(int, String)">
		/// </seealso>
		/// <seealso cref="OMaddData(OMField)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, OMByteBuffer)">
		/// </seealso>
		public virtual void  OMaddField(System.Int32 iFieldId)
		{
			OMField oNewField;
			try
			{
				// Every call adds a new entry even if the id already exists.
				oNewField = new OMField(iFieldId);
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this, "OMaddField");
			}
			insertField(oNewField);
		}
		
		/// <summary> Copy all the data items of a field into another NM </summary>
		public virtual void  OMcopyField(OMNM oToNM, System.Int32 iField)
		{
			// OMgetFieldItems returns a copy, so adding into oToNM, even when it is this NM, does
			// not disturb the loop. The OMField objects themselves are shared, not copied.
			System.Collections.IList oFieldList = OMgetFieldItems(iField);
			System.Int32 iCount = oFieldList.Count;
			
			for (System.Int32 i = 0; i < iCount; i++)
			{
				oToNM.OMaddData((OMField) oFieldList[i]);
			}
		}
		
		/// <summary> Add data to this field</summary>
		/// <param name="iFieldId">
		/// The fieldid. <br> If the field already exists, then this data
		/// element will be appended to the list of data elements
		/// belonging to the field. <br> <br> If the field does not
		/// already exist, then a new field will be added.
		/// </param>
		/// <param name="ayData">
		/// Binary array as the data for this field. <p> Value can be
		/// Null <br> The data should not be modified after being added to
		/// the Field.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMaddData(int)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, String)">
		/// </seealso>
		/// <seealso cref="OMaddData(OMField)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, OMByteBuffer)">
		/// </seealso>
		/// <seealso cref="OMaddField(int)">
		/// </seealso>
		public virtual void  OMaddData(System.Int32 iFieldId, System.Byte[] ayData)
		{
			OMField oNewField;
			try
			{
				oNewField = new OMField(iFieldId, ayData);
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this, "OMaddData");
			}
			insertField(oNewField);
		}
		
		/// <summary> Add data to this field </summary>
		/// <param name="iFieldId">
		/// The fieldid.<br> If the field already exists, then this data
		/// element will be appended to the list of data elements
		/// belonging to the field.<br> <br> If the field does not
		/// already exist, then a new field will be added.
		/// </param>
		/// <param name="sData">
		/// String appropriately encoded for version 3 of Omne.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMaddData(int)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, byte[])">
		/// </seealso>
		/// <seealso cref="OMaddData(OMField)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, OMByteBuffer)">
		/// </seealso>
		public virtual void  OMaddData(System.Int32 iFieldId, System.String sData)
		{
			OMField oNewField;
			try
			{
				oNewField = new OMField(iFieldId, sData);
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this, "OMaddData");
			}
			insertField(oNewField);
		}
		
		/// <summary> Add data to this field, based on an existing OMField.<p>
		/// 
		/// Field Id is to be taken from the field itself.
		/// 
		/// </summary>
		/// <param name="oField">
		/// Data should not be modified.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Null Pointer - {@link OMErrTypes} [0103] [1001]
		/// </throws>
		/// <seealso cref="OMaddData(int)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, byte[])">
		/// </seealso>
		/// <seealso cref="OMaddData(int, String)">
		/// </seealso>
		/// <seealso cref="OMaddData(int, OMByteBuffer)">
		/// </seealso>
		public virtual void  OMaddData(OMField oField)
		{
			if (oField == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMaddData");
			}
			// The object is stored as given, so it may be shared with another NM.
			insertField(oField);
		}
		
		/// <summary> Add data to this field.<p>
		/// 
		/// The data is copied. Changes to parameters will not cause any change to
		/// the data in the field.
		/// 
		/// </summary>
		/// <param name="iField">
		/// The fieldid. <br> If the field already exists, then this data
		/// element will be appended to the list of data elements belonging
		/// to the field.<br> <br> If the field does not already exist, then
		/// a new field will be added.
		/// </param>
		/// <param name="oBuf">
		/// OMByteBuffer of data.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Invalid Data - {@link OMErrTypes} [0007] [1002]
		/// <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// <br> Invalid data - Empty Data</throws>
		public virtual void  OMaddData(System.Int32 iField, OMByteBuffer oBuf)
		{
			// Empty buffers are rejected. Only the first OMgetCurLen bytes are copied, so later
			// changes to oBuf do not reach the field.
			if (oBuf.OMgetCurLen() == 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMaddData");
			}
			System.Byte[] ayData;
			System.Int32 i;
			System.Byte[] ayBufData = oBuf.OMgetData();
			ayData = new System.Byte[oBuf.OMgetCurLen()];
			for (i = 0; i < oBuf.OMgetCurLen(); i++)
			{
				ayData[i] = ayBufData[i];
			}
			OMaddData(iField, ayData);
		}
		
		/// <summary> Delete all the data for the given fieldid</summary>
		/// <param name="iFieldId">
		/// FieldId for which all data needs to be deleted.
		/// </param>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMgetData()">
		/// </seealso>
		/// <seealso cref="OMdeleteData(int, int)">
		/// </seealso>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		public virtual void  OMdeleteField(System.Int32 iFieldId)
		{
			if (iFieldId < MIN_FIELD_ID || iFieldId > MAX_FIELD_ID)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMdeleteField");
			}
			
			// The byte total is reduced while the items are still stored; the count is read and
			// the key removed only after that.
			OMField oField = (OMField) PRO_oStore.OMgetFirstKeyedItem(iFieldId);
			while (oField != null)
			{
				PRO_lTotalDataBytes -= oField.OMgetCurLen();
				
				oField = (OMField) PRO_oStore.OMgetNextKeyedItem();
			}
			PRO_lCurFields -= PRO_oStore.OMgetCount(iFieldId);
			PRO_oStore.OMremoveKey(iFieldId);
			// The sequential list is dropped rather than edited, so iteration uses the store's
			// order until resetAll builds a new list.
			PRO_oSeqList = null;
		}
		
		
		/// <summary> Delete a specific Data element from an OMNM object.
		/// 
		/// </summary>
		/// <param name="iFieldId">
		/// Unique identifier for the field <br> Fieldids below 6000 are
		/// reserved for internal use by Omne<br> <br> User Applications can
		/// use ids beginning with the value of OM_USER_BEG
		/// </param>
		/// <param name="iIndex">
		/// Index of the field data item in the OMNM. <br> Indices start
		/// from 0. <p> The index can be considered to be
		/// the number of times that field id has been added to the OMNM.
		/// 
		/// </param>
		/// <returns> OMField
		/// 
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMdeleteField(int)">
		/// </seealso>
		/// <seealso cref="OMgetData()">
		/// </seealso>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		/// <seealso cref="OMdeleteData(OMField)">
		/// </seealso>
		public virtual OMField OMdeleteData(System.Int32 iFieldId, System.Int32 iIndex)
		{
			OMField oField = null;
			
			if (iFieldId < MIN_FIELD_ID || iFieldId > MAX_FIELD_ID || iIndex < 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMdeleteData");
			}
			
			// A missing index throws OM_EMPTY_MESSAGE instead of returning null.
			oField = (OMField) PRO_oStore.OMremove(iFieldId, iIndex);
			
			if (oField != null)
			{
				PRO_lTotalDataBytes -= oField.OMgetCurLen();
				PRO_lCurFields--;
			}
			else
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMdeleteData");
			}
			PRO_oSeqList = null;
			return oField;
		}
		
		/// <summary> Delete a field based on the object.<p>
		/// 
		/// Only the first instance of the field in the message is deleted.
		/// 
		/// </summary>
		/// <param name="oFld">
		/// OMField to be deleted
		/// </param>
		/// <returns> true/false for data deleted/not deleted
		/// 
		/// </returns>
		/// <seealso cref="OMdeleteField(int)">
		/// </seealso>
		/// <seealso cref="OMgetData()">
		/// </seealso>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		/// <seealso cref="OMdeleteData(int, int)">
		/// </seealso>
		public virtual bool OMdeleteData(OMField oFld)
		{
			if (oFld == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_POINTER, this, "OMdeleteData");
			}
			
			OMField oFld2;
			System.Int32 iFldId = oFld.OMgetFieldId();
			System.Int32 iFldCount = OMgetFieldCount(iFldId);
			
			// Items are compared with Equals, and only the first match is removed.
			for (System.Int32 i = 0; i < iFldCount; i++)
			{
				oFld2 = OMgetData(iFldId, i);
				if (oFld2.Equals(oFld))
				{
					OMdeleteData(iFldId, i);
					return true;
				}
			}
			return false;
		}
		
		/// <summary> Get a specific Data element from an OMNM object.
		/// 
		/// </summary>
		/// <param name="iFieldId">
		/// Unique identifier for the field <br> Fieldids below 6000 are
		/// reserved for internal use by Omne<br> <br> User Applications can
		/// use ids beginning with the value of OM_USER_BEG
		/// </param>
		/// <param name="iIndex">
		/// Index of the field data item in the OMNM. <p> Indices start
		/// from 0. <p> The index can be considered to be
		/// the number of times that field id has been added to the OMNM.
		/// 
		/// </param>
		/// <returns> OMField
		/// 
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMgetData()">
		/// </seealso>
		/// <seealso cref="OMdeleteData(int, int)">
		/// </seealso>
		public virtual OMField OMgetData(System.Int32 iFieldId, System.Int32 iIndex)
		{
			OMField oField = null;
			
			if (iFieldId < MIN_FIELD_ID || iFieldId > MAX_FIELD_ID || iIndex < 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMgetData");
			}
			
			// Unlike OMgetDataString and OMgetDataItem, a missing entry throws here instead of
			// returning null.
			oField = (OMField) PRO_oStore.OMget(iFieldId, iIndex);
			if (oField != null)
			{
				return oField;
			}
			else
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMgetData");
			}
		}
		
		/// <summary> Replace the Data with the given parameters</summary>
		/// <param name="iFieldId">
		/// Unique identifier for the field <br> Fieldids below 6000 are
		/// reserved for internal use by Omne<br> <br> User Applications can
		/// use ids beginning with the value of OM_USER_BEG
		/// </param>
		/// <param name="iIndex">
		/// Must be valid. Negative index not allowed. <p> For fields with
		/// indices zero and above, index can be considered to be the number
		/// of times that field id has been added to the OMNM.
		/// </param>
		/// <param name="oFld">
		/// OMField to put in the specified position
		/// </param>
		/// <throws>  OMNMException  with type as follows <br> Null Pointer - {@link OMErrTypes} [0103] [1001]
		/// <br> Out of Range/Invalid field - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		public virtual void  OMreplaceData(System.Int32 iFieldId, System.Int32 iIndex, OMField oFld)
		{
			OMField oField = null;
			
			if ((iFieldId < MIN_FIELD_ID) || (iFieldId > MAX_FIELD_ID) || (iIndex < 0))
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMreplaceData");
			}
			
			// Removing and re-adding at the same index leaves the field count unchanged; only the
			// byte total moves by the length difference.
			oField = (OMField) PRO_oStore.OMremove(iFieldId, iIndex);
			
			
			if (oField != null)
			{
				PRO_lTotalDataBytes -= oField.OMgetCurLen();
			}
			else
			{
				throw OMErrors.OMcreate(OMErrors.OM_EMPTY_MESSAGE, this, "OMreplaceData");
			}
			
			PRO_oStore.OMaddAt(iFieldId, oFld, iIndex);
			PRO_lTotalDataBytes += oFld.OMgetCurLen();
			PRO_oSeqList = null;
		}
		
		/// <summary> Returns the number of times the given field has been added to the
		/// message.<p>
		/// 
		/// In case one would want to access the data value at the fieldid iteratively.
		/// 
		/// </summary>
		/// <param name="iField">
		/// Integer identifying Field for which the count is required.
		/// </param>
		/// <returns> count
		/// 
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Invalid Field - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		/// <seealso cref="OMgetData()">
		/// </seealso>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		/// <seealso cref="OMgetFieldItems(int)">
		/// </seealso>
		public virtual System.Int32 OMgetFieldCount(System.Int32 iField)
		{
			if (iField < MIN_FIELD_ID || iField > MAX_FIELD_ID)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMgetFieldCount");
			}
			
			return PRO_oStore.OMgetCount(iField);
		}
		
		
		/// <summary> Get all the OMField items for a specific field id.</summary>
		/// <param name="iField">
		/// FieldId for which to retrieve the items.<p> Undesirable to allow
		/// modification of this vector directly outside this object. Users
		/// should be instructed to get the fields with the value of
		/// OMgetFieldCount or else copy this to a new structure they own.
		/// </param>
		/// <returns> Vector of OMField
		/// 
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Invalid Field - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		public virtual System.Collections.IList OMgetFieldItems(System.Int32 iField)
		{
			if (iField < MIN_FIELD_ID || iField > MAX_FIELD_ID)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMgetFieldItems");
			}
			
			// A copy is returned so callers cannot change the stored list, and a missing id gives
			// an empty list, not null.
			System.Collections.IList oList = PRO_oStore.OMgetKeyedList(iField);
			if (oList == null)
			{
				// No such list
				return new ArrayList();
			}
			else
			{
				// List exists - return a copy
				return new ArrayList(oList);
			}
		}
		
		/// <summary> Get all the Fieldids which exist in the message.</summary>
		/// <returns> Vector of Integer with keys in the hash.
		/// 
		/// </returns>
		/// <seealso cref="OMgetData()">
		/// </seealso>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		/// <seealso cref="OMgetFieldCount(int)">
		/// </seealso>
		public virtual System.Collections.IList OMgetFieldList()
		{
			return PRO_oStore.OMgetKeyList();
		}
		
		/// <summary> Returns a String representation of the data in the field</summary>
		/// <param name="iField">
		/// Fieldid for which the data is required
		/// </param>
		/// <param name="iIndex">
		/// Index in the field - See OMgetFieldCount
		/// </param>
		/// <returns> NULL if field is not found.
		/// 
		/// If data is returned it will be a copy.
		/// 
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Invalid parameters - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		/// <seealso cref="OMgetFieldCount(int)">
		/// </seealso>
		/// <seealso cref="OMgetFieldItems(int)">
		/// </seealso>
		public virtual System.String OMgetDataString(System.Int32 iField, System.Int32 iIndex)
		{
			OMField oField = null;
			System.String sValue = null;
			
			if (iField < MIN_FIELD_ID || iField > MAX_FIELD_ID || iIndex < 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMgetDataString");
			}
			
			// Returns null for a missing index instead of throwing.
			oField = (OMField) PRO_oStore.OMget(iField, iIndex);
			if (oField != null)
			{
				sValue = oField.OMgetDataString();
			}
			
			return sValue;
		}
		
		/// <summary> Get the data for this field</summary>
		/// <param name="iField">
		/// Fieldid for which the data is required
		/// </param>
		/// <param name="iIndex">
		/// Index into the multiple fields having the same fieldid.<p> The
		/// maximum value of index is given by getFieldCount(fid)
		/// </param>
		/// <returns> OMByteBuffer
		/// 
		/// If data is returned it will be a copy.
		/// 
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Invalid parameters - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		/// <seealso cref="OMgetData(int, int)">
		/// </seealso>
		/// <seealso cref="OMgetFieldCount(int)">
		/// </seealso>
		/// <seealso cref="OMgetFieldItems(int)">
		/// </seealso>
		public virtual OMByteBuffer OMgetDataItem(System.Int32 iField, System.Int32 iIndex)
		{
			OMField oField = null;
			OMByteBuffer oData = null;
			
			if (iField < MIN_FIELD_ID || iField > MAX_FIELD_ID || iIndex < 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "OMgetDataItem");
			}
			
			oField = (OMField) PRO_oStore.OMget(iField, iIndex);
			if (oField != null)
			{
				oData = oField.OMgetData();
			}
			
			return oData;
		}
		
		/// <summary> Write the new message into an OMMessage</summary>
		/// <returns> The new message.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Internal Errors
		/// <br> Out Of Memory - {@link OMErrTypes} [0100] [1004]
		/// </throws>
		/// <seealso cref="OMappend()">
		/// </seealso>
		public virtual OMMessage OMwriteMsg()
		{
			OMField oField;
			OMByteBuffer oBuf = new OMByteBuffer();
			OMMessage newMsg;
			System.Byte[] ayHeader = new System.Byte[HEADER_SIZE];
			System.Byte[] ayField = new System.Byte[FIELD_HEADER_LEN + DATA_HEADER_LEN];
			// Build the OMNM Header
			writeID(ayHeader, 0);
			// The count is PRO_lCurFields, which leaves out parsed deleted fields, so they are
			// gone from the rewritten message. E.g. a parsed NM with three fields, one of them
			// 65535, is written with two.
			writeUInt(PRO_lCurFields, ayHeader, MESSAGE_TYPE_HEADER_LEN);
			oBuf.OMappend(ayHeader);
			try
			{
				// Build Field headers and append
				for (oField = OMgetFirstField(); oField != null; oField = OMgetNextField())
				{
					writeFieldId(ayField, 0, oField.OMgetFieldId());
					writeUInt(oField.OMgetCurLen(), ayField, FIELD_HEADER_LEN);
					oBuf.OMappend(ayField);
					// A zero-length field is written as its 6-byte header only.
					if (oField.OMgetCurLen() > 0)
					{
						oField.OMappend(oBuf);
					}
				}
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_INTERNAL_ERROR, this,
					"OMwriteMsg");
			}
			try
			{
				newMsg = new OMMessage(oBuf, false);
				// NOTE: If the flag was set to true, when the routine goes out of
				// scope, oBuf will be destroyed and as result the newly
				// constructed OMMessage would be invalid
				newMsg.OMsetType(OMTags.OMNM_TYPE);
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this, "OMwriteMsg");
			}
			return newMsg;
		}
		
		/// <summary> Write the new message to a OMByteBuffer
		/// 
		/// </summary>
		/// <returns> The message Byte Buffer.
		/// </returns>
		/// <throws>  OMNMException  <br>
		/// Internal Errors
		/// </throws>
		/// <seealso cref="OMwrite()">
		/// </seealso>
		public virtual OMByteBuffer OMwriteBuf()
		{
			OMField oField;
			OMByteBuffer oBuf = new OMByteBuffer();
			System.Byte[] ayHeader = new System.Byte[HEADER_SIZE];
			System.Byte[] ayField = new System.Byte[FIELD_HEADER_LEN + DATA_HEADER_LEN];
			// Build the OMNM Header
			writeID(ayHeader, 0);
			// Same layout as OMwriteMsg, returned as a bare buffer without the OMNM_TYPE tag.
			writeUInt(PRO_lCurFields, ayHeader, MESSAGE_TYPE_HEADER_LEN);
			oBuf.OMappend(ayHeader);
			try
			{
				// Build Field headers and append
				for (oField = OMgetFirstField(); oField != null; oField = OMgetNextField())
				{
					writeFieldId(ayField, 0, oField.OMgetFieldId());
					writeUInt(oField.OMgetCurLen(), ayField, FIELD_HEADER_LEN);
					oBuf.OMappend(ayField);
					if (oField.OMgetCurLen() > 0)
					{
						oField.OMappend(oBuf);
					}
				}
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_INTERNAL_ERROR, this,
					"OMwriteBuf");
			}
			return oBuf;
		}
		
		/// <summary> Copy constructor - in fact this is like duplicating this OMNM or a
		/// "clone". </summary>
		public virtual OMNM OMcopy()
		{
			OMField oField;
			OMNM oCopyNM;
			try
			{
				oCopyNM = new OMNM();
				
				// Shallow copy: the new NM stores the same OMField objects as this one.
				for (oField = OMgetFirstField(); oField != null; oField = OMgetNextField())
				{
					oCopyNM.OMaddData(oField);
				}
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_INTERNAL_ERROR, this, "OMcopy");
			}
			return oCopyNM;
		}

		/// <summary> Merge the new NM with this NM.
		/// <p> All the fieldids and fields in the new NM will overwrite the
		/// corresponding ones in this NM. </summary>
		public void OMmerge(OMNM oNewNm)
		{
			OMField newOmf;
			// append or replace approach
			
			/* idea
			* newNMfieldList{52,888}
			* newNM52[a,b,c]
			* thisNM52[d,e]
			* => thisNM52[a,b,c]*/
			System.Collections.IList newNMfField = oNewNm.OMgetFieldList();
			System.Int32 size = newNMfField.Count;
			System.Int32 fieldID;
			System.Int32 thisFieldCount, newFieldCount;
			System.Int32 replaceCount, addCount;
			// Field ids that appear only in this NM are left unchanged.
			for (System.Int32 i = 0; i < size; i++)
			{
				fieldID = (System.Int32) newNMfField[i];
				thisFieldCount = OMgetFieldCount(fieldID);
				newFieldCount = oNewNm.OMgetFieldCount(fieldID);
				
				// Items on both sides are replaced index by index, the new NM's extra items are
				// appended, and extra items here are kept; e.g. this [d,e,f] merged with new [a]
				// gives [a,e,f].
				if (newFieldCount < thisFieldCount)
				{
					replaceCount = newFieldCount;
				}
				else
				{
					replaceCount = thisFieldCount;
				}
				
				addCount = newFieldCount - replaceCount;
				
				// replace
				for (System.Int32 j = 0; j < replaceCount; j++)
				{
					newOmf = oNewNm.OMgetData(fieldID, j);
					OMreplaceData(fieldID, j, newOmf);
				}
				// add
				for (System.Int32 k = 0; k < addCount; k++)
				{
					newOmf = oNewNm.OMgetData(fieldID, k + replaceCount);
					OMaddData(newOmf);
				}
			}
		}
		
		/// <summary> Get the number of fields in the parsed message or input including
		/// all duplicate fieldids. T Example - If 10 has been added to the
		/// OMNM twice then the number of fields would be two.
		/// 
		/// </summary>
		/// <returns> The number of fields. <br> Zero is a valid return value.
		/// </returns>
		public virtual long OMgetNumberOfFields()
		{
			return PRO_lCurFields;
		}
		
		/// <summary> Get the number of deleted fields in the parsed message.
		/// 
		/// </summary>
		/// <returns> The number of fields. <br> Zero is a valid return value.
		/// </returns>
		public virtual long OMgetNumberOfDelFields()
		{
			return PRO_lDelFields;
		}
		
		/// <summary> Return a the total number of data bytes in the array.</summary>
		/// <returns> Number of bytes valid in the array
		/// </returns>
		public virtual long OMgetTotalDataBytes()
		{
			return PRO_lTotalDataBytes;
		}
		
		/// <summary> Get the current length of the message including headers.</summary>
		/// <returns> A Value >= 6.
		/// </returns>
		public virtual long OMgetCurMsgLen()
		{
			// E.g. two fields with 3 and 5 data bytes: 6 + 6*2 + 8 = 26.
			return HEADER_SIZE + (FIELD_HEADER_LEN + DATA_HEADER_LEN) * PRO_lCurFields + PRO_lTotalDataBytes;
		}
		
		/// <summary> Get the first field in The sequence.</summary>
		/// <returns> Field, NULL on error. </returns>
		/// <seealso cref="OMgetNextField()"/>
		/// <seealso cref="OMenableSeqAccess(bool)"/>
		public virtual OMField OMgetFirstField()
		{
			// With sequential access on, fields come back in insertion order from PRO_oSeqList;
			// otherwise they come in the store's own order. The list cursor is a member of this
			// object, so two walks over one NM cannot interleave.
			if (PRO_oSeqList != null)
			{
				PRO_iSeqCount = PRO_oSeqList.Count;
				PRO_iCurItem = 0;
				return OMgetNextField();
			}
			return (OMField) PRO_oStore.OMgetFirstItem();
		}
		
		/// <summary> Get the next field in the sequence.</summary>
		/// <returns> Field, NULL on end. </returns>
		/// <seealso cref="OMgetFirstField()"/>
		/// <seealso cref="OMenableSeqAccess(bool)"/>
		public virtual OMField OMgetNextField()
		{
			if (PRO_oSeqList != null)
			{
				if (PRO_iCurItem < PRO_iSeqCount)
				{
					return (OMField) PRO_oSeqList[(int)PRO_iCurItem++];
				}
				return null;
			}
			return (OMField) PRO_oStore.OMgetNextItem();
		}
		
		/// <summary> Caution: This will erase and destroy all data owned by this OMNM.
		/// 
		/// </summary>
		/// <returns> No return value.
		/// </returns>
		public virtual void  OMreset()
		{
			resetAll(true);
		}
		
		/// <summary> Allow the OMNM to walk to the next message being parsed, as needed.
		/// For example - Without invoking this method, multiple subscription
		/// messages covering a trade, best quote and order events for a single
		/// symbol will not be parsed. Walk should be enabled in most cases.
		/// </summary>
		public virtual void  OMenableWalk()
		{
			PRO_bWalkEnabled = true;
		}
		
		/// <summary> Prevent the OMNM from walking to the next message</summary>
		public virtual void  OMdisableWalk()
		{
			PRO_bWalkEnabled = false;
		}
		
		/// <summary> Side access to data sequentially (Enable / Disable)
		/// 
		/// </summary>
		/// <returns> No return value.
		/// </returns>
		public virtual void  OMenableSeqAccess(bool bSeqAccess)
		{
			if (bSeqAccess)
			{
				// Enabling a second time does not rebuild the list.
				if (!PRO_bSeqAccess)
				{
					// The snapshot takes the store's current walk order, and insertField appends
					// fields added later.
					PRO_oSeqList = new ArrayList();
					if (PRO_oStore != null)
					{
						for (OMField oFld = (OMField) PRO_oStore.OMgetFirstItem(); oFld != null; oFld = (OMField) PRO_oStore.OMgetNextItem())
						{
							PRO_oSeqList.Add(oFld);
						}
					}
					PRO_bSeqAccess = true;
				}
			}
			else
			{
				if (PRO_bSeqAccess)
				{
					PRO_oSeqList = null;
					PRO_bSeqAccess = false;
				}
			}
		}
		
		/// <summary> Return the sequential-list.
		/// 
		/// </summary>
		/// <returns> List of OMField
		/// 
		/// </returns>
		public virtual System.Collections.IList OMgetSeqFldList()
		{
			return PRO_oSeqList;
		}
		
		/// <summary> Get the data of the NM in readable format as a string.<p>
		/// 
		/// No exceptions are thrown.
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder oBuf = new System.Text.StringBuilder();
			try
			{
				// An exception ends the dump early, and whatever was appended up to then is
				// returned.
				OMdump(oBuf);
			}
			catch (System.Exception)
			{
				// ignore
			}
			return oBuf.ToString();
		}
		
		/// <summary> Dump message to trace log</summary>
		/// <returns> No return value.
		/// </returns>
		public virtual void  OMdump()
		{
			System.Text.StringBuilder oBuf = new System.Text.StringBuilder();
			OMdump(oBuf);
			OMMisc.OMtrace(oBuf.ToString());
		}
		
		/// <summary> Dump message to the StringBuffer</summary>
		/// <returns> No return value.
		/// </returns>
		public virtual void OMdump(System.Text.StringBuilder oBuf)
		{
			for (OMField oField = OMgetFirstField(); oField != null; oField = OMgetNextField())
			{
				// Each entry is written as id, a count of 1 or 0, then the data string, the same
				// id-count-data order that OMaddAll reads.
				oBuf.Append(" " + oField.OMgetFieldId());
				if (oField.OMgetCurLen() > 0)
				{
					oBuf.Append(" 1 ");
					System.String sData = oField.OMgetDataString();
					oBuf.Append(sData);
				}
				else
				{
					oBuf.Append(" 0 ");
				}
			}
			oBuf.Append("\n");
		}
		
		// ----------------------------------------------------------------
		// --- Wealth of Information below ------ Internal Use Only --------
		// ----------------------------------------------------------------
		
		/// <summary> Writes the ID for the NM into a byte buffer. </summary>
		/// <param name="ayData">
		/// Byte Array in which to write the ID.
		/// </param>
		/// <param name="iIndex">
		/// Index at which to write in the byte array.
		/// </param>
		protected internal virtual void  writeID(System.Byte[] ayData, System.Int32 iIndex)
		{
			// Writes the two message-type bytes that checkID expects at the start of every NM.
			ayData[iIndex] = PRO_ayID[0];
			ayData[1 + iIndex] = PRO_ayID[1];
		}
		
		/// <summary> Writes the fieldId into a byte buffer. </summary>
		/// <param name="ayData">
		/// Byte Array in which to write the field id.
		/// </param>
		/// <param name="iIndex">
		/// Index at which to write in the byte array.
		/// </param>
		/// <param name="iFieldId">
		/// Integer representing the field id.
		/// </param>
		protected internal virtual void  writeFieldId(System.Byte[] ayData, System.Int32 iIndex, System.Int32 iFieldId)
		{
			OMMisc.OMconvertUShortToBytes(ayData, iIndex, iFieldId);
		}
		
		/// <summary> Write the value into a byte buffer</summary>
		/// <param name="lValue">
		/// Value to write
		/// </param>
		/// <param name="ayData">
		/// Array in which to write the value
		/// </param>
		/// <param name="iIndex">
		/// Index at which to write the value in the Byte array passed.
		/// </param>
		protected internal virtual void  writeUInt(long lValue, System.Byte[] ayData, System.Int32 iIndex)
		{
			OMMisc.OMconvertUIntToBytes(ayData, iIndex, lValue);
		}
		
		/// <summary> Parse the next field available in the message.
		/// 
		/// </summary>
		/// <returns> No return value.
		/// </returns>
		protected internal virtual void  parseField()
		{
			// Every read is checked against PRO_lMsgLength first, so a truncated message throws
			// OM_INVALID_MESSAGE instead of reading past the data.
			if (PRO_lMsgLength < FIELD_HEADER_LEN + PRO_iCurPtr)
			{
				// Bad Message
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "parseField");
			}
			
			// get field id
			System.Int32 iFieldId = OMMisc.OMconvertBytesToUShort(PRO_ayMsg, PRO_iCurPtr);
			PRO_iCurPtr += FIELD_HEADER_LEN;
			
			// get length of field
			if (PRO_lMsgLength < DATA_HEADER_LEN + PRO_iCurPtr)
			{
				// Bad Message
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "parseField");
			}
			
			long lDataLen = OMMisc.OMconvertBytesToUInt(PRO_ayMsg, PRO_iCurPtr);
			
			// After the 6-byte field header, the data length must fit in the bytes that remain.
			PRO_iCurPtr = PRO_iCurPtr + DATA_HEADER_LEN;
			
			// Error condition - Check valid lengths
			if (lDataLen > PRO_lMsgLength - PRO_iCurPtr)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "parseField");
			}
			
			
			// Reject lengths that do not fit into an int
			System.Int32 iDataLen = (System.Int32)lDataLen;
			if (iDataLen < 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_DATA, this, "parseField");
			}
			
			
			// get data for field
			OMField oField;
			try
			{
				oField = new OMField(iFieldId, PRO_ayMsg, iDataLen, PRO_iCurPtr);
			}
			catch (OMException e)
			{
				throw OMErrors.OMappend(e, OMErrors.OM_MEM_ALLOC, this, "parseField");
			}
			
			// IMP - Increment Pointer
			PRO_iCurPtr += iDataLen;
			// The pointer has already moved past the data, so dropping a deleted field keeps the
			// walk aligned with the next header.
			if (iFieldId != System.UInt16.MaxValue) // field id reserved for deleted fields
			{
				insertField(oField);
			}
			else
			{
				// NOTE: Deleted fields are not kept in the OMNM struct
				PRO_lDelFields++;
			}
		}
		
		/// <summary> Insert a field into this NM.</summary>
		/// <param name="oField">
		/// field to insert
		/// </param>
		protected internal virtual void  insertField(OMField oField)
		{
			
			System.Int32 iFieldId = oField.OMgetFieldId();
			// Every add path ends here, which keeps the store, the sequential list, the field
			// count and the byte total in step.
			PRO_oStore.OMadd(iFieldId, oField);
			if (PRO_oSeqList != null)
			{
				PRO_oSeqList.Add(oField);
			}
			PRO_lCurFields++;
			PRO_lTotalDataBytes += oField.OMgetCurLen();
		}
		
		/// <summary> Check for valid ID. This should be called before parsing each
		/// message.
		/// 
		/// </summary>
		/// <returns> No return value.
		/// </returns>
		/// <throws>  OMNMException  <br> Invalid Message - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		protected internal virtual void  checkID()
		{
			
			// Exit early if obviously a bad message.
			if (PRO_lMsgLength < MESSAGE_TYPE_HEADER_LEN + PRO_iCurPtr)
			{
				// Bad Message
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "checkID");
			}
			
			// Check Message Type
			if (PRO_ayMsg[PRO_iCurPtr] != PRO_ayID[0] || PRO_ayMsg[PRO_iCurPtr + 1] != PRO_ayID[1])
			{
				// Bad Message
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "checkID");
			}
			// The pointer moves only after both type bytes match, so a rejected NM leaves it at
			// the bad header.
			PRO_iCurPtr += MESSAGE_TYPE_HEADER_LEN;
		}
		
		/// <summary> Get the number of fields.</summary>
		/// <returns> The number of fields. <br> Zero is a valid return value.
		/// </returns>
		/// <throws>  OMNMException  with type as follows <br> Invalid Message - {@link OMErrTypes} [0006] [1003]
		/// </throws>
		protected internal virtual long getFieldCount()
		{
			if (PRO_lMsgLength < FIELD_COUNT_HEADER_LEN + PRO_iCurPtr)
			{
				// Bad Message
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "getFieldCount");
			}
			
			long lCount = OMMisc.OMconvertBytesToUInt(PRO_ayMsg, PRO_iCurPtr);
			if (lCount < 0)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "getFieldCount");
			}
			
			// Counts above Int32.MaxValue are rejected before the pointer moves.
			if (lCount > System.Int32.MaxValue)
			{
				throw OMErrors.OMcreate(OMErrors.OM_INVALID_MESSAGE, this, "getFieldCount");
			}
			PRO_iCurPtr += FIELD_COUNT_HEADER_LEN;
			
			return lCount;
		}
		
		/// <summary> Reset messes - statistics </summary>
		protected internal virtual void  resetAll(bool bResetPtr)
		{
			// NOTE: PRO_lTotalMessages should not be reset
			if (PRO_oStore != null)
			{
				PRO_oStore.OMreset();
			}
			if (PRO_oSeqList != null)
			{
				PRO_oSeqList.Clear();
			}
			else if (PRO_bSeqAccess)
			{
				PRO_oSeqList = new ArrayList();
			}
			// OMreset passes true to start over, while OMnext passes false to keep its place in
			// the data.
			if (bResetPtr)
			{
				PRO_iCurPtr = 0;
				PRO_lMsgLength = 0;
			}
			PRO_lNumFields = 0;
			PRO_lCurFields = 0;
			PRO_lDelFields = 0;
			PRO_lTotalDataBytes = 0;
		}
		
		/// <summary> Init method </summary>
		protected internal virtual void  initOMNM(bool bCreateHash)
		{
			// The same two bytes are written by writeID and checked by checkID, so changing them
			// changes both writing and parsing.
			PRO_ayID = new System.Byte[2];
			PRO_ayID[0] = 0x42; // 'B'
			PRO_ayID[1] = 0x42; // 'B'
			
			// Without a table, OMnext creates one sized from the parsed field count.
			if (bCreateHash)
			{
				PRO_oStore = new OMList(47);
			}
			else
			{
				PRO_oStore = null;
			}
			PRO_oMsgToParse = null;
			PRO_oBufToParse = null;
			
			PRO_ayMsg = null;
			PRO_lMsgLength = 0;
			PRO_lNumFields = 0;
			PRO_lCurFields = 0;
			PRO_lDelFields = 0;
			PRO_lTotalDataBytes = 0;
			
			PRO_lTotalMessages = 0;
			
			PRO_iCurPtr = 0;
			// Re-enabled on every init, so setMsg and setBuf undo an earlier OMdisableWalk.
			PRO_bWalkEnabled = true;
		}
	}
}
