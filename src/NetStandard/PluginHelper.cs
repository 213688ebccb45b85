/*
 * Decodes PDF stream data through the chain of filters named in a /Filter array, and provides the
 * zlib, predictor and PNG unfiltering helpers that chain relies on. DecodeFilters walks the
 * filters in order and passes two PdfBlockStream buffers back and forth, so each filter reads the
 * output of the one before it. Image filters hand off to GroupStream and other decoder classes,
 * while the hex, base-85 and run-length filters are decoded here byte by byte. Flate data goes
 * through ProcessZlib or InflateToStreamEnd and, when decode parameters exist, through
 * ApplyPredictor, which chooses the TIFF or PNG row predictor. BookmarkStack and DeflateData drive
 * the same OutlineScope codec in the mode DeflateData passes, and most decoders end by rewinding
 * their output to position 0 for the next reader.
 */
namespace Mivoza.Pdf.NetStandard
{
    
    using System;
    using System.IO;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Reads a CMYK flag and a /Height value from a dictionary and passes both to the
    /// WindowResolver decoder. DecodeFilters creates one of these for each DCT filter step, giving
    /// it that step's decode parameters.
    /// </summary>
    internal class GroupStream
    {
        /// <summary>
        /// May be null. In that case isCmyk and height keep their defaults of false and 0.
        /// </summary>
        private PdfCosDictionary imageDictionary;

        private bool isCmyk;

        /// <summary>
        /// Set to -1 when the dictionary has no /Height entry. It stays 0 when no dictionary was
        /// given.
        /// </summary>
        private int height;

        /// <summary>
        /// Backing field for AlternateDecode. DecodeJpeg uses its own option argument and does not
        /// read this field.
        /// </summary>
        private bool decodeOption;

        internal GroupStream(PdfCosDictionary imageDictionary)
        {
            this.imageDictionary = imageDictionary;
            // Without a dictionary there is nothing to inspect, so the color and size fields keep
            // their defaults.
            if ((this.imageDictionary != null))
            {
                string colorSpace = this.imageDictionary.GetKeyValueAsString("/ColorSpace", "");
                this.isCmyk = this.IsCmykColorSpace(this.imageDictionary);
                this.height = this.imageDictionary.GetKeyValueAsInt(PdfNames.Height, -1);
            }
            return;
        }

        internal bool AlternateDecode
        {
            get
            {
                return this.decodeOption;
            }
            set
            {
                this.decodeOption = value;
            }
        }

        /// <summary>
        /// Returns true when /ColorSpace is the name /DeviceCMYK or /CMYK. It also returns true for
        /// an array whose first element is /ICCBased and whose second element is a stream with /N
        /// equal to 4. Every other form gives false, including an absent entry or an array that
        /// starts with any other name.
        /// </summary>
        private bool IsCmykColorSpace(PdfCosDictionary dictionary)
        {
            var result = false;
            PdfCosName colorSpace = (dictionary[PdfNames.ColorSpace] as PdfCosName);
            if ((colorSpace != null))
            {
                result = ((colorSpace.Value == "/DeviceCMYK") || (colorSpace.Value == "/CMYK"));
            }
            else
            {
                PdfCosArray colorSpaceArray = (dictionary[PdfNames.ColorSpace] as PdfCosArray);
                if ((colorSpaceArray != null))
                {
                    if ((colorSpaceArray.Length > 0))
                    {
                        colorSpace = (colorSpaceArray[0] as PdfCosName);
                        if ((colorSpace != null))
                        {
                            if ((colorSpace.Value == "/ICCBased"))
                            {
                                // The profile stream is expected at index 1 of the array. /N
                                // defaults to 0 here, so a profile stream without /N never counts
                                // as CMYK.
                                PdfCosStream stream = (colorSpaceArray[1] as PdfCosStream);
                                if ((stream != null))
                                {
                                    result = (stream.GetKeyValueAsInt(PdfNames.N, 0) == 4);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps the compressed bytes in a WindowResolver, gives it the CMYK flag and height worked
        /// out in the constructor, and then lets AllocateGroup write into destination with the
        /// option flag. The reserved argument is not read.
        /// </summary>
        internal void DecodeJpeg(Stream source, PdfStream destination, bool option, bool reserved)
        {
            WindowResolver decoder = new WindowResolver(source);
            decoder.OrderDatabase(this.isCmyk, this.height);
            decoder.AllocateGroup(destination, option);
            return;
        }
    }

    /// <summary>
    /// Plain holder of five internal int fields with no behavior of its own. Callers read and write
    /// the fields directly.
    /// </summary>
    internal class MethodScope
    {
        internal int currentUrl;

        internal int dataMap;

        internal int addressPosition;

        internal int windowDisposed;

        internal int namesInstance;
    }

    /// <summary>
    /// Plain holder with three four-element arrays and five int fields, all internal and set
    /// directly by callers.
    /// </summary>
    internal class MenuStream
    {
        internal bool[] currentUrl = new bool[4];

        internal int[] addressPosition = new int[4];

        internal int[] windowDisposed = new int[4];

        internal int dataMap;

        internal int namesInstance;

        internal int lastCaption;

        internal int firstTimer;

        internal int reasonCollection;
    }

    /// <summary>
    /// Plain holder of fixed-size tables: three 17-entry arrays and one 256-entry array, allocated
    /// with each instance and filled in by callers.
    /// </summary>
    internal class PageStack
    {
        internal int[] currentUrl = new int[17];

        internal short[] dataMap = new short[17];

        internal short[] addressPosition = new short[17];

        internal int[] windowDisposed = new int[256];
    }

    /// <summary>
    /// Pushes data through an OutlineScope codec into destination, using the same mode that
    /// DeflateData passes to ProcessZlib. Callers call WriteCompressed as often as needed, then
    /// FinishCompression to flush the codec and rewind destination.
    /// </summary>
    internal class BookmarkStack
    {
        private Stream destination;

        private OutlineScope deflater;

        /// <summary>
        /// A 16 KB chunk buffer, reused by every WriteCompressed call on this instance.
        /// </summary>
        private byte[] buffer = new byte[16384];

        internal BookmarkStack(Stream destination)
        {
            this.destination = destination;
            this.deflater = new OutlineScope(destination, DialogOptions.currentUrl, SelectionSettings.currentColor);
            return;
        }

        internal void WriteCompressed(Stream source)
        {
            // Copies the source chunk by chunk until Read returns 0. Each chunk goes to the codec
            // whole, and the source is not rewound first.
            int len = source.Read(this.buffer, 0, this.buffer.Length);
            while ((len > 0))
            {
                this.deflater.WriteCodecData(this.buffer, 0, len);
                len = source.Read(this.buffer, 0, this.buffer.Length);
            }
            return;
        }

        /// <summary>
        /// The codec is flushed before it is released so its pending output reaches destination.
        /// Destination is then rewound to 0, which needs a seekable stream.
        /// </summary>
        internal void FinishCompression()
        {
            this.deflater.FlushCodec();
            this.deflater.ReleaseCodec();
            destination.Position = 0L;
        }
    }

    internal class PluginHelper
    {

        /// <summary>
        /// Convenience overload. It decodes DCT and JPX images, uses the default Flate path, and
        /// discards the two JPX values.
        /// </summary>
        internal static PdfBlockStream DecodeFilters(Stream source, PdfCosArray filters, PdfCosArray decodeParameters)
        {
            var result = new PdfBlockStream();
            int jpxValue1 = 0;
            int jpxValue2 = 0;
            PluginHelper.DecodeFilters(source, filters, decodeParameters, true, false, ref result, ref jpxValue1, ref jpxValue2);
            return result;
        }

        /// <summary>
        /// Applies the filters in array order and looks up decodeParameters at the same index as
        /// each filter. The outcome is returned through result as a PdfBlockStream, rewound to 0
        /// when filters is non-empty. Setting decodeImages to false leaves DCT and JPX data
        /// encoded. Setting alternateDecode to true routes Flate through InflateToStreamEnd.
        /// jpxValue1 and jpxValue2 are passed by reference straight to the JPX decoder.
        /// </summary>
        internal static void DecodeFilters(Stream source, PdfCosArray filters, PdfCosArray decodeParameters, bool decodeImages, bool alternateDecode, ref PdfBlockStream result, ref int jpxValue1, ref int jpxValue2)
        {
            // Starts as the caller's stream. It is replaced below in both branches.
            var resultStream = source;
            if (((filters != null) && (filters.Length > 0)))
            {
                // localPdfWriteStream holds the input of the current filter and localPdfReadStream
                // receives its output. The source is wrapped only when it is not already a
                // PdfBlockStream.
                PdfBlockStream localPdfWriteStream = source as PdfBlockStream ?? new PdfBlockStream(source);
                var localPdfReadStream = new PdfBlockStream();
                // decodeRequired records whether the last filter was recognised and so wrote into
                // localPdfReadStream. fullDecode records whether any recognised filter ran at all.
                bool decodeRequired = true;
                bool fullDecode = false;
                for (int i = 0; i < filters.Length; i++)
                {
                    if ((i > 0))
                    {
                        // The buffers are swapped only after a filter that produced output, so the
                        // next filter reads that output. After an unrecognised filter the same
                        // input and output stay in place, which in effect skips that filter.
                        if (decodeRequired)
                        {
                            // swap streams
                            if ((localPdfWriteStream == source))
                            {
                                // The caller's source is never made a write target. It is swapped
                                // out for a fresh buffer before it could become the output and be
                                // truncated.
                                localPdfWriteStream = new PdfBlockStream();
                            }
                            var temp = localPdfWriteStream;
                            localPdfWriteStream = localPdfReadStream;
                            localPdfReadStream = temp;
                            // The reused buffer still holds the input of the previous step.
                            // Clearing it keeps those bytes out of this step's output.
                            localPdfReadStream.SetLength(0L, false);
                        }
                    }
                    decodeRequired = true;
                    // Both the full filter names and their abbreviations are matched, each with
                    // its leading slash.
                    switch (filters[i].ToString())
                    {
                        case "/ASCIIHexDecode":
                        case "/AHx":
                            PluginHelper.DecodeAsciiHex(localPdfWriteStream, localPdfReadStream);
                            fullDecode = true;
                            break;
                        case "/ASCII85Decode":
                        case "/A85":
                            PluginHelper.DecodeAscii85(localPdfWriteStream, localPdfReadStream);
                            fullDecode = true;
                            break;
                        case "/RunLengthDecode":
                        case "/RL":
                            PluginHelper.DecodeRunLength(localPdfWriteStream, localPdfReadStream);
                            fullDecode = true;
                            break;
                        case "/FlateDecode":
                        case "/Fl":
                            // InflateToStreamEnd stops at the end of the compressed data and
                            // leaves the input positioned at the first unused byte. InflateData
                            // lets ProcessZlib consume everything and swallow errors.
                            if (alternateDecode)
                            {
                                InflateToStreamEnd(localPdfWriteStream, localPdfReadStream);
                            }
                            else
                            {
                                InflateData(localPdfWriteStream, localPdfReadStream);
                            }
                            // When a parameter dictionary is present, the inflated data is swapped
                            // into the input position and ApplyPredictor writes the unpredicted
                            // rows into the cleared buffer. Without a dictionary, the inflated
                            // bytes are this step's output as they are.
                            PdfCosDictionary cosDictionary = decodeParameters[i] as PdfCosDictionary;
                            if (cosDictionary != null)
                            {
                                // swap streams
                                if ((localPdfWriteStream == source))
                                {
                                    localPdfWriteStream = new PdfBlockStream();
                                }
                                var temp = localPdfWriteStream;
                                localPdfWriteStream = localPdfReadStream;
                                localPdfReadStream = temp;
                                localPdfReadStream.SetLength(0L, false);
                                ApplyPredictor(localPdfWriteStream, cosDictionary, localPdfReadStream);
                            }
                            fullDecode = true;
                            break;
                        case "/CCITTFaxDecode":
                        case "/CCF":
                            // The decode parameters at this index, possibly null, configure the
                            // StreamSet that decodes this step.
                            var fileSet = new StreamSet(decodeParameters[i] as PdfCosDictionary);
                            fileSet.SortBuilder(localPdfWriteStream, localPdfReadStream);
                            fullDecode = true;
                            break;
                        case "/JBIG2Decode":
                        case "/JBIG2":
                            // Any exception from the JBIG2 decoder empties the output, so a failed
                            // step yields nothing rather than a partial image. Any later filter
                            // then reads empty input.
                            try
                            {
                                QueueResolver queue = new QueueResolver(decodeParameters[i] as PdfCosDictionary);
                                queue.DecodeJbig2(localPdfWriteStream, localPdfReadStream);
                            }
                            catch
                            {
                                localPdfReadStream.SetLength(0L, false);
                            }
                            fullDecode = true;
                            break;
                        case "/DCTDecode":
                        case "/DCT":
                            if (decodeImages)
                            {
                                // AlternateDecode is stored on the GroupStream. The decode call
                                // itself passes false and true for its own two flags.
                                GroupStream groupStream = new GroupStream(decodeParameters[i] as PdfCosDictionary)
                                {
                                    AlternateDecode = alternateDecode
                                };
                                groupStream.DecodeJpeg(localPdfWriteStream, localPdfReadStream, false, true);
                            }
                            else
                            {
                                // copy raw
                                localPdfReadStream = localPdfWriteStream;
                            }
                            fullDecode = true;
                            break;
                        case "/JPXDecode":
                        case "/JPX":
                            if (decodeImages)
                            {
                                // A JPX failure clears the output in the same way as a JBIG2
                                // failure. The two ref values keep whatever the decoder set before
                                // it threw.
                                try
                                {
                                    TextFileSet resolver = new TextFileSet();
                                    resolver.DecodeJpx(localPdfWriteStream, localPdfReadStream, ref jpxValue1, ref jpxValue2);
                                }
                                catch (Exception)
                                {
                                    localPdfReadStream.SetLength(0L, false);
                                }
                            }
                            else
                            {
                                // copy raw
                                localPdfReadStream = localPdfWriteStream;
                            }
                            fullDecode = true;
                            break;
                        case "/LZWDecode":
                        case "/LZW":
                            // Unlike the JBIG2 and JPX steps, an LZW exception is swallowed
                            // without clearing the output, so any bytes written before the failure
                            // are kept.
                            LineContext output = new LineContext(decodeParameters[i] as PdfCosDictionary);
                            output.ReduceContext();
                            try
                            {
                                output.AllocateStream(localPdfWriteStream, localPdfReadStream);
                            }
                            catch
                            {
                            }
                            fullDecode = true;
                            break;
                        default:
                            decodeRequired = false;
                            break;
                    }
                }
                // If no filter was recognised, the possibly wrapped source is the result.
                // Otherwise the buffer last written to is the result.
                if (!fullDecode)
                {
                    resultStream = localPdfWriteStream;
                }
                else
                {
                    resultStream = localPdfReadStream;
                }
            }
            else if (((filters == null) || (filters.Length == 0)))
            {
                // With no filters, the data comes back undecoded, wrapped when needed, and at
                // whatever position it had.
                resultStream = source as PdfBlockStream ?? new PdfBlockStream(source);
            }
            if (((resultStream != null) && (filters != null)))
            {
                if ((filters.Length > 0))
                {
                    resultStream.Position = 0L;
                }
            }
            // Both branches above leave a PdfBlockStream in resultStream, so this cast does not
            // produce null.
            result = (resultStream as PdfBlockStream);
            return;
        }

        /// <summary>
        /// Decodes PDF RunLength data. A length byte from 0 to 127 is followed by length+1 literal
        /// bytes. A length byte from 129 to 255 repeats the next byte 257-length times. The value
        /// 128, or the end of input, stops decoding. For example, 0x02 a b c gives abc, and 0xFE x
        /// gives xxx.
        /// </summary>
        internal static void DecodeRunLength(Stream source, PdfBlockStream destination)
        {
            // Sized for the longest literal run: 128 bytes, from length byte 127.
            byte[] buffer = new byte[128];
            int length = 0;
            int readBytes = 0;
            do
            {
                length = source.ReadByte();
                if (length == 128 || length == -1)
                {
                    break;
                }

                if (length < 128)
                {
                    readBytes = source.Read(buffer, 0, length + 1);
                    destination.Write(buffer, 0, readBytes);
                    // A short literal run is still written with the bytes that were available, and
                    // then decoding stops.
                    if (readBytes == length + 1)
                    {
                        continue;
                    }
                    break;
                }
                else
                {
                    // length is between 129 and 255
                    int b = source.ReadByte();
                    if (b == -1)
                    {
                        break;
                    }

                    // For length 0xFE = 254 the loop runs 257-254 = 3 times. For 0x81 = 129 it
                    // runs 128 times, the longest repeat.
                    for (int i = 0; i < 257 - length; i++)
                    {
                        destination.WriteByte((byte)b);
                    }
                }
            }
            while (true);

            // Rewinds so the next filter or caller reads from the start.
            destination.Position = 0L;
            return;
        }

        /// <summary>
        /// Turns pairs of hex characters into bytes and skips whitespace. The character '&gt;' (62)
        /// ends the data, and any other character stops decoding, keeping what was already written.
        /// Characters accepted by StubInvoker.BatchBuildStream are converted by ReduceStream. The
        /// value of the first character of a pair is shifted left by 4 and OR-ed with the value of
        /// the second.
        /// </summary>
        internal static void DecodeAsciiHex(Stream source, PdfBlockStream destination)
        {
            // decode hex stream
            int char1 = 0;
            int decoded = 0;
            // True while the first character of a pair is waiting for its partner.
            bool first = false;
            do
            {
                int input = source.ReadByte();
                if (input < 0)
                {
                    break;
                }

                if (StubInvoker.BatchBuildStream(input))
                {
                    if (!first)
                    {
                        char1 = StubInvoker.ReduceStream(input);
                        first = true;
                    }
                    else
                    {
                        decoded = StubInvoker.ReduceStream(input);
                        decoded = (char1 << 4) | decoded;
                        destination.WriteByte((byte)decoded);
                        first = false;
                    }
                }
                else if (input == 62)
                {
                    // end
                    if (!first)
                    {
                        break;
                    }

                    // An odd character count before '>' writes the pending character as the high
                    // nibble with a low nibble of 0. A pending character at the end of input
                    // without '>' is dropped.
                    decoded = char1 << 4;
                    destination.WriteByte((byte)decoded);
                    break;
                }
                else if (!AssemblySerializer.IsPdfWhiteSpace(input))
                {
                    break;
                }
            }
            while (true);

            destination.Position = 0L;
            return;
        }

        /// <summary>
        /// Decodes ASCII base-85 data. Five characters from '!' to 'u' form one big-endian 4-byte
        /// group. The character 'z' stands for four zero bytes. '~' ends the data, and a partial
        /// group at that point yields one byte fewer than it has characters. Whitespace is skipped,
        /// any other character stops decoding, and a partial group cut off by the end of input
        /// without '~' is dropped.
        /// </summary>
        internal static void DecodeAscii85(Stream source, PdfBlockStream destination)
        {
            // char1 counts the digits already in the current group, from 0 to 4. decoded
            // accumulates their base-85 value.
            int char1 = 0;
            int decoded = 0;
            do
            {
                int input = source.ReadByte();
                if (input < 0)
                {
                    break;
                }

                // Characters 33 to 117 ('!' to 'u') are digits 0 to 84.
                if (input >= 33 && input <= 117)
                {
                    if (char1 == 4)
                    {
                        // The fifth digit completes the group. Values above int.MaxValue wrap in
                        // C#'s default unchecked arithmetic, but the low 32 bits, and so the four
                        // bytes, stay correct. Example: "!!!!#" is 0,0,0,0,2 and gives 00 00 00
                        // 02.
                        decoded = (decoded * 85) + (input - 33);
                        destination.WriteByte((byte)((decoded >> 24) & 0xFF));
                        destination.WriteByte((byte)((decoded >> 16) & 0xFF));
                        destination.WriteByte((byte)((decoded >> 8) & 0xFF));
                        destination.WriteByte((byte)(decoded & 0xFF));
                        decoded = 0;
                        char1 = 0;
                    }
                    else
                    {
                        decoded = (decoded * 85) + (input - 33);
                        char1++; // read next octet
                    }
                }
                else if (input == 122 && char1 == 0)
                {
                    destination.WriteByte((byte)0);
                    destination.WriteByte((byte)0);
                    destination.WriteByte((byte)0);
                    destination.WriteByte((byte)0);
                }
                else
                {
                    // The byte after '~' is read and consumed without being checked.
                    if (input == 126)
                    {
                        input = source.ReadByte();
                        // A partial group of n digits gives n-1 bytes. The value is scaled by the
                        // missing powers of 85 (85^3 = 614125, 85^2 = 7225, 85), and ones are
                        // added across every byte that will be dropped, so any carry from the
                        // missing digits reaches the bytes that are kept. Zero or one leftover
                        // digit writes nothing.
                        switch (char1)
                        {
                            case 0:
                                break;
                            case 1:
                                break;
                            case 2:
                                decoded = (decoded * 614125) + 16777215;
                                destination.WriteByte((byte)((decoded >> 24) & 0xFF));
                                break;
                            case 3:
                                decoded = (decoded * 7225) + 65535;
                                destination.WriteByte((byte)((decoded >> 24) & 0xFF));
                                destination.WriteByte((byte)((decoded >> 16) & 0xFF));
                                break;
                            case 4:
                                decoded = (decoded * 85) + 255;
                                destination.WriteByte((byte)((decoded >> 24) & 0xFF));
                                destination.WriteByte((byte)((decoded >> 16) & 0xFF));
                                destination.WriteByte((byte)((decoded >> 8) & 0xFF));
                                break;
                        }
                        break;
                    }
                    else if (!AssemblySerializer.IsPdfWhiteSpace(input))
                    {
                        // invalid character
                        break;
                    }
                }
            } while (true);
            destination.Position = 0L;
            return;
        }

        /// <summary>
        /// Streams the source through an OutlineScope codec in the given mode, 4 KB at a time,
        /// appending to destination from its current position. The return value is the byte count
        /// written: a destination at 100 before and 350 after gives 250. Exceptions inside the
        /// loop, flush or release are swallowed, so bad input returns whatever was produced.
        /// Afterwards destination is rewound to 0, not to its starting position.
        /// </summary>
        private static long ProcessZlib(Stream source, Stream destination, DialogOptions mode)
        {
            long writePos = destination.Position;
            int ioBuffer = 4096;

            byte[] buffer = new byte[ioBuffer];

            var zlibStream = new OutlineScope(destination, mode, SelectionSettings.currentColor);
            try
            {
                int decodedLength = source.Read(buffer, 0, ioBuffer);

                while (decodedLength > 0)
                {
                    zlibStream.WriteCodecData(buffer, 0, decodedLength);
                    decodedLength = source.Read(buffer, 0, ioBuffer);
                }

                zlibStream.FlushCodec();
                zlibStream.ReleaseCodec();
            }
            catch
            {
            }
            long writeEndPos = destination.Position;
            destination.Position = 0L;
            return writeEndPos - writePos;
        }

        /// <summary>
        /// Feeds the source to the codec until WriteCodecData returns a positive count, which this
        /// method treats as the number of bytes of the last chunk that were not consumed. That is
        /// taken as the end of the compressed data. This needs a seekable source, and unlike
        /// ProcessZlib it catches no exceptions.
        /// </summary>
        private static void InflateToStreamEnd(Stream source, PdfBlockStream destination)
        {
            int ioBuffer = 4096;
            int usedInput = 0;
            byte[] buffer = new byte[ioBuffer];


            var zlibStream = new OutlineScope(destination, DialogOptions.dataMap, SelectionSettings.currentColor);
            int decodedLength = source.Read(buffer, 0, ioBuffer);

            while (decodedLength > 0)
            {
                usedInput = zlibStream.WriteCodecData(buffer, 0, decodedLength);
                if (usedInput > 0)
                {
                    // unused input available
                    // need to adjust the position of the read stream to the first unused input byte
                    source.Position = source.Position - usedInput;
                    break;
                }

                decodedLength = source.Read(buffer, 0, ioBuffer);
            }

            // The codec is flushed before release so the tail of the output lands in destination,
            // which is then rewound.
            zlibStream.FlushCodec();
            zlibStream.ReleaseCodec();
            destination.Position = 0L;
            return;
        }

        /// <summary>
        /// Reads the source from its current position, without rewinding it, into a new buffer that
        /// is rewound to 0.
        /// </summary>
        internal static PdfBlockStream InflateData(Stream source)
        {
            PdfBlockStream output = new PdfBlockStream();
            ProcessZlib(source, output, DialogOptions.dataMap);
            return output;
        }

        /// <summary>
        /// Same as above, but into the caller's buffer, which ends up rewound to 0.
        /// </summary>
        internal static void InflateData(Stream source, PdfBlockStream destination)
        {
            ProcessZlib(source, destination, DialogOptions.dataMap);
            return;
        }

        /// <summary>
        /// Unlike the inflate helpers, this rewinds the source first, so the whole stream is
        /// processed no matter how far it was read before.
        /// </summary>
        internal static PdfBlockStream DeflateData(Stream source)
        {
            source.Position = 0L;
            PdfBlockStream output = new PdfBlockStream();
            ProcessZlib(source, output, DialogOptions.currentUrl);
            return output;
        }

        /// <summary>
        /// Returns the number of bytes ProcessZlib appended to destination.
        /// </summary>
        internal static long DeflateData(Stream source, Stream destination)
        {
            source.Position = 0L;
            return ProcessZlib(source, destination, DialogOptions.currentUrl);
        }

        /// <summary>
        /// Undoes the predictor named by /Predictor, with defaults of 0, 8 bits per component, 1
        /// color and 1 column. The values 0 and 1 copy the data, 2 selects the TIFF predictor, and
        /// 10 to 15 select the PNG predictor. Any other value writes nothing, and destination is
        /// rewound at the end.
        /// </summary>
        internal static void ApplyPredictor(Stream source, PdfCosDictionary decodeParameters, PdfBlockStream destination)
        {
            int predictor = decodeParameters.GetKeyValueAsInt("/Predictor", 0);
            int bitsPerComponent = decodeParameters.GetKeyValueAsInt("/BitsPerComponent", 8);
            int colors = decodeParameters.GetKeyValueAsInt("/Colors", 1);
            int columns = decodeParameters.GetKeyValueAsInt("/Columns", 1);

            // Row size in whole bytes, rounded up. For example, 1 bit per component, 1 color and
            // 10 columns give (10+7)/8 = 2 bytes.
            int bytesPerRow = ((bitsPerComponent * colors * columns) + 7) / 8;
            // Pixel size in whole bytes, at least 1 for any nonzero depth. For example, 8 bits and
            // 3 colors give 3, and 1 bit and 1 color give 1.
            int bytesPerPixel = ((bitsPerComponent * colors) + 7) / 8;

            switch (predictor)
            {
                // The cast requires source to be a PdfBlockStream, as DecodeFilters always
                // provides.
                case 0:
                    (source as PdfBlockStream).WriteTo(destination);
                    break;
                // The data is copied unchanged in 64 KB chunks.
                case 1:
                    var buffer = new byte[65536];

                    while(true)
                    {
                        var readLen = source.Read(buffer, 0, buffer.Length);
                        if(readLen <= 0)
                        {
                            break;
                        }
                        destination.Write(buffer, 0, readLen);
                    }
                    break;
                case 2:
                    TiffPredictor(source, bytesPerRow, columns, colors, bitsPerComponent, destination);
                    break;
                // All six values are treated alike, because each PNG row carries its own filter
                // type byte.
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    PngPredictor(source, bytesPerRow, bytesPerPixel, destination);
                    break;
            }
            destination.Position = 0L;
            return;
        }

        /// <summary>
        /// Undoes TIFF horizontal differencing row by row. Each component is its stored difference
        /// plus the previous component of the same color in that row, taken modulo
        /// 2^bitsPerComponent. For 8-bit gray, the row 10 5 3 decodes to 10 15 18. For 1-bit data
        /// the sum wraps, so 1+1 gives 0.
        /// </summary>
        private static void TiffPredictor(Stream source, int rowLength, int columns, int colors, int bitsPerComponent, PdfBlockStream destination)
        {
            byte[] input = new byte[rowLength];
            byte[] output = new byte[rowLength];
            // Holds the last restored value for each color. It is sized to at least 16 entries.
            int[] previous = new int[Math.Max(colors, 16)];
            int i = 0;
            for (; i < colors; i++)
            {
                previous[i] = 0;
            }

            do
            {
                // A partial final row ends decoding and is not written.
                if (source.Read(input, 0, input.Length) < input.Length)
                {
                    break;
                }

                // Cleared because components narrower than a byte are OR-ed into place below.
                Array.Clear(output, 0, output.Length);
                for (int col = 0; col < columns; col++)
                {
                    for (i = 0; i < colors; i++)
                    {
                        int originalComp = 0;
                        int index = col * colors + i;
                        // Sub-byte components are packed most significant bit first. For 2 bits
                        // per component, index 5 lies in byte 5>>2 = 1, shifted right by (3-1)*2 =
                        // 4. Bit depths other than 1, 2, 4, 8 and 16 leave the component at 0.
                        switch (bitsPerComponent)
                        {
                            case 1:
                                originalComp = (input[index >> 3] >> (7 - (index & 7))) & 0x1;
                                break;
                            case 2:
                                originalComp = (input[index >> 2] >> ((3 - (index & 3)) << 1)) & 0x3;
                                break;
                            case 4:
                                originalComp = (input[index >> 1] >> ((1 - (index & 1)) << 2)) & 0xF;
                                break;
                            case 8:
                                originalComp = input[index];
                                break;
                            case 16:
                                // 16-bit components are stored big-endian.
                                originalComp = (input[2 * index] << 8) | input[(2 * index) + 1];
                                break;
                        }
                        int restoredCol = (originalComp + previous[i]) % (1 << bitsPerComponent);
                        switch (bitsPerComponent)
                        {
                            case 1:
                                output[index >> 3] = (byte)(output[index >> 3] | (restoredCol << (7 - (index & 7))));
                                break;
                            case 2:
                                output[index >> 2] = (byte)(output[index >> 2] | (restoredCol << ((3 - (index & 3)) << 1)));
                                break;
                            case 4:
                                output[index >> 1] = (byte)(output[index >> 1] | (restoredCol << ((1 - (index & 1)) << 2)));
                                break;
                            case 8:
                                output[index] = (byte)restoredCol;
                                break;
                            case 16:
                                output[2 * index] = (byte)(restoredCol >> 8);
                                output[(2 * index) + 1] = (byte)restoredCol;
                                break;
                        }
                        previous[i] = restoredCol;
                    }
                }
                destination.Write(output, 0, output.Length);
                // Each row starts again from zero, so no differences carry across rows.
                Array.Clear(previous, 0, previous.Length); // reset
            } while (true);
            return;
        }

        /// <summary>
        /// Reverses PNG row filters. Each row is a filter type byte followed by rowLength bytes.
        /// Types 0 to 4 (None, Sub, Up, Average, Paeth) rebuild the row from the raw bytes, the
        /// already rebuilt bytes to the left, and the previous rebuilt row. previous starts zeroed,
        /// so the first row's Up, Average and Paeth see an all-zero row above.
        /// </summary>
        private static void PngPredictor(Stream source, int rowLength, int bytesPerPixel, PdfBlockStream destination)
        {
            byte[] lastRow = new byte[rowLength];
            byte[] current = new byte[rowLength];
            byte[] previous = new byte[rowLength];

            // Rewinding means the whole inflated buffer is read from the start, whatever its
            // position, so the source must be seekable.
            source.Position = 0L;

            int filter = 0;

            bool success = true;
            while (success)
            {
                filter = source.ReadByte();
                if (filter < 0)
                {
                    break;
                }
                // lastRow receives the raw, still filtered bytes of this row, and current receives
                // the rebuilt ones.
                int read = source.Read(lastRow, 0, rowLength);

                switch (filter)
                {
                    case 0:
                        Buffer.BlockCopy(lastRow, 0, current, 0, rowLength);
                        Buffer.BlockCopy(current, 0, previous, 0, rowLength);
                        break;
                    case 1: // sub
                        // The first pixel has no left neighbour, so its bytes are taken as they
                        // are.
                        for (int i = 0; i < bytesPerPixel; i++)
                        {
                            current[i] = lastRow[i];
                        }

                        for (int i = bytesPerPixel; i < rowLength; i++)
                        {
                            current[i] = (byte)(lastRow[i] + current[i - bytesPerPixel]);
                        }

                        Array.Copy(current, previous, rowLength);
                        break;
                    case 2: //up
                        for (int i = 0; i < rowLength; i++)
                        {
                            current[i] = (byte)(lastRow[i] + previous[i]);
                        }
                        Array.Copy(current, previous, rowLength);
                        break;
                    case 3: // Average
                        for (int i = 0; i < bytesPerPixel; i++)
                        {
                            // With no left neighbour only half the byte above is added. Raw 10
                            // with 100 above gives 60.
                            current[i] = (byte)(lastRow[i] + (previous[i] / 2));
                        }

                        for (int i = bytesPerPixel; i < rowLength; i++)
                        {
                            // The sum is computed in int before halving, so a left of 200 and an
                            // above of 100 give 150 instead of wrapping at 256. The result is then
                            // added to the raw byte modulo 256.
                            current[i] = (byte)(lastRow[i] + ((current[i - bytesPerPixel] + previous[i]) / 2));
                        }

                        Array.Copy(current, previous, rowLength);
                        break;
                    case 4: // Paeth
                        for (int i = 0; i < bytesPerPixel; i++)
                        {
                            // With left and upper-left both 0, the Paeth choice reduces to the
                            // byte above.
                            current[i] = (byte)(lastRow[i] + PaethPredictor(0, previous[i], 0));
                        }

                        for (int i = bytesPerPixel; i < rowLength; i++)
                        {
                            current[i] = (byte)(lastRow[i] + PaethPredictor(current[i - bytesPerPixel], previous[i], previous[i - bytesPerPixel]));
                        }

                        Array.Copy(current, previous, rowLength);
                        break;
                    // An unknown filter type ends the loop once the write below has run for this
                    // row.
                    default:
                        success = false;
                        break;
                }

                destination.Write(current, 0, rowLength);
                // A short final row is still written with its stale tail bytes, and then decoding
                // stops.
                if (read < rowLength)
                {
                    success = false;
                }
            }
            return;
        }

        /// <summary>
        /// Decodes Adam7-interlaced PNG data. It first unfilters each of the seven reduced passes
        /// into a temporary buffer, then scatters every pass pixel to its place in a width×height
        /// image held in destination, which is resized to width*height*bytesPerPixel and returned.
        /// Each pass row is a filter byte followed by widths[pass]*bytesPerPixel bytes.
        /// </summary>
        internal static PdfBlockStream UnfilterInterlacedPasses(Stream source, int width, int height, int bytesPerPixel, PdfBlockStream destination)
        {
            int[] widths = new int[7];
            int[] heights = new int[7];
            // Pass sizes follow the Adam7 grid. A 10×10 image gives pass pixel counts 2×2, 1×2,
            // 3×1, 2×3, 5×2, 5×5 and 10×5, which add up to 100.
            widths[0] = (width + 7) / 8;
            heights[0] = (height + 7) / 8;
            widths[1] = (width + 3) / 8;
            heights[1] = (height + 7) / 8;
            widths[2] = (width + 3) / 4;
            heights[2] = (height + 3) / 8;
            widths[3] = (width + 1) / 4;
            heights[3] = (height + 3) / 4;
            widths[4] = (width + 1) / 2;
            heights[4] = (height + 1) / 4;
            widths[5] = width / 2;
            heights[5] = (height + 1) / 2;
            widths[6] = width;
            heights[6] = height / 2;
            for (int pass = 0; pass < 7; pass++)
            {
                // A pass without columns has no rows either, not even filter bytes.
                if (widths[pass] == 0)
                {
                    heights[pass] = 0;
                }
            }

            var raw = new PdfBlockStream();

            // Each pass gets fresh zeroed buffers, so its first row sees an all-zero row above.
            for (int pass = 0; pass < 7; pass++)
            {
                int rowSize = widths[pass] * bytesPerPixel;
                byte[] input = new byte[rowSize];
                byte[] lastRow = new byte[rowSize];
                byte[] previous = new byte[rowSize];

                int row = 0;
                int filter = 0;
                while (row < heights[pass])
                {
                    filter = source.ReadByte();
                    // The read count is not checked. At the end of input ReadByte returns -1,
                    // which matches no case, so lastRow is written again unchanged.
                    source.Read(input, 0, rowSize);
                    row++;

                    // The filter arithmetic is the same as in PngPredictor, with lastRow holding
                    // the rebuilt row and input the raw one.
                    switch (filter)
                    {
                        case 0:
                            Buffer.BlockCopy(input, 0, lastRow, 0, rowSize);
                            Buffer.BlockCopy(lastRow, 0, previous, 0, rowSize);
                            break;
                        case 1:
                            for (int i = 0; i < bytesPerPixel; i++)
                            {
                                lastRow[i] = input[i];
                            }
                            for (int i = bytesPerPixel; i < rowSize; i++)
                            {
                                lastRow[i] = (byte)(input[i] + lastRow[i - bytesPerPixel]);
                            }
                            Array.Copy(lastRow, previous, rowSize);
                            break;
                        case 2:
                            for (int i = 0; i < rowSize; i++)
                            {
                                lastRow[i] = (byte)(input[i] + previous[i]);
                            }
                            Array.Copy(lastRow, previous, rowSize);
                            break;
                        case 3:
                            for (int i = 0; i < bytesPerPixel; i++)
                            {
                                lastRow[i] = (byte)(input[i] + previous[i] / 2);
                            }
                            for (int i = bytesPerPixel; i < rowSize; i++)
                            {
                                lastRow[i] = (byte)(input[i] + ((lastRow[i - bytesPerPixel] + previous[i]) / 2));
                            }
                            Array.Copy(lastRow, previous, rowSize);
                            break;
                        case 4:
                            for (int i = 0; i < bytesPerPixel; i++)
                            {
                                lastRow[i] = (byte)(input[i] + PaethPredictor(0, previous[i], 0));
                            }
                            for (int i = bytesPerPixel; i < rowSize; i++)
                            {
                                lastRow[i] = (byte)(input[i] + PaethPredictor(lastRow[i - bytesPerPixel], previous[i], previous[i - bytesPerPixel]));
                            }
                            Array.Copy(lastRow, previous, rowSize);
                            break;
                    }

                    raw.Write(lastRow, 0, rowSize);
                }
            }
            // Rewound so the scatter phase reads the unfiltered passes from the start, in pass
            // order.
            raw.Position = 0L;
            // Every pixel of the image belongs to exactly one pass, so the positioned writes below
            // fill the whole buffer.
            destination.SetLength(width * height * bytesPerPixel);

            var pixel = new byte[bytesPerPixel];
            int yPos = 0;
            int xPos = 0;

            for (int pass = 0; pass < 7; pass++)
            {
                // In this loop col counts the rows of the pass and row counts its columns, so xPos
                // becomes the image row and yPos the image column.
                for (int col = 0; col < heights[pass]; col++)
                {
                    for (int row = 0; row < widths[pass]; row++)
                    {
                        int readBytes = raw.Read(pixel, 0, pixel.Length);
                        // Pass starting points and steps (row, column): pass 0 (0,0) step 8×8;
                        // pass 1 (0,4) step 8×8; pass 2 (4,0) step 8×4; pass 3 (0,2) step 4×4;
                        // pass 4 (2,0) step 4×2; pass 5 (0,1) step 2×2; pass 6 (1,0) step 2×1.
                        switch (pass)
                        {
                            case 0:
                                yPos = 8 * row;
                                xPos = 8 * col;
                                break;
                            case 1:
                                yPos = (8 * row) + 4;
                                xPos = 8 * col;
                                break;
                            case 2:
                                yPos = 4 * row;
                                xPos = (8 * col) + 4;
                                break;
                            case 3:
                                yPos = (4 * row) + 2;
                                xPos = 4 * col;
                                break;
                            case 4:
                                yPos = 2 * row;
                                xPos = (4 * col) + 2;
                                break;
                            case 5:
                                yPos = (2 * row) + 1;
                                xPos = 2 * col;
                                break;
                            case 6:
                                yPos = row;
                                xPos = (2 * col) + 1;
                                break;
                        }
                        // Byte offset of the pixel in row-major order. Row 2, column 3, width 10
                        // and 3 bytes per pixel give (2*10+3)*3 = 69.
                        destination.Position = ((xPos * width) + yPos) * bytesPerPixel;
                        destination.Write(pixel, 0, pixel.Length);
                    }
                }
            }
            return destination;
        }

        /// <summary>
        /// Paeth predictor. It estimates left+above-upperLeft and returns whichever neighbour lies
        /// closest to that estimate. Here va is |above-upperLeft|, the distance of the estimate
        /// from left; vb is |left-upperLeft|, its distance from above; and vc is
        /// |left+above-2*upperLeft|, its distance from upperLeft.
        /// </summary>
        private static int PaethPredictor(int left, int above, int upperLeft)
        {
            int p = above - upperLeft;
            int pa = left - upperLeft;
            int pb = p + pa;
            int va = System.Math.Abs(p);
            int vb = System.Math.Abs(pa);
            int vc = System.Math.Abs(pb);

            // Ties favour left, then above, then upperLeft. For left 10, above 20 and upperLeft
            // 15, the distances are 5, 5 and 0, so 15 is returned.
            if (va <= vb && va <= vc)
            {
                return left;
            }

            if (vb <= vc)
            {
                return above;
            }

            return upperLeft;
        }
    }
}
