using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// JBIG2Decode filter (ITU-T T.88, embedded stream organisation). QueueResolver.cs holds the
	/// first commit's version, whose JBIG2 decoder (PageOptions and the classes it calls) is
	/// incomplete, so it stays out of the build and this copy is built. It decodes pages made of
	/// generic regions (arithmetic or MMR coded); pages that use symbol, text, halftone or
	/// refinement coding fail with NotSupportedException, which the filter pipeline turns into
	/// empty decoded data.
	/// </summary>
	internal class QueueResolver
	{
		private byte[] globals;

		private byte[] page;
		private int pageWidth;
		private int pageHeight;
		private int pageStride;
		private bool pageDefault;
		private bool pageStriped;

		internal QueueResolver(PdfCosDictionary decodeParms)
		{
			if (decodeParms != null)
			{
				PdfCosStream stream = decodeParms[PdfNames.JBIG2Globals] as PdfCosStream;
				if (stream != null)
				{
					this.globals = stream.DecodedStream.ToArray();
				}
			}
		}

		/// <summary>
		/// Decodes the first page of the data, one bit a pixel with 0 for black as PDF expects.
		/// </summary>
		internal void BatchBuildStream(Stream source, PdfBlockStream output)
		{
			byte[] input = new byte[source.Length - source.Position];
			int read = 0;
			while (read < input.Length)
			{
				int n = source.Read(input, read, input.Length - read);
				if (n <= 0)
					break;
				read += n;
			}

			if (this.globals != null)
				this.ReadSegments(this.globals);
			this.ReadSegments(input);
			if (this.page == null)
				throw new InvalidDataException("JBIG2 data has no page information.");

			// JBIG2 has 1 for black, PDF 0.
			for (int i = 0; i < this.page.Length; i++)
				this.page[i] ^= 0xFF;
			output.Write(this.page, 0, this.page.Length);
		}

		private void ReadSegments(byte[] data)
		{
			int position = 0;
			while (position + 11 <= data.Length)
			{
				int segmentNumber = ReadInt(data, position);
				int flags = data[position + 4];
				int type = flags & 0x3F;
				position += 5;

				int referred = data[position] >> 5;
				if (referred == 7)
				{
					referred = ReadInt(data, position) & 0x1FFFFFFF;
					position += 4 + ((referred + 8) / 8);
				}
				else
				{
					position++;
				}
				position += referred * (segmentNumber <= 256 ? 1 : (segmentNumber <= 65536 ? 2 : 4));
				position += (flags & 0x40) != 0 ? 4 : 1;
				if (position + 4 > data.Length)
					break;
				int length = ReadInt(data, position);
				position += 4;
				if (length < 0 || position + length > data.Length)
					length = data.Length - position;

				switch (type)
				{
					case 48:
						this.ReadPageInformation(data, position);
						break;
					case 36:
					case 38:
					case 39:
						this.ReadGenericRegion(data, position, position + length);
						break;
					case 50:
						if (this.pageStriped)
							this.GrowPage(ReadInt(data, position) + 1);
						break;
					case 49:
					case 51:
						return;
					case 0:
					case 16:
					case 53:
					case 62:
						// Dictionaries, tables and extensions serve only region kinds that are
						// not decoded here.
						break;
					default:
						throw new NotSupportedException("JBIG2 segments of type " + type + " cannot be decoded.");
				}
				position += length;
			}
		}

		private static int ReadInt(byte[] data, int position)
		{
			return (data[position] << 24) | (data[position + 1] << 16) | (data[position + 2] << 8) | data[position + 3];
		}

		private void ReadPageInformation(byte[] data, int position)
		{
			this.pageWidth = ReadInt(data, position);
			int height = ReadInt(data, position + 4);
			this.pageDefault = (data[position + 16] & 0x04) != 0;
			this.pageStriped = height == -1;
			this.pageStride = (this.pageWidth + 7) / 8;
			this.pageHeight = 0;
			this.page = new byte[0];
			this.GrowPage(this.pageStriped ? 0 : height);
		}

		private void GrowPage(int height)
		{
			if (height <= this.pageHeight)
				return;
			byte[] grown = new byte[this.pageStride * height];
			Buffer.BlockCopy(this.page, 0, grown, 0, this.page.Length);
			if (this.pageDefault)
			{
				for (int i = this.page.Length; i < grown.Length; i++)
					grown[i] = 0xFF;
			}
			this.page = grown;
			this.pageHeight = height;
		}

		private void ReadGenericRegion(byte[] data, int position, int end)
		{
			if (this.page == null)
				throw new InvalidDataException("JBIG2 region before the page information.");

			int width = ReadInt(data, position);
			int height = ReadInt(data, position + 4);
			int left = ReadInt(data, position + 8);
			int top = ReadInt(data, position + 12);
			int combination = data[position + 16] & 7;
			int regionFlags = data[position + 17];
			position += 18;

			bool mmr = (regionFlags & 1) != 0;
			int template = (regionFlags >> 1) & 3;
			bool typicalPrediction = (regionFlags & 8) != 0;
			int stride = (width + 7) / 8;
			byte[] region;

			if (mmr)
			{
				PdfCosDictionary parameters = new PdfCosDictionary();
				parameters["/K"] = new PdfCosNumber(-1);
				parameters["/Columns"] = new PdfCosNumber(width);
				parameters["/Rows"] = new PdfCosNumber(height);
				parameters["/BlackIs1"] = PdfCosBoolean.True;
				MemoryStream rows = new MemoryStream();
				new StreamSet(parameters).SortBuilder(new MemoryStream(data, position, end - position), rows);
				region = new byte[stride * height];
				Buffer.BlockCopy(rows.GetBuffer(), 0, region, 0, (int)Math.Min(region.Length, rows.Length));
			}
			else
			{
				int[] at = new int[template == 0 ? 8 : 2];
				for (int i = 0; i < at.Length; i++)
					at[i] = (sbyte)data[position + i];
				position += at.Length;
				region = DecodeGeneric(new ArithmeticDecoder(data, position, end), width, height, template, typicalPrediction, at);
			}

			if (this.pageStriped)
				this.GrowPage(top + height);
			this.Compose(region, width, height, stride, left, top, combination);
		}

		private void Compose(byte[] region, int width, int height, int stride, int left, int top, int combination)
		{
			for (int y = 0; y < height; y++)
			{
				int pageY = top + y;
				if (pageY < 0 || pageY >= this.pageHeight)
					continue;
				for (int x = 0; x < width; x++)
				{
					int pageX = left + x;
					if (pageX < 0 || pageX >= this.pageWidth)
						continue;
					int index = (pageY * this.pageStride) + (pageX >> 3);
					int mask = 0x80 >> (pageX & 7);
					bool source = (region[(y * stride) + (x >> 3)] & (0x80 >> (x & 7))) != 0;
					bool target = (this.page[index] & mask) != 0;
					switch (combination)
					{
						case 0:
							target |= source;
							break;
						case 1:
							target &= source;
							break;
						case 2:
							target ^= source;
							break;
						case 3:
							target = target == source;
							break;
						default:
							target = source;
							break;
					}
					if (target)
						this.page[index] |= (byte)mask;
					else
						this.page[index] &= (byte)~mask;
				}
			}
		}

		// Generic region decoding procedure with arithmetic coding (T.88 6.2.5.7).
		private static byte[] DecodeGeneric(ArithmeticDecoder decoder, int width, int height, int template, bool typicalPrediction, int[] at)
		{
			int stride = (width + 7) / 8;
			byte[] region = new byte[stride * height];
			int[] typicalContexts = { 0x9B25, 0x0795, 0x00E5, 0x0195 };
			bool ltp = false;

			for (int y = 0; y < height; y++)
			{
				if (typicalPrediction)
				{
					if (decoder.Decode(typicalContexts[template]) == 1)
						ltp = !ltp;
					if (ltp)
					{
						if (y > 0)
							Buffer.BlockCopy(region, (y - 1) * stride, region, y * stride, stride);
						continue;
					}
				}
				for (int x = 0; x < width; x++)
				{
					int context;
					switch (template)
					{
						case 0:
							context = Pixel(region, stride, width, x - 1, y) | (Pixel(region, stride, width, x - 2, y) << 1) |
								(Pixel(region, stride, width, x - 3, y) << 2) | (Pixel(region, stride, width, x - 4, y) << 3) |
								(Pixel(region, stride, width, x + at[0], y + at[1]) << 4) |
								(Pixel(region, stride, width, x + 2, y - 1) << 5) | (Pixel(region, stride, width, x + 1, y - 1) << 6) |
								(Pixel(region, stride, width, x, y - 1) << 7) | (Pixel(region, stride, width, x - 1, y - 1) << 8) |
								(Pixel(region, stride, width, x - 2, y - 1) << 9) |
								(Pixel(region, stride, width, x + at[2], y + at[3]) << 10) |
								(Pixel(region, stride, width, x + at[4], y + at[5]) << 11) |
								(Pixel(region, stride, width, x + 1, y - 2) << 12) | (Pixel(region, stride, width, x, y - 2) << 13) |
								(Pixel(region, stride, width, x - 1, y - 2) << 14) |
								(Pixel(region, stride, width, x + at[6], y + at[7]) << 15);
							break;
						case 1:
							context = Pixel(region, stride, width, x - 1, y) | (Pixel(region, stride, width, x - 2, y) << 1) |
								(Pixel(region, stride, width, x - 3, y) << 2) |
								(Pixel(region, stride, width, x + at[0], y + at[1]) << 3) |
								(Pixel(region, stride, width, x + 2, y - 1) << 4) | (Pixel(region, stride, width, x + 1, y - 1) << 5) |
								(Pixel(region, stride, width, x, y - 1) << 6) | (Pixel(region, stride, width, x - 1, y - 1) << 7) |
								(Pixel(region, stride, width, x - 2, y - 1) << 8) |
								(Pixel(region, stride, width, x + 2, y - 2) << 9) | (Pixel(region, stride, width, x + 1, y - 2) << 10) |
								(Pixel(region, stride, width, x, y - 2) << 11) | (Pixel(region, stride, width, x - 1, y - 2) << 12);
							break;
						case 2:
							context = Pixel(region, stride, width, x - 1, y) | (Pixel(region, stride, width, x - 2, y) << 1) |
								(Pixel(region, stride, width, x + at[0], y + at[1]) << 2) |
								(Pixel(region, stride, width, x + 1, y - 1) << 3) | (Pixel(region, stride, width, x, y - 1) << 4) |
								(Pixel(region, stride, width, x - 1, y - 1) << 5) | (Pixel(region, stride, width, x - 2, y - 1) << 6) |
								(Pixel(region, stride, width, x + 1, y - 2) << 7) | (Pixel(region, stride, width, x, y - 2) << 8) |
								(Pixel(region, stride, width, x - 1, y - 2) << 9);
							break;
						default:
							context = Pixel(region, stride, width, x - 1, y) | (Pixel(region, stride, width, x - 2, y) << 1) |
								(Pixel(region, stride, width, x - 3, y) << 2) | (Pixel(region, stride, width, x - 4, y) << 3) |
								(Pixel(region, stride, width, x + at[0], y + at[1]) << 4) |
								(Pixel(region, stride, width, x + 1, y - 1) << 5) | (Pixel(region, stride, width, x, y - 1) << 6) |
								(Pixel(region, stride, width, x - 1, y - 1) << 7) | (Pixel(region, stride, width, x - 2, y - 1) << 8) |
								(Pixel(region, stride, width, x - 3, y - 1) << 9);
							break;
					}
					if (decoder.Decode(context) == 1)
						region[(y * stride) + (x >> 3)] |= (byte)(0x80 >> (x & 7));
				}
			}
			return region;
		}

		private static int Pixel(byte[] region, int stride, int width, int x, int y)
		{
			if (x < 0 || x >= width || y < 0)
				return 0;
			return (region[(y * stride) + (x >> 3)] >> (7 - (x & 7))) & 1;
		}

		/// <summary>
		/// The MQ arithmetic decoder of T.88 Annex E.3, with one adaptive state per context.
		/// </summary>
		private class ArithmeticDecoder
		{
			// Qe, next index after an MPS, next index after an LPS, MPS switch (T.88 Table E.1).
			private static readonly int[] Qe = {
				0x5601, 0x3401, 0x1801, 0x0AC1, 0x0521, 0x0221, 0x5601, 0x5401, 0x4801, 0x3801, 0x3001, 0x2401,
				0x1C01, 0x1601, 0x5601, 0x5401, 0x5101, 0x4801, 0x3801, 0x3401, 0x3001, 0x2801, 0x2401, 0x2201,
				0x1C01, 0x1801, 0x1601, 0x1401, 0x1201, 0x1101, 0x0AC1, 0x09C1, 0x08A1, 0x0521, 0x0441, 0x02A1,
				0x0221, 0x0141, 0x0111, 0x0085, 0x0049, 0x0025, 0x0015, 0x0009, 0x0005, 0x0001, 0x5601 };
			private static readonly byte[] NextMps = {
				1, 2, 3, 4, 5, 38, 7, 8, 9, 10, 11, 12, 13, 29, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28,
				29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 45, 46 };
			private static readonly byte[] NextLps = {
				1, 6, 9, 12, 29, 33, 6, 14, 14, 14, 17, 18, 20, 21, 14, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 23, 24,
				25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 46 };
			private static readonly bool[] Switch = {
				true, false, false, false, false, false, true, false, false, false, false, false, false, false, true,
				false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
				false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
				false, false };

			private byte[] data;
			private int position;
			private int end;
			private uint c;
			private uint a;
			private int ct;
			private byte[] index = new byte[1 << 16];
			private byte[] mps = new byte[1 << 16];

			internal ArithmeticDecoder(byte[] data, int position, int end)
			{
				this.data = data;
				this.position = position;
				this.end = end;
				this.c = (uint)(this.Byte(position) ^ 0xFF) << 16;
				this.ByteIn();
				this.c <<= 7;
				this.ct -= 7;
				this.a = 0x8000;
			}

			// Past the end of the data the decoder reads 0xFF bytes.
			private int Byte(int at)
			{
				return at < this.end ? this.data[at] : 0xFF;
			}

			private void ByteIn()
			{
				if (this.Byte(this.position) == 0xFF)
				{
					if (this.Byte(this.position + 1) > 0x8F)
					{
						this.ct = 8;
					}
					else
					{
						this.position++;
						this.c += 0xFE00 - ((uint)this.Byte(this.position) << 9);
						this.ct = 7;
					}
				}
				else
				{
					this.position++;
					this.c += 0xFF00 - ((uint)this.Byte(this.position) << 8);
					this.ct = 8;
				}
			}

			internal int Decode(int context)
			{
				int i = this.index[context];
				int d = this.mps[context];
				uint qe = (uint)Qe[i];
				this.a -= qe;
				if ((this.c >> 16) < this.a)
				{
					if ((this.a & 0x8000) != 0)
						return d;
					// MPS exchange.
					if (this.a < qe)
					{
						d = 1 - d;
						this.Lps(context, i);
					}
					else
					{
						this.index[context] = NextMps[i];
					}
				}
				else
				{
					this.c -= this.a << 16;
					// LPS exchange.
					if (this.a < qe)
					{
						this.a = qe;
						this.index[context] = NextMps[i];
					}
					else
					{
						this.a = qe;
						d = 1 - d;
						this.Lps(context, i);
					}
				}
				do
				{
					if (this.ct == 0)
						this.ByteIn();
					this.a <<= 1;
					this.c <<= 1;
					this.ct--;
				}
				while ((this.a & 0x8000) == 0);
				return d;
			}

			private void Lps(int context, int i)
			{
				if (Switch[i])
					this.mps[context] = (byte)(1 - this.mps[context]);
				this.index[context] = NextLps[i];
			}
		}
	}
}
