/*
 * Serves a PDF stream from one in-memory byte array whose size is set by the constructor or by
 * SetLength. Reads and writes share one cursor, and writes past the end are cut off instead of
 * growing the array. The array is held by reference, so the byte[] constructor, Buffer, ToArray
 * and Clone all share one instance and see each other's changes.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Core
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfMemoryStream : PdfStream
	{
		private byte[] data;
		private long position;

		public PdfMemoryStream(int size)
		{
			data = new byte[size];
			position = 0L;
		}

		public PdfMemoryStream(byte[] data)
		{
			this.data = data;
			position = 0L;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public byte[] Buffer
		{
			get { return data; }
		}

		public override long Length
		{
			get { return data.Length; }
		}

		public override long Position
		{
			get { return position; }
			// Values beyond the end are clamped to Length.
			set { position = value <= data.Length ? value : data.Length; }
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (data.Length == 0 || position == data.Length)
				return 0;
			// Copies only the bytes left before the end: with length 10, position 7 and count 5,
			// it reads 3.
			int countToRead = (int)Math.Min(data.Length - position, count);
			System.Buffer.BlockCopy(data, (int)position, buffer, offset, countToRead);
			position += countToRead;
			return countToRead;
		}

		public override int ReadByte()
		{
			if (position == data.Length)
				return -1;
			return data[position++];
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// Writes never grow the buffer: with length 10, position 8 and count 5, only 2 bytes
			// are copied and the rest is dropped without error.
			int countToWrite = (int)Math.Min(data.Length - position, count);
			if (countToWrite <= 0)
				return;
			System.Buffer.BlockCopy(buffer, offset, data, (int)position, countToWrite);
			position += countToWrite;
		}

		public override void WriteByte(byte value)
		{
			if (position < data.Length)
				data[position++] = value;
		}

		public override void SetLength(long value)
		{
			if (value != data.Length)
			{
				// Keeps the common prefix. Shrinking drops trailing bytes and growing zero-fills,
				// while the position is left as it was.
				var bufferNew = new byte[value];
				int offset = Math.Min(data.Length, bufferNew.Length);
				System.Buffer.BlockCopy(data, 0, bufferNew, 0, offset);
				data = bufferNew;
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
					position = offset;
					break;
				case SeekOrigin.Current:
					position += offset;
					break;
				case SeekOrigin.End:
					// Here offset counts back from the end, so Seek(3, End) on 10 bytes gives 7.
					position = data.Length - offset;
					break;
			}
			if (position < 0L)
				position = 0L;
			if (position > data.Length)
				position = data.Length;
			return position;
		}

		public override int Peek()
		{
			if (position == data.Length)
				return -1;
			return data[position];
		}

		public override void WriteTo(Stream stream)
		{
			stream.Write(data, 0, data.Length);
		}

		public override PdfStream Clone()
		{
			return new PdfMemoryStream(data) { position = 0L };
		}

		public override byte[] ToArray()
		{
			return data;
		}
	}
}
