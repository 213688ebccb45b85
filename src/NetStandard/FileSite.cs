using System;
using System.IO;
using System.IO.Compression;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Results of a FileSite step.
	/// </summary>
	internal enum SelectionCriteria
	{
		/// <summary>Progress was made.</summary>
		reasonCollection = 0,
		/// <summary>The end of the compressed data was reached.</summary>
		namesInstance = 1,
		/// <summary>The data is not valid compressed data.</summary>
		currentUrl = -3,
		/// <summary>No progress was possible.</summary>
		addressPosition = -5
	}

	/// <summary>
	/// zlib (RFC 1950) compressor and decompressor working on caller buffers: input is taken from
	/// inBuffer at inOffset (inAvailable bytes available), output is put into outBuffer at
	/// outOffset (outAvailable bytes of room). The deflate data itself is handled by DeflateStream;
	/// this class writes the zlib header and the Adler-32 trailer and skips them on reading.
	/// </summary>
	internal class FileSite
	{
		internal byte[] inBuffer;
		internal int inOffset;
		internal int inAvailable;
		internal byte[] outBuffer;
		internal int outOffset;
		internal int outAvailable;
		internal ResourceService addressToken;

		private DeflateStream deflater;
		private MemoryStream pending;
		private int pendingPosition;
		private Adler32 adler32 = new Adler32();
		private long adler = 1L;
		private bool finished;
		private bool written;

		private InputFeeder feeder;
		private int headerLength;
		private byte[] header = new byte[6];

		/// <summary>
		/// Starts decompression; with zlibHeader false the data is raw deflate data.
		/// </summary>
		internal void StartInflate(bool zlibHeader)
		{
			this.feeder = new InputFeeder(this);
			this.deflater = new DeflateStream(this.feeder, CompressionMode.Decompress, true);
			this.headerLength = zlibHeader ? 0 : -1;
			this.adler = 1L;
			this.finished = false;
		}

		/// <summary>
		/// Starts compression, writing the zlib header first when zlibHeader is set.
		/// </summary>
		internal void StartDeflate(SelectionSettings level, bool zlibHeader)
		{
			this.pending = new MemoryStream();
			if (zlibHeader)
			{
				this.pending.WriteByte(0x78);
				this.pending.WriteByte(0x9C);
			}
			this.deflater = new DeflateStream(this.pending, CompressionLevel.Optimal, true);
			this.adler = 1L;
			this.finished = false;
		}

		/// <summary>
		/// Compresses all available input; with OutlineEditor.namesInstance the data is finished and
		/// the Adler-32 trailer written. Returns namesInstance once everything has been handed out.
		/// </summary>
		internal int Deflate(OutlineEditor flush)
		{
			if (this.inAvailable > 0)
			{
				this.adler = this.adler32.Update(this.adler, this.inBuffer, this.inOffset, this.inAvailable);
				this.deflater.Write(this.inBuffer, this.inOffset, this.inAvailable);
				this.written = true;
				this.inOffset += this.inAvailable;
				this.inAvailable = 0;
			}

			if (flush == OutlineEditor.namesInstance && !this.finished)
			{
				this.deflater.Dispose();
				if (!this.written)
				{
					// DeflateStream writes nothing for no data; an empty final block is needed.
					this.pending.WriteByte(0x03);
					this.pending.WriteByte(0x00);
				}
				this.pending.WriteByte((byte)(this.adler >> 24));
				this.pending.WriteByte((byte)(this.adler >> 16));
				this.pending.WriteByte((byte)(this.adler >> 8));
				this.pending.WriteByte((byte)this.adler);
				this.finished = true;
			}

			int count = (int)Math.Min(this.outAvailable, this.pending.Length - this.pendingPosition);
			if (count > 0)
			{
				Buffer.BlockCopy(this.pending.GetBuffer(), this.pendingPosition, this.outBuffer, this.outOffset, count);
				this.pendingPosition += count;
				this.outOffset += count;
				this.outAvailable -= count;
			}
			if (this.pendingPosition == this.pending.Length && !this.finished)
			{
				this.pending.SetLength(0);
				this.pendingPosition = 0;
			}

			return (this.finished && this.pendingPosition == this.pending.Length) ? (int)SelectionCriteria.namesInstance : (int)SelectionCriteria.reasonCollection;
		}

		/// <summary>
		/// Decompresses available input into the output room. Returns namesInstance at the end of
		/// the compressed data (input after it is left unread), currentUrl for data that is not
		/// valid.
		/// </summary>
		internal int Inflate(OutlineEditor flush)
		{
			if (this.finished)
				return (int)SelectionCriteria.namesInstance;

			// The two header bytes (six with a preset dictionary id) are skipped.
			while (this.headerLength >= 0 && this.headerLength < 2 && this.inAvailable > 0)
			{
				this.header[this.headerLength++] = this.inBuffer[this.inOffset++];
				this.inAvailable--;
				if (this.headerLength == 2 && (((this.header[0] << 8) | this.header[1]) % 31 != 0 || (this.header[0] & 0x0F) != 8))
					return (int)SelectionCriteria.currentUrl;
			}
			if (this.headerLength == 2 && (this.header[1] & 0x20) != 0)
			{
				while (this.headerLength < 6 && this.inAvailable > 0)
				{
					this.headerLength++;
					this.inOffset++;
					this.inAvailable--;
				}
				if (this.headerLength < 6)
					return (int)SelectionCriteria.reasonCollection;
			}
			else if (this.headerLength >= 0 && this.headerLength < 2)
			{
				return (int)SelectionCriteria.reasonCollection;
			}

			try
			{
				while (this.outAvailable > 0)
				{
					this.feeder.Starved = false;
					int read = this.deflater.Read(this.outBuffer, this.outOffset, this.outAvailable);
					if (read > 0)
					{
						if (this.headerLength >= 0)
							this.adler = this.adler32.Update(this.adler, this.outBuffer, this.outOffset, read);
						this.outOffset += read;
						this.outAvailable -= read;
						continue;
					}
					// Nothing came out though input was not lacking: the deflate data has ended.
					if (!this.feeder.Starved || flush == OutlineEditor.namesInstance)
						this.finished = true;
					break;
				}
			}
			catch (InvalidDataException)
			{
				return (int)SelectionCriteria.currentUrl;
			}

			if (this.finished)
			{
				this.SkipTrailer();
				return (int)SelectionCriteria.namesInstance;
			}
			return (int)SelectionCriteria.reasonCollection;
		}

		// DeflateStream may have taken input past the end of the deflate data. Where zlib data
		// ends, its Adler-32 trailer follows, so the input is set back to just after the trailer
		// found in the last piece handed over.
		private void SkipTrailer()
		{
			if (this.headerLength < 0 || this.feeder.LastBuffer != this.inBuffer)
				return;

			int end = this.inOffset + this.inAvailable;
			for (int i = this.feeder.LastStart; i + 4 <= end; i++)
			{
				if (this.inBuffer[i] == (byte)(this.adler >> 24) && this.inBuffer[i + 1] == (byte)(this.adler >> 16) &&
					this.inBuffer[i + 2] == (byte)(this.adler >> 8) && this.inBuffer[i + 3] == (byte)this.adler)
				{
					this.inOffset = i + 4;
					this.inAvailable = end - this.inOffset;
					return;
				}
			}
		}

		/// <summary>
		/// Ends decompression.
		/// </summary>
		internal void EndInflate()
		{
			this.deflater.Dispose();
		}

		/// <summary>
		/// Ends compression.
		/// </summary>
		internal void EndDeflate()
		{
			if (!this.finished)
				this.deflater.Dispose();
		}

		// Hands the codec's input to DeflateStream, noting where the last piece came from.
		private class InputFeeder : Stream
		{
			private FileSite codec;

			internal InputFeeder(FileSite codec)
			{
				this.codec = codec;
			}

			// Set when DeflateStream asked for input and there was none.
			internal bool Starved { get; set; }

			internal byte[] LastBuffer { get; private set; }

			internal int LastStart { get; private set; }

			public override int Read(byte[] buffer, int offset, int count)
			{
				count = System.Math.Min(count, this.codec.inAvailable);
				if (count <= 0)
				{
					this.Starved = true;
					return 0;
				}
				this.LastBuffer = this.codec.inBuffer;
				this.LastStart = this.codec.inOffset;
				Buffer.BlockCopy(this.codec.inBuffer, this.codec.inOffset, buffer, offset, count);
				this.codec.inOffset += count;
				this.codec.inAvailable -= count;
				return count;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}
}
