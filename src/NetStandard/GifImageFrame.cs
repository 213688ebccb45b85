/*
 * Reads one GIF image frame and turns it into a PDF image stream. Read must run first: it parses
 * the image descriptor, an optional color table, the LZW minimum code size and the data sub-blocks
 * into compressedData. CreateImageStream then calls DecodeImageData, which LZW-decodes one byte
 * per pixel and puts interlaced rows back in order. The indices are wrapped in an Indexed RGB
 * image, with a color-key mask when a transparent index is set.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class GifImageFrame
    {
        int left;
        int top;
        int width;
        int height;
        int frameIndex;
        byte[] colorTable;
        bool interlaced;
        int lzwMinimumCodeSize;
        int transparentColorIndex;
        /// <summary>
        /// Concatenated LZW data from all sub-blocks, without their size bytes; Read rewinds it to
        /// 0 when it finishes.
        /// </summary>
        private PdfBlockStream compressedData;

        internal GifImageFrame(int frameIndex, int transparentColorIndex, byte[] colorTable)
        {
            this.frameIndex = frameIndex;
            this.transparentColorIndex = transparentColorIndex;
            this.colorTable = colorTable;
            compressedData = new PdfBlockStream();
        }

        internal int Width
        {
            get { return width; }
        }

        internal int Height
        {
            get { return height; }
        }

        internal bool Read(Stream stream)
        {
            #region Image Descriptor

            BitmapManager reader = new BitmapManager(stream);
            left = reader.ReadUInt16();
            top = reader.ReadUInt16();

            width = reader.ReadUInt16();
            height = reader.ReadUInt16();

            // Rejects frames whose pixel count does not fit an int, since DecodeImageData
            // allocates and decodes width * height bytes.
            if (width < 0 || height < 0 || (long)width * height > int.MaxValue)
            {
                return false;
            }

            byte packedFields = (byte)reader.ReadNextByte();

            bool hasGlobalColorTable = (packedFields & 0x80) == 0x80;
            // The low three bits n give 2^(n+1) entries of 3 bytes each, so n = 7 gives 256
            // entries and 768 bytes; when bit 0x80 is set, this table replaces the one passed to
            // the constructor.
            int globalTableSize = 1 << ((packedFields & 0x7) + 1);

            #endregion

            if (hasGlobalColorTable)
            {
                colorTable = new byte[3 * globalTableSize];
            }

            interlaced = (packedFields & 0x40) == 0x40;

            if (hasGlobalColorTable)
            {
                if (stream.Read(colorTable, 0, colorTable.Length) != colorTable.Length)
                {
                    return false;
                }
            }

            lzwMinimumCodeSize = stream.ReadByte(); // lzw min code size

            if (lzwMinimumCodeSize == -1)
            {
                return false;
            }

            // Data follows as sub-blocks, each led by a size byte of at most 255. A zero size or
            // the end of the stream (-1) stops the loop, and a short read makes Read return false.
            int blockSize = stream.ReadByte();
            byte[] buffer = new byte[255];

            while (blockSize > 0)
            {
                if (stream.Read(buffer, 0, blockSize) == blockSize)
                {
                    compressedData.Write(buffer, 0, blockSize);
                }
                else
                {
                    return false;
                }

                blockSize = stream.ReadByte();
            }

            compressedData.Position = 0;

            return true;
        }

        internal PdfCosStream CreateImageStream(bool option)
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            stream[PdfNames.Subtype] = PdfNames.Image;
            stream[PdfNames.Width] = new PdfCosNumber(Width);
            stream[PdfNames.Height] = new PdfCosNumber(Height);
            stream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            // The Filter entry declares FlateDecode for the pixel indices passed through
            // DeflateData, each stored as one 8-bit sample.
            stream.InternalStream = PluginHelper.DeflateData(DecodeImageData());

            // A transparentColorIndex of -1 means no transparency; otherwise the range [index
            // index] masks every pixel that has exactly that index.
            if (transparentColorIndex != -1)
            {
                PdfCosArray maskArray = new PdfCosArray();
                maskArray.Add(new PdfCosNumber(transparentColorIndex));
                maskArray.Add(new PdfCosNumber(transparentColorIndex));

                stream[PdfNames.Mask] = maskArray;
            }

            PdfCosStream colorSpaceStream = new PdfCosStream();
            colorSpaceStream[PdfNames.Filter] = PdfNames.FlateDecode;
            colorSpaceStream.InternalStream = PluginHelper.DeflateData(new MemoryStream(colorTable));

            PdfCosArray indexedArray = new PdfCosArray();
            indexedArray.Add(PdfNames.Indexed);
            indexedArray.Add(PdfNames.DeviceRGB);
            // The Indexed maximum is the entry count minus one, so a 768-byte table gives 255.
            indexedArray.Add(new PdfCosNumber((colorTable.Length / 3) - 1));
            indexedArray.Add(colorSpaceStream);

            stream[PdfNames.ColorSpace] = indexedArray;

            return stream;
        }

        private PdfStream DecodeImageData()
        {
            #region LZW Decoding of compressed data

            PdfMemoryStream imageStream = new PdfMemoryStream(width * height);
            int length = width * height;
            // Codes start at the minimum size + 1 bits, and top_slot masks them. A minimum of 8
            // gives 9-bit codes, clear code 256, end code 257 and a first free table slot of 258.
            int bits = lzwMinimumCodeSize + 1;
            int clear = 1 << lzwMinimumCodeSize, i;

            int top_slot = (1 << bits) - 1;

            int[] prefix = new int[4096];
            int[] suffix = new int[4096];
            int[] pixelStack = new int[4097];

            i = 0;

            while (i < clear)
            {
                prefix[i] = 0;
                suffix[i] = (byte)i;
                i++;
            }

            int code;
            int count = 0, code_mask;
            int end_of_information_code = clear + 1;
            int available = clear + 2;
            int old_code = -1;

            int code_count;
            int first_char = 0;
            int datum = 0;
            int bits2 = 0;

            code_count = 0;

            // Codes are taken least significant bit first from datum. Each decoded string is
            // pushed in reverse onto pixelStack and popped one pixel per pass, so decoding stops
            // after width * height pixels even if more codes remain.
            while (code_count < length)
            {
                if (count == 0)
                {
                    if (bits2 < bits)
                    {
                        datum += (int)compressedData.ReadByte() << bits2;
                        bits2 += 8;
                        continue;
                    }

                    code = datum & top_slot;
                    datum >>= bits;
                    bits2 -= bits;

                    // A code beyond the next free slot, or the end code, ends decoding, and no
                    // further pixels are written.
                    if ((code > available) || (code == end_of_information_code))
                    {
                        break;
                    }

                    // A clear code resets the code width and empties the dynamic part of the
                    // table.
                    if (code == clear)
                    {
                        bits = lzwMinimumCodeSize + 1;
                        top_slot = (1 << bits) - 1;
                        available = clear + 2;
                        old_code = -1;
                        continue;
                    }

                    // The first code after a clear is a single literal: it is output directly and
                    // becomes the prefix of the next table entry.
                    if (old_code == -1)
                    {
                        pixelStack[count++] = suffix[code];
                        old_code = code;
                        first_char = code;
                        continue;
                    }

                    code_mask = code;

                    // A code equal to the next free slot is not in the table yet; its string is
                    // the previous code's string plus that string's first character.
                    if (code == available)
                    {
                        pixelStack[count++] = (byte)first_char;
                        code = old_code;
                    }

                    while (code > clear)
                    {
                        pixelStack[count++] = suffix[code];
                        code = prefix[code];
                    }

                    first_char = suffix[code];

                    // The table holds 4096 entries, so decoding ends once it is full.
                    if (available >= 4096)
                    {
                        break;
                    }

                    pixelStack[count++] = suffix[code];
                    prefix[available] = old_code;
                    suffix[available] = (byte)first_char;
                    available++;

                    // The code width grows by one bit when the next free slot reaches a power of
                    // two, for example from 9 to 10 bits at slot 512, up to 12 bits.
                    if (((available & top_slot) == 0) && (available < 4096))
                    {
                        bits++;
                        top_slot = (1 << bits) - 1;
                    }

                    old_code = code_mask;
                }

                count--;
                imageStream.WriteByte((byte)pixelStack[count]);
                code_count++;
            }

            #endregion

            if (interlaced)
            {
                byte[] bufferWithInterlacedData = imageStream.Buffer;
                byte[] sortedBuffer = new byte[length];

                // Pairs of start row and step for the four passes: (0, 8), (4, 8), (2, 4) and (1,
                // 2).
                int[] offsetRowTable = { 0, 8, 4, 8, 2, 4, 1, 2 };
                int numberOfRows;

                int rowIndex = 0;
                for (int pass = 0; pass < 4; pass++)
                {
                    // Rows in this pass are ceil((height - start) / step). For height 10 the
                    // passes hold 2, 1, 2 and 5 rows, and the decoded rows are copied to rows 0,
                    // 8, 4, 2, 6, 1, 3, 5, 7 and 9 in that order.
                    numberOfRows = (height - offsetRowTable[2 * pass] + offsetRowTable[2 * pass + 1] - 1) / offsetRowTable[2 * pass + 1];
                    for (i = 0; i < numberOfRows; i++)
                    {
                        System.Buffer.BlockCopy(bufferWithInterlacedData, rowIndex * width, sortedBuffer,
                            (offsetRowTable[2 * pass] + offsetRowTable[2 * pass + 1] * i) * width, width);
                        rowIndex++;
                    }
                }

                System.Buffer.BlockCopy(sortedBuffer, 0, bufferWithInterlacedData, 0, length);
            }

            imageStream.Position = 0;

            return imageStream;
        }
    }
}
