using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Growable in-memory stream that keeps its data in a list of fixed-size blocks, so it grows
	/// without copying what it already holds.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfBlockStream : PdfStream
	{
		private const int BlockSize = 16384;

		private List<byte[]> blocks;
		private long length;
		private long position;

		/// <summary>
		/// Creates an empty stream.
		/// </summary>
		public PdfBlockStream()
		{
			this.blocks = new List<byte[]>();
		}

		/// <summary>
		/// Creates a stream holding a copy of the specified stream, from its current position to its
		/// end; the new stream is positioned at its start.
		/// </summary>
		public PdfBlockStream(Stream stream) : this()
		{
			stream.CopyTo(this);
			this.position = 0;
		}

		private PdfBlockStream(List<byte[]> blocks, long length)
		{
			this.blocks = blocks;
			this.length = length;
		}

		/// <summary>
		/// The data blocks; bytes past Length in the last block are not part of the data.
		/// </summary>
		internal List<byte[]> DataBlocks
		{
			get { return this.blocks; }
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override long Length
		{
			get { return this.length; }
		}

		public override long Position
		{
			get { return this.position; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				this.position = value;
			}
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					this.Position = offset;
					break;
				case SeekOrigin.Current:
					this.Position = this.position + offset;
					break;
				case SeekOrigin.End:
					this.Position = this.length + offset;
					break;
			}
			return this.position;
		}

		public override void SetLength(long value)
		{
			this.SetLength(value, true);
		}

		/// <summary>
		/// Sets the length; with releaseBlocks false the blocks past the new length are kept for
		/// reuse. A position past the new length is moved to it.
		/// </summary>
		internal void SetLength(long value, bool releaseBlocks)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException("value");

			if (value > this.length)
			{
				this.Grow(value);
			}
			else
			{
				this.length = value;
				if (releaseBlocks)
				{
					int count = (int)((value + BlockSize - 1) / BlockSize);
					this.blocks.RemoveRange(count, this.blocks.Count - count);
				}
			}

			if (this.position > value)
				this.position = value;
		}

		// Makes room up to newLength and zeroes the bytes between the old and the new length, which
		// kept blocks may still hold.
		private void Grow(long newLength)
		{
			while ((long)this.blocks.Count * BlockSize < newLength)
				this.blocks.Add(new byte[BlockSize]);

			long start = this.length;
			while (start < newLength)
			{
				int offset = (int)(start % BlockSize);
				int count = (int)Math.Min(BlockSize - offset, newLength - start);
				Array.Clear(this.blocks[(int)(start / BlockSize)], offset, count);
				start += count;
			}
			this.length = newLength;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (count > 0 && this.position < this.length)
			{
				int blockOffset = (int)(this.position % BlockSize);
				int n = (int)Math.Min(Math.Min(BlockSize - blockOffset, count), this.length - this.position);
				Buffer.BlockCopy(this.blocks[(int)(this.position / BlockSize)], blockOffset, buffer, offset, n);
				this.position += n;
				offset += n;
				count -= n;
				total += n;
			}
			return total;
		}

		public override int ReadByte()
		{
			if (this.position >= this.length)
				return -1;
			byte value = this.blocks[(int)(this.position / BlockSize)][this.position % BlockSize];
			this.position++;
			return value;
		}

		public override int Peek()
		{
			if (this.position >= this.length)
				return -1;
			return this.blocks[(int)(this.position / BlockSize)][this.position % BlockSize];
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (this.position + count > this.length)
			{
				if (this.position > this.length)
					this.Grow(this.position);
				while ((long)this.blocks.Count * BlockSize < this.position + count)
					this.blocks.Add(new byte[BlockSize]);
				this.length = this.position + count;
			}

			while (count > 0)
			{
				int blockOffset = (int)(this.position % BlockSize);
				int n = Math.Min(BlockSize - blockOffset, count);
				Buffer.BlockCopy(buffer, offset, this.blocks[(int)(this.position / BlockSize)], blockOffset, n);
				this.position += n;
				offset += n;
				count -= n;
			}
		}

		public override void WriteByte(byte value)
		{
			if (this.position >= this.length)
			{
				if (this.position > this.length)
					this.Grow(this.position);
				if ((long)this.blocks.Count * BlockSize <= this.position)
					this.blocks.Add(new byte[BlockSize]);
				this.length = this.position + 1;
			}
			this.blocks[(int)(this.position / BlockSize)][this.position % BlockSize] = value;
			this.position++;
		}

		public override void WriteTo(Stream stream)
		{
			long remaining = this.length;
			for (int i = 0; remaining > 0; i++)
			{
				int n = (int)Math.Min(BlockSize, remaining);
				stream.Write(this.blocks[i], 0, n);
				remaining -= n;
			}
		}

		public override byte[] ToArray()
		{
			byte[] result = new byte[this.length];
			this.CopyToBuffer(result);
			return result;
		}

		/// <summary>
		/// Copies the whole content into the start of the specified buffer, which must be at least
		/// Length bytes long.
		/// </summary>
		internal void CopyToBuffer(byte[] buffer)
		{
			long remaining = this.length;
			for (int i = 0; remaining > 0; i++)
			{
				int n = (int)Math.Min(BlockSize, remaining);
				Buffer.BlockCopy(this.blocks[i], 0, buffer, i * BlockSize, n);
				remaining -= n;
			}
		}

		/// <summary>
		/// Returns a stream over the same blocks, positioned at its start; writes through either
		/// stream show in both.
		/// </summary>
		public override PdfStream Clone()
		{
			return new PdfBlockStream(this.blocks, this.length);
		}
	}
}
