/*
 * Exposes a window of a base stream as its own PDF stream, starting where the base stream stood at
 * construction and spanning the given length. Setting Position or calling Seek moves the base
 * stream to startOffset plus the local position. Reads advance only the local position without
 * seeking, so they assume nothing else moved the base stream in between. Writes pass straight
 * through and change neither the local position nor the length.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class PdfSubStream : Core.PdfStream
	{
		Stream baseStream;
		long position;
		long startOffset;
		long length;

		internal PdfSubStream(Stream stream, long length)
		{
			baseStream = stream;
			this.length = length;
			position = 0;
			startOffset = stream.Position;
		}

		public override long Length
		{
			get { return length; }
		}

		public override long Position
		{
			get { return position; }
			set
			{
				if (value != Position)
				{
					// Only positions up to and including length are accepted; anything else is ignored
					// without moving the base stream.
					if (value <= length)
					{
						position = value;
						baseStream.Seek(startOffset + position, SeekOrigin.Begin);
					}
				}
			}
		}

		public override bool CanRead
		{
			get { return baseStream.CanRead; }
		}

		public override bool CanWrite
		{
			get { return baseStream.CanWrite; }
		}

		public override bool CanSeek
		{
			get { return baseStream.CanSeek; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Caps the request at the bytes left in the window: with length 100, position 95 and
			// count 10, at most 5 are read.
			if ((position + count) > length)
				count = (int)(length - position);
			int bytesRead = baseStream.Read(buffer, offset, count);
			position += bytesRead;
			return bytesRead;
		}

		public override int ReadByte()
		{
			if (position < length)
			{
				position++;
				return baseStream.ReadByte();
			}
			return -1;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			baseStream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value)
		{
			baseStream.WriteByte(value);
		}

		public override void SetLength(long value)
		{
			length = value;
		}

		public override void Flush()
		{
			baseStream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					Position = offset;
					break;
				case SeekOrigin.Current:
					Position += offset;
					break;
				case SeekOrigin.End:
					// End adds offset to length, so Seek(-10, End) on a 100-byte window lands at
					// 90.
					Position = length + offset;
					break;
			}
			return Position;
		}
	}
}
