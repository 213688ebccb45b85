/*
 * Turns the barcode data into a DataMatrix symbol and paints it through barcodeRenderer.
 * EncodeData picks an encoding and returns data codewords, getMatrixSize picks an entry of
 * matrixSizes, and RegenerateMatrix pads the codewords and appends error-correction codewords from
 * ReferenceTable.ComputeErrorCode. GetActualWidth, GetActualHeight and Render each repeat
 * EncodeData and getMatrixSize on their own, so the layout size and the drawn size agree only
 * while the data, DataEncoding and BarcodeSize stay the same between calls. Render draws the
 * region borders first and then the data modules from a placement map of ints.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a DataMatrix barcode element. Inherits from the Pdf2DBarcode class.
    /// </summary>
    public class PdfDataMatrixBarcode : Pdf2DBarcode
    {
        /// <summary>
        /// Either Auto or a value cast straight to an index into matrixSizes by getMatrixSize.
        /// </summary>
        private DataMatrixBarcodeSize barcodeSize;
        private DataMatrixEncoding dataEncoding;
        /// <summary>
        /// Passed with the field size 256 to every ComputeErrorCode call in RegenerateMatrix.
        /// </summary>
        private const int ALOGPOLY = 301;

        /// <summary>
        /// Initializes a new instance of the PdfDataMatrixBarcode class.
        /// </summary>
        public PdfDataMatrixBarcode()
        {
            // Auto size and ASCII encoding let getMatrixSize choose the smallest table entry that
            // fits the ASCII codewords.
            barcodeSize = DataMatrixBarcodeSize.Auto;
            dataEncoding = DataMatrixEncoding.ASCII;
            // Quiet zones are counted in modules; the width, height and Render code multiply them
            // by xDimension.
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1;
        }

        /// <summary>
        /// Square sizes ascend first, then six rectangular entries. An explicit BarcodeSize is used
        /// directly as an index, so this order must match the DataMatrixBarcodeSize values. In Auto
        /// mode the first entry whose DataCodewordCount holds the data wins, so the last six are never
        /// picked automatically: each is matched or beaten by an earlier entry (49 is beaten by the
        /// 62 of the tenth entry).
        /// </summary>
        private static LineInfo[] matrixSizes = new LineInfo[]
        {
            new LineInfo(10, 10, 1, 1, 3, 5, 1, 3),
            new LineInfo(12, 12, 1, 1, 5, 7, 1, 5),
            new LineInfo(14, 14, 1, 1, 8, 10, 1, 8),
            new LineInfo(16, 16, 1, 1, 12, 12, 1, 12),
            new LineInfo(18, 18, 1, 1, 18, 14, 1, 18),
            new LineInfo(20, 20, 1, 1, 22, 18, 1, 22),
            new LineInfo(22, 22, 1, 1, 30, 20, 1, 30),
            new LineInfo(24, 24, 1, 1, 36, 24, 1, 32),
            new LineInfo(26, 26, 1, 1, 44, 28, 1, 44),
            new LineInfo(32, 32, 2, 2, 62, 36, 1, 62),
            new LineInfo(36, 36, 2, 2, 86, 42, 1, 86),
            new LineInfo(40, 40, 2, 2, 114, 48, 1, 114),
            new LineInfo(44, 44, 2, 2, 144, 56, 1, 144),
            new LineInfo(48, 48, 2, 2, 174, 68, 1, 174),
            new LineInfo(52, 52, 2, 2, 204, 84, 2, 102),
            new LineInfo(64, 64, 4, 4, 280, 112, 2, 140),
            new LineInfo(72, 72, 4, 4, 368, 144, 4, 92),
            new LineInfo(80, 80, 4, 4, 456, 192, 4, 114),
            new LineInfo(88, 88, 4, 4, 576, 224, 4, 144),
            new LineInfo(96, 96, 4, 4, 696, 272, 4, 174),
            new LineInfo(104, 104, 4, 4, 816, 336, 6, 136),
            new LineInfo(120, 120, 6, 6, 1050, 408, 6, 175),
            new LineInfo(132, 132, 6, 6, 1304, 496, 8, 163),
            new LineInfo(144, 144, 6, 6, 1558, 620, 10, 156),
            new LineInfo(8, 18, 1, 1, 5, 7, 1, 5),
            new LineInfo(8, 32, 2, 1, 10, 11, 1, 10),
            new LineInfo(12, 26, 1, 1, 16, 14, 1, 16),
            new LineInfo(12, 36, 2, 1, 22, 18, 1, 22),
            new LineInfo(16, 36, 2, 1, 32, 24, 1, 32),
            new LineInfo(16, 48, 2, 1, 49, 28, 1, 49),
        };

        /// <summary>
        /// Size of the barcode. Can be auto.
        /// </summary>
        public DataMatrixBarcodeSize BarcodeSize
        {
            get { return barcodeSize; }
            set { barcodeSize = value; }
        }

        /// <summary>
        ///  Encoding of the Data.
        /// </summary>
        public DataMatrixEncoding DataEncoding
        {
            get { return dataEncoding; }
            set { dataEncoding = value; }
        }

        /// <summary>
        /// Adds QuietZoneLeft and QuietZoneRight modules to the matrix modules, all scaled by
        /// xDimension. Returns 0 instead of throwing when the data fits no size, while Render
        /// throws for the same input. The data is encoded again on every call.
        /// </summary>
        protected override double GetActualWidth()
        {
            double actualWidth = 0;

            byte[] data = EncodeData();

            LineInfo actualMatrixDimension = getMatrixSize(data);

            if (actualMatrixDimension != null)
            {
                actualWidth = (actualMatrixDimension.SymbolColumns * xDimension) + ((QuietZoneLeft + QuietZoneRight) * xDimension);
            }

            return actualWidth;
        }

        protected override double GetActualHeight()
        {
            // Mirrors GetActualWidth with SymbolRows and the top and bottom quiet zones: with
            // xDimension 2 and 10 symbol rows, 10 * 2 + (1 + 1) * 2 gives 24, and data that fits
            // no size gives 0.
            double actualHeight = 0;

            byte[] data = EncodeData();

            LineInfo actualMatrixDimension = getMatrixSize(data);

            if (actualMatrixDimension != null)
            {
                actualHeight = (actualMatrixDimension.SymbolRows * xDimension) + ((QuietZoneTop + QuietZoneBottom) * xDimension);
            }

            return actualHeight;
        }

        /// <summary>
        /// 253-state Randomizing function  
        /// </summary>
        /// <remarks>r(k) = ((149 * k) mod 253) + 1</remarks>
        public byte Randomize253State(int padCodeword, int position)
        {
            // position is zero-based, so position + 1 is the k of the formula: at position 5, 149
            // * 6 = 894, and 894 mod 253 + 1 = 136.
            int pseudoRandom = ((149 * (position + 1)) % 253) + 1;
            int tempVariable = padCodeword + pseudoRandom;
            // Sums above 254 wrap by subtracting 254: pad 129 plus 136 is 265, which gives 11. For
            // pad codewords 0 to 254 the result stays within 1 to 254.
            return (byte)(tempVariable <= 254 ? tempVariable : tempVariable - 254);
        }

        /// <summary>
        /// An explicit DataEncoding is returned unchanged. Auto scans the raw bytes from GetData
        /// and picks Numeric, Base256 or ASCII.
        /// </summary>
        private DataMatrixEncoding getEncodingType()
        {
            DataMatrixEncoding codeType = DataMatrixEncoding.ASCII;

            if (dataEncoding != DataMatrixEncoding.Auto)
            {
                codeType = dataEncoding;
            }
            else
            {
                // Empty data never enters the loop, so numericOnly stays true and Auto picks
                // Numeric.
                bool numericOnly = true;
                bool isBinary = false;
                int highCount = 0;

                byte[] data = GetData();

                for (int i = 0; i < data.Length; i++)
                {
                    if ((data[i] < (byte)'0') || (data[i] > (byte)'9'))
                    {
                        numericOnly = false;
                    }

                    if (data[i] > 127)
                    {
                        highCount++;
                        // Up to three bytes above 127 still count as ASCII. The fourth one ends
                        // the scan, because numericOnly is already false by then.
                        if (highCount > 3)
                        {
                            isBinary = true;
                            break;
                        }
                    }
                }

                // Numeric is tested first. This is safe because any byte above 127 has already
                // cleared numericOnly.
                if (numericOnly)
                {
                    codeType = DataMatrixEncoding.Numeric;
                }
                else if (isBinary)
                {
                    codeType = DataMatrixEncoding.Base256;
                }
                else
                {
                    codeType = DataMatrixEncoding.ASCII;
                }
            }

            return codeType;
        }

        /// <summary>
        /// Base256 and Numeric each get their own encoder object; every other value, ASCII
        /// included, goes to OutlineToken.
        /// </summary>
        private CommandType GetCommandType(DataMatrixEncoding encodingType)
        {
            CommandType codeType = null;

            switch (encodingType)
            {
                case DataMatrixEncoding.Base256:
                    {
                        codeType = new StoreContext();
                        break;
                    }
                case DataMatrixEncoding.Numeric:
                    {
                        codeType = new ToolbarQueue();
                        break;
                    }
                default:
                    {
                        codeType = new OutlineToken();
                        break;
                    }
            }

            return codeType;
        }

        /// <summary>
        /// Builds a new encoder object on each call and encodes the current GetData result. In Auto
        /// mode GetData is read twice: once by the scan and once here.
        /// </summary>
        private byte[] EncodeData()
        {
            DataMatrixEncoding actualEncodingType = getEncodingType();

            return GetCommandType(actualEncodingType).BatchBuildGroup(GetData());
        }

        /// <summary>
        /// Returns null when the data does not fit. With an explicit size this means the data is
        /// longer than that entry's DataCodewordCount; in Auto it means the data is longer than
        /// every entry. For example, 40 codewords in Auto skip the entries with 36 or fewer and
        /// pick the 26-by-26 entry with 44.
        /// </summary>
        private LineInfo getMatrixSize(byte[] data)
        {
            LineInfo matrixDimension = null;

            //ambil size matrix dari param
            if (barcodeSize != DataMatrixBarcodeSize.Auto)
            {
                matrixDimension = matrixSizes[(int)barcodeSize];

                if (data.Length > matrixDimension.DataCodewordCount)
                {
                    matrixDimension = null;
                }
            }
            else
            {
                for (int i = 0; i < matrixSizes.Length; i++)
                {
                    if (data.Length <= matrixSizes[i].DataCodewordCount)
                    {
                        matrixDimension = matrixSizes[i];
                        break;
                    }
                }
            }

            return matrixDimension;
        }

        /// <summary>
        /// Pads the codewords up to DataCodewordCount. The first pad is 129 as is; later pads are
        /// randomized by their zero-based position. When the data already fills the size, the same
        /// array is returned without a copy; getMatrixSize keeps it from being longer.
        /// </summary>
        private byte[] mapLayout(byte[] data, LineInfo dataMap)
        {
            // When the data is at least DataCodewordCount long, the caller's array is returned as
            // is. Padding only happens on a new array.
            byte[] copyData = data;

            if (data.Length < dataMap.DataCodewordCount)
            {
                copyData = new byte[dataMap.DataCodewordCount];

                Array.Copy(data, 0, copyData, 0, data.Length);

                for (int i = data.Length; i < copyData.Length; i++)
                {
                    if (i == data.Length)
                    {
                        copyData[i] = 129;
                    }
                    else
                    {
                        copyData[i] = Randomize253State(129, i);
                    }
                }
            }

            return copyData;
        }
        /// <summary>
        /// Pads the data, then returns the data codewords followed by the error-correction
        /// codewords. Small sizes use one block. Sizes with several interleaved blocks compute each
        /// block separately and interleave the results again. Render reads single bits of this
        /// array through the placement map.
        /// </summary>
        private byte[] RegenerateMatrix(byte[] data, LineInfo dataMap)
        {
            byte[] correctionCodeWords = null;

            byte[] modData = mapLayout(data, dataMap);

            if (dataMap.InterleavedBlockCount == 1)
            {
                // With one block, the error code is computed over the whole padded array using
                // ErrorCodewordCount.
                byte[] eccBytes = ReferenceTable.ComputeErrorCode(modData, dataMap.ErrorCodewordCount, 256, ALOGPOLY);
                correctionCodeWords = new byte[modData.Length + eccBytes.Length - 1];
                Array.Copy(modData, 0, correctionCodeWords, 0, modData.Length);
                Array.Copy(eccBytes, 0, correctionCodeWords, modData.Length, eccBytes.Length - 1);
            }
            else
            {
                // Several blocks: codeword n goes to block n mod InterleavedBlockCount at slot n /
                // InterleavedBlockCount. With 2 blocks, codewords 0, 2, 4 form block 0.
                bool corner = dataMap.SymbolRows == 144 && dataMap.SymbolColumns == 144;

                byte[][] block = new byte[dataMap.InterleavedBlockCount][];
                byte[][] ecc = new byte[dataMap.InterleavedBlockCount][];

                // Each block array gets BlockErrorCodewordCount slots. Slots that no codeword
                // reaches stay 0.
                int blockSize = dataMap.BlockErrorCodewordCount;
                // Error codewords are split evenly between the blocks. For example, 84 error
                // codewords over 2 blocks give 42 for each block.
                int eccLength = dataMap.ErrorCodewordCount / dataMap.InterleavedBlockCount;

                for (int i = 0; i < dataMap.InterleavedBlockCount; i++)
                {
                    block[i] = new byte[blockSize];
                }

                for (int i = 0; i < blockSize; i++)
                {
                    for (int j = 0; j < dataMap.InterleavedBlockCount; j++)
                    {
                        int index = i * dataMap.InterleavedBlockCount + j;

                        // This guard stops the read at the end of modData when blocks times slots
                        // is more than the padded data.
                        if (index < modData.Length)
                        {
                            block[j][i] = modData[index];
                        }
                    }
                }

                for (int i = 0; i < dataMap.InterleavedBlockCount; i++)
                {
                    // length is the number of leading block bytes given to ComputeErrorCode. With
                    // ten blocks, blocks 8 and 9 pass one fewer.
                    int length = block[i].Length;

                    if (corner)
                    {
                        //special case rearrange data matrix for "corner"
                        if (i >= dataMap.InterleavedBlockCount - 2)
                        {
                            length--;
                        }
                    }

                    ecc[i] = ReferenceTable.ComputeErrorCode(block[i], length, eccLength, 256, ALOGPOLY);
                }

                byte[] eccData = new byte[dataMap.ErrorCodewordCount];

                // ECC codewords are interleaved the same way as the data, so codeword i of block j
                // lands at i * InterleavedBlockCount + j.
                for (int i = 0; i < eccLength; i++)
                {
                    for (int j = 0; j < dataMap.InterleavedBlockCount; j++)
                    {
                        eccData[(i * dataMap.InterleavedBlockCount) + j] = ecc[j][i];
                    }
                }

                // The data keeps its original order and the interleaved error codewords follow it.
                correctionCodeWords = new byte[modData.Length + eccData.Length];
                Array.Copy(modData, 0, correctionCodeWords, 0, modData.Length);
                Array.Copy(eccData, 0, correctionCodeWords, modData.Length, eccData.Length);
            }

            return correctionCodeWords;
        }

        protected internal override void Render()
        {
            // Holds only the data codewords at this point. The size is chosen from them before any
            // padding or error codewords are added.
            byte[] correctionCodeWords = EncodeData();

            LineInfo dataMap = getMatrixSize(correctionCodeWords);

            if (dataMap == null)
            {
                // Raised whenever getMatrixSize finds no entry, the same case where GetActualWidth
                // and GetActualHeight return 0.
                throw new PdfBarcodeException("The data can not be encoded as a DataMatrix barcode.");
            }

            byte[] modData = RegenerateMatrix(correctionCodeWords, dataMap);

            NetworkDictionary placementBitMatrixBuilder = new NetworkDictionary();

            // One int per module, row-major over DataRows rows by DataColumns columns.
            int[] placeMent = placementBitMatrixBuilder.PrintBitmap(dataMap.DataRows, dataMap.DataColumns);

            // Both cursors equal xDimension, so every module is square.
            double xCursor = xDimension;
            double yCursor = xDimension;

            double xOrigin = left;
            double yOrigin = barcodeTop;

            // The background covers the full Width and Height, quiet zones included, before the
            // origin moves inside them.
            if (backgroundColor != null)
            {
                barcodeRenderer.FillBar(xOrigin, yOrigin, Width, Height, backgroundColor);
            }

            xOrigin += QuietZoneLeft * xDimension;
            yOrigin += QuietZoneTop * xDimension;

            // A region plus one border module on each side: 14 region columns span 16 modules.
            double xLongSide = (dataMap.RegionColumns + 2) * xCursor;
            double yLongSide = (dataMap.RegionRows + 2) * yCursor;

            //solid line
            for (int i = 0; i < dataMap.VerticalRegionCount; i++)
            {
                for (int j = 0; j < dataMap.HorizontalRegionCount; j++)
                {
                    // The left edge is solid for the full region height, and the bottom edge is
                    // solid for the full region width.
                    barcodeRenderer.FillBar(xOrigin + (j * xLongSide), yOrigin + (i * yLongSide), xCursor, yLongSide, barColor);
                    barcodeRenderer.FillBar(xOrigin + (j * xLongSide), yOrigin + (i * yLongSide) + yLongSide - yCursor, xLongSide, yCursor, barColor);

                    for (int k = 0; k < dataMap.RegionColumns; k++)
                    {
                        // Along the top edge, odd k gives a dark module and even k a light one.
                        // The added xCursor starts the count one module past the left border
                        // column.
                        if (k % 2 == 1)
                        {
                            barcodeRenderer.FillBar(xOrigin + (j * xLongSide) + xCursor + (k * xCursor), yOrigin + (i * yLongSide), xCursor, yCursor, barColor);
                        }
                    }

                    for (int k = 0; k < dataMap.RegionRows; k++)
                    {
                        if (k % 2 == 1)
                        {
                            // Along the right edge, the odd rows counted from the top are dark.
                            barcodeRenderer.FillBar(xOrigin + (j * xLongSide) + xLongSide - xCursor, yOrigin + (i * yLongSide) + (k * yCursor), xCursor, yCursor, barColor);
                        }
                    }
                }
            }

            // Resets the origin to the first data module, inside the left border and the top edge.
            xOrigin = left + (QuietZoneLeft * xDimension) + xCursor;
            yOrigin = barcodeTop + (QuietZoneTop * xDimension) + yCursor;

            for (int i = 0; i < dataMap.DataRows; i++)
            {
                for (int j = 0; j < dataMap.DataColumns; j++)
                {
                    // A value of 0 leaves the module light and 1 makes it dark. Any other value
                    // encodes the codeword number plus one, times ten, plus a bit number.
                    int p = placeMent[i * dataMap.DataColumns + j];

                    if (p != 0)
                    {
                        double pixelX = xOrigin + (j * xCursor);
                        double pixelY = yOrigin + (i * yCursor);

                        // Adds two border modules for each full region passed. With 14 region
                        // columns, column 20 lies in the second region and moves right by 2
                        // modules.
                        pixelX += (j / dataMap.RegionColumns) * 2 * xCursor;
                        pixelY += (i / dataMap.RegionRows) * 2 * yCursor;

                        if (p == 1)
                        {
                            barcodeRenderer.FillBar(pixelX, pixelY, xCursor, yCursor, barColor);
                        }
                        else
                        {
                            // For example, p = 53 gives codeword index 4 and bit 3, so the test
                            // reads (modData[4] >> 5) & 1, the third bit from the most
                            // significant. Bit 1 reads the most significant bit itself.
                            int index = (p / 10) - 1;
                            int bit = p % 10;

                            if (((byte)(modData[index] >> (8 - bit)) & 1) == 1)
                            {
                                barcodeRenderer.FillBar(pixelX, pixelY, xCursor, yCursor, barColor);
                            }
                        }
                    }
                }
            }
        }
    }
}
