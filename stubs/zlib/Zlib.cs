// Stand-in for the ComponentAce zlib.net library (namespace ComponentAce.Compression.Libs.zlib),
// which no package registry here serves. It replaces only the members OMStream calls and hands the
// work to System.IO.Compression: the deflater writes one zlib stream shared across messages with a
// sync flush after each write; the inflater is push-fed and writes out what it can inflate at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
	/// <summary> zlib constants used by OMStream.</summary>
	public sealed class zlibConst
	{
		public const int Z_SYNC_FLUSH = 2;
	}

	/// <summary> Raised when the compressed data are corrupt or the codec fails.</summary>
	public class ZStreamException : IOException
	{
		public ZStreamException(string sMsg, Exception oInner) : base(sMsg, oInner) { }
	}

	/// <summary>
	/// Writes through a zlib codec into an output stream: an inflater when built
	/// without a level (compressed bytes in, inflated bytes out), else a deflater.
	/// </summary>
	public class ZOutputStream
	{
		private readonly Stream PRI_oOut;
		private readonly ZLibStream PRI_oZip;
		private readonly FeedStream PRI_oFeed;
		private readonly byte[] PRI_ayBuf;

		/// <summary> zlib flush mode applied after each Write (Z_SYNC_FLUSH flushes).</summary>
		public int FlushMode { get; set; }

		/// <summary> Inflater: compressed bytes written here come out inflated on oOut.</summary>
		public ZOutputStream(Stream oOut)
		{
			PRI_oOut = oOut;
			PRI_oFeed = new FeedStream();
			PRI_oZip = new ZLibStream(PRI_oFeed, CompressionMode.Decompress);
			PRI_ayBuf = new byte[8192];
		}

		/// <summary> Deflater at zlib level iLevel (0-9) writing a zlib stream to oOut.</summary>
		public ZOutputStream(Stream oOut, int iLevel)
		{
			PRI_oOut = oOut;
			PRI_oZip = new ZLibStream(oOut, new ZLibCompressionOptions { CompressionLevel = iLevel }, true);
		}

		/// <summary> Deflates or inflates iLen bytes of ayBuf from iOff.</summary>
		public void Write(byte[] ayBuf, int iOff, int iLen)
		{
			try
			{
				if (PRI_oFeed == null)
				{
					PRI_oZip.Write(ayBuf, iOff, iLen);
					if (FlushMode == zlibConst.Z_SYNC_FLUSH)
						PRI_oZip.Flush();
					return;
				}
				PRI_oFeed.OMpush(ayBuf, iOff, iLen);
				int iRead;
				while ((iRead = PRI_oZip.Read(PRI_ayBuf, 0, PRI_ayBuf.Length)) > 0)
					PRI_oOut.Write(PRI_ayBuf, 0, iRead);
			}
			catch (InvalidDataException oExc)
			{
				throw new ZStreamException(oExc.Message, oExc);
			}
		}

		/// <summary> Flushes the deflater (sync flush) and the output stream.</summary>
		public void Flush()
		{
			if (PRI_oFeed == null)
				PRI_oZip.Flush();
			PRI_oOut.Flush();
		}

		/// <summary> Source of the inflater: hands out the bytes pushed so far, 0 when drained.</summary>
		private sealed class FeedStream : Stream
		{
			private readonly Queue<byte[]> PRI_oChunks = new Queue<byte[]>();
			private int PRI_iPos;

			internal void OMpush(byte[] ayBuf, int iOff, int iLen)
			{
				if (iLen > 0)
					PRI_oChunks.Enqueue(ayBuf.AsSpan(iOff, iLen).ToArray());
			}

			public override int Read(byte[] ayBuf, int iOff, int iLen)
			{
				if (PRI_oChunks.Count == 0)
					return 0;
				byte[] ayHead = PRI_oChunks.Peek();
				int iAmt = Math.Min(iLen, ayHead.Length - PRI_iPos);
				Buffer.BlockCopy(ayHead, PRI_iPos, ayBuf, iOff, iAmt);
				PRI_iPos += iAmt;
				if (PRI_iPos == ayHead.Length)
				{
					PRI_oChunks.Dequeue();
					PRI_iPos = 0;
				}
				return iAmt;
			}

			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => false;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
			public override void Flush() { }
			public override long Seek(long lOffset, SeekOrigin oOrigin) => throw new NotSupportedException();
			public override void SetLength(long lLen) => throw new NotSupportedException();
			public override void Write(byte[] ayBuf, int iOff, int iLen) => throw new NotSupportedException();
		}
	}
}
