/*
 * Decodes PDF stream data by running it through the filters named in a /Filter array, in order,
 * with each stage reading the previous stage's output. BatchBuildAddin drives the chain, swapping
 * two PdfBlockStream buffers between stages and calling the static decoders here (hex, base-85,
 * run-length, Flate plus predictors) or separate decoder classes for fax, JBIG2, DCT, JPX and LZW.
 * The filter methods the chain calls rewind their output to 0 so the next stage reads it from the
 * start. ResolveProcess and PaethPredictor separately rebuild an interlaced PNG-style image pass
 * by pass.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class PartitionContext
    {
        #region Static vars and methods

        /// <summary>
        /// Convenience overload that decodes images, uses full Flate decoding and discards the
        /// length and width a JPX stage can report. The result is null when the chain ends on a
        /// stream that is not a PdfBlockStream.
        /// </summary>
        internal static PdfBlockStream BatchBuildAddin(Stream input, PdfCosArray filters, PdfCosArray decodeParams)
        {
            PdfBlockStream outputStream = new PdfBlockStream();
            int length = 0;
            int width = 0;
            BatchBuildAddin(input, filters, decodeParams, true, false, ref outputStream, ref length, ref width);
            return outputStream;
        }

        /// <summary>
        /// decodeImages false lets DCT and JPX data pass through undecoded; partialFlate selects
        /// InflatePartial for Flate and is also handed to the DCT decoder as SplitControl. With
        /// null or empty filters nothing is decoded and the input's position is left as it was.
        /// </summary>
        internal static void BatchBuildAddin(Stream input, PdfCosArray filters, PdfCosArray decodeParams, bool decodeImages, bool partialFlate, ref PdfBlockStream output, ref int length, ref int width)
        {
            Stream inputStream = input;
            if ((filters != null) &&
                (filters.Length > 0))
            {
                // sourceStream starts as the caller's input, and each stage decodes from
                // sourceStream into destinationStream.
                PdfBlockStream sourceStream = input as PdfBlockStream;
                PdfBlockStream destinationStream = new PdfBlockStream();

                // substitute records whether the previous stage left its output in
                // destinationStream; result records whether any filter name was recognized at all.
                bool substitute = true;
                bool result = false;
                for (int i = 0; i < filters.Length; i++)
                {
                    if (i > 0)
                    {
                        // Before each later stage the previous output becomes the new source and
                        // the old source buffer is cleared and reused as the destination. If the
                        // old source is the caller's own stream, a fresh buffer replaces it first,
                        // so the caller's data is never truncated.
                        if (substitute)
                        {
                            if (sourceStream == input)
                            {
                                sourceStream = new PdfBlockStream();
                            }

                            PdfBlockStream temporaryStream = sourceStream;
                            sourceStream = destinationStream;
                            destinationStream = temporaryStream;

                            destinationStream.SetLength(0, false);
                        }
                    }

                    substitute = true;

                    // Names are compared including the leading slash, and both the full and the
                    // abbreviated form of each filter are accepted.
                    string filterName = filters[i].ToString();

                    switch (filterName)
                    {
                        case "/ASCIIHexDecode":
                        case "/AHx":
                            {
                                BatchBuildTextFile(sourceStream, destinationStream);
                                result = true;
                                break;
                            }
                        case "/ASCII85Decode":
                        case "/A85":
                            {
                                DeletePage(sourceStream, destinationStream);
                                result = true;
                                break;
                            }
                        case "/RunLengthDecode":
                        case "/RL":
                            {
                                FreeReference(sourceStream, destinationStream);
                                result = true;
                                break;
                            }
                        case "/FlateDecode":
                        case "/Fl":
                            {
                                if (partialFlate)
                                {
                                    InflatePartial(sourceStream, destinationStream);
                                }
                                else
                                {
                                    ExitForm(sourceStream, destinationStream);
                                }

                                // A dictionary at the same index in decodeParams adds a predictor
                                // step inside this stage: the inflated data is swapped into the
                                // source slot the same way as between stages, and HidePane writes
                                // the un-predicted bytes into the cleared buffer.
                                PdfCosDictionary decodeParms = decodeParams[i] as PdfCosDictionary;
                                if (decodeParms != null)
                                {
                                    if (sourceStream == input)
                                    {
                                        sourceStream = new PdfBlockStream();
                                    }

                                    PdfBlockStream temporaryStream = sourceStream;
                                    sourceStream = destinationStream;
                                    destinationStream = temporaryStream;

                                    destinationStream.SetLength(0, false);

                                    HidePane(sourceStream, decodeParms, destinationStream);
                                }

                                result = true;
                                break;
                            }
                        case "/CCITTFaxDecode":
                        case "/CCF":
                            {
                                StreamSet faxDecoder = new StreamSet(decodeParams[i] as PdfCosDictionary);
                                faxDecoder.SortBuilder(sourceStream, destinationStream);

                                result = true;
                                break;
                            }
                        case "/JBIG2Decode":
                        case "/JBIG2":
                            {
                                // A JBIG2 failure clears the destination, so this stage yields
                                // empty data instead of a partial image.
                                try
                                {
                                    PaneList jbig2Decoder = new PaneList(decodeParams[i] as PdfCosDictionary);
                                    jbig2Decoder.FreeReference(sourceStream, destinationStream);
                                }
                                catch
                                {
                                    //Cleanup error results
                                    destinationStream.SetLength(0, false);
                                }

                                result = true;
                                break;
                            }
                        case "/DCTDecode":
                        case "/DCT":
                            {
                                // Without image decoding the destination is pointed at the source
                                // itself, so the still-compressed JPEG bytes reach the next stage
                                // or the caller unchanged.
                                if (decodeImages)
                                {
                                    SolutionLayout jpegDecoder = new SolutionLayout(decodeParams[i] as PdfCosDictionary)
                                    {
                                        SplitControl = partialFlate
                                    };

                                    jpegDecoder.EditEditor(sourceStream, destinationStream, false, true);
                                }
                                else
                                {
                                    destinationStream = sourceStream;
                                }

                                result = true;
                                break;
                            }
                        case "/JPXDecode":
                        case "/JPX":
                            {
                                if (decodeImages)
                                {
                                    try
                                    {
                                        StreamDesigner jpxDecoder = new StreamDesigner();
                                        // The JPX decoder may update length and width through the
                                        // ref parameters passed in by the caller.
                                        jpxDecoder.BatchBuildAddin(sourceStream, destinationStream, ref length, ref width);
                                    }
                                    catch (Exception)
                                    {
                                        //Cleanup error results
                                        destinationStream.SetLength(0, false);
                                    }
                                }
                                else
                                {
                                    destinationStream = sourceStream;
                                }
                                result = true;
                                break;
                            }
                        case "/LZWDecode":
                        case "/LZW":
                            {
                                // ChangeVector runs before decoding starts; any exception thrown
                                // while decoding is swallowed, keeping whatever was already
                                // written.
                                AssemblyHelper lzwDecoder = new AssemblyHelper(decodeParams[i] as PdfCosDictionary);
                                lzwDecoder.ChangeVector();

                                try
                                {
                                    lzwDecoder.GenerateBookmark(sourceStream, destinationStream);
                                }
                                catch
                                {
                                }

                                result = true;
                                break;
                            }
                        default:
                            {
                                // An unrecognized name clears substitute, so the next stage skips
                                // the swap and reads the same source again.
                                substitute = false;
                                break;
                            }
                    }
                }

                // Example: with filters [/Foo] and a PdfBlockStream input, no stage ran,
                // sourceStream is still the input and result is false, so the input itself is
                // returned; otherwise the last destination holds the result.
                if ((sourceStream == input) && (result == false))
                {
                    inputStream = sourceStream;
                }
                else
                {
                    inputStream = destinationStream;
                }
            }
            else
            {
                // With no filters the input is passed back only when it already is a
                // PdfBlockStream.
                inputStream = input as PdfBlockStream;
            }

            //Moves position back to 0 index for reading
            if (inputStream != null)
            {
                if (filters != null)
                {
                    if (filters.Length > 0)
                    {
                        // Rewinding happens only when a filter chain ran.
                        inputStream.Position = 0;
                    }
                }
            }

            output = inputStream as PdfBlockStream;
        }

        /// <summary>
        /// Run-length decoding: a length byte of 0 to 127 copies the next length+1 bytes literally,
        /// 129 to 255 repeats the next byte 257-length times, and 128 or end of input stops.
        /// </summary>
        internal static void FreeReference(Stream input, PdfBlockStream output)
        {
            byte[] buffer = new byte[128];

            int runLength = 0;
            int count = 0;

            while (true)
            {
                runLength = input.ReadByte();
                if (runLength == 128 || runLength == -1)
                {
                    //exit on EOD
                    break;
                }
                else if (runLength < 128) //direct copy
                {
                    // A literal run shorter than requested is still written, but ends decoding
                    // because the input ran out.
                    count = input.Read(buffer, 0, runLength + 1);
                    output.Write(buffer, 0, count);

                    if (count == (runLength + 1))
                    {
                        continue;
                    }

                    break;
                }
                else //copy 257 - runlength times the next one byte in out stream
                {
                    int b = input.ReadByte();
                    if (b == -1)
                    {
                        break;
                    }

                    // Example: length byte 254 followed by 0x41 writes 0x41 three times.
                    for (int i = 0; i < (257 - runLength); i++)
                        output.WriteByte((byte)b);
                }
            }

            output.Position = 0;
        }

        /// <summary>
        /// Hex decoding: characters accepted by ProcessSettings.IsHexChar are combined two at a
        /// time, the first as the high nibble, and each pair becomes one output byte.
        /// </summary>
        internal static void BatchBuildTextFile(Stream input, PdfBlockStream output)
        {
            int data = 0;
            int hex = 0;

            bool oddByte = false;

            while (true)
            {
                data = input.ReadByte();

                if (data < 0)
                {
                    break;
                }

                if (ProcessSettings.IsHexChar(data))
                {
                    if (oddByte == false)
                    {
                        data = ProcessSettings.HexValue(data);
                        hex = data;

                        oddByte = true;
                    }
                    else
                    {
                        data = ProcessSettings.HexValue(data);
                        hex = (hex << 4) | data;

                        output.WriteByte((byte)hex);
                        oddByte = false;
                    }
                }
                else
                {
                    // 62 is '>', the end marker; a dangling single digit is padded with a zero low
                    // nibble, so "A>" yields 0xA0.
                    if (data == 62) //EOD char
                    {
                        if (oddByte == false)
                        {
                            break;
                        }
                        else
                        {
                            hex = (hex << 4);
                            output.WriteByte((byte)hex);
                            break;
                        }
                    }
                    else
                    {
                        // PDF whitespace between digits is skipped, while any other character
                        // stops decoding with the bytes decoded so far.
                        if (AssemblySerializer.IsPdfWhiteSpace(data))
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            output.Position = 0;
        }

        /// <summary>
        /// Base-85 decoding: characters 33 to 117 are digits 0 to 84, and every five digits form
        /// one 32-bit value written as four big-endian bytes.
        /// </summary>
        internal static void DeletePage(Stream input, PdfBlockStream output)
        {
            int count = 0;
            int value = 0;

            while (true)
            {
                int data = input.ReadByte();

                if (data < 0)
                {
                    break;
                }

                if ((data >= 33) && (data <= 117))
                {
                    if (count == 4)
                    {
                        // Five-digit groups can exceed int.MaxValue; as long as the code runs
                        // unchecked the value wraps, and the four bytes written come from the low
                        // 32 bits, which wrapping leaves intact.
                        value = (value * 85) + (data - 33);

                        output.WriteByte((byte)((value >> 24) & 0xFF));
                        output.WriteByte((byte)((value >> 16) & 0xFF));
                        output.WriteByte((byte)((value >> 8) & 0xFF));
                        output.WriteByte((byte)(value & 0xFF));

                        value = 0;
                        count = 0;
                    }
                    else
                    {
                        value = (value * 85) + (data - 33);
                        count++;
                    }
                }
                else if ((data == 122) && (count == 0))
                {
                    output.WriteByte(0);
                    output.WriteByte(0);
                    output.WriteByte(0);
                    output.WriteByte(0);
                }
                else if (data == 126)
                {
                    // '~' (126) starts the end marker; the following byte is consumed without
                    // being checked, and any partial group is flushed below.
                    data = input.ReadByte();

                    switch (count)
                    {
                        case 0:
                            {
                                break;
                            }
                        // A partial group of k digits writes k-1 bytes: one leftover digit writes
                        // nothing, while two, three or four digits are scaled up by the missing
                        // powers of 85, filled with 0xFF bytes and trimmed to their top bytes.
                        case 1:
                            {
                                break;
                            }
                        case 2:
                            {
                                value = value * (85 * 85 * 85) + (0xFFFFFF);
                                output.WriteByte((byte)((value >> 24) & 0xFF));

                                break;
                            }
                        case 3:
                            {
                                value = value * (85 * 85) + (0xFFFF);
                                output.WriteByte((byte)((value >> 24) & 0xFF));
                                output.WriteByte((byte)((value >> 16) & 0xFF));

                                break;
                            }
                        case 4:
                            {
                                value = value * 85 + (0xFF);
                                output.WriteByte((byte)((value >> 24) & 0xFF));
                                output.WriteByte((byte)((value >> 16) & 0xFF));
                                output.WriteByte((byte)((value >> 8) & 0xFF));

                                break;
                            }
                    }

                    break;
                }
                else
                {
                    if (AssemblySerializer.IsPdfWhiteSpace(data))
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            output.Position = 0;
        }

        /// <summary>
        /// Streams input through an XmlFile codec in the given mode into output in 4 KB blocks,
        /// then calls ReduceReference and EnableOutline to finish it. Returns how many bytes output
        /// grew and leaves output rewound to 0.
        /// </summary>
        private static long TransformStream(Stream input, Stream output, ControlContext mode)
        {
            long startPos = output.Position;

            int bufferSize = 4096;
            byte[] buffer = new byte[bufferSize];

            XmlFile deflator = new XmlFile(output, mode, TemplateDesigner.nodeCount);

            // Any codec exception is swallowed, so a damaged stream yields whatever bytes were
            // produced before the failure.
            try
            {
                int count = input.Read(buffer, 0, bufferSize);
                while (count > 0)
                {
                    int i = deflator.GenerateBookmark(buffer, 0, count);
                    count = input.Read(buffer, 0, bufferSize);
                }

                deflator.ReduceReference();
                deflator.EnableOutline();
            }
            catch
            {
            }

            long endPost = output.Position;
            output.Position = 0;
            return endPost - startPos;
        }
        /// <summary>
        /// Like the Flate path of TransformStream, but the loop stops as soon as GenerateBookmark
        /// returns a positive count, and the input is moved back by that many bytes, so input must
        /// be seekable. Exceptions here are not caught.
        /// </summary>
        private static void InflatePartial(Stream input, PdfBlockStream output)
        {
            int bufferSize = 4096;
            int bytesRead = 0;

            byte[] buffer = new byte[bufferSize];

            XmlFile deflator = new XmlFile(output, ControlContext.previousManager, TemplateDesigner.nodeCount);

            int count = input.Read(buffer, 0, bufferSize);
            while (count > 0)
            {
                bytesRead = deflator.GenerateBookmark(buffer, 0, count);

                if (bytesRead > 0)
                {
                    input.Position -= bytesRead;
                    break;
                }

                count = input.Read(buffer, 0, bufferSize);
            }

            deflator.ReduceReference();
            deflator.EnableOutline();

            output.Position = 0;
        }

        /// <summary>
        /// Flate stage returning a new stream; the byte count from TransformStream is dropped.
        /// </summary>
        internal static PdfBlockStream ExitForm(Stream input)
        {
            PdfBlockStream result = new PdfBlockStream();
            TransformStream(input, result, ControlContext.previousManager);

            return result;
        }

        /// <summary>
        /// Flate stage writing into a caller-supplied buffer, as BatchBuildAddin uses it.
        /// </summary>
        internal static void ExitForm(Stream input, PdfBlockStream output)
        {
            long count = TransformStream(input, output, ControlContext.previousManager);
        }

        /// <summary>
        /// Rewinds input and runs it through the currentCancel mode into a new stream.
        /// </summary>
        internal static PdfBlockStream EditEditor(Stream input)
        {
            input.Position = 0;

            PdfBlockStream result = new PdfBlockStream();
            long count = TransformStream(input, result, ControlContext.currentCancel);
            return result;
        }

        /// <summary>
        /// Same as the other overload but writes into the caller's stream and returns the number of
        /// bytes added.
        /// </summary>
        internal static long EditEditor(Stream input, Stream output)
        {
            input.Position = 0;
            return TransformStream(input, output, ControlContext.currentCancel);
        }

        /// <summary>
        /// Undoes a /Predictor step using /BitsPerComponent (default 8), /Colors (default 1) and
        /// /Columns (default 1). An unknown predictor, or a layout that fails validation, leaves
        /// output empty apart from the rewind.
        /// </summary>
        internal static void HidePane(Stream input, PdfCosDictionary decodeParms, PdfBlockStream output)
        {
            int predict = decodeParms.GetKeyValueAsInt("/Predictor", 0);
            int color = decodeParms.GetKeyValueAsInt("/BitsPerComponent", 8);
            int componentsCount = decodeParms.GetKeyValueAsInt("/Colors", 1);
            int width = decodeParms.GetKeyValueAsInt("/Columns", 1);

            long bitsPerPixel = (long)color * componentsCount;
            // The layout is valid only if all three values are positive and bitsPerPixel*width+7
            // still fits in int.MaxValue*8 bits, so the byte counts below cannot overflow an int.
            bool validLayout = (color > 0) && (componentsCount > 0) && (width > 0) &&
                               (bitsPerPixel <= ((long)int.MaxValue * 8 - 7) / width);

            // Example: 100 columns, 3 colors, 8 bits per component gives 24 bits per pixel, bpl
            // (2400+7)/8 = 300 and bpp 3; with 1 bit and 10 columns, bpl is 2 and bpp 1.
            int bpl = validLayout ? (int)((bitsPerPixel * width + 7) / 8) : 0;
            int bpp = validLayout ? (int)((bitsPerPixel + 7) / 8) : 0;

            switch (predict)
            {
                // Predictor 0 copies the whole PdfBlockStream; this path requires input to be a
                // PdfBlockStream.
                case 0:
                    {
                        PdfBlockStream cs = input as PdfBlockStream;
                        cs.WriteTo(output);
                        break;
                    }
                // Predictor 1 means no prediction, so the remaining input is copied through in 64
                // KB chunks.
                case 1:
                    {
                        byte[] dt = new byte[65536];
                        while (true)
                        {
                            int count = input.Read(dt, 0, dt.Length);
                            if (count <= 0)
                                break;
                            output.Write(dt, 0, count);
                        }
                        break;
                    }
                case 2:
                    {
                        if (validLayout)
                        {
                            ApplyTiffPredictor(input, bpl, width, componentsCount, color, output);
                        }
                        break;
                    }
                // PNG predictors pick their filter per row from a leading byte, so all six values
                // share one path.
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    {
                        if (validLayout)
                        {
                            ApplyPngPredictor(input, bpl, bpp, output);
                        }
                        break;
                    }
            }

            output.Position = 0;
        }

        /// <summary>
        /// Undoes TIFF predictor 2: each sample is stored as its difference from the sample of the
        /// same component to its left, and the left neighbour of the first pixel in a row is zero.
        /// </summary>
        private static void ApplyTiffPredictor(Stream input, int bytesPerLine, int columns, int colors, int bitsPerComponent, PdfBlockStream output)
        {
            byte[] current = new byte[bytesPerLine];
            byte[] dest = new byte[bytesPerLine];

            // carry holds the previous decoded sample per component and is cleared after every
            // row.
            int[] carry = new int[Math.Max(colors, 16)];

            int pos = 0;
            for (; pos < colors; pos++)
            {
                carry[pos] = 0;
            }

            while (true)
            {
                // Only complete rows are decoded; a short final read ends the loop without output.
                if (input.Read(current, 0, current.Length) < current.Length)
                    break;
                Array.Clear(dest, 0, dest.Length);
                for (int x = 0; x < columns; x++)
                {
                    pos = 0;
                    for (; pos < colors; pos++)
                    {
                        int data = 0;
                        int ind = x * colors + pos;
                        switch (bitsPerComponent)
                        {
                            case 1:
                                // Samples narrower than a byte are packed most significant bit
                                // first; for 1 bit, index 10 is byte 1, shifted right by 7-2 = 5.
                                data = (current[ind >> 3] >> (7 - (ind & 7))) & 0x01;
                                break;
                            case 2:
                                data = (current[ind >> 2] >> ((3 - (ind & 3)) << 1)) & 0x03;
                                break;
                            case 4:
                                data = (current[ind >> 1] >> ((1 - (ind & 1)) << 2)) & 0x0F;
                                break;
                            case 8:
                                data = current[ind];
                                break;
                            // Widths other than 1, 2, 4 and 8 never write into dest, so those rows
                            // come out as zero bytes.
                            case 3:
                                break;
                        }

                        // Sums wrap within the sample width: with 8 bits, a left sample of 250
                        // plus a difference of 10 gives 260 % 256 = 4.
                        int val = (data + carry[pos]) % (1 << bitsPerComponent);
                        switch (bitsPerComponent)
                        {
                            case 1:
                                dest[ind >> 3] = (byte)(dest[ind >> 3] | (val << (7 - (ind & 7))));
                                break;
                            case 2:
                                dest[ind >> 2] = (byte)(dest[ind >> 2] | (val << ((3 - (ind & 3)) << 1)));
                                break;
                            case 4:
                                dest[ind >> 1] = (byte)(dest[ind >> 1] | (val << ((1 - (ind & 1)) << 2)));
                                break;
                            case 8:
                                dest[ind] = (byte)(val);
                                break;
                            case 3:
                                break;
                        }

                        carry[pos] = val;
                    }
                }

                output.Write(dest, 0, dest.Length);
                Array.Clear(carry, 0, carry.Length);
            }
        }

        /// <summary>
        /// Undoes PNG row filters. Each row is one filter-type byte followed by bytesPerLine bytes,
        /// and carry holds the previous decoded row, all zeros before the first.
        /// </summary>
        private static void ApplyPngPredictor(Stream input, int bytesPerLine, int bytesPerPixel, PdfBlockStream output)
        {
            byte[] current = new byte[bytesPerLine];
            byte[] dest = new byte[bytesPerLine];
            byte[] carry = new byte[bytesPerLine];

            // Decoding always restarts from the beginning of input, whatever its current position.
            input.Position = 0;
            int filterType = 0;

            bool continuation = true;
            while (continuation)
            {
                filterType = input.ReadByte();

                int result = input.Read(current, 0, bytesPerLine);
                switch (filterType)
                {
                    case 0: //nonefilter
                        Buffer.BlockCopy(current, 0, dest, 0, bytesPerLine);
                        Buffer.BlockCopy(dest, 0, carry, 0, bytesPerLine);
                        break;
                    case 1: //subfilter
                        // Bytes in the first pixel have no left neighbour, so left and upper-left
                        // count as zero for them.
                        for (int x = 0; x < bytesPerPixel; x++)
                        {
                            dest[x] = current[x];
                        }
                        for (int x = bytesPerPixel; x < bytesPerLine; x++)
                        {
                            dest[x] = (byte)(current[x] + dest[x - bytesPerPixel]);
                        }
                        Array.Copy(dest, carry, bytesPerLine);
                        break;
                    case 2: //upfilter
                        for (int x = 0; x < bytesPerLine; x++)
                        {
                            dest[x] = (byte)(current[x] + carry[x]);
                        }
                        Array.Copy(dest, carry, bytesPerLine);
                        break;
                    case 3: //average filter
                        for (int x = 0; x < bytesPerPixel; x++)
                        {
                            dest[x] = (byte)(current[x] + carry[x] / 2);
                        }
                        for (int x = bytesPerPixel; x < bytesPerLine; x++)
                        {
                            // Average adds the floor of the mean of left and up: left 10, up 21
                            // and a raw 5 give 5 + 15 = 20.
                            dest[x] = (byte)(current[x] + ((dest[x - bytesPerPixel] + carry[x]) / 2));
                        }
                        Array.Copy(dest, carry, bytesPerLine);
                        break;
                    case 4: //paeth filter
                        for (int x = 0; x < bytesPerPixel; x++)
                        {
                            dest[x] = (byte)(current[x] + PaethPredictor(0, carry[x], 0));
                        }

                        for (int x = bytesPerPixel; x < bytesPerLine; x++)
                        {
                            dest[x] = (byte)(current[x] + PaethPredictor(dest[x - bytesPerPixel], carry[x], carry[x - bytesPerPixel]));
                        }

                        Array.Copy(dest, carry, bytesPerLine);
                        break;
                    // A filter byte outside 0 to 4, including -1 at end of input, stops decoding
                    // without writing a row.
                    default:
                        continuation = false;
                        continue;
                }

                // A short read still writes one full row from dest and then ends the loop.
                output.Write(dest, 0, bytesPerLine);

                //end of stream reached - terminate the loop
                if (result < bytesPerLine)
                    continuation = false;
            }
        }

        /// <summary>
        /// Rebuilds an Adam7-interlaced image: each of the seven passes is unfiltered row by row
        /// into a temporary stream, then every pixel is written to its position in output.
        /// bytesPerPixel must be a whole number of bytes.
        /// </summary>
        internal static PdfBlockStream ResolveProcess(Stream input, int imageWidth, int imageHeight, int bytesPerPixel, PdfBlockStream output)
        {
            int[] maxW = new int[7];
            int[] maxH = new int[7];

            //pass sizes from png specification (Adam7)
            maxW[0] = (imageWidth + 7) / 8;
            // Example for a 10x5 image: pass sizes are 2x1, 1x1, 3x1, 2x2, 5x1, 5x3 and 10x2,
            // totalling 50 = 10*5 pixels.
            maxH[0] = (imageHeight + 7) / 8;
            maxW[1] = (imageWidth + 3) / 8;
            maxH[1] = (imageHeight + 7) / 8;
            maxW[2] = (imageWidth + 3) / 4;
            maxH[2] = (imageHeight + 3) / 8;
            maxW[3] = (imageWidth + 1) / 4;
            maxH[3] = (imageHeight + 3) / 4;
            maxW[4] = (imageWidth + 1) / 2;
            maxH[4] = (imageHeight + 1) / 4;
            maxW[5] = imageWidth / 2;
            maxH[5] = (imageHeight + 1) / 2;
            maxW[6] = imageWidth;
            maxH[6] = imageHeight / 2;

            PdfBlockStream names = new PdfBlockStream();

            for (int i = 0; i < 7; i++)
            {
                // A pass with no columns gets its height zeroed too, so the placement loop below
                // also skips it.
                if (maxW[i] == 0)
                {
                    maxH[i] = 0;
                    continue;
                }

                int width = maxW[i] * bytesPerPixel;

                byte[] current = new byte[width];
                byte[] dest = new byte[width];
                // Fresh arrays per pass mean the up, average and Paeth filters see a zero previous
                // row at the start of every pass.
                byte[] carry = new byte[width];

                for (int y = 0; y < maxH[i]; y++)
                {
                    int filterType = input.ReadByte();

                    int result = input.Read(current, 0, width);
                    switch (filterType)
                    {
                        case 0: //none
                            Buffer.BlockCopy(current, 0, dest, 0, width);
                            Buffer.BlockCopy(dest, 0, carry, 0, width);
                            break;
                        case 1: //sub
                            for (int x = 0; x < bytesPerPixel; x++)
                            {
                                dest[x] = current[x];
                            }
                            for (int x = bytesPerPixel; x < width; x++)
                            {
                                dest[x] = (byte)(current[x] + dest[x - bytesPerPixel]);
                            }
                            Array.Copy(dest, carry, width);
                            break;
                        case 2: //up
                            for (int x = 0; x < width; x++)
                            {
                                dest[x] = (byte)(current[x] + carry[x]);
                            }
                            Array.Copy(dest, carry, width);
                            break;
                        case 3: //avrg
                            for (int x = 0; x < bytesPerPixel; x++)
                            {
                                dest[x] = (byte)(current[x] + carry[x] / 2);
                            }
                            for (int x = bytesPerPixel; x < width; x++)
                            {
                                dest[x] = (byte)(current[x] + ((dest[x - bytesPerPixel] + carry[x]) / 2));
                            }
                            Array.Copy(dest, carry, width);
                            break;
                        case 4: //paeth
                            for (int x = 0; x < bytesPerPixel; x++)
                            {
                                dest[x] = (byte)(current[x] + PaethPredictor(0, carry[x], 0));
                            }

                            for (int x = bytesPerPixel; x < width; x++)
                            {
                                dest[x] = (byte)(current[x] + PaethPredictor(dest[x - bytesPerPixel], carry[x], carry[x - bytesPerPixel]));
                            }

                            Array.Copy(dest, carry, width);
                            break;
                    }

                    // The unfiltered rows of all passes are stored back to back, in the same order
                    // the placement loop reads them.
                    names.Write(dest, 0, width);
                }
            }

            names.Position = 0;

            // output is sized to the full image before pixels are scattered into it by seeking.
            output.SetLength(imageWidth * imageHeight * bytesPerPixel);

            //write names data to output stream
            byte[] block = new byte[bytesPerPixel];
            int startY = 0;
            int startX = 0;

            for (int i = 0; i < 7; i++)
            {
                for (int y = 0; y < maxH[i]; y++)
                {
                    for (int x = 0; x < maxW[i]; x++)
                    {
                        int result = names.Read(block, 0, block.Length);
                        switch (i)
                        {
                            case 0:
                                {
                                    // Each pass places pixels at its own origin and step; pass 0
                                    // covers every eighth column and row starting at 0,0.
                                    startX = 8 * x + 0;
                                    startY = 8 * y + 0;
                                    break;
                                }
                            case 1:
                                {
                                    startX = 8 * x + 4;
                                    startY = 8 * y + 0;
                                    break;
                                }
                            case 2:
                                {
                                    startX = 4 * x + 0;
                                    startY = 8 * y + 4;
                                    break;
                                }
                            case 3:
                                {
                                    startX = 4 * x + 2;
                                    startY = 4 * y + 0;
                                    break;
                                }
                            case 4:
                                {
                                    startX = 2 * x + 0;
                                    startY = 4 * y + 2;
                                    break;
                                }
                            case 5:
                                {
                                    startX = 2 * x + 1;
                                    startY = 2 * y + 0;
                                    break;
                                }
                            case 6:
                                {
                                    startX = 0 + x;
                                    startY = 2 * y + 1;
                                    break;
                                }
                        }

                        // Example: in pass 3, x=1, y=0 lands at column 6, row 0, that is byte
                        // (0*width + 6)*bytesPerPixel.
                        output.Position = ((startY * imageWidth) + startX) * bytesPerPixel;
                        output.Write(block, 0, block.Length);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// With p = left + up - upLeft, a, b and c are the distances from p to left, up and upLeft.
        /// Example: left 10, up 20, upLeft 15 give distances 5, 5 and 0, so 15 is returned.
        /// </summary>
        private static int PaethPredictor(int left, int up, int upLeft)
        {
            int a = up - upLeft;
            int b = left - upLeft;
            int c = a + b;

            int absA = a < 0 ? -a : a;
            int absB = b < 0 ? -b : b;
            int absC = c < 0 ? -c : c;

            // Ties prefer left, then up.
            if ((absA <= absB) && (absA <= absC))
            {
                return left;
            }

            if (absB <= absC)
            {
                return up;
            }

            return upLeft;
        }

        #endregion
    }
}
