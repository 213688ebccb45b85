using System;
using System.IO;
using OpenJpeg;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// JPXDecode filter; the JPEG 2000 decoding itself is done by OpenJpeg of the
	/// PdfPig.Filters.Jpx.OpenJpeg package (the codec of the first commit belongs to another product
	/// and is kept out). The decoded samples are written interleaved, 8 bits each, and the image
	/// width and height are given back to the caller.
	/// </summary>
	internal class TextFileSet
	{
		internal void DecodeJpx(Stream source, Stream destination, ref int width, ref int height)
		{
			// A bare codestream starts with the SOC marker; anything else is read as a JP2 file.
			long start = source.Position;
			bool codestream = source.ReadByte() == 0xFF && source.ReadByte() == 0x4F;
			source.Position = start;

			CompressionInfo decoder = new CompressionInfo(true, codestream ? CodecFormat.Jpeg2K : CodecFormat.Jpeg2P);
			CIO cio = decoder.OpenCIO(source, true);
			JPXImage image;
			if (!decoder.SetupDecoder(cio, new DecompressionParameters()) || !decoder.ReadHeader(out image) || !decoder.Decode(image))
			{
				throw new InvalidDataException("JPEG 2000 (JPXDecode) data cannot be decoded.");
			}
			decoder.EndDecompress();

			width = image.Width;
			height = image.Height;
			int count = image.NumberOfComponents;
			byte[] row = new byte[width * count];
			for (int y = 0; y < height; y++)
			{
				for (int c = 0; c < count; c++)
				{
					int[] data = image.Components[c].Data;
					int max = (1 << image.Components[c].Prec) - 1;
					for (int x = 0; x < width; x++)
					{
						row[x * count + c] = (byte)(data[y * width + x] * 255 / max);
					}
				}
				destination.Write(row, 0, row.Length);
			}
		}
	}
}
