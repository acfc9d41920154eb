namespace com.prideren.omne.om {
/// <summary>
/// A message is a type plus a byte buffer; every constructor except the copy constructor starts the
/// type as RAW.
/// </summary>
public class OMMessage : OMPrimal {

public const int OMSHUTOFF = 21;      // message type: the service routine shuts the reply off
public const int OM_EXPECT_REQ = OMStream.NO_ENCODING;   // OMResolver's stream encoding

// BEGIN Property definitions (protected members named PRO_xxx)

protected internal int PRO_iType;
protected internal OMByteBuffer PRO_oData;


// END Property definitions (protected members named PRO_xxx)


public OMMessage ()
             {

             PRO_iType = OMMessageTypes.RAW;
             PRO_oData = new OMByteBuffer ();

             }

public OMMessage (byte[] ayData)
             {

             // Creates a message containing an array of bytes as a
             // data buffer.
             // Throws OMException if ayData is null.

             if (ayData == null) throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMMessage");

             PRO_iType = OMMessageTypes.RAW;
             PRO_oData = new OMByteBuffer (ayData);

             }

/// <summary>
/// With bCopy false the message holds the caller's buffer object itself, so later changes through
/// either side are visible to both.
/// </summary>
public OMMessage (OMByteBuffer oData, bool bCopy)
             { initOMMessage (oData, bCopy); }

public OMMessage (OMByteBuffer oData)
             { initOMMessage (oData, true); }

public OMMessage (OMMessage oMsg)
             {

             // Copy constructor.

             if (oMsg == null) throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMMessage");

             PRO_iType = oMsg.OMgetType ();
             PRO_oData = new OMByteBuffer (oMsg.OMgetBuffer ());

             }

public virtual void OMappendBuf (OMByteBuffer oBuffer) {

         // Appends a byte buffer onto message.

         if (oBuffer == null) throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMappend");

         PRO_oData.OMappend (oBuffer);

         }

public virtual void OMappendMsg (OMMessage oMsg) {

         // Appends an message onto another message.

         if (oMsg == null) throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "OMappendMsg");

         PRO_oData.OMappend (oMsg.OMgetBuffer ());

         }

public virtual void OMsetType (int iType) { PRO_iType = iType; }

public virtual int OMgetType () { return PRO_iType; }

public virtual int OMgetMsgLen () { return PRO_oData.OMgetCurLen (); }

public virtual byte[] OMgetData () { return PRO_oData.OMgetData (); }

public virtual OMByteBuffer OMgetBuffer () { return PRO_oData; }

/// <summary>
/// Resets the length on the same buffer object instead of replacing it, so anyone holding
/// OMgetBuffer sees the cleared buffer.
/// </summary>
public virtual void OMclear () { PRO_oData.OMsetCurLen (0); }

/// <summary>
/// OMcancel and OMsuspend change only the type; the data is kept.
/// </summary>
public virtual void OMcancel () { PRO_iType = OMMessageTypes.CANCEL; }

public virtual void OMsuspend () { PRO_iType = OMMessageTypes.SUSPEND; }

//////////////////////////// protected methods //////////////////////


protected internal virtual void initOMMessage (OMByteBuffer oData, bool bCopy)
             {

             // Initializes the message. Only applicable within subclasses
             // of message, such as update messages and request messages.
             // You can optionally make a copy of oData.
             // Throws OMException if oData is null.

             if (oData == null) throw OMErrors.OMcreate (OMErrors.BAD_ARGUMENT, this, "initOMMessage");

             PRO_iType = OMMessageTypes.RAW;
             if (bCopy) PRO_oData = new OMByteBuffer (oData);
             else PRO_oData = oData;

             }

}
}
