/*
 * Decodes a PNG file into raw samples and builds a PDF image stream from them. Load checks the
 * signature and walks the chunks, keeping the IHDR fields, the PLTE and tRNS bytes and the
 * concatenated IDAT data. It then inflates that data and removes the row filtering, through the
 * PNG predictor or, for interlaced images, a pass-by-pass routine, leaving unfiltered rows in
 * imageData. CreateImageStream, called after Load, picks the color space from the color type,
 * builds an indexed lookup for palette images and splits alpha into a separate soft mask for
 * gray-alpha and RGBA images.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.NetStandard
{
    internal class PngImageDecoder
    {
        int width;
        int height;
        int bitsPerComponent;
        int colorType;
        /// <summary>
        /// Raw palette bytes, three per entry, set only when a PLTE chunk is seen.
        /// </summary>
        PdfBlockStream palette;
        /// <summary>
        /// Raw tRNS bytes; null when the chunk is absent, which CreateImageStream uses to decide
        /// whether to build alpha for palette images.
        /// </summary>
        PdfBlockStream transparency;
        /// <summary>
        /// Holds the compressed IDAT data while chunks are read, then is cleared and refilled with
        /// the unfiltered samples.
        /// </summary>
        PdfBlockStream imageData;

        internal PngImageDecoder()
        {
            imageData = new PdfBlockStream();
        }

        internal void Load(Stream stream)
        {
            byte[] buffer = new byte[1024];

            #region Signature

            int read = 0;
            read = stream.Read(buffer, 0, 8);
            if (buffer[0] != 137)
            {
                if (buffer[1] != 0x50 &&
                    buffer[2] != 0x4e &&
                    buffer[3] != 0x51 &&
                    buffer[4] != 0x0d &&
                    buffer[5] != 0x0a &&
                    buffer[6] != 0x1a &&
                    buffer[7] != 0x0a)
                {
                    throw new PngDecodeException("Invalid PNG image, unknown PNG signature.");
                }
            }

            #endregion

            PdfCosDictionary dictionary = new PdfCosDictionary();
            // Predictor 15 selects PNG row filters, where each row's first byte names its filter.
            // Columns, Colors and BitsPerComponent tell the predictor the row width.
            dictionary[PdfNames.Predictor] = new PdfCosNumber(15);

            // The same colorsNumber instance stays in the dictionary from here on. IHDR sets its
            // Value later, and the interlaced path reads it to get the bytes per pixel.
            PdfCosNumber colorsNumber = new PdfCosNumber(3);
            dictionary[PdfNames.Colors] = colorsNumber;

            PartitionDictionary reader = new PartitionDictionary(stream);
            int chunkSize = buffer.Length;
            int interlaceMethod = 0;
            bool continueReading = true;

            while (continueReading)
            {
                // Each chunk is a 4-byte length, a 4-byte type, the data and a 4-byte CRC. Known
                // chunks read their data in the switch, and the CRC is then skipped by seeking 4
                // bytes.
                int length = reader.ReadInt32();
                int chunkType = reader.ReadInt32();

                // A type word of zero is taken to mean the chunk list ended without IEND.
                if (chunkType == 0)
                {
                    throw new PngDecodeException("Invalid PNG image, missing IEND chunk.");
                }

                if (chunkType == PngChunkTypes.ImageEnd)
                {
                    continueReading = false;

                }
                else if (chunkType == PngChunkTypes.ImageHeader || chunkType == PngChunkTypes.Palette || chunkType == PngChunkTypes.ImageData || chunkType == PngChunkTypes.Transparency)
                {
                    switch (chunkType)
                    {
                        case PngChunkTypes.ImageHeader:

                            #region IHDR - Image header

                            // IHDR fields come in the order width, height, bit depth, color type,
                            // compression, filter and interlace; all 13 bytes are read so the
                            // stream lands on the CRC.
                            width = reader.ReadInt32();
                            dictionary[PdfNames.Columns] = new PdfCosNumber(width);

                            height = reader.ReadInt32();

                            bitsPerComponent = reader.ReadNextByte();
                            dictionary[PdfNames.BitsPerComponent] = new PdfCosNumber(bitsPerComponent);

                            colorType = reader.ReadNextByte();
                            // Sets the samples per pixel for the predictor: gray and palette 1,
                            // gray with alpha 2, RGB 3, RGBA 4; any other value leaves the current
                            // setting, which is 3 at the start.
                            switch (colorType)
                            {
                                case 0:
                                case 3:
                                    {
                                        colorsNumber.Value = 1;
                                        break;
                                    }
                                case 2:
                                    {
                                        colorsNumber.Value = 3;
                                        break;
                                    }
                                case 4:
                                    {
                                        colorsNumber.Value = 2;
                                        break;
                                    }
                                case 6:
                                    {
                                        colorsNumber.Value = 4;
                                        break;
                                    }
                            }

                            int compressionMethod = reader.ReadNextByte();
                            int filterMethod = reader.ReadNextByte();
                            interlaceMethod = reader.ReadNextByte();

                            break;

                        #endregion

                        case PngChunkTypes.Palette:

                            #region PLTE - Palette

                            palette = new PdfBlockStream();

                            // PLTE and tRNS data must fit the 1024-byte buffer; each is read with
                            // a single Read call, and only as many bytes as that call returns are
                            // kept.
                            if (length < 0 || length > buffer.Length)
                            {
                                throw new PngDecodeException("Invalid PNG image, invalid PLTE chunk length.");
                            }

                            read = stream.Read(buffer, 0, length);
                            palette.Write(buffer, 0, read);

                            break;

                        #endregion

                        case PngChunkTypes.ImageData:

                            #region IDAT - Image data

                            PdfBlockStream idatStream = new PdfBlockStream();

                            // IDAT data is copied in pieces of at most 1024 bytes, and any short
                            // read throws; successive IDAT chunks append in order and form one
                            // zlib stream.
                            while (length > 0)
                            {
                                chunkSize = System.Math.Min(length, buffer.Length);
                                read = stream.Read(buffer, 0, chunkSize);
                                if (read != chunkSize)
                                {
                                    throw new PngDecodeException("Invalid PNG image, missing chunk data.");
                                }
                                idatStream.Write(buffer, 0, chunkSize);
                                length -= chunkSize;
                            }
                            idatStream.WriteTo(imageData);

                            break;

                        #endregion

                        case PngChunkTypes.Transparency:

                            #region tRNS - Transparency

                            transparency = new PdfBlockStream();

                            if (length < 0 || length > buffer.Length)
                            {
                                throw new PngDecodeException("Invalid PNG image, invalid tRNS chunk length.");
                            }

                            read = stream.Read(buffer, 0, length);
                            transparency.Write(buffer, 0, read);

                            break;

                        #endregion
                    }

                    //skip 4 bytes
                    long skipped = stream.Seek(4, SeekOrigin.Current);
                }
                else
                {
                    // Chunks not handled above are skipped together with their CRC.
                    long skipped = stream.Seek(length + 4, SeekOrigin.Current);
                }

            }
            imageData.Position = 0;

            // The inflated data still has a filter byte before each row; imageData is emptied so
            // it can receive the unfiltered output.
            PdfBlockStream uncompressedImageData = PluginHelper.InflateData(imageData);
            imageData.SetLength(0, false);

            if (interlaceMethod == 0)
            {
                PluginHelper.ApplyPredictor(uncompressedImageData, dictionary, imageData);
                return;
            }

            // Bytes per complete pixel, rounded up: 8-bit RGBA gives (32 + 7) / 8 = 4, and 1-bit
            // gray gives 1.
            int bytesArrowLength = (bitsPerComponent * (int)colorsNumber.Value + 7) / 8;

            PluginHelper.UnfilterInterlacedPasses(uncompressedImageData, width,
                height, bytesArrowLength, imageData);
        }

        /// <summary>
        /// Depends on Load having run. It rewinds imageData, and for alpha color types replaces it
        /// with color-only data.
        /// </summary>
        internal PdfCosStream CreateImageStream()
        {
            PdfCosStream imageStream = new PdfCosStream();

            imageStream[PdfNames.Subtype] = PdfNames.Image;
            imageStream[PdfNames.Width] = new PdfCosNumber(width);
            imageStream[PdfNames.Height] = new PdfCosNumber(height);
            imageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(bitsPerComponent);

            imageData.Position = 0;

            PdfBlockStream alphaChannelData = null;

            switch (colorType)
            {
                case 0:
                    {
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                        break;
                    }
                case 2:
                    {
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                        break;
                    }
                case 3:
                    {
                        #region Indexed image

                        PdfCosStream lookupTableStream = new PdfCosStream();
                        lookupTableStream.InternalStream = PluginHelper.DeflateData(palette);
                        lookupTableStream[PdfNames.Filter] = PdfNames.FlateDecode;

                        PdfCosArray indexedArray = new PdfCosArray();
                        indexedArray.Add(PdfNames.Indexed);
                        indexedArray.Add(PdfNames.DeviceRGB);
                        // The Indexed maximum is the entry count minus one, so a 48-byte palette
                        // gives 15.
                        indexedArray.Add(new PdfCosNumber((palette.Length / 3) - 1));
                        indexedArray.Add(lookupTableStream);

                        imageStream[PdfNames.ColorSpace] = indexedArray;

                        // Here tRNS gives one alpha byte per palette index; indices past the end
                        // of the table count as opaque (255).
                        if (transparency != null)
                        {
                            alphaChannelData = new PdfBlockStream();
                            byte[] lookupTable = transparency.ToArray();

                            switch (bitsPerComponent)
                            {
                                case 4:
                                    {
                                        #region 4 bits per component

                                        // At 4 bits per index each byte holds two pixels, high
                                        // nibble first. Rows start on a byte boundary, so for an
                                        // odd width the low nibble of each row's last byte is
                                        // skipped; width 5 reads 3 bytes per row.
                                        for (int y = 0; y < height; y++)
                                        for (int i = 0; i < width; i += 2)
                                        {
                                            int packedIndices = imageData.ReadByte();

                                            int index = (packedIndices & 0xf0) >> 4;
                                            if (index >= 0 && index < lookupTable.Length)
                                            {
                                                alphaChannelData.WriteByte(lookupTable[index]);
                                            }
                                            else
                                            {
                                                alphaChannelData.WriteByte(255);
                                            }

                                            if (i + 1 >= width)
                                            {
                                                continue;
                                            }

                                            index = packedIndices & 0xf;
                                            if (index >= 0 && index < lookupTable.Length)
                                            {
                                                alphaChannelData.WriteByte(lookupTable[index]);
                                            }
                                            else
                                            {
                                                alphaChannelData.WriteByte(255);
                                            }
                                        }

                                        break;

                                        #endregion
                                    }

                                // At 8 bits each byte is one index, read for width * height
                                // pixels. Other bit depths write no alpha bytes, so no soft mask
                                // is attached.
                                case 8:
                                    {
                                        #region 8 bits per component

                                        for (int i = 0; i < (width * height); i++)
                                        {
                                            int index = imageData.ReadByte();
                                            if (index >= 0 && index < lookupTable.Length)
                                            {
                                                alphaChannelData.WriteByte(lookupTable[index]);
                                            }
                                            else
                                            {
                                                alphaChannelData.WriteByte(255);
                                            }
                                        }

                                        break;

                                        #endregion
                                    }
                            }

                            // Both streams are rewound so the deflate steps below start from their
                            // beginning.
                            alphaChannelData.Position = 0;
                            imageData.Position = 0;
                        }

                        break;

                        #endregion
                    }

                case 4:
                    {
                        alphaChannelData = new PdfBlockStream();
                        // The returned stream holds only the gray or RGB samples; the alpha bytes
                        // go to alphaChannelData.
                        imageData = SplitAlphaChannel(imageData, alphaChannelData);
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                        break;
                    }
                case 6:
                    {
                        alphaChannelData = new PdfBlockStream();
                        imageData = SplitAlphaChannel(imageData, alphaChannelData);
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                        break;
                    }
            }

            imageStream[PdfNames.Filter] = PdfNames.FlateDecode;
            imageStream.InternalStream = PluginHelper.DeflateData(imageData);

            if (alphaChannelData != null)
            {
                // An alpha stream that is empty, either never filled or cleared because every
                // alpha was 255, adds no SMask.
                if (alphaChannelData.Length > 0)
                {
                    PdfCosStream smaskStream = new PdfCosStream();
                    // The soft mask matches the image size and always uses 8-bit gray samples, one
                    // per pixel.
                    smaskStream[PdfNames.Width] = new PdfCosNumber(width);
                    smaskStream[PdfNames.Height] = new PdfCosNumber(height);
                    smaskStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
                    smaskStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    smaskStream[PdfNames.Subtype] = PdfNames.Image;
                    smaskStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    smaskStream.InternalStream = PluginHelper.DeflateData(alphaChannelData);
                    imageStream[PdfNames.SMask] = smaskStream;
                }
            }

            return imageStream;
        }

        private PdfBlockStream SplitAlphaChannel(Stream source, Stream alphaChannel)
        {
            PdfBlockStream colorData = new PdfBlockStream();
            bool hasAlpha = false;

            int numComponents = (colorType == 4 ? 1 : 3);
            // Works one row at a time: 8-bit RGBA of width 10 reads 40 bytes and keeps 30 color
            // bytes. At this stage rows carry no filter byte.
            int sourceBytesLength = (numComponents + 1) * width * bitsPerComponent / 8;
            int destBytesLenght = numComponents * width * bitsPerComponent / 8;

            byte[] sourceBuffer = new byte[sourceBytesLength];
            byte[] destBuffer = new byte[destBytesLenght];
            byte alpha = 255;

            while (source.Read(sourceBuffer, 0, sourceBuffer.Length) > 0)
            {
                for (int i = 0; i < width; i++)
                {
                    // Copies each pixel's color components and leaves out the trailing alpha
                    // sample.
                    System.Array.Copy(sourceBuffer, i * (numComponents + 1) * bitsPerComponent / 8,
                        destBuffer, i * numComponents * bitsPerComponent / 8, numComponents * bitsPerComponent / 8);
                }

                if (alphaChannel != null)
                {
                    for (int i = 0; i < width; i++)
                    {
                        if (bitsPerComponent == 8)
                        {
                            // Alpha is the byte after the color samples; for pixel 2 of 8-bit RGBA
                            // it is at 2 * 4 + 3 = 11.
                            alpha = sourceBuffer[i * (numComponents + 1) + numComponents];
                        }

                        if (bitsPerComponent == 16)
                        {
                            byte higherBitAlpha = sourceBuffer[i * (numComponents + 1) * 16 / 8 + numComponents * 16 / 8];
                            byte lowerBitAlpha = sourceBuffer[i * (numComponents + 1) * 16 / 8 + (numComponents * 16 / 8) + 1];

                            // For 16-bit samples only the high byte of alpha is kept, so the soft
                            // mask stays 8-bit.
                            alpha = higherBitAlpha;
                        }

                        alphaChannel.WriteByte(alpha);

                        if (alpha != 255)
                        {
                            hasAlpha = true;
                        }
                    }
                }

                colorData.Write(destBuffer, 0, destBuffer.Length);
            }

            // When every alpha is 255 the alpha stream is truncated to zero length, so the caller
            // attaches no soft mask.
            if (!hasAlpha)
            {
                alphaChannel.SetLength(0);
            }

            colorData.Position = 0;

            return colorData;
        }
    }
}
