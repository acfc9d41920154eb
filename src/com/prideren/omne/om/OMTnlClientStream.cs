namespace com.prideren.omne.om
{
	/// <summary> client side of the HTTP tunnel of OMTnlServerStream: every outbound message is
	/// preceded by a "POST /OMNE_TUNNEL/" request header, the first inbound one by the
	/// server's "HTTP/1.1 200" reply header, which is read and checked</summary>
	public class OMTnlClientStream : OMClientStream
	{
		protected internal const int HTTP_TUNNEL_HEADER_MAX_LEN = 4096;

		// set before the base constructor connects and authenticates through the overrides below
		internal OMHttp PRO_oHttpHdr = new OMHttp();
		/// <summary>
		/// Only the first inbound message carries the server's reply header.
		/// </summary>
		protected internal bool PRO_bFirst = true;
		protected internal string PRO_sPeer;

		public OMTnlClientStream(string sHost, int iPort, string sName, string sAuthName, int iAuthFlag)
			: base(sHost, iPort, null, 0, sName, sAuthName, iAuthFlag, NO_ENCODING)
		{
		}

		protected internal override void initClientStream(string sHostName, int iPort, string sProxyHost, int iProxyPort, string sName, string sAuthName, int iAuthFlag, int iEncoding)
		{
			// The Host value must exist before the base init, which can already send through
			// wrapMessage.
			PRO_sPeer = sHostName + ":" + iPort;
			base.initClientStream(sHostName, iPort, sProxyHost, iProxyPort, sName, sAuthName, iAuthFlag, iEncoding);
		}

		protected internal override OMByteBuffer wrapMessage(OMMessage oMsg)
		{
			return wrapMessage(oMsg.OMgetBuffer());
		}

		protected internal override OMByteBuffer wrapMessage(OMByteBuffer oBuf)
		{
			OMByteBuffer oFramed = base.wrapMessage(oBuf);
			// The extra 256 bytes leave room for the request header in front of the frame.
			OMByteBuffer oWrapped = new OMByteBuffer(oFramed.OMgetCurLen() + 256);

			// Content-Length is the framed length, and the blank line after it ends the header.
			oWrapped.OMappend(OMHttp.METHOD + " " + OMHttp.URI + " " + OMHttp.VERSION + OMHttp.EOL
				+ OMHttp.HOST_HDR + " " + PRO_sPeer + OMHttp.EOL
				+ OMHttp.CONNECTION_HDR + " " + OMHttp.KEEP_ALIVE + OMHttp.EOL
				+ OMHttp.ACCEPT_HDR + " " + OMHttp.OMNE_CONTENT_TYPE + OMHttp.EOL
				+ OMHttp.CONTENT_LENGTH_HDR + " " + oFramed.OMgetCurLen() + OMHttp.EOL + OMHttp.EOL);
			oWrapped.OMappend(oFramed);
			return oWrapped;
		}

		protected internal override OMByteBuffer unwrapMessage()
		{
			if (PRO_bFirst)
			{
				OMByteBuffer oHdr = new OMByteBuffer(HTTP_TUNNEL_HEADER_MAX_LEN);
				byte[] ayByte = new byte[1];
				bool bEndFound = false;

				// The header is read one byte at a time so nothing after it is taken from the
				// stream; it is capped at 4096 bytes.
				while (!bEndFound && oHdr.OMgetCurLen() < HTTP_TUNNEL_HEADER_MAX_LEN)
				{
					if (!OMreadBuffered(ayByte, 1))
					{
						return null;
					}
					oHdr.OMappend(ayByte, 1);
					// The header is checked only when a line ends, not after every byte.
					bEndFound = ayByte[0] == '\n' && PRO_oHttpHdr.OMcheckRp(oHdr.OMgetDataString());
				}
				// Hitting the cap without a valid reply is an error; end of stream returns null
				// instead.
				if (!bEndFound)
				{
					/* no valid reply header */
					throw OMErrors.OMcreate(OMErrors.OME_INVALID_DATA, this, "unwrapMessage");
				}
				// The flag is cleared only after a valid reply header, so the next messages are
				// read without one.
				PRO_bFirst = false;
			}
			return base.unwrapMessage();
		}
	}
}
