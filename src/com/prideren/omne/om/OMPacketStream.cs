/*
 * Sends and receives messages as single UDP datagrams, each framed as a 4-byte length prefix
 * followed by the message bytes, and records counts and largest sizes in stream meters. A socket
 * must be given through OMsetPacketStream before either OMputMessage or OMgetMessage is called.
 * OMsetType limits direction: type 1 rejects writes and type 2 rejects reads. Both transfer
 * methods work through one shared buffer that each call resets first.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace com.prideren.omne.om
{
	/// <summary> object that supports a datagram protocol stream
	/// 
	/// </summary>
	public class OMPacketStream : OMPrimal
	{
		/// <summary>
		/// Upper bound on a message body; with the prefix a datagram can reach 32772 bytes.
		/// </summary>
		public static int MAX_DATAGRAM_LEN = 32768;
	
		protected internal System.Net.Sockets.UdpClient PRO_oDatagramSocket;
		protected internal OMStreamMeters PRO_oMeters;
		protected internal OMByteBuffer PRO_oBuffer;
		/// <summary>
		/// Stays 0 until OMsetType is called, and 0 blocks neither reads nor writes.
		/// </summary>
		protected internal int PRO_iType;
		protected internal System.String PRO_sName;
		
		/// <summary> constructor</summary>
        public OMPacketStream()
		{
			initOMPacketStream();
		}
		
		/// <summary> returns the name</summary>
        public virtual System.String OMgetName()
		{
			return PRO_sName;
		}
		
		/// <summary> sets the name to sName</summary>
        public virtual void  OMsetName(System.String sName)
		{
			PRO_sName = sName;
		}
		
		/// <summary> returns the meters</summary>
        public virtual OMStreamMeters OMgetMeters()
		{
			return PRO_oMeters;
		}
		
		/// <summary> resets all of the meters</summary>
        public virtual void OMresetMeters()
		{
			PRO_oMeters.OMreset();
		}
		
		/// <summary> sets the packet stream, the system socket that the packet stream uses to 
		/// write messages to
		/// 
		/// oSocket the new packet stream
		/// </summary>
        public virtual void OMsetPacketStream(System.Net.Sockets.UdpClient oSocket)
		{
			if (oSocket == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetPacketStream");
			}
			PRO_oDatagramSocket = oSocket;
		}
		
		/// <summary> sets the type of socket this object uses
		/// </summary>
        public virtual void OMsetType(int iType)
		{
			// Any other value raises error 6 and leaves the current type unchanged.
			if (iType != 1 && iType != 2 && iType != 3)
			{
				throw OMErrors.OMcreate(6, this, "OMsetType");
			}
			PRO_iType = iType;
		}
		
		/// <summary> writes a message onto the packet stream
		/// 
		/// 
		/// oMsg the message to write
		/// </summary>
        public virtual void  OMputMessage(OMMessage oMsg)
		{
			
			int iLen = 0;
			byte[] ayLen = null;
			
			if (PRO_oDatagramSocket == null || oMsg == null)
			{
				throw OMErrors.OMcreate(11, this, "OMputMessage");
			}
			// The size is checked before the type, so an oversized message on a read-only stream
			// reports 1005 rather than 6.
			if (oMsg.OMgetMsgLen() > MAX_DATAGRAM_LEN)
			{
				throw OMErrors.OMcreate(1005, this, "OMputMessage");
			}
			if (PRO_iType == 1)
			{
				throw OMErrors.OMcreate(6, this, "OMputMessage");
			}
			
			if (oMsg == null)
			{
				throw OMErrors.OMcreate(11, this, "OMputMessage");
			}
			
			iLen = oMsg.OMgetMsgLen();			
			// The reader takes the first 4 bytes as this length, so a 100-byte message becomes a
			// 104-byte datagram.
			ayLen = OMMisc.OMconvertIntToBytes(iLen);
			
			PRO_oBuffer.OMreset();
			PRO_oBuffer.OMappend(ayLen);
			PRO_oBuffer.OMappend(oMsg.OMgetBuffer());
			try
			{
				// Prefix and body go out together as one datagram. An ObjectDisposedException
				// raises nothing, and the meters below are still updated.
				PRO_oDatagramSocket.Send(PRO_oBuffer.OMgetData(), PRO_oBuffer.OMgetCurLen());
			}
			catch (System.ArgumentException)
			{
				throw OMErrors.OMcreate(6, this, "OMputMessage");
			}
			catch (System.ObjectDisposedException)
			{
			}
			catch (System.InvalidOperationException)
			{
				throw OMErrors.OMcreate(1001, this, "OMputMessage");
			}
			catch (System.Net.Sockets.SocketException)
			{
				throw OMErrors.OMcreate(1001, this, "OMputMessage");
			}
			
			if (iLen > PRO_oMeters.OMgetLargestLogicalSent())
			{
				PRO_oMeters.OMsetLargestLogicalSent(iLen);
			}
			if (PRO_oBuffer.OMgetCurLen() > PRO_oMeters.OMgetLargestPhysicalSent())
			{
				PRO_oMeters.OMsetLargestPhysicalSent(PRO_oBuffer.OMgetCurLen());
			}
			
			PRO_oMeters.OMincBytesSent(PRO_oBuffer.OMgetCurLen());
			PRO_oMeters.OMincLogicalWrites();
			PRO_oMeters.OMincPhysicalWrites();
		}
		
		/// <summary> retrieves the underlying socket for this object</summary>
        public virtual System.Net.Sockets.UdpClient OMgetPacketStream()
		{
			return PRO_oDatagramSocket;
		}
		
		/// <summary> retrieves a message from the packet stream
		/// </summary>
        public virtual OMMessage OMgetMessage()
		{
			long lLen = 0;
			byte[] ayLen = null;
			OMMessage oMsg = null;
			OMByteBuffer oBuffer = null;
			
			if (PRO_oDatagramSocket == null)
			{
				throw OMErrors.OMcreate(11, this, "OMgetMessage");
			}
			
			if (PRO_iType == 2)
			{
				throw OMErrors.OMcreate(6, this, "OMgetMessage");
			}
			PRO_oBuffer.OMreset();
			
			try
			{
				System.Net.IPEndPoint ep;
				
				ep = new IPEndPoint(IPAddress.Any, 0);
				
				// Receive blocks until a datagram arrives from any sender, and the sender's
				// endpoint is not used afterwards.
				PRO_oBuffer.OMappend(PRO_oDatagramSocket.Receive(ref ep));
				ayLen = PRO_oBuffer.OMgetData();
			}
			catch (System.Net.Sockets.SocketException)
			{
				throw OMErrors.OMcreate(1001, this, "OMgetMessage");
			}
			if (PRO_oBuffer.OMgetCurLen() < 4)
			{
				throw OMErrors.OMcreate(7, this, "OMgetMessage");
			}
			
			// The length is read from the start of the received bytes, ahead of the body.
			lLen = OMMisc.OMconvertBytesToUInt(ayLen);
			if (lLen <= 0)
			{
				throw OMErrors.OMcreate(6, this, "OMgetMessage");
			}
			if (lLen > MAX_DATAGRAM_LEN)
			{
				throw OMErrors.OMcreate(1005, this, "OMgetMessage");
			}
			else if (lLen > PRO_oBuffer.OMgetCurLen() - 4)
			{
				// A prefix that claims more bytes than arrived is an error. For example, a 50-byte
				// datagram allows a body of at most 46 bytes; any bytes beyond the declared length
				// are ignored.
				throw OMErrors.OMcreate(7, this, "OMgetMessage");
			}
			if (lLen > PRO_oMeters.OMgetLargestLogicalRcvd())
			{
				PRO_oMeters.OMsetLargestLogicalRcvd(lLen);
			}
			try
			{
				oBuffer = new OMByteBuffer((int) lLen);
				// The body after the prefix goes into a new buffer of exactly lLen bytes, so the
				// message is not built on the reused PRO_oBuffer.
				oBuffer.OMappend(PRO_oBuffer.OMgetData(), 4, (int) lLen);
				oMsg = new OMMessage(oBuffer, false);
			}
			catch (OMException)
			{
				throw OMErrors.OMcreate(1004, this, "OMgetMessage");
			}
			
			PRO_oMeters.OMincLogicalReads();
			PRO_oMeters.OMincPhysicalReads();
			// Counts the prefix plus the declared body, not any trailing bytes that were ignored.
			PRO_oMeters.OMincBytesRecv(4 + (int) lLen);
			
			return oMsg;
		}
		
		
		/// <summary> Internal use only</summary>
        protected internal virtual void  initOMPacketStream()
		{
			PRO_oMeters = new OMStreamMeters();
			// Sized for the 4-byte prefix plus the largest allowed body.
			PRO_oBuffer = new OMByteBuffer(4 + MAX_DATAGRAM_LEN);
		}
	}
}
