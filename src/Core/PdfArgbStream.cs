/*
 * Keeps decoded pixels as ARGB ints but lets stream code read and write them as packed RGB bytes,
 * three per pixel. Read and Write share one byte position, which picks both the pixel and the
 * colour channel, and Buffer hands out the same array that the stream changes.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Holds decoded pixels as one ARGB int a pixel; read and written as a stream it shows the
	/// pixels as 8-bit RGB bytes, three a pixel.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfArgbStream : PdfStream
	{
		private int[] pixels;
		private long position;

		public PdfArgbStream(int pixelCount)
		{
			pixels = new int[pixelCount];
		}

		/// <summary>
		/// Gets the pixels, 0xAARRGGBB each.
		/// </summary>
		public int[] Buffer
		{
			get { return pixels; }
		}

		public override long Length
		{
			get { return pixels.Length * 3L; }
		}

		public override long Position
		{
			get { return position; }
			// Seeking or setting the position past either end clamps it to 0 or Length instead of
			// throwing.
			set { position = Math.Max(0, Math.Min(value, Length)); }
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
			int n = (int)Math.Min(count, Length - position);
			for (int i = 0; i < n; i++, position++)
			{
				// Byte position p picks pixel p / 3 and channel p % 3, which shifts by 16 (red), 8
				// (green) or 0 (blue); position 4 of 0xFF112233 reads 0x22.
				buffer[offset + i] = (byte)(pixels[position / 3] >> (16 - 8 * (int)(position % 3)));
			}
			return Math.Max(n, 0);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// Bytes past Length are dropped; the array never grows.
			for (int i = 0; i < count && position < Length; i++, position++)
			{
				int shift = 16 - 8 * (int)(position % 3);
				int p = (int)(position / 3);
				// Only the addressed channel byte is replaced, and alpha is forced to 0xFF, so any
				// pixel written through the stream becomes opaque.
				pixels[p] = (int)((pixels[p] & ~(0xFF << shift)) | (0xFF << 24) | (buffer[offset + i] << shift));
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			Position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : Length + offset;
			return position;
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
		}
	}
}
