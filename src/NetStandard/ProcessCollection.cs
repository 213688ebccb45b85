/*
 * Reads a PNG stream into unfiltered pixel bytes and turns them into a PDF image stream.
 * ReadPngFile must run first. It checks the signature and walks the chunks until IEND, keeping the
 * header fields, palette, transparency data and the joined IDAT data. It then inflates and
 * unfilters that data back into m_ImageData by one of three paths, chosen by interlacing and bits
 * per pixel. BuildImageStream then reads m_ImageData from the start, sets the colour space from
 * the colour type, splits any alpha into a separate 8-bit soft mask, and deflates the pixels.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.NetStandard
{
    internal class ProcessCollection
    {
        private int m_Width;
        private int m_Height;
        private int m_BitsPerComponent;
        private int m_ColorType;
        /// <summary>
        /// Holds the joined compressed IDAT data while reading, then the unfiltered pixel rows;
        /// BuildImageStream may replace it with colour-only rows.
        /// </summary>
        private PdfBlockStream m_ImageData;
        /// <summary>
        /// Raw PLTE bytes, three per entry; null when the file has no palette.
        /// </summary>
        private PdfBlockStream m_Palette;
        /// <summary>
        /// Raw tRNS bytes: a colour key for grey and RGB, or one alpha byte per palette index.
        /// </summary>
        private PdfBlockStream m_TransparencyColor;

        internal ProcessCollection()
        {
            m_ImageData = new PdfBlockStream();
        }

        internal void ReadPngFile(Stream input)
        {
            byte[] buffer = new byte[1024];
            // Only the first eight bytes, the PNG signature, are read here; the buffer is reused
            // for chunk data below.
            int readedLength = input.Read(buffer, 0, 8);

            if ((buffer[0] != 137) || (buffer[1] != 80) || (buffer[2] != 78) || (buffer[3] != 71) || (buffer[4] != 13) || (buffer[5] != 10) ||
                (buffer[6] != 26) || (buffer[7] != 10))
            {
                throw new PngDecodeException("Invalid PNG image, unknown PNG signature.");
            }

            PdfCosDictionary decodeParameters = new PdfCosDictionary();
            // Predictor 15 tells the predictor step that the rows use PNG filters, with a filter
            // byte before each row.
            decodeParameters[PdfNames.Predictor] = new PdfCosNumber(15.0);
            PdfCosNumber colors = new PdfCosNumber(3.0);
            // colors is stored now and updated through its Value once IHDR gives the colour type;
            // it stays 3 if that type is not listed below.
            decodeParameters[PdfNames.Colors] = colors;

            PartitionDictionary reader = new PartitionDictionary(input);

            int bufferLength = 0;
            int interlaceMethod = 0;
            bool readChunks = true;
            while (readChunks)
            {
                int chunkLength = reader.ReadInt32();
                int chunkVariant = reader.ReadInt32();

                // A zero chunk type is taken as running out of data before IEND.
                if (chunkVariant == 0)
                {
                    throw new PngDecodeException("Invalid PNG image, missing IEND chunk.");
                }

                if (chunkLength < 0)
                {
                    throw new PngDecodeException("Invalid PNG image, invalid chunk length.");
                }

                // IEND.
                if (chunkVariant == GroupSet.ImageEndChunk)
                {
                    readChunks = false;
                    continue;
                }

                switch (chunkVariant)
                {
                    // IHDR.
                    case GroupSet.ImageHeaderChunk:
                        // IHDR fields come in order: width, height, bit depth, colour type,
                        // compression, filter, interlace. These thirteen bytes are the whole
                        // chunk, so the CRC skip below lands on the next chunk.
                        m_Width = reader.ReadInt32();
                        decodeParameters[PdfNames.Columns] = new PdfCosNumber(m_Width);

                        m_Height = reader.ReadInt32();
                        m_BitsPerComponent = reader.ReadNextByte();
                        decodeParameters[PdfNames.BitsPerComponent] = new PdfCosNumber(m_BitsPerComponent);

                        m_ColorType = reader.ReadNextByte();
                        // Samples per pixel: 1 for grey or a palette index, 3 for RGB, 2 for grey
                        // with alpha, 4 for RGBA.
                        switch (m_ColorType)
                        {
                            case 0:
                            case 3:
                                colors.Value = 1.0;
                                break;

                            case 2:
                                colors.Value = 3.0;
                                break;

                            case 4:
                                colors.Value = 2.0;
                                break;

                            case 6:
                                colors.Value = 4.0;
                                break;
                        }

                        int compressionMethod = reader.ReadNextByte();
                        int filterMethod = reader.ReadNextByte();
                        // Only the interlace method is kept; it picks the unfiltering path after
                        // the loop.
                        interlaceMethod = reader.ReadNextByte();

                        break;

                    // PLTE.
                    case GroupSet.PaletteChunk:
                        m_Palette = new PdfBlockStream();
                        ReadChunkData(input, buffer, chunkLength, m_Palette);
                        break;

                    // IDAT.
                    case GroupSet.ImageDataChunk:
                        var dataStream = new PdfBlockStream();
                        // Unlike ReadChunkData, every read here must fill the requested length or
                        // the image is rejected.
                        while (chunkLength > 0)
                        {
                            bufferLength = System.Math.Min(chunkLength, buffer.Length);
                            readedLength = input.Read(buffer, 0, bufferLength);
                            if (readedLength != bufferLength)
                            {
                                throw new PngDecodeException("Invalid PNG image, missing chunk data.");
                            }

                            dataStream.Write(buffer, 0, bufferLength);
                            chunkLength -= bufferLength;
                        }

                        // IDAT chunks are appended in file order, because the compressed data may
                        // be split across several of them.
                        dataStream.WriteTo(m_ImageData);
                        break;

                    // tRNS.
                    case GroupSet.TransparencyChunk:
                        m_TransparencyColor = new PdfBlockStream();
                        ReadChunkData(input, buffer, chunkLength, m_TransparencyColor);
                        break;

                    // Unsupported chunk, skip its data and CRC.
                    default:
                        // Skips the data and the four CRC bytes; continue then bypasses the shared
                        // CRC skip below.
                        input.Seek(chunkLength + 4, SeekOrigin.Current);
                        continue;
                }

                // Skips the CRC of every handled chunk without checking it.
                input.Seek(4, SeekOrigin.Current);
            }

            // Rewound so that inflating starts at the first IDAT byte, then cleared so the
            // unfiltered output can be written into the same stream.
            m_ImageData.Position = 0;
            var decodedDataStream = PluginHelper.InflateData(m_ImageData);
            m_ImageData.SetLength(0, false);
            // Interlaced images under 8 bits per pixel need bit-level placement; for example,
            // 4-bit grey gives 4 * 1 = 4 and goes to DeinterlaceBits.
            if (interlaceMethod != 0 && m_BitsPerComponent * (int) colors.Value < 8)
            {
                DeinterlaceBits(decodedDataStream);
            }
            else if (interlaceMethod != 0)
            {
                // Bytes per pixel, rounded up: 8-bit RGB gives (8*3 + 7)/8 = 3, and 16-bit RGBA
                // gives 8.
                int bytesPerRow = (m_BitsPerComponent * (int) colors.Value + 7)/8;
                PluginHelper.UnfilterInterlacedPasses(decodedDataStream, m_Width, m_Height, bytesPerRow, m_ImageData);
            }
            else
            {
                // Non-interlaced rows are unfiltered by the predictor step, using the columns,
                // colours and bit depth set in decodeParameters.
                PluginHelper.ApplyPredictor(decodedDataStream, decodeParameters, m_ImageData);
            }
        }

        internal PdfCosStream BuildImageStream()
        {
            var pdfStream = new PdfCosStream();
            pdfStream[PdfNames.Subtype] = PdfNames.Image;
            pdfStream[PdfNames.Width] = new PdfCosNumber(m_Width);
            pdfStream[PdfNames.Height] = new PdfCosNumber(m_Height);
            pdfStream[PdfNames.BitsPerComponent] = new PdfCosNumber(m_BitsPerComponent);

            PdfBlockStream decodedTransparencyData = null;

            // Rewind data stream.
            m_ImageData.Position = 0;

            // Each colour type sets the colour space; types 3, 4 and 6 may also produce 8-bit
            // alpha per pixel for a soft mask.
            switch (m_ColorType)
            {
                case 0:
                case 2:
                    pdfStream[PdfNames.ColorSpace] = m_ColorType == 0 ? PdfNames.DeviceGray : PdfNames.DeviceRGB;
                    // tRNS holds the one transparent colour, a 16-bit sample a component; it
                    // becomes a colour key mask.
                    if (m_TransparencyColor != null)
                    {
                        var key = m_TransparencyColor.ToArray();
                        var mask = new PdfCosArray();
                        // Each pair of bytes forms one big-endian sample, which becomes a [min
                        // max] range of equal values: tRNS 00 FF gives [255 255] for grey, and RGB
                        // gives six numbers.
                        for (int i = 0; i + 1 < key.Length; i += 2)
                        {
                            int sample = (key[i] << 8) | key[i + 1];
                            mask.Add(new PdfCosNumber(sample));
                            mask.Add(new PdfCosNumber(sample));
                        }
                        pdfStream[PdfNames.Mask] = mask;
                    }
                    break;

                case 3:
                    var paletteStream = new PdfCosStream();
                    paletteStream.InternalStream = PluginHelper.DeflateData(m_Palette);
                    paletteStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    var indexedColorSpace = new PdfCosArray();
                    indexedColorSpace.Add(PdfNames.Indexed);
                    indexedColorSpace.Add(PdfNames.DeviceRGB);
                    // The highest index; for example, a 48-byte palette gives 48/3 - 1 = 15.
                    indexedColorSpace.Add(new PdfCosNumber((double) (m_Palette.Length/3 - 1)));
                    indexedColorSpace.Add(paletteStream);
                    pdfStream[PdfNames.ColorSpace] = indexedColorSpace;

                    if (m_TransparencyColor != null)
                    {
                        decodedTransparencyData = new PdfBlockStream();
                        var transparencyColor = m_TransparencyColor.ToArray();

                        // Rows start on a byte boundary; each index takes m_BitsPerComponent bits,
                        // high bits first. Indexes past the tRNS entries are opaque.
                        int rowLength = (m_Width*m_BitsPerComponent + 7)/8;
                        byte[] row = new byte[rowLength];
                        for (int y = 0; y < m_Height; y++)
                        {
                            m_ImageData.Read(row, 0, rowLength);
                            for (int x = 0; x < m_Width; x++)
                            {
                                int bit = x*m_BitsPerComponent;
                                // Example with 2-bit indexes: x = 5 gives bit 10, byte 1, shift 8
                                // - 2 - 2 = 4 and mask 3.
                                int index = (row[bit >> 3] >> (8 - m_BitsPerComponent - (bit & 7))) & ((1 << m_BitsPerComponent) - 1);
                                // Indexes beyond the tRNS entries get 255, fully opaque.
                                decodedTransparencyData.WriteByte(index < transparencyColor.Length ? transparencyColor[index] : (byte) 255);
                            }
                        }

                        decodedTransparencyData.Position = 0;
                        // Rewound again because building the mask read the pixel rows to the end.
                        m_ImageData.Position = 0;
                    }
                    break;

                case 4:
                    decodedTransparencyData = new PdfBlockStream();
                    // Read returns colour-only rows and writes alpha into decodedTransparencyData,
                    // emptying it when every pixel is opaque.
                    m_ImageData = Read((Stream) m_ImageData, decodedTransparencyData);
                    pdfStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    break;

                case 6:
                    decodedTransparencyData = new PdfBlockStream();
                    m_ImageData = Read((Stream) m_ImageData, decodedTransparencyData);
                    pdfStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                    break;
            }

            pdfStream[PdfNames.Filter] = PdfNames.FlateDecode;
            // Compressed only after the colour-type step, because types 4 and 6 replace
            // m_ImageData.
            pdfStream.InternalStream = PluginHelper.DeflateData(m_ImageData);

            if (decodedTransparencyData != null)
            {
                // An empty mask, as Read leaves for fully opaque images, produces no SMask.
                if (decodedTransparencyData.Length > 0)
                {
                    var sMaskStream = new PdfCosStream();
                    sMaskStream[PdfNames.Width] = new PdfCosNumber(m_Width);
                    sMaskStream[PdfNames.Height] = new PdfCosNumber(m_Height);
                    // The mask is always 8 bits per pixel, whatever the image's own depth.
                    sMaskStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
                    sMaskStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    sMaskStream[PdfNames.Subtype] = PdfNames.Image;
                    sMaskStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    sMaskStream.InternalStream = PluginHelper.DeflateData(decodedTransparencyData);
                    pdfStream[PdfNames.SMask] = sMaskStream;
                }
            }

            return pdfStream;
        }

        /// <summary>
        /// Adam7 for pixels of 1, 2 or 4 bits: each pass is unfiltered a byte at a time and its
        /// pixels are put in place in rows that start on a byte boundary.
        /// </summary>
        private void DeinterlaceBits(Stream input)
        {
            int bits = m_BitsPerComponent;
            // Bytes per output row, rounded up: 10 pixels at 2 bits gives (20 + 7)/8 = 3.
            int rowLength = (m_Width*bits + 7)/8;
            // Starts all zero, so each pixel can be ORed into place.
            byte[] image = new byte[rowLength*m_Height];
            // Seven groups of four values: x start, y start, x step, y step.
            int[] passes = {0, 0, 8, 8, 4, 0, 8, 8, 0, 4, 4, 8, 2, 0, 4, 4, 0, 2, 2, 4, 1, 0, 2, 2, 0, 1, 1, 2};
            for (int pass = 0; pass < 28; pass += 4)
            {
                // Pixels in this pass, rounded up: with x start 4 and step 8, a 10-pixel width
                // gives (10 - 4 + 7)/8 = 1.
                int width = (m_Width - passes[pass] + passes[pass + 2] - 1)/passes[pass + 2];
                int height = (m_Height - passes[pass + 1] + passes[pass + 3] - 1)/passes[pass + 3];
                // A pass with no rows or no columns has no data in the stream and is skipped.
                if (width <= 0 || height <= 0)
                {
                    continue;
                }
                int passLength = (width*bits + 7)/8;
                // A fresh zero row per pass, so each pass's first row is unfiltered against zeros.
                byte[] previous = new byte[passLength];
                byte[] row = new byte[passLength];
                for (int y = 0; y < height; y++)
                {
                    int filter = input.ReadByte();
                    input.Read(row, 0, passLength);
                    for (int i = 0; i < passLength; i++)
                    {
                        // Under 8 bits per pixel the filters work on whole bytes, so the left
                        // neighbour is the previous byte.
                        int left = i > 0 ? row[i - 1] : 0;
                        int up = previous[i];
                        int upLeft = i > 0 ? previous[i - 1] : 0;
                        int paeth = left + up - upLeft;
                        // Paeth choice, with ties going to left, then up, then upper left.
                        int nearest = System.Math.Abs(paeth - left) <= System.Math.Abs(paeth - up) && System.Math.Abs(paeth - left) <= System.Math.Abs(paeth - upLeft) ? left : System.Math.Abs(paeth - up) <= System.Math.Abs(paeth - upLeft) ? up : upLeft;
                        // Filter 1 adds left, 2 adds up, 3 adds the floored average and 4 adds the
                        // Paeth choice; 0 or any other value adds nothing.
                        row[i] = (byte)(row[i] + (filter == 1 ? left : filter == 2 ? up : filter == 3 ? (left + up)/2 : filter == 4 ? nearest : 0));
                    }
                    int targetY = passes[pass + 1] + y*passes[pass + 3];
                    for (int x = 0; x < width; x++)
                    {
                        // Pixel x of the pass row, taken from the high bits first.
                        int value = (row[x*bits >> 3] >> (8 - bits - (x*bits & 7))) & ((1 << bits) - 1);
                        // Bit position in the full-size row: in the pass starting at x 4 with step
                        // 8, pixel x = 1 lands at column 12.
                        int target = (passes[pass] + x*passes[pass + 2])*bits;
                        image[targetY*rowLength + (target >> 3)] |= (byte)(value << (8 - bits - (target & 7)));
                    }
                    // The unfiltered row becomes the row above for the next line of this pass.
                    System.Array.Copy(row, previous, passLength);
                }
            }
            // ReadPngFile cleared m_ImageData before calling this, so it ends up holding only the
            // full image.
            m_ImageData.Write(image, 0, image.Length);
        }

        /// <summary>
        /// Copies exactly chunkLength bytes into output, accepting short reads and failing only
        /// when a read returns nothing.
        /// </summary>
        private static void ReadChunkData(Stream input, byte[] buffer, int chunkLength, PdfBlockStream output)
        {
            while (chunkLength > 0)
            {
                int bufferLength = System.Math.Min(chunkLength, buffer.Length);
                int readedLength = input.Read(buffer, 0, bufferLength);
                if (readedLength <= 0)
                {
                    throw new PngDecodeException("Invalid PNG image, missing chunk data.");
                }

                output.Write(buffer, 0, readedLength);
                chunkLength -= readedLength;
            }
        }

        /// <summary>
        /// Splits interleaved rows of colour plus alpha into colour-only rows, returned rewound,
        /// and writes one alpha byte per pixel to output.
        /// </summary>
        private PdfBlockStream Read(Stream input, Stream output)
        {
            var image = new PdfBlockStream();
            bool hasTransparency = false;

            // Colour samples per pixel: 1 for grey with alpha, 3 for RGBA.
            int bytesPerPixel = m_ColorType == 4 ? 1 : 3;
            // The bytes in one input row: 8-bit RGBA at width 10 gives 4*10*8/8 = 40, while the
            // colour-only row below is 30.
            int transparencyBytesPerPixel = (bytesPerPixel + 1)*m_Width*m_BitsPerComponent/8;
            int imageBytesPerPixel = bytesPerPixel*m_Width*m_BitsPerComponent/8;

            byte[] transparencyData = new byte[transparencyBytesPerPixel];
            byte[] imageData = new byte[imageBytesPerPixel];

            byte alpha = 255;
            while (input.Read(transparencyData, 0, transparencyData.Length) > 0)
            {
                for (int i = 0; i < m_Width; i++)
                {
                    // Copies the colour bytes of pixel i, skipping its alpha sample.
                    System.Array.Copy(transparencyData, i*(bytesPerPixel + 1)*m_BitsPerComponent/8, imageData,
                        i*bytesPerPixel*m_BitsPerComponent/8, bytesPerPixel*m_BitsPerComponent/8);
                }

                if (output != null)
                {
                    for (int i = 0; i < m_Width; i++)
                    {
                        if (m_BitsPerComponent == 8)
                        {
                            // At 8 bits, the alpha byte follows the colour bytes.
                            alpha = transparencyData[i*(bytesPerPixel + 1) + bytesPerPixel];
                        }

                        if (m_BitsPerComponent == 16)
                        {
                            // At 16 bits only the high byte of alpha is kept; for RGBA pixel 1
                            // that is index 1*4*2 + 3*2 = 14.
                            byte alphaMSB = transparencyData[i*(bytesPerPixel + 1)*16/8 + bytesPerPixel*16/8];
                            alpha = alphaMSB;
                        }

                        output.WriteByte(alpha);

                        if (alpha != 255)
                        {
                            // A single alpha under 255 is enough for the mask to be kept.
                            hasTransparency = true;
                        }
                    }
                }

                image.Write(imageData, 0, imageData.Length);
            }

            if (!hasTransparency)
            {
                // The image is fully opaque, so the mask is emptied and BuildImageStream adds no
                // SMask.
                output.SetLength(0);
            }

            // Rewound for the deflate step in BuildImageStream.
            image.Position = 0;

            return image;
        }
    }
}
