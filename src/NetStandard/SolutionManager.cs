/*
 * Builds a PDF image stream from the directory entries of one TIFF frame. DirectoryEntries has to
 * be filled first. ReadBitsPerSample, ReadExtraSamples, ReadColorMap and ReadImageData then pull
 * sample sizes, palette and strip or tile bytes from the reader's SourceStream, and
 * CreateFrameStream turns this state into an image stream with a color space. When deferData is
 * false, the pixel data is decoded, rearranged and deflated or CCITT-encoded at once. When it is
 * true, the returned stream carries SaveImageData and SaveAlphaData callbacks, which re-read the
 * strips and write them through the save security handler later. The strip layout arrays, the
 * three fields CreateFrameStream sets and the alphaNonOpaque flag are the state these paths share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds the state of one frame. Each Read method fills part of it, and CreateFrameStream and
    /// the save callbacks consume it, so one instance serves one frame.
    /// </summary>
    internal class SolutionManager
    {
        /// <summary>
        /// validator supplies SourceStream, BigEndian and the ReadUInt16/ReadUInt32 calls that
        /// every read here goes through. currentUrl fixes for the life of the instance whether
        /// pixel data is built now or written by callbacks at save time. The collections start
        /// empty, so the list and dictionary properties never return null.
        /// </summary>
        internal SolutionManager(DatabaseAttribute validator, bool currentUrl)
        {
            this.tiffReader = validator;
            this.deferData = currentUrl;
            this.directoryEntries = new Dictionary<BitmapScope, ReferenceAttribute>();
            this.stripDataList = new List<byte[]>();
            this.tileDataList = new List<byte[]>();
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so entries added through it are the ones
        /// every property and Read method looks up. JoinTiles also changes it: it rewrites the
        /// lastCaption value to 1 and removes the handlerEnabled entry.
        /// </summary>
        internal Dictionary<BitmapScope, ReferenceAttribute> DirectoryEntries
        {
            get
            {
                return this.directoryEntries;
            }
        }

        /// <summary>
        /// Filled by ReadStrips with one byte array per strip in file order, or by JoinTiles with a
        /// single array holding the whole image. The in-memory branches of CreateImageDataStream
        /// read only this list, never TileData.
        /// </summary>
        internal List<byte[]> StripData
        {
            get
            {
                return this.stripDataList;
            }
        }

        /// <summary>
        /// Raw tile bytes, still in their stored compression, in the order of the offsets array.
        /// JoinTiles consumes them.
        /// </summary>
        internal List<byte[]> TileData
        {
            get
            {
                return this.tileDataList;
            }
        }

        /// <summary>
        /// Interleaved 8-bit R, G, B triples, one per palette index, as ReadColorMap produces them.
        /// CreateFrameStream turns them into an Indexed color space; when it is null, that case
        /// falls back to DeviceGray.
        /// </summary>
        internal byte[] ColorPalette
        {
            get
            {
                return this.colorPalette;
            }
            set
            {
                this.colorPalette = value;
            }
        }

        /// <summary>
        /// One entry per sample in a pixel. Element 0 serves as BitsPerComponent everywhere, and
        /// the length serves as the Colors count and as the pixel stride in SplitRgbAlpha.
        /// </summary>
        internal uint[] SampleBitCounts
        {
            get
            {
                return this.sampleBitCounts;
            }
            set
            {
                this.sampleBitCounts = value;
            }
        }

        /// <summary>
        /// Only whether this is null matters to the code shown here: non-null switches on alpha
        /// splitting, the SMask output and the dropping of every fourth byte in the save callbacks.
        /// </summary>
        internal uint[] ExtraSamples
        {
            get
            {
                return this.extraSamples;
            }
            set
            {
                this.extraSamples = value;
            }
        }

        /// <summary>
        /// Returns -1 when the addressPosition entry is missing, so callers that size buffers from
        /// it must already have the entry.
        /// </summary>
        internal int PixelWidth
        {
            get
            {
                int result = -1;
                if (this.directoryEntries.ContainsKey(BitmapScope.addressPosition))
                {
                    result = (int)this.directoryEntries[BitmapScope.addressPosition].ValueOrOffset;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns -1 when the windowDisposed entry is absent. JoinTiles uses it as the number of
        /// rows in the joined image.
        /// </summary>
        internal int PixelHeight
        {
            get
            {
                int result = -1;
                if (this.directoryEntries.ContainsKey(BitmapScope.windowDisposed))
                {
                    result = (int)this.directoryEntries[BitmapScope.windowDisposed].ValueOrOffset;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns 0.0 when the dataSet entry is absent. The value passes through an int cast
        /// before it becomes the double result, so a resolution of 72.5 comes back as 72.
        /// </summary>
        internal double ResolutionX
        {
            get
            {
                double result = 0.0;
                if (this.directoryEntries.ContainsKey(BitmapScope.dataSet))
                {
                    result = (int)this.directoryEntries[BitmapScope.dataSet].RationalValue;
                }
                return result;
            }
        }

        /// <summary>
        /// Same as ResolutionX, but for the rootGenerator entry: 0.0 when it is missing, and any
        /// fraction is dropped by the int cast.
        /// </summary>
        internal double ResolutionY
        {
            get
            {
                double result = 0.0;
                if (this.directoryEntries.ContainsKey(BitmapScope.rootGenerator))
                {
                    result = (int)this.directoryEntries[BitmapScope.rootGenerator].RationalValue;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns -1 when the dataHandle entry is missing. JoinTiles treats any value of zero or
        /// below as a reason to skip joining.
        /// </summary>
        internal int TilePixelWidth
        {
            get
            {
                int result = -1;
                if (this.directoryEntries.ContainsKey(BitmapScope.dataHandle))
                {
                    result = (int)this.directoryEntries[BitmapScope.dataHandle].ValueOrOffset;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns -1 when the childPath entry is missing, with the same effect on JoinTiles as a
        /// missing tile width.
        /// </summary>
        internal int TilePixelHeight
        {
            get
            {
                int result = -1;
                if (this.directoryEntries.ContainsKey(BitmapScope.childPath))
                {
                    result = (int)this.directoryEntries[BitmapScope.childPath].ValueOrOffset;
                }
                return result;
            }
        }

        /// <summary>
        /// Tile entries win over strip entries: when both parentValues and currentKeywords exist,
        /// the tiles are read and joined into StripData and the strip entries are never looked at.
        /// Strips are read only when both timer and nextGenerator exist. With neither pair present,
        /// nothing is read.
        /// </summary>
        internal void ReadImageData()
        {
            if (this.directoryEntries.ContainsKey(BitmapScope.parentValues) && this.directoryEntries.ContainsKey(BitmapScope.currentKeywords))
            {
                this.ReadTiles();
                this.JoinTiles();
                return;
            }
            if (this.directoryEntries.ContainsKey(BitmapScope.timer) && this.directoryEntries.ContainsKey(BitmapScope.nextGenerator))
            {
                this.ReadStrips();
            }
        }

        /// <summary>
        /// Reads the tile offsets array and the tile byte counts array, then copies each tile's
        /// bytes into tileDataList. Any failed check returns early and keeps whatever tiles were
        /// already added. Calling it twice appends the tiles a second time.
        /// </summary>
        internal void ReadTiles()
        {
            if (this.directoryEntries.ContainsKey(BitmapScope.parentValues) && this.directoryEntries.ContainsKey(BitmapScope.currentKeywords))
            {
                ReferenceAttribute pinup = this.directoryEntries[BitmapScope.parentValues];
                // More than one value means the array is stored in the file at ValueOrOffset. The
                // check assumes the smallest size of 2 bytes per value, so 10 values at offset 100
                // need a source at least 120 bytes long.
                if (pinup.ValueCount > 1U && !this.FitsInStream(pinup.ValueOrOffset, (long)pinup.ValueCount * 2L))
                {
                    return;
                }
                // A ValueCount of 0 gives an empty array. The loop below then reads nothing, and
                // no tiles are added later.
                uint[] objectStreamOffsets = new uint[pinup.ValueCount];
                if (objectStreamOffsets.Length == 1)
                {
                    // A single value is held inline in ValueOrOffset itself, so no seek is needed.
                    objectStreamOffsets[0] = pinup.ValueOrOffset;
                }
                else
                {
                    this.tiffReader.SourceStream.Seek(pinup.ValueOrOffset, SeekOrigin.Begin);
                    for (int i = 0; i < objectStreamOffsets.Length; i++)
                    {
                        // A FieldType of addressPosition reads 32-bit values; any other FieldType
                        // reads 16-bit values.
                        if (pinup.FieldType == ComponentAttribute.addressPosition)
                        {
                            objectStreamOffsets[i] = this.tiffReader.ReadUInt32();
                        }
                        else
                        {
                            objectStreamOffsets[i] = this.tiffReader.ReadUInt16();
                        }
                    }
                }
                // The byte counts get the same inline-or-seek treatment as the offsets. The
                // reader's position left over from the offsets is irrelevant because the code
                // seeks again.
                ReferenceAttribute revert = this.directoryEntries[BitmapScope.currentKeywords];
                if (revert.ValueCount > 1U && !this.FitsInStream(revert.ValueOrOffset, (long)revert.ValueCount * 2L))
                {
                    return;
                }
                uint[] objectStreamLengths = new uint[revert.ValueCount];
                if (objectStreamLengths.Length == 1)
                {
                    objectStreamLengths[0] = revert.ValueOrOffset;
                }
                else
                {
                    this.tiffReader.SourceStream.Seek(revert.ValueOrOffset, SeekOrigin.Begin);
                    for (int j = 0; j < objectStreamLengths.Length; j++)
                    {
                        if (revert.FieldType == ComponentAttribute.addressPosition)
                        {
                            objectStreamLengths[j] = this.tiffReader.ReadUInt32();
                        }
                        else
                        {
                            objectStreamLengths[j] = this.tiffReader.ReadUInt16();
                        }
                    }
                }
                // Offsets and byte counts are paired by index. If their counts differ, no tile
                // bytes are read at all.
                if (objectStreamLengths.Length != objectStreamOffsets.Length)
                {
                    return;
                }
                for (int k = 0; k < objectStreamOffsets.Length; k++)
                {
                    // Each tile must lie wholly inside the source and be no longer than
                    // int.MaxValue. This also makes the int cast for the array size below hold.
                    if (!this.FitsInStream(objectStreamOffsets[k], objectStreamLengths[k]))
                    {
                        return;
                    }
                    byte[] objectStreamBytes = new byte[(int)objectStreamLengths[k]];
                    this.tiffReader.SourceStream.Seek(objectStreamOffsets[k], SeekOrigin.Begin);
                    // A short read stops the loop and drops this tile. Earlier tiles stay in the
                    // list.
                    if (this.tiffReader.SourceStream.Read(objectStreamBytes, 0, objectStreamBytes.Length) != objectStreamBytes.Length)
                    {
                        return;
                    }
                    this.tileDataList.Add(objectStreamBytes);
                }
            }
        }

        /// <summary>
        /// Fills stripOffsets and stripByteCounts from the timer and nextGenerator entries, using
        /// the same inline-or-seek rule as ReadTiles. A null stripOffsets is the one signal
        /// ReadStrips and both save callbacks check for an unusable layout; stripByteCounts is not
        /// cleared in that case. Missing entries leave both arrays as they were.
        /// </summary>
        private void ReadStripLayout()
        {
            if (this.directoryEntries.ContainsKey(BitmapScope.timer) && this.directoryEntries.ContainsKey(BitmapScope.nextGenerator))
            {
                ReferenceAttribute noLockCollection = this.directoryEntries[BitmapScope.timer];
                // The 2-bytes-per-value bound check runs before any seek or allocation. When it
                // fails, stripOffsets is nulled.
                if (noLockCollection.ValueCount > 1U && !this.FitsInStream(noLockCollection.ValueOrOffset, (long)noLockCollection.ValueCount * 2L))
                {
                    this.stripOffsets = null;
                    return;
                }
                this.stripOffsets = new uint[noLockCollection.ValueCount];
                if (this.stripOffsets.Length == 1)
                {
                    this.stripOffsets[0] = noLockCollection.ValueOrOffset;
                }
                else
                {
                    this.tiffReader.SourceStream.Seek(noLockCollection.ValueOrOffset, SeekOrigin.Begin);
                    for (int el = 0; el < this.stripOffsets.Length; el++)
                    {
                        if (noLockCollection.FieldType == ComponentAttribute.addressPosition)
                        {
                            this.stripOffsets[el] = this.tiffReader.ReadUInt32();
                        }
                        else
                        {
                            this.stripOffsets[el] = this.tiffReader.ReadUInt16();
                        }
                    }
                }
                ReferenceAttribute parentAttribute = this.directoryEntries[BitmapScope.nextGenerator];
                if (parentAttribute.ValueCount > 1U && !this.FitsInStream(parentAttribute.ValueOrOffset, (long)parentAttribute.ValueCount * 2L))
                {
                    this.stripOffsets = null;
                    return;
                }
                // stripByteCounts is replaced here even if a later check fails. Callers must
                // therefore go by stripOffsets alone.
                this.stripByteCounts = new uint[parentAttribute.ValueCount];
                if (this.stripByteCounts.Length == 1)
                {
                    this.stripByteCounts[0] = parentAttribute.ValueOrOffset;
                }
                else
                {
                    this.tiffReader.SourceStream.Seek(parentAttribute.ValueOrOffset, SeekOrigin.Begin);
                    for (int i = 0; i < this.stripByteCounts.Length; i++)
                    {
                        if (parentAttribute.FieldType == ComponentAttribute.addressPosition)
                        {
                            this.stripByteCounts[i] = this.tiffReader.ReadUInt32();
                        }
                        else
                        {
                            this.stripByteCounts[i] = this.tiffReader.ReadUInt16();
                        }
                    }
                }
                // Nulling stripOffsets on a length mismatch means no caller indexes
                // stripByteCounts past its end while walking the offsets.
                if (this.stripByteCounts.Length != this.stripOffsets.Length)
                {
                    this.stripOffsets = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the layout, then copies each strip's bytes into stripDataList. It stops at the
        /// first strip that falls outside the source or reads short, and keeps the strips before
        /// it.
        /// </summary>
        private void ReadStrips()
        {
            this.ReadStripLayout();
            if (this.stripOffsets != null)
            {
                for (int j = 0; j < this.stripOffsets.Length; j++)
                {
                    // Besides the bounds check, this caps the length at int.MaxValue, which makes
                    // the int cast on the next line hold.
                    if (!this.FitsInStream(this.stripOffsets[j], this.stripByteCounts[j]))
                    {
                        return;
                    }
                    byte[] text = new byte[(int)this.stripByteCounts[j]];
                    this.tiffReader.SourceStream.Seek(this.stripOffsets[j], SeekOrigin.Begin);
                    if (this.tiffReader.SourceStream.Read(text, 0, text.Length) != text.Length)
                    {
                        return;
                    }
                    this.stripDataList.Add(text);
                }
            }
        }

        /// <summary>
        /// Puts the tiles read by ReadTiles together, row by row, into one uncompressed strip and
        /// marks the frame uncompressed; tiles of other compressions are left as they are.
        /// </summary>
        private void JoinTiles()
        {
            // Without a lastCaption entry, the tiles are treated as value 1 and copied without
            // decoding.
            int compression = this.directoryEntries.ContainsKey(BitmapScope.lastCaption) ? (int)this.directoryEntries[BitmapScope.lastCaption].ValueOrOffset : 1;
            int tileWidth = this.TilePixelWidth;
            int tileHeight = this.TilePixelHeight;
            // Joining needs sample sizes, a positive tile size, at least one tile and one of the
            // four handled values. Otherwise the frame keeps only TileData, and StripData stays as
            // it was.
            if (this.sampleBitCounts == null || tileWidth <= 0 || tileHeight <= 0 || this.tileDataList.Count == 0 ||
                (compression != 1 && compression != 5 && compression != 8 && compression != 32946))
            {
                return;
            }
            // Summing the sample sizes gives bits per pixel. Three samples of 8 bits make 24.
            int bits = 0;
            foreach (uint sampleBits in this.sampleBitCounts)
            {
                bits += (int)sampleBits;
            }
            // Bytes per tile row and per image row are rounded up to whole bytes. A 16-pixel tile
            // at 24 bits is (384 + 7) / 8 = 48 bytes; at 1 bit it is (16 + 7) / 8 = 2 bytes.
            int tileRow = (tileWidth * bits + 7) / 8;
            int row = (this.PixelWidth * bits + 7) / 8;
            // Tiles per row, rounded up so a partial tile at the right edge counts. A 100-pixel
            // image with 64-pixel tiles gives (100 + 63) / 64 = 2.
            int across = (this.PixelWidth + tileWidth - 1) / tileWidth;
            byte[] image = new byte[row * this.PixelHeight];
            PdfCosDictionary predictor = null;
            // A handlerEnabled value of 2 means the samples are differenced. Each tile is undone
            // on its own, with Columns set to the tile width, because every tile row starts its
            // own run of differences.
            if (this.directoryEntries.ContainsKey(BitmapScope.handlerEnabled) && this.directoryEntries[BitmapScope.handlerEnabled].ValueOrOffset == 2)
            {
                predictor = new PdfCosDictionary();
                predictor[PdfNames.Colors] = new PdfCosNumber((double)this.sampleBitCounts.Length);
                predictor[PdfNames.BitsPerComponent] = new PdfCosNumber((double)this.sampleBitCounts[0]);
                predictor[PdfNames.Columns] = new PdfCosNumber((double)tileWidth);
                predictor[PdfNames.Predictor] = new PdfCosNumber(2.0);
            }
            for (int t = 0; t < this.tileDataList.Count; t++)
            {
                Stream tile = new MemoryStream(this.tileDataList[t]);
                // Value 5 is decoded through a fresh LineContext; 8 and 32946 go through
                // PluginHelper.InflateData; value 1 is used as stored.
                if (compression == 5)
                {
                    tile = new LineContext((PdfCosDictionary)null).AllocateStream(tile);
                }
                else if (compression != 1)
                {
                    tile = PluginHelper.InflateData(tile);
                }
                if (predictor != null)
                {
                    PdfBlockStream unpredicted = new PdfBlockStream();
                    PluginHelper.ApplyPredictor(tile, predictor, unpredicted);
                    tile = unpredicted;
                }
                // Each decoded tile is read into a full-size tile buffer. Bytes the single Read
                // call does not fill stay zero.
                byte[] data = new byte[tileRow * tileHeight];
                tile.Read(data, 0, data.Length);
                // Tiles run left to right, then top to bottom; the parts past the image edges are
                // dropped.
                int x = (t % across) * tileRow;
                // Tile t sits in column t % across and row t / across. With across = 2, tile 3
                // lands at byte column tileRow and starts at pixel row tileHeight.
                int top = (t / across) * tileHeight;
                // Rows below the image bottom are skipped. Math.Min clips the right edge: with row
                // = 300 and tileRow = 192, the second tile column starts at x = 192 and copies 108
                // bytes per row.
                for (int y = 0; y < tileHeight && top + y < this.PixelHeight && x < row; y++)
                {
                    Array.Copy(data, y * tileRow, image, (top + y) * row + x, Math.Min(tileRow, row - x));
                }
            }
            // The whole image becomes one strip, which the lastCaption value 1 branch of
            // CreateImageDataStream writes as raw rows.
            this.stripDataList.Add(image);
            if (this.directoryEntries.ContainsKey(BitmapScope.lastCaption))
            {
                // After joining, the data is uncompressed and no longer differenced. Setting
                // lastCaption to 1 and dropping handlerEnabled keeps CreateFrameStream from
                // decoding it or undoing the predictor a second time.
                this.directoryEntries[BitmapScope.lastCaption].ValueOrOffset = 1;
            }
            this.directoryEntries.Remove(BitmapScope.handlerEnabled);
        }

        /// <summary>
        /// The test is written as length &lt;= Length - offset rather than adding the two. An
        /// offset of 900 with a length of 200 in a 1000-byte source fails, because 200 &gt; 100.
        /// </summary>
        private bool FitsInStream(long offset, long length)
        {
            Stream source = this.tiffReader.SourceStream;
            return offset >= 0L && length >= 0L && length <= int.MaxValue && offset <= source.Length && length <= source.Length - offset;
        }

        /// <summary>
        /// The file stores all red values, then all green, then all blue, each as a 16-bit value
        /// read high byte first. They are scaled to 0..255 with rounding and written interleaved as
        /// R, G, B per index. For example, 65535 gives 255 and 32768 gives 128.
        /// </summary>
        internal void ReadColorMap()
        {
            if (this.directoryEntries.ContainsKey(BitmapScope.managerToken))
            {
                ReferenceAttribute array = this.directoryEntries[BitmapScope.managerToken];
                // The palette has ValueCount bytes, three per entry. If ValueCount is not a
                // multiple of 3, the leftover bytes stay zero.
                this.colorPalette = new byte[array.ValueCount];
                int num = (int)(array.ValueCount / 3U);
                this.tiffReader.SourceStream.Seek(array.ValueOrOffset, SeekOrigin.Begin);
                byte[] shorts = new byte[2];
                for (int k = 0; k < num; k++)
                {
                    int sample = this.tiffReader.SourceStream.Read(shorts, 0, shorts.Length);
                    // The two bytes are combined high byte first, whatever byte order the reader
                    // reports.
                    int sample2 = (int)shorts[0] * 256 + (int)shorts[1];
                    this.colorPalette[3 * k] = (byte)(255.0 * (double)sample2 / 65535.0 + 0.5);
                }
                for (int l = 0; l < num; l++)
                {
                    int sample3 = this.tiffReader.SourceStream.Read(shorts, 0, shorts.Length);
                    int sample4 = (int)shorts[0] * 256 + (int)shorts[1];
                    this.colorPalette[3 * l + 1] = (byte)(255.0 * (double)sample4 / 65535.0 + 0.5);
                }
                for (int j = 0; j < num; j++)
                {
                    int sample5 = this.tiffReader.SourceStream.Read(shorts, 0, shorts.Length);
                    int sample6 = (int)shorts[0] * 256 + (int)shorts[1];
                    this.colorPalette[3 * j + 2] = (byte)(255.0 * (double)sample6 / 65535.0 + 0.5);
                }
            }
        }

        /// <summary>
        /// One value is kept inline. Otherwise the values are read from ValueOrOffset: a FieldType
        /// of dataMap means 16-bit values and anything else 32-bit ones. This is the reverse of the
        /// ReadTiles test, which selects 32-bit on addressPosition.
        /// </summary>
        internal void ReadBitsPerSample()
        {
            if (this.directoryEntries.ContainsKey(BitmapScope.namesInstance))
            {
                ReferenceAttribute grayscaleAttribute = this.directoryEntries[BitmapScope.namesInstance];
                if (grayscaleAttribute.ValueCount == 1U)
                {
                    this.sampleBitCounts = new uint[1];
                    this.sampleBitCounts[0] = grayscaleAttribute.ValueOrOffset;
                    return;
                }
                this.tiffReader.SourceStream.Seek(grayscaleAttribute.ValueOrOffset, SeekOrigin.Begin);
                this.sampleBitCounts = new uint[grayscaleAttribute.ValueCount];
                for (int j = 0; j < grayscaleAttribute.ValueCount; j++)
                {
                    if (grayscaleAttribute.FieldType == ComponentAttribute.dataMap)
                    {
                        this.sampleBitCounts[j] = this.tiffReader.ReadUInt16();
                    }
                    else
                    {
                        this.sampleBitCounts[j] = this.tiffReader.ReadUInt32();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the syncObjectHandle entry the same way ReadBitsPerSample reads its entry. Any
        /// value, even a single one, makes extraSamples non-null and so switches on alpha handling.
        /// </summary>
        internal void ReadExtraSamples()
        {
            if (this.directoryEntries.ContainsKey(BitmapScope.syncObjectHandle))
            {
                ReferenceAttribute enableContext = this.directoryEntries[BitmapScope.syncObjectHandle];
                if (enableContext.ValueCount == 1U)
                {
                    this.extraSamples = new uint[1];
                    this.extraSamples[0] = enableContext.ValueOrOffset;
                    return;
                }
                this.tiffReader.SourceStream.Seek(enableContext.ValueOrOffset, SeekOrigin.Begin);
                this.extraSamples = new uint[enableContext.ValueCount];
                for (int j = 0; j < enableContext.ValueCount; j++)
                {
                    if (enableContext.FieldType == ComponentAttribute.dataMap)
                    {
                        this.extraSamples[j] = this.tiffReader.ReadUInt16();
                    }
                    else
                    {
                        this.extraSamples[j] = this.tiffReader.ReadUInt32();
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the firstTimer entry is missing. Otherwise it stores the firstTimer,
        /// lastCaption and handlerEnabled values in fields, because the deferred save callbacks
        /// read them later instead of the dictionary. It builds the data stream and then sets
        /// ColorSpace by the firstTimer value; values not listed in the switch get no ColorSpace
        /// entry.
        /// </summary>
        internal PdfCosStream CreateFrameStream(bool add)
        {
            this.addressPosition = DriveOptions.currentUrl;
            ReferenceAttribute compressionAttribute;
            if (!this.directoryEntries.ContainsKey(BitmapScope.firstTimer))
            {
                throw new TiffDecodeException("Invalid TIFF frame, unknown colorspace.");
            }
            compressionAttribute = this.directoryEntries[BitmapScope.firstTimer];
            this.addressPosition = (DriveOptions)compressionAttribute.ValueOrOffset;
            // A missing lastCaption entry defaults to EditorDesigner.currentUrl, the branch that
            // deflates the strips as they are.
            this.dataMap = EditorDesigner.currentUrl;
            if (this.directoryEntries.ContainsKey(BitmapScope.lastCaption))
            {
                ReferenceAttribute chromaConverginAttribute = this.directoryEntries[BitmapScope.lastCaption];
                this.dataMap = (EditorDesigner)chromaConverginAttribute.ValueOrOffset;
            }
            // A missing handlerEnabled entry defaults to 1. Only a value of 2 makes the code undo
            // differencing.
            this.windowDisposed = 1;
            if (this.directoryEntries.ContainsKey(BitmapScope.handlerEnabled))
            {
                ReferenceAttribute decodeOrderAttribute = this.directoryEntries[BitmapScope.handlerEnabled];
                this.windowDisposed = (int)decodeOrderAttribute.ValueOrOffset;
            }
            PdfCosStream imageStream = this.CreateImageDataStream(this.dataMap, this.windowDisposed, this.addressPosition, add);
            switch (this.addressPosition)
            {
                case DriveOptions.currentUrl:
                case DriveOptions.dataMap:
                    {
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                        break;
                    }
                case DriveOptions.addressPosition:
                    {
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                        break;
                    }
                case DriveOptions.windowDisposed:
                    {
                        if (this.colorPalette != null)
                        {
                            PdfCosStream paletteStream = new PdfCosStream();
                            paletteStream[PdfNames.Filter] = PdfNames.FlateDecode;
                            Stream stream = new MemoryStream(this.colorPalette);
                            paletteStream.InternalStream = PluginHelper.DeflateData(stream);
                            PdfCosArray colorSpace = new PdfCosArray();
                            colorSpace.Add(PdfNames.Indexed);
                            colorSpace.Add(PdfNames.DeviceRGB);
                            // Indexed takes the highest index, so a 768-byte palette gives 768 / 3
                            // - 1 = 255.
                            colorSpace.Add(new PdfCosNumber((double)(this.colorPalette.Length / 3 - 1)));
                            colorSpace.Add(paletteStream);
                            imageStream[PdfNames.ColorSpace] = colorSpace;
                        }
                        else
                        {
                            imageStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                        }
                        break;
                    }
                case DriveOptions.lastCaption:
                    {
                        imageStream[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
                        break;
                    }
            }
            return imageStream;
        }

        /// <summary>
        /// The parameters carry the values CreateFrameStream just set. currentUrl is the
        /// lastCaption value and picks the branch, dataMap is the handlerEnabled value,
        /// addressPosition is the firstTimer value, and windowDisposed is CreateFrameStream's add
        /// flag. In-memory branches fill InternalStream from StripData. Deferred branches set only
        /// the dictionary entries and leave the bytes to SaveImageData.
        /// </summary>
        private PdfCosStream CreateImageDataStream(EditorDesigner currentUrl, int dataMap, DriveOptions addressPosition, bool windowDisposed)
        {
            PdfCosStream stream = null;
            if (!this.deferData)
            {
                stream = new PdfCosStream();
            }
            else
            {
                // The deferred stream gets the add flag only when there are no extra samples.
                // SaveImageData is registered to write its data at save time.
                FunctionSettings webHelpFile = new FunctionSettings(this.tiffReader.SourceStream, windowDisposed && this.extraSamples == null);
                webHelpFile.StreamSaver += new DeploymentEventArgs(this.SaveImageData);
                stream = webHelpFile;
            }
            stream[PdfNames.Subtype] = PdfNames.Image;
            stream[PdfNames.Width] = new PdfCosNumber((double)this.PixelWidth);
            stream[PdfNames.Height] = new PdfCosNumber((double)this.PixelHeight);
            // BitsPerComponent comes from the first sample. Without sample sizes, only branch
            // values 3 and 4 may default to 1 bit; every other value throws.
            if (this.sampleBitCounts != null)
            {
                stream[PdfNames.BitsPerComponent] = new PdfCosNumber((double)this.sampleBitCounts[0]);
            }
            else
            {
                if ((int)currentUrl != 3 && (int)currentUrl != 4)
                {
                    throw new TiffDecodeException("BitsPerComponent cannot be determined for TIFF image.");
                }
                stream[PdfNames.BitsPerComponent] = new PdfCosNumber(1.0);
            }
            // alphaData gathers one byte per pixel from SplitRgbAlpha. alphaNonOpaque is cleared
            // so that only this build's pixels decide whether an SMask is added.
            PdfBlockStream alphaData = null;
            if (this.extraSamples != null)
            {
                alphaData = new PdfBlockStream();
                this.alphaNonOpaque = false;
            }
            PdfBlockStream pdfBlockStream = new PdfBlockStream();
            switch (currentUrl)
            {
                // Strips are used as stored. Each strip is byte-swapped where needed, optionally
                // stripped of alpha, and the whole result is deflated.
                case EditorDesigner.currentUrl:
                    {
                        if (!this.deferData)
                        {
                            if (this.extraSamples != null)
                            {
                                for (int il = 0; il < this.stripDataList.Count; il++)
                                {
                                    this.SplitRgbAlpha(new MemoryStream(this.SwapSamples(this.stripDataList[il])), addressPosition, alphaData).WriteTo(pdfBlockStream);
                                }
                            }
                            else
                            {
                                for (int im = 0; im < this.stripDataList.Count; im++)
                                {
                                    byte[] strip = this.SwapSamples(this.stripDataList[im]);
                                    pdfBlockStream.Write(strip, 0, strip.Length);
                                }
                            }
                            // The position is reset before deflating because DeflateData reads
                            // from the current position and the writes left it at the end.
                            pdfBlockStream.Position = 0L;
                            stream.InternalStream = PluginHelper.DeflateData(pdfBlockStream);
                        }
                        stream[PdfNames.Filter] = PdfNames.FlateDecode;
                        break;
                    }
                case EditorDesigner.reasonCollection:
                case EditorDesigner.currentColor:
                    {
                        // Horizontal differencing (predictor 2) is undone as for LZW strips; data
                        // written later keeps it and declares it in DecodeParms.
                        PdfCosDictionary deflateParms = new PdfCosDictionary();
                        deflateParms[PdfNames.Colors] = new PdfCosNumber((double)this.sampleBitCounts.Length);
                        deflateParms[PdfNames.BitsPerComponent] = new PdfCosNumber((double)this.sampleBitCounts[0]);
                        deflateParms[PdfNames.Columns] = stream[PdfNames.Width];
                        deflateParms[PdfNames.Predictor] = new PdfCosNumber(2.0);
                        // Only the deferred path without alpha declares the predictor, because the
                        // in-memory path below undoes it itself and never writes DecodeParms.
                        if (this.deferData && dataMap == 2 && this.extraSamples == null)
                        {
                            stream[PdfNames.DecodeParms] = deflateParms;
                        }
                        if (!this.deferData)
                        {
                            for (int ec = 0; ec < this.stripDataList.Count; ec++)
                            {
                                // Each strip is inflated on its own and swapped before the
                                // predictor is undone, so the predictor works on samples in the
                                // order PDF reads.
                                PdfBlockStream fileChannel = new PdfBlockStream(new MemoryStream(this.SwapSamples(PluginHelper.InflateData(new MemoryStream(this.stripDataList[ec])).ToArray())));
                                if (dataMap == 2)
                                {
                                    PdfBlockStream unpredicted = new PdfBlockStream();
                                    PluginHelper.ApplyPredictor(fileChannel, deflateParms, unpredicted);
                                    fileChannel = unpredicted;
                                }
                                if (this.extraSamples != null)
                                {
                                    fileChannel = this.SplitRgbAlpha(fileChannel, addressPosition, alphaData);
                                }
                                fileChannel.WriteTo(pdfBlockStream);
                            }
                            pdfBlockStream.Position = 0L;
                            stream.InternalStream = PluginHelper.DeflateData(pdfBlockStream);
                        }
                        stream[PdfNames.Filter] = PdfNames.FlateDecode;
                        break;
                    }
                // Strips are decoded through one LineContext that is reset for each strip, then
                // swapped, un-differenced and split as in the deflate branch. In the deferred case
                // only FlateDecode is declared here.
                case EditorDesigner.namesInstance:
                    {
                        stream[PdfNames.Filter] = PdfNames.FlateDecode;
                        if (!this.deferData)
                        {
                            PdfCosDictionary decodeParms2 = new PdfCosDictionary();
                            decodeParms2[PdfNames.Colors] = new PdfCosNumber((double)this.sampleBitCounts.Length);
                            decodeParms2[PdfNames.BitsPerComponent] = new PdfCosNumber((double)this.sampleBitCounts[0]);
                            decodeParms2[PdfNames.Columns] = stream[PdfNames.Width];
                            decodeParms2[PdfNames.Predictor] = new PdfCosNumber(2.0);
                            LineContext testDefinition = new LineContext((PdfCosDictionary)null);
                            for (int bf = 0; bf < this.stripDataList.Count; bf++)
                            {
                                testDefinition.Initialize(null, false);
                                PdfBlockStream imageStream = new PdfBlockStream(new MemoryStream(this.SwapSamples(testDefinition.AllocateStream(new MemoryStream(this.stripDataList[bf])).ToArray())));
                                if (dataMap == 2)
                                {
                                    PdfBlockStream pdfBlockStream2 = new PdfBlockStream();
                                    PluginHelper.ApplyPredictor(imageStream, decodeParms2, pdfBlockStream2);
                                    imageStream = pdfBlockStream2;
                                }
                                if (this.extraSamples != null)
                                {
                                    imageStream = this.SplitRgbAlpha(imageStream, addressPosition, alphaData);
                                }
                                imageStream.WriteTo(pdfBlockStream);
                            }
                            pdfBlockStream.Position = 0L;
                            // One-bit results are re-encoded with CcittEncoder as K = -1 data
                            // instead of being deflated. BlackIs1 is true for every firstTimer
                            // value except DriveOptions.currentUrl.
                            if (this.sampleBitCounts[0] == 1U)
                            {
                                CcittEncoder ccittEncoder = new CcittEncoder(this.PixelWidth, this.PixelHeight, pdfBlockStream);
                                stream.InternalStream = ccittEncoder.Encode();
                                PdfCosDictionary ccittParameters = new PdfCosDictionary();
                                ccittParameters[PdfNames.Columns] = new PdfCosNumber((double)this.PixelWidth);
                                ccittParameters[PdfNames.K] = new PdfCosNumber(-1.0);
                                ccittParameters[PdfNames.BlackIs1] = new PdfCosBoolean(addressPosition != DriveOptions.currentUrl);
                                stream[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
                                stream[PdfNames.DecodeParms] = ccittParameters;
                            }
                            else
                            {
                                stream.InternalStream = PluginHelper.DeflateData(pdfBlockStream);
                            }
                        }
                        break;
                    }
                case EditorDesigner.dataMap:
                case EditorDesigner.addressPosition:
                case EditorDesigner.windowDisposed:
                    {
                        PdfCosDictionary ccittParameters2 = new PdfCosDictionary();
                        ccittParameters2[PdfNames.Columns] = new PdfCosNumber((double)this.PixelWidth);
                        // K is 1, 0 or -1 for the dataMap, addressPosition and windowDisposed
                        // branch values in turn, matching the data as stored.
                        ccittParameters2[PdfNames.K] = new PdfCosNumber((double)((currentUrl == EditorDesigner.dataMap) ? 1 : ((currentUrl == EditorDesigner.addressPosition) ? 0 : -1)));
                        if (addressPosition == DriveOptions.currentUrl)
                        {
                            ccittParameters2[PdfNames.BlackIs1] = new PdfCosBoolean(true);
                        }
                        if (!this.deferData)
                        {
                            // For windowDisposed and dataMap, QueueStack decodes all strips
                            // together. It gets the firstSession value (default 0) and the
                            // optionsList value (default 1).
                            if (currentUrl == EditorDesigner.windowDisposed || currentUrl == EditorDesigner.dataMap)
                            {
                                int num2 = 0;
                                int num3 = 1;
                                if (this.directoryEntries.ContainsKey(BitmapScope.firstSession))
                                {
                                    num2 = (int)this.directoryEntries[BitmapScope.firstSession].ValueOrOffset;
                                }
                                if (this.directoryEntries.ContainsKey(BitmapScope.optionsList))
                                {
                                    num3 = (int)this.directoryEntries[BitmapScope.optionsList].ValueOrOffset;
                                }
                                QueueStack source = new QueueStack(currentUrl, this.PixelWidth, this.PixelHeight, num2, this.stripDataList, num3);
                                pdfBlockStream = source.OrderToolbox();
                            }
                            else
                            {
                                // The other CCITT value is decoded one strip at a time by
                                // StreamSet. Rows comes from firstSession only while decoding and
                                // is nulled afterwards, so it does not reach the output
                                // DecodeParms.
                                if (this.directoryEntries.ContainsKey(BitmapScope.firstSession))
                                {
                                    ccittParameters2[PdfNames.Rows] = new PdfCosNumber((double)this.directoryEntries[BitmapScope.firstSession].ValueOrOffset);
                                }
                                StreamSet g3FParser = new StreamSet(ccittParameters2);
                                for (int ed = 0; ed < this.stripDataList.Count; ed++)
                                {
                                    PdfBlockStream faxedData = new PdfBlockStream();
                                    g3FParser.SortBuilder(new PdfMemoryStream(this.stripDataList[ed]), faxedData);
                                    faxedData.WriteTo(pdfBlockStream);
                                    g3FParser.OrderImage();
                                }
                                ccittParameters2[PdfNames.Rows] = null;
                            }
                            pdfBlockStream.Position = 0L;
                            // Every CCITT input is decoded to plain rows and re-encoded here,
                            // which is why DecodeParms below is reset to K = -1 and BlackIs1
                            // false, whatever the input used.
                            CcittEncoder ccittEncoder2 = new CcittEncoder(this.PixelWidth, this.PixelHeight, pdfBlockStream);
                            stream.InternalStream = ccittEncoder2.Encode();
                        }
                        stream[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
                        ccittParameters2[PdfNames.K] = new PdfCosNumber(-1.0);
                        ccittParameters2[PdfNames.BlackIs1] = new PdfCosBoolean(false);
                        stream[PdfNames.DecodeParms] = ccittParameters2;
                        break;
                    }
            }
            // && binds before ||, so an SMask is added when in-memory alpha bytes exist and some
            // pixel was below 255, or whenever the deferred path has extra samples. In the
            // deferred path SplitRgbAlpha never runs, so alphaNonOpaque cannot be tested.
            if (alphaData != null && alphaData.Length > 0L && this.alphaNonOpaque || (this.deferData && this.extraSamples != null))
            {
                PdfCosStream alphaStream = null;
                if (this.deferData)
                {
                    // The deferred mask stream gets the add flag as passed, and SaveAlphaData
                    // writes its bytes at save time.
                    FunctionSettings alphaSettings = new FunctionSettings(this.tiffReader.SourceStream, windowDisposed);
                    alphaSettings.StreamSaver += new DeploymentEventArgs(this.SaveAlphaData);
                    alphaStream = alphaSettings;
                }
                else
                {
                    alphaStream = new PdfCosStream();
                }
                alphaStream[PdfNames.Width] = new PdfCosNumber((double)this.PixelWidth);
                alphaStream[PdfNames.Height] = new PdfCosNumber((double)this.PixelHeight);
                // The mask holds one byte per pixel, so its depth is fixed at 8 bits regardless of
                // the image's sample size.
                alphaStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
                alphaStream[PdfNames.Subtype] = PdfNames.Image;
                alphaStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                alphaStream[PdfNames.Filter] = PdfNames.FlateDecode;
                if (!this.deferData)
                {
                    alphaStream.InternalStream = PluginHelper.DeflateData(alphaData);
                }
                stream[PdfNames.SMask] = alphaStream;
            }
            return stream;
        }

        /// <summary>
        /// 16-bit samples of a little-endian file, swapped into the big-endian order PDF reads;
        /// other data is returned as it is.
        /// </summary>
        private byte[] SwapSamples(byte[] data)
        {
            // Swapping happens only when the first sample is 16 bits and the reader reports
            // little-endian. Every other case returns the same array, not a copy.
            if (this.sampleBitCounts == null || this.sampleBitCounts[0] != 16 || this.tiffReader.BigEndian)
            {
                return data;
            }
            byte[] swapped = new byte[data.Length];
            // Each pair of bytes is reversed, so 0x34, 0x12 becomes 0x12, 0x34. With an odd
            // length, the final byte is left as zero in the result.
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                swapped[i] = data[i + 1];
                swapped[i + 1] = data[i];
            }
            return swapped;
        }

        /// <summary>
        /// Reads the input one image row at a time and writes only the first three bytes of each
        /// pixel to the result. When addressPosition is non-null, it writes the byte at offset 3 of
        /// each four-byte pixel there as alpha. With 4 samples and a width of 100, each 400-byte
        /// row becomes 300 bytes.
        /// </summary>
        private PdfBlockStream SplitRgbAlpha(Stream enableContext, DriveOptions dataMap, Stream addressPosition)
        {
            PdfBlockStream rgbStream = new PdfBlockStream();
            int num = 0;
            int num2 = 0;
            int num3 = this.PixelWidth;
            bool removeNonOpaquePixels = false;
            // Buffers are sized only for the DriveOptions.addressPosition value. For any other
            // value they have length zero, nothing is read, and the result is empty.
            if (dataMap == DriveOptions.addressPosition)
            {
                num = this.sampleBitCounts.Length * num3;
                num2 = 3 * num3;
            }
            byte[] buffer = new byte[num];
            byte[] buffer2 = new byte[num2];
            while (enableContext.Read(buffer, 0, buffer.Length) > 0)
            {
                for (int i = 0; i < num3; i++)
                {
                    // Pixels are stepped by the sample count, so any samples past the third are
                    // skipped in the color output.
                    Array.Copy(buffer, i * this.sampleBitCounts.Length, buffer2, 3 * i, 3);
                }
                if (addressPosition != null)
                {
                    for (int j = 0; j < num3; j++)
                    {
                        addressPosition.WriteByte(buffer[4 * j + 3]);
                        if (buffer[4 * j + 3] != byte.MaxValue)
                        {
                            removeNonOpaquePixels = true;
                        }
                    }
                }
                rgbStream.Write(buffer2, 0, buffer2.Length);
            }
            // The flag is only ever set to true here. CreateImageDataStream clears it before each
            // build and reads it to decide on the SMask.
            if (removeNonOpaquePixels)
            {
                this.alphaNonOpaque = true;
            }
            return rgbStream;
        }

        /// <summary>
        /// Save-time writer for deferred frames. It rebuilds the strip layout from the directory,
        /// streams every strip from currentUrl in 1 MiB reads through OutlineScope codecs and
        /// encrypts each produced chunk into resolver.SaveOutput. The branch is chosen by the
        /// dataMap field CreateFrameStream stored. The third argument goes to
        /// BeginStreamEncryption, or to EncryptData in the CCITT branch.
        /// </summary>
        private void SaveImageData(Stream currentUrl, XmlFileResolver resolver, long dataMap)
        {
            this.ReadStripLayout();
            if (this.stripOffsets == null)
            {
                return;
            }
            byte[] array = new byte[1048576];
            byte[] buffer = new byte[1048576];
            // The codec writes into a fixed 5 MiB array through a MemoryStream. The stream
            // position is reset before every write, so after the write Position equals the number
            // of bytes to encrypt from the start of the array.
            byte[] dataBufferMemory = new byte[5242880];
            MemoryStream stream = new MemoryStream(dataBufferMemory);
            OutlineScope targetStream = new OutlineScope(stream, DialogOptions.currentUrl, SelectionSettings.currentColor);
            int num = 0;
            int num2 = 0;
            switch (this.dataMap)
            {
                case EditorDesigner.currentUrl:
                    {
                        resolver.SaveSecurityHandler.BeginStreamEncryption((int)dataMap, 0);
                        for (int j = 0; j < this.stripOffsets.Length; j++)
                        {
                            currentUrl.Seek(this.stripOffsets[j], SeekOrigin.Begin);
                            PdfSubStream dataStream = new PdfSubStream(currentUrl, this.stripByteCounts[j]);
                            num2 = dataStream.Read(array, 0, array.Length);
                            while (num2 > 0)
                            {
                                if (this.extraSamples != null)
                                {
                                    num = 0;
                                    // With extra samples, every fourth byte is dropped. An 8-byte
                                    // chunk of two four-byte pixels becomes 6 bytes.
                                    for (int k = 0; k < num2; k += 4)
                                    {
                                        buffer[num++] = array[k];
                                        buffer[num++] = array[k + 1];
                                        buffer[num++] = array[k + 2];
                                    }
                                    stream.Position = 0L;
                                    targetStream.WriteCodecData(buffer, 0, num);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                else
                                {
                                    stream.Position = 0L;
                                    targetStream.WriteCodecData(array, 0, num2);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                num2 = dataStream.Read(array, 0, array.Length);
                            }
                        }
                        // After all strips, the codec is flushed and released so its buffered tail
                        // is encrypted before EndStreamEncryption closes the stream.
                        stream.Position = 0L;
                        targetStream.FlushCodec();
                        targetStream.ReleaseCodec();
                        resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                        resolver.SaveSecurityHandler.EndStreamEncryption(resolver.SaveOutput);
                        break;
                    }
                case EditorDesigner.reasonCollection:
                case EditorDesigner.currentColor:
                    {
                        byte[] currentArray = null;
                        long arrayPosition = 0L;
                        PdfMemoryStream workStream = new PdfMemoryStream(8388608);
                        // Each chunk first goes through a second codec into an 8 MiB work stream.
                        // The work stream's bytes up to Position are then what the output codec
                        // receives.
                        OutlineScope gifDataFilter = new OutlineScope(workStream, DialogOptions.dataMap, SelectionSettings.currentColor);
                        resolver.SaveSecurityHandler.BeginStreamEncryption((int)dataMap, 0);
                        for (int l = 0; l < this.stripOffsets.Length; l++)
                        {
                            currentUrl.Seek(this.stripOffsets[l], SeekOrigin.Begin);
                            PdfSubStream lbDataStream = new PdfSubStream(currentUrl, this.stripByteCounts[l]);
                            num2 = lbDataStream.Read(array, 0, array.Length);
                            while (num2 > 0)
                            {
                                workStream.Position = 0L;
                                gifDataFilter.WriteCodecData(array, 0, num2);
                                currentArray = workStream.Buffer;
                                arrayPosition = workStream.Position;
                                if (this.extraSamples != null)
                                {
                                    num = 0;
                                    for (int m = 0; m < arrayPosition; m += 4)
                                    {
                                        buffer[num++] = currentArray[m];
                                        // The m + 1 and m + 2 checks keep a partial last pixel
                                        // from reading past the bytes the first codec produced.
                                        if (m + 1 < arrayPosition)
                                        {
                                            buffer[num++] = currentArray[m + 1];
                                        }
                                        if (m + 2 < arrayPosition)
                                        {
                                            buffer[num++] = currentArray[m + 2];
                                        }
                                    }
                                    stream.Position = 0L;
                                    targetStream.WriteCodecData(buffer, 0, num);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                else
                                {
                                    stream.Position = 0L;
                                    int bytesWritten = targetStream.WriteCodecData(currentArray, 0, (int)arrayPosition);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                num2 = lbDataStream.Read(array, 0, array.Length);
                            }
                            // Each strip's first codec is flushed and released on its own, and any
                            // tail it gives out passes through the same alpha drop and output
                            // step.
                            workStream.Position = 0L;
                            gifDataFilter.FlushCodec();
                            gifDataFilter.ReleaseCodec();
                            currentArray = workStream.Buffer;
                            arrayPosition = workStream.Position;
                            if (arrayPosition > 0L)
                            {
                                if (this.extraSamples != null)
                                {
                                    num = 0;
                                    for (int m2 = 0; m2 < arrayPosition; m2 += 4)
                                    {
                                        buffer[num++] = currentArray[m2];
                                        if (m2 + 1 < arrayPosition)
                                        {
                                            buffer[num++] = currentArray[m2 + 1];
                                        }
                                        if (m2 + 2 < arrayPosition)
                                        {
                                            buffer[num++] = currentArray[m2 + 2];
                                        }
                                    }
                                    stream.Position = 0L;
                                    targetStream.WriteCodecData(buffer, 0, num);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                else
                                {
                                    stream.Position = 0L;
                                    targetStream.WriteCodecData(currentArray, 0, (int)arrayPosition);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                            }
                        }
                        stream.Position = 0L;
                        targetStream.FlushCodec();
                        targetStream.ReleaseCodec();
                        resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                        resolver.SaveSecurityHandler.EndStreamEncryption(resolver.SaveOutput);
                        break;
                    }
                case EditorDesigner.namesInstance:
                    {
                        byte[] currentArray = null;
                        long arrayPosition = 0L;
                        MemoryStream memoryStream = new MemoryStream(array);
                        PdfMemoryStream rgbStream = new PdfMemoryStream(8388608);
                        // One LineContext serves all strips. It is reset at the start of each
                        // strip because every strip is decoded from a fresh start.
                        LineContext instance = new LineContext((PdfCosDictionary)null, true);
                        int[] rgbPredictionBytes = new int[4];
                        int rgbCompression = 0;
                        int compression = 0;
                        // Bytes per pixel for the manual predictor: 1 by default, 3 for the
                        // DriveOptions.addressPosition value, 4 for lastCaption, plus 1 with extra
                        // samples.
                        int bytesPerSample = 1;
                        DriveOptions driveOptions = this.addressPosition;
                        if (driveOptions == DriveOptions.addressPosition)
                        {
                            bytesPerSample = 3;
                        }
                        else if (driveOptions == DriveOptions.lastCaption)
                        {
                            bytesPerSample = 4;
                        }
                        if (this.extraSamples != null)
                        {
                            bytesPerSample++;
                        }
                        int rgbSampleWidth = this.PixelWidth;
                        resolver.SaveSecurityHandler.BeginStreamEncryption((int)dataMap, 0);
                        for (int l = 0; l < this.stripOffsets.Length; l++)
                        {
                            // Predictor state starts at zero for every strip, since each strip
                            // begins on a new row.
                            rgbPredictionBytes[3] = (rgbPredictionBytes[2] = (rgbPredictionBytes[1] = (rgbPredictionBytes[0] = 0)));
                            rgbCompression = 0;
                            compression = 0;
                            instance.Initialize(null, true);
                            instance.ReduceContext();
                            currentUrl.Seek(this.stripOffsets[l], SeekOrigin.Begin);
                            PdfSubStream lbDataStream = new PdfSubStream(currentUrl, this.stripByteCounts[l]);
                            num2 = lbDataStream.Read(array, 0, array.Length);
                            while (num2 > 0)
                            {
                                memoryStream.Position = 0L;
                                rgbStream.Position = 0L;
                                instance.PrintBitmap();
                                instance.AllocateStream(memoryStream, rgbStream);
                                currentArray = rgbStream.Buffer;
                                arrayPosition = rgbStream.Position;
                                // Undoes differencing by adding to each byte the previous byte at
                                // the same position in the pixel. With 3 bytes per pixel, the row
                                // bytes 10, 20, 30, 5, 5, 5 become 10, 20, 30, 15, 25, 35.
                                if (this.windowDisposed == 2)
                                {
                                    for (int m3 = 0; m3 < arrayPosition; m3++)
                                    {
                                        compression = m3 % bytesPerSample;
                                        currentArray[m3] = unchecked((byte)((int)currentArray[m3] + rgbPredictionBytes[compression]));
                                        rgbPredictionBytes[compression] = (int)currentArray[m3];
                                        rgbCompression++;
                                        // rgbCompression counts bytes within the current row. With
                                        // a width of 2 and 3 bytes per pixel, it returns to 0
                                        // after 6 bytes, which clears the running values for the
                                        // next row.
                                        rgbCompression %= rgbSampleWidth * bytesPerSample;
                                        if (rgbCompression == 0)
                                        {
                                            rgbPredictionBytes[3] = (rgbPredictionBytes[2] = (rgbPredictionBytes[1] = (rgbPredictionBytes[0] = 0)));
                                            rgbCompression = 0;
                                            compression = 0;
                                        }
                                    }
                                }
                                if (this.extraSamples != null)
                                {
                                    num = 0;
                                    for (int m4 = 0; m4 < arrayPosition; m4 += 4)
                                    {
                                        buffer[num++] = currentArray[m4];
                                        if (m4 + 1 < arrayPosition)
                                        {
                                            buffer[num++] = currentArray[m4 + 1];
                                        }
                                        if (m4 + 2 < arrayPosition)
                                        {
                                            buffer[num++] = currentArray[m4 + 2];
                                        }
                                    }
                                    stream.Position = 0L;
                                    targetStream.WriteCodecData(buffer, 0, num);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                else
                                {
                                    stream.Position = 0L;
                                    int bytesWritten = targetStream.WriteCodecData(currentArray, 0, (int)arrayPosition);
                                    resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                }
                                num2 = lbDataStream.Read(array, 0, array.Length);
                            }
                        }
                        stream.Position = 0L;
                        targetStream.FlushCodec();
                        targetStream.ReleaseCodec();
                        resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                        resolver.SaveSecurityHandler.EndStreamEncryption(resolver.SaveOutput);
                        break;
                    }
                case EditorDesigner.dataMap:
                case EditorDesigner.addressPosition:
                case EditorDesigner.windowDisposed:
                    {
                        // The CCITT case is not chunked. All strips are decoded through StreamSet,
                        // the whole image is re-encoded by CcittEncoder, and the result is
                        // encrypted in one EncryptData call. K uses the same 1, 0, -1 mapping as
                        // CreateImageDataStream.
                        PdfCosDictionary ccittParameters = new PdfCosDictionary();
                        ccittParameters[PdfNames.Columns] = new PdfCosNumber((double)this.PixelWidth);
                        int num3 = (this.dataMap != EditorDesigner.dataMap) ? ((this.dataMap == EditorDesigner.addressPosition) ? 0 : -1) : 1;
                        ccittParameters[PdfNames.K] = new PdfCosNumber((double)num3);
                        if (this.addressPosition == DriveOptions.currentUrl)
                        {
                            ccittParameters[PdfNames.BlackIs1] = new PdfCosBoolean(true);
                        }
                        PdfBlockStream pdfBlockStream = new PdfBlockStream();
                        PdfBlockStream fileChannel = new PdfBlockStream();
                        StreamSet g3FParser = new StreamSet(ccittParameters);
                        for (int m5 = 0; m5 < this.stripOffsets.Length; m5++)
                        {
                            currentUrl.Seek(this.stripOffsets[m5], SeekOrigin.Begin);
                            PdfSubStream mergeChunkStream = new PdfSubStream(currentUrl, this.stripByteCounts[m5]);
                            pdfBlockStream.SetLength(0L, false);
                            g3FParser.SortBuilder(mergeChunkStream, fileChannel);
                            fileChannel.WriteTo(pdfBlockStream);
                        }
                        pdfBlockStream.Position = 0L;
                        CcittEncoder ccittEncoder = new CcittEncoder(this.PixelWidth, this.PixelHeight, pdfBlockStream);
                        pdfBlockStream = (PdfBlockStream)ccittEncoder.Encode();
                        pdfBlockStream = (PdfBlockStream)resolver.SaveSecurityHandler.EncryptData(pdfBlockStream, (int)dataMap, 0);
                        pdfBlockStream.WriteTo(resolver.SaveOutput);
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes the alpha plane for a deferred SMask. The layout is read only when SaveImageData
        /// has not already filled it. Each branch takes the byte at offset 3 of every four-byte
        /// group after the same decoding SaveImageData applies. There is no CCITT branch, so those
        /// values write nothing.
        /// </summary>
        private void SaveAlphaData(Stream currentUrl, XmlFileResolver resolver, long dataMap)
        {
            if (this.stripOffsets == null)
            {
                this.ReadStripLayout();
            }
            if (this.stripOffsets == null)
            {
                return;
            }
            byte[] array = new byte[1048576];
            byte[] buffer = new byte[1048576];
            int num = 0;
            byte[] dataBufferMemory = new byte[5242880];
            MemoryStream stream = new MemoryStream(dataBufferMemory);
            OutlineScope targetStream = new OutlineScope(stream, DialogOptions.currentUrl, SelectionSettings.currentColor);
            int num2 = 0;
            switch (this.dataMap)
            {
                case EditorDesigner.currentUrl:
                    {
                        resolver.SaveSecurityHandler.BeginStreamEncryption((int)dataMap, 0);
                        for (int j = 0; j < this.stripOffsets.Length; j++)
                        {
                            currentUrl.Seek(this.stripOffsets[j], SeekOrigin.Begin);
                            PdfSubStream dataStream = new PdfSubStream(currentUrl, this.stripByteCounts[j]);
                            num2 = dataStream.Read(array, 0, array.Length);
                            while (num2 > 0)
                            {
                                num = 0;
                                // Picks the fourth byte of each four-byte pixel, so a 1 MiB read
                                // gives 262144 alpha bytes.
                                for (int k = 0; k < num2; k += 4)
                                {
                                    buffer[num++] = array[k + 3];
                                }
                                stream.Position = 0L;
                                targetStream.WriteCodecData(buffer, 0, num);
                                resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                num2 = dataStream.Read(array, 0, array.Length);
                            }
                        }
                        stream.Position = 0L;
                        targetStream.FlushCodec();
                        targetStream.ReleaseCodec();
                        resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                        resolver.SaveSecurityHandler.EndStreamEncryption(resolver.SaveOutput);
                        break;
                    }
                case EditorDesigner.reasonCollection:
                case EditorDesigner.currentColor:
                    {
                        byte[] currentArray = null;
                        long arrayPosition = 0L;
                        PdfMemoryStream workStream = new PdfMemoryStream(8388608);
                        OutlineScope gifDataFilter = new OutlineScope(workStream, DialogOptions.dataMap, SelectionSettings.currentColor);
                        resolver.SaveSecurityHandler.BeginStreamEncryption((int)dataMap, 0);
                        for (int l = 0; l < this.stripOffsets.Length; l++)
                        {
                            currentUrl.Seek(this.stripOffsets[l], SeekOrigin.Begin);
                            PdfSubStream lbDataStream = new PdfSubStream(currentUrl, this.stripByteCounts[l]);
                            num2 = lbDataStream.Read(array, 0, array.Length);
                            while (num2 > 0)
                            {
                                workStream.Position = 0L;
                                gifDataFilter.WriteCodecData(array, 0, num2);
                                currentArray = workStream.Buffer;
                                arrayPosition = workStream.Position;
                                num = 0;
                                for (int m = 0; m < arrayPosition; m += 4)
                                {
                                    // The k + 3 guard skips a partial pixel at the end of a
                                    // decoded chunk instead of reading past the produced bytes.
                                    if (m + 3 < arrayPosition)
                                    {
                                        buffer[num++] = currentArray[m + 3];
                                    }
                                }
                                stream.Position = 0L;
                                targetStream.WriteCodecData(buffer, 0, num);
                                resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                num2 = lbDataStream.Read(array, 0, array.Length);
                            }
                            workStream.Position = 0L;
                            gifDataFilter.FlushCodec();
                            gifDataFilter.ReleaseCodec();
                            currentArray = workStream.Buffer;
                            arrayPosition = workStream.Position;
                            if (arrayPosition > 0L)
                            {
                                num = 0;
                                for (int k = 0; k < arrayPosition; k += 4)
                                {
                                    if (k + 3 < arrayPosition)
                                    {
                                        buffer[num++] = currentArray[k + 3];
                                    }
                                }
                                stream.Position = 0L;
                                targetStream.WriteCodecData(buffer, 0, num);
                                resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                            }
                        }
                        stream.Position = 0L;
                        targetStream.FlushCodec();
                        targetStream.ReleaseCodec();
                        resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                        resolver.SaveSecurityHandler.EndStreamEncryption(resolver.SaveOutput);
                        break;
                    }
                case EditorDesigner.namesInstance:
                    {
                        byte[] currentArray = null;
                        long arrayPosition = 0L;
                        MemoryStream memoryStream = new MemoryStream(array);
                        PdfMemoryStream rgbStream = new PdfMemoryStream(8388608);
                        LineContext instance = new LineContext((PdfCosDictionary)null, true);
                        int[] rgbPredictionBytes = new int[4];
                        int rgbCompression = 0;
                        int compression = 0;
                        // Alpha data comes from four-byte pixels. Unlike SaveImageData, the
                        // predictor stride here does not depend on the firstTimer value: it is 3,
                        // or 4 with extra samples.
                        int bytesPerSample = 3;
                        if (this.extraSamples != null)
                        {
                            bytesPerSample = 4;
                        }
                        int rgbSampleWidth = this.PixelWidth;
                        resolver.SaveSecurityHandler.BeginStreamEncryption((int)dataMap, 0);
                        for (int num3 = 0; num3 < this.stripOffsets.Length; num3++)
                        {
                            rgbPredictionBytes[3] = (rgbPredictionBytes[2] = (rgbPredictionBytes[1] = (rgbPredictionBytes[0] = 0)));
                            rgbCompression = 0;
                            compression = 0;
                            instance.Initialize(null, true);
                            instance.ReduceContext();
                            currentUrl.Seek(this.stripOffsets[num3], SeekOrigin.Begin);
                            PdfSubStream lbDataStream = new PdfSubStream(currentUrl, this.stripByteCounts[num3]);
                            num2 = lbDataStream.Read(array, 0, array.Length);
                            while (num2 > 0)
                            {
                                memoryStream.Position = 0L;
                                rgbStream.Position = 0L;
                                instance.AllocateStream(memoryStream, rgbStream);
                                currentArray = rgbStream.Buffer;
                                arrayPosition = rgbStream.Position;
                                // The same per-row predictor undo as in SaveImageData, reset for
                                // each strip and at every row end, so the alpha bytes picked below
                                // are the restored values.
                                if (this.windowDisposed == 2)
                                {
                                    for (int m = 0; m < arrayPosition; m++)
                                    {
                                        compression = m % bytesPerSample;
                                        currentArray[m] = unchecked((byte)((int)currentArray[m] + rgbPredictionBytes[compression]));
                                        rgbPredictionBytes[compression] = (int)currentArray[m];
                                        rgbCompression++;
                                        rgbCompression %= rgbSampleWidth * bytesPerSample;
                                        if (rgbCompression == 0)
                                        {
                                            rgbPredictionBytes[3] = (rgbPredictionBytes[2] = (rgbPredictionBytes[1] = (rgbPredictionBytes[0] = 0)));
                                            rgbCompression = 0;
                                            compression = 0;
                                        }
                                    }
                                }
                                num = 0;
                                for (int k = 0; k < arrayPosition; k += 4)
                                {
                                    if (k + 3 < arrayPosition)
                                    {
                                        buffer[num++] = currentArray[k + 3];
                                    }
                                }
                                stream.Position = 0L;
                                targetStream.WriteCodecData(buffer, 0, num);
                                resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                                num2 = lbDataStream.Read(array, 0, array.Length);
                            }
                        }
                        stream.Position = 0L;
                        targetStream.FlushCodec();
                        targetStream.ReleaseCodec();
                        resolver.SaveSecurityHandler.EncryptStreamPart(dataBufferMemory, 0, (int)stream.Position, resolver.SaveOutput);
                        resolver.SaveSecurityHandler.EndStreamEncryption(resolver.SaveOutput);
                        break;
                    }
            }
        }

        /// <summary>
        /// Fixed at construction. When true, the image and mask streams are FunctionSettings
        /// objects whose bytes come from the save callbacks.
        /// </summary>
        private bool deferData;

        /// <summary>
        /// The lastCaption value stored by CreateFrameStream. Both save callbacks branch on it.
        /// </summary>
        private EditorDesigner dataMap;

        /// <summary>
        /// The firstTimer value stored by CreateFrameStream. It picks the color space, the bytes
        /// per pixel in SaveImageData and the CCITT BlackIs1 setting.
        /// </summary>
        private DriveOptions addressPosition;

        /// <summary>
        /// The handlerEnabled value, or 1 when the entry is missing. A value of 2 makes the save
        /// callbacks undo differencing.
        /// </summary>
        private int windowDisposed;

        /// <summary>
        /// Every seek and read moves the position of this reader's shared SourceStream, which is
        /// why each read seeks first.
        /// </summary>
        private DatabaseAttribute tiffReader;

        private Dictionary<BitmapScope, ReferenceAttribute> directoryEntries;

        /// <summary>
        /// Null means no usable layout. When non-null, it runs parallel to stripByteCounts, index
        /// for index.
        /// </summary>
        private uint[] stripOffsets;

        private uint[] stripByteCounts;

        private List<byte[]> stripDataList;

        private List<byte[]> tileDataList;

        private byte[] colorPalette;

        private uint[] sampleBitCounts;

        private uint[] extraSamples;

        /// <summary>
        /// Set by SplitRgbAlpha when any alpha byte is below 255. Only then does an in-memory build
        /// attach an SMask.
        /// </summary>
        private bool alphaNonOpaque;
    }
}
