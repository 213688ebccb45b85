/*
 * Writes raw image samples from a PDF stream as a little-endian TIFF with one strip per frame.
 * EncodeFrame writes the optional file header, then an IFD of 12-byte tag entries, the next-IFD
 * offset, two resolution rationals, an optional 16-bit color map and finally the pixel data. The
 * strip byte count and next-IFD offset are first written from the input length. After compressing,
 * they are patched by seeking back, so the output stream must be seekable. Resolution, palette,
 * alpha and photometric settings must be set before encoding.
 */
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging.Tiff
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TiffEncoder : ImageEncoder
	{
		private int dpiX;

		private int dpiY;

		private byte[] palette;

		private bool includeAlphaChannel;

		private short photometricInterpretation;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DpiX
		{
			get
			{
				return dpiX;
			}
			set
			{
				dpiX = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DpiY
		{
			get
			{
				return dpiY;
			}
			set
			{
				dpiY = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Palette
		{
			get
			{
				return palette;
			}
			set
			{
				palette = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IncludeAlphaChannel
		{
			get
			{
				return includeAlphaChannel;
			}
			set
			{
				includeAlphaChannel = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public short PhotometricInterpretation
		{
			get
			{
				return photometricInterpretation;
			}
			set
			{
				photometricInterpretation = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TiffEncoder(int width, int height, PdfStream input)
			: base(width, height, input)
		{
			// Resolution defaults to 96 per inch, since tag 296 always declares inch units.
			dpiX = 96;
			dpiY = 96;
			photometricInterpretation = 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Encode(Stream outputStream)
		{
			// Frame flags 3 make this both the first frame (header written) and the last (next-IFD
			// offset 0), giving a single-image file with compression choice 1 (Deflate tag 32946).
			EncodeFrame(outputStream, 3, 1);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EncodeFrame(Stream outputStream, int frameType, int compression)
		{
			// Maps the caller's choice to a TIFF compression tag value: 0 gives 1 (none), 1 gives
			// 32946 (Deflate) and any other value gives 5.
			EditorDesigner compressionType = (EditorDesigner)((compression == 0) ? 1 : ((compression == 1) ? 32946 : 5));
			BinaryWriter binaryWriter = new BinaryWriter(outputStream);
			// Frame flag 2 writes the "II" byte-order mark, magic 42 and first IFD offset 8, so a
			// first frame's IFD starts at 8.
			if ((frameType & 2) == 2)
			{
				binaryWriter.Write((short)18761);
				binaryWriter.Write((short)42);
				binaryWriter.Write(8);
			}
			long ifdStart = outputStream.Position;
			// Fifteen tags are always written; the color map and ExtraSamples tags each add one.
			short entryCount = (short)((palette != null) ? 16 : 15);
			if (includeAlphaChannel)
			{
				entryCount++;
			}
			binaryWriter.Write(entryCount);
			WriteTag(binaryWriter, 256, 4, width);
			WriteTag(binaryWriter, 257, 4, height);
			WriteTag(binaryWriter, 258, 3, bitsPerComponent);
			switch (photometricInterpretation)
			{
			default:
				WriteTag(binaryWriter, 259, 3, (int)compressionType);
				break;
			case 0:
			case 1:
				// Bilevel gray images hold CCITT data and are tagged with compression 4, so the
				// data is written as it is, without the chosen compressionType.
				if (bitsPerComponent == 1)
				{
					WriteTag(binaryWriter, 259, 3, 4);
					compressionType = EditorDesigner.currentUrl;
				}
				else
				{
					WriteTag(binaryWriter, 259, 3, (int)compressionType);
				}
				break;
			}
			WriteTag(binaryWriter, 262, 3, photometricInterpretation);
			WriteTag(binaryWriter, 266, 3, 1);
			// Each palette byte becomes one 16-bit value, so an RGB palette of 3N bytes needs 6N
			// bytes.
			int paletteSize = (palette != null) ? (palette.Length * 2) : 0;
			// Skips the count, entries, next-IFD offset and two 8-byte rationals. For example, a
			// first frame with no palette and no alpha gives 8 + 2 + 15*12 + 4 + 16 = 210.
			long dataOffset = ifdStart + 2L + entryCount * 12L + 4L + 8L + 8L + paletteSize;
			WriteTag(binaryWriter, 273, 4, (int)dataOffset);
			int samplesPerPixel = 1;
			// Photometric 0, 1 and 3 use one sample, 2 uses three or four with alpha, and 5 uses
			// four; other values keep one.
			if (photometricInterpretation == 0 || photometricInterpretation == 1 || photometricInterpretation == 3)
			{
				samplesPerPixel = 1;
			}
			else if (photometricInterpretation == 2)
			{
				samplesPerPixel = 3;
				if (includeAlphaChannel)
				{
					samplesPerPixel++;
				}
			}
			else if (photometricInterpretation == 5)
			{
				samplesPerPixel = 4;
			}
			WriteTag(binaryWriter, 277, 3, samplesPerPixel);
			if (includeAlphaChannel)
			{
				WriteTag(binaryWriter, 338, 3, 1);
			}
			WriteTag(binaryWriter, 278, 4, height);
			binaryWriter.Flush();
			// Flushing first makes the base stream position point at this entry so it can be
			// rewritten later.
			long stripByteCountsPosition = binaryWriter.BaseStream.Position;
			WriteTag(binaryWriter, 279, 4, (int)input.Length);
			// The rationals sit just before the palette: in the 210 example, X at 194 and Y at
			// 202.
			WriteTag(binaryWriter, 282, 5, (int)dataOffset - paletteSize - 16);
			WriteTag(binaryWriter, 283, 5, (int)dataOffset - paletteSize - 8);
			WriteTag(binaryWriter, 292, 4, 0);
			WriteTag(binaryWriter, 293, 4, 0);
			WriteTag(binaryWriter, 296, 3, 2);
			if (palette != null)
			{
				WriteTag(binaryWriter, 320, 3, (int)(dataOffset - paletteSize), palette.Length);
			}
			binaryWriter.Flush();
			long nextIfdPosition = 0L;
			// Frame flag 1 marks the last frame. Otherwise the next IFD is expected right after
			// this frame's data.
			if ((frameType & 1) == 1)
			{
				binaryWriter.Write(0);
			}
			else
			{
				nextIfdPosition = binaryWriter.BaseStream.Position;
				binaryWriter.Write((int)dataOffset + (int)input.Length);
			}
			binaryWriter.Write(dpiX);
			binaryWriter.Write(1);
			binaryWriter.Write(dpiY);
			binaryWriter.Write(1);
			binaryWriter.Flush();
			if (palette != null)
			{
				byte[] colorMap = new byte[paletteSize];
				int colorCount = palette.Length / 3;
				// TIFF stores all reds, then all greens, then all blues. Each byte is copied into
				// both halves of its 16-bit value, so 0x80 becomes 0x8080.
				for (int i = 0; i < colorCount; i++)
				{
					colorMap[2 * i] = palette[3 * i];
					colorMap[2 * i + 1] = palette[3 * i];
					colorMap[2 * (i + colorCount)] = palette[3 * i + 1];
					colorMap[2 * (i + colorCount) + 1] = palette[3 * i + 1];
					colorMap[2 * (i + 2 * colorCount)] = palette[3 * i + 2];
					colorMap[2 * (i + 2 * colorCount) + 1] = palette[3 * i + 2];
				}
				outputStream.Write(colorMap, 0, paletteSize);
			}
			if (compressionType != EditorDesigner.currentUrl)
			{
				long dataEnd = outputStream.Position;
				long compressedLength = 0L;
				if (compressionType == EditorDesigner.currentColor)
				{
					compressedLength = PluginHelper.DeflateData(input, outputStream);
				}
				else
				{
					LineContext lineContext = new LineContext(new PdfCosDictionary());
					lineContext.ReduceAction(input, outputStream);
					compressedLength = outputStream.Position - dataEnd;
				}
				binaryWriter.Flush();
				dataEnd += compressedLength;
				// Rewrites the strip byte count, and the next-IFD offset if one was written, with
				// the compressed size. The stream then returns to the end of the data so a
				// following frame appends there.
				binaryWriter.Seek((int)stripByteCountsPosition, SeekOrigin.Begin);
				WriteTag(binaryWriter, 279, 4, (int)compressedLength);
				if (nextIfdPosition > 0)
				{
					binaryWriter.Seek((int)nextIfdPosition, SeekOrigin.Begin);
					binaryWriter.Write((int)dataOffset + (int)compressedLength);
				}
				outputStream.Seek((int)dataEnd, SeekOrigin.Begin);
			}
			else
			{
				input.WriteTo(outputStream);
			}
		}

		private void WriteTag(BinaryWriter writer, short tag, short fieldType, int value)
		{
			WriteTag(writer, tag, fieldType, value, 1);
		}

		/// <summary>
		/// Each entry is 12 bytes. A SHORT value written as a 4-byte little-endian int lands in the
		/// first two bytes, where readers expect it.
		/// </summary>
		private void WriteTag(BinaryWriter writer, short tag, short fieldType, int value, int count)
		{
			writer.Write(tag);
			writer.Write(fieldType);
			writer.Write(count);
			writer.Write(value);
		}
	}
}
