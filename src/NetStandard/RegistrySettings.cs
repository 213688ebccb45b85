/*
 * Turns one LZW-compressed indexed image frame into a PDF image object. ReadImageDescriptor must
 * run first: it reads the size, interlace flag, code size and optional local color table, then
 * copies the compressed sub-blocks into imageData. CreateIndexedImage then calls DecodeImageData,
 * which unpacks those bytes into one palette index per pixel and reorders the rows if the image is
 * interlaced. The pixels are deflated and paired with an Indexed DeviceRGB color space built from
 * the color table, plus a color-key mask when a transparent index was given.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    //
    // Reads an LZW compressed indexed image (image descriptor, optional color table and data blocks)
    // and converts it into a PDF image.
    //
    internal class RegistrySettings
    {
        /// <summary>
        /// The colorTable passed in serves as the palette unless ReadImageDescriptor finds a local
        /// table, which replaces it.
        /// </summary>
        internal RegistrySettings(int backgroundColorIndex, int transparentColorIndex, byte[] colorTable)
        {
            this.backgroundColorIndex = backgroundColorIndex;
            this.transparentColorIndex = transparentColorIndex;
            this.colorTable = colorTable;
            imageData = new PdfBlockStream();
        }

        // data
        int left;
        int top;
        int width;
        int height;
        int backgroundColorIndex;
        byte[] colorTable;
        bool interlaced;
        int lzwMinimumCodeSize;
        int transparentColorIndex;
        PdfBlockStream imageData;

        // Image width in pixels.
        internal int FrameWidth
        {
            get
            {
                return width;
            }
        }

        // Image height in pixels.
        internal int FrameHeight
        {
            get
            {
                return height;
            }
        }

        // Read values from stream
        internal bool ReadImageDescriptor(Stream stream)
        {
            BitmapManager reader = new BitmapManager(stream);
            left = reader.ReadUInt16();
            top = reader.ReadUInt16();
            width = reader.ReadUInt16();
            height = reader.ReadUInt16();
            // Rejects frames whose pixel count does not fit in an int, because that product sizes
            // the decode buffer.
            if (width < 0 || height < 0 || (long)width * height > int.MaxValue)
                return false;
            byte flags = (byte)reader.ReadNextByte();
            bool hasColorTable = (flags & 0x80) == 0x80;
            // The low three flag bits give the table size as a power of two. For example, a value
            // of 7 gives 1 << 8 = 256 entries, read as 768 RGB bytes.
            int colorCount = (1 << ((flags & 0x07) + 1));

            if (hasColorTable)
                colorTable = new byte[3 * colorCount];

            interlaced = (flags & 0x40) == 0x40;
            if (hasColorTable)
            {
                int readBytes = stream.Read(colorTable, 0, colorTable.Length);
                // A short read means the stream ended inside the table, so the descriptor is
                // reported as invalid.
                if (readBytes != colorTable.Length)
                    return false;
            }
            lzwMinimumCodeSize = stream.ReadByte();
            if (lzwMinimumCodeSize == -1)
                return false;
            // The data follows as sub-blocks, each a length byte and then that many bytes, and a
            // length of 0 ends the chain. The length fits in one byte, so the 255-byte buffer is
            // always big enough. A -1 at end of stream also stops the loop.
            int count = stream.ReadByte();
            byte[] encodedDataBuffer = new byte[255];
            while (count > 0)
            {
                int bytesRead = stream.Read(encodedDataBuffer, 0, count);
                if (bytesRead == count)
                {
                    imageData.Write(encodedDataBuffer, 0, count);
                }
                else
                {
                    return false;
                }
                count = stream.ReadByte();
            }
            // Rewound so that DecodeImageData reads the compressed bytes from the start.
            imageData.Position = 0;
            return true;
        }

        /// <summary>
        /// Creates the PDF image object for the decoded indexed image.
        /// </summary>
        /// <returns>New instance of PdfCosStream class containing the Flate compressed image.</returns>
        internal PdfCosStream CreateIndexedImage(bool invertBitmap)
        {
            PdfCosStream cosStream = new PdfCosStream();
            cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
            cosStream[PdfNames.Subtype] = PdfNames.Image;
            cosStream[PdfNames.Width] = new PdfCosNumber(FrameWidth);
            cosStream[PdfNames.Height] = new PdfCosNumber(FrameHeight);
            // each pixel is an index into the color table
            cosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            cosStream.InternalStream = PluginHelper.DeflateData(DecodeImageData());
            // A value of -1 means no transparency. Otherwise the Mask array [i i] hides every
            // pixel whose index is exactly i.
            if (transparentColorIndex != -1)
            {
                PdfCosArray maskArray = new PdfCosArray();
                maskArray.Add(new PdfCosNumber(transparentColorIndex));
                maskArray.Add(new PdfCosNumber(transparentColorIndex));
                cosStream[PdfNames.Mask] = maskArray;
            }
            PdfCosStream tableStream = new PdfCosStream();
            tableStream[PdfNames.Filter] = PdfNames.FlateDecode;
            tableStream.InternalStream = PluginHelper.DeflateData(new MemoryStream(colorTable));
            PdfCosArray colorSpaceArray = new PdfCosArray();
            colorSpaceArray.Add(PdfNames.Indexed);
            colorSpaceArray.Add(PdfNames.DeviceRGB);
            // This is the highest valid palette index; for example, a 768-byte table gives 255.
            colorSpaceArray.Add(new PdfCosNumber(colorTable.Length / 3 - 1));
            colorSpaceArray.Add(tableStream);
            cosStream[PdfNames.ColorSpace] = colorSpaceArray;
            return cosStream;
        }

        // Decodes the LZW data into one byte per pixel, rows top to bottom.
        private PdfStream DecodeImageData()
        {
            PdfMemoryStream decodedStream = new PdfMemoryStream(width * height);
            int pixelCount = width * height;
            // Codes start one bit wider than the minimum size. For example, a minimum of 8 gives
            // clear code 256, end code 257, first free slot 258, and 9-bit codes with mask 511.
            int codeSize = lzwMinimumCodeSize + 1;
            int clearCode = 1 << lzwMinimumCodeSize;
            int endCode = clearCode + 1;
            int available = endCode + 1;
            int code = -1;
            int oldCode = -1;
            int codeMask = (1 << codeSize) - 1;
            int bitCount = 0;
            // prefix and suffix together form the string table. Entry n is the string of prefix[n]
            // followed by byte suffix[n], with room for 4096 entries.
            int[] prefix = new int[4096];
            int[] suffix = new int[4096];
            int[] pixelStack = new int[4097];
            int stackTop = 0;
            int pixelIndex = 0;
            int bitBuffer = 0;
            int first = 0;
            int inCode = -1;

            for (code = 0; code < clearCode; code++)
            {
                prefix[code] = 0;
                suffix[code] = (byte)code;
            }

            while (pixelIndex < pixelCount)
            {
                // Pixels are emitted from pixelStack one per loop turn, and a new code is read
                // only once the stack is empty.
                if (stackTop == 0)
                {
                    if (bitCount < codeSize)
                    {
                        // Each new byte goes above the bits already buffered, so codes are taken
                        // least significant bit first.
                        bitBuffer += imageData.ReadByte() << bitCount;
                        bitCount += 8;
                        continue;
                    }
                    code = bitBuffer & codeMask;
                    bitBuffer >>= codeSize;
                    bitCount -= codeSize;
                    // An end code, or a code beyond the next free slot, stops decoding early.
                    if (code > available || code == endCode)
                        break;
                    if (code == clearCode)
                    {
                        codeSize = lzwMinimumCodeSize + 1;
                        codeMask = (1 << codeSize) - 1;
                        available = clearCode + 2;
                        oldCode = -1;
                        continue;
                    }
                    // The first code after a clear stands for a single pixel and adds no table
                    // entry.
                    if (oldCode == -1)
                    {
                        pixelStack[stackTop++] = suffix[code];
                        oldCode = code;
                        first = code;
                        continue;
                    }
                    inCode = code;
                    // A code equal to the next free slot is not in the table yet. Its string is
                    // the previous string plus that string's first byte, so the byte is pushed and
                    // decoding continues from oldCode.
                    if (code == available)
                    {
                        pixelStack[stackTop++] = (byte)first;
                        code = oldCode;
                    }
                    // Walks the chain back toward a root code, pushing suffixes as it goes. The
                    // stack then holds the string in reverse, and the pops below emit it in the
                    // right order.
                    while (code > clearCode)
                    {
                        pixelStack[stackTop++] = suffix[code];
                        code = prefix[code];
                    }
                    first = suffix[code];
                    // Once the table has 4096 entries, no more can be added and decoding stops.
                    if (available >= 4096)
                        break;
                    pixelStack[stackTop++] = suffix[code];
                    prefix[available] = oldCode;
                    suffix[available] = first;
                    available++;
                    // The code width grows by one bit when the next free slot needs it; for
                    // example, at slot 512 it goes from 9 to 10 bits. It never passes 12 bits,
                    // because slots stop at 4096.
                    if (available == codeMask + 1 && available < 4096)
                    {
                        codeSize++;
                        codeMask = (1 << codeSize) - 1;
                    }
                    oldCode = inCode;
                }
                stackTop--;
                decodedStream.WriteByte((byte)pixelStack[stackTop]);
            }

            if (interlaced)
            {
                byte[] buffer = decodedStream.Buffer;
                byte[] deinterlaced = new byte[pixelCount];
                // start row and row step for each of the 4 passes
                int[] passes = new int[] { 0, 8, 4, 8, 2, 4, 1, 2 };
                int sourceRow = 0;
                for (int pass = 0; pass < 4; pass++)
                {
                    // The row count of each pass is a rounded-up division. For example, with
                    // height 10, the passes start at rows 0, 4, 2 and 1 with steps 8, 8, 4 and 2,
                    // giving 2, 1, 2 and 5 rows, 10 in all.
                    int rowsInPass = (height - passes[2 * pass] + passes[2 * pass + 1] - 1) / passes[2 * pass + 1];
                    for (int row = 0; row < rowsInPass; row++)
                    {
                        // Decoded rows arrive in pass order, and each is copied to its display
                        // row, start + step * row.
                        Buffer.BlockCopy(buffer, sourceRow * width, deinterlaced, (passes[2 * pass] + passes[2 * pass + 1] * row) * width, width);
                        sourceRow++;
                    }
                }
                Buffer.BlockCopy(deinterlaced, 0, buffer, 0, pixelCount);
            }
            // Rewound so that the deflate step reads from the start.
            decodedStream.Position = 0;
            return decodedStream;
        }
    }
}
