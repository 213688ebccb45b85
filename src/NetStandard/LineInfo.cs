/*
 * Holds the fixed dimensions of one barcode symbol size and derives the geometry of its data
 * regions from them. The constructor stores eight counts and the plain getters return them
 * unchanged. The derived properties take two border modules per region off the symbol size before
 * dividing, so a caller can get both the whole symbol size and the size of the area left for
 * codewords.
 */
namespace Mivoza.Pdf.NetStandard
{
    //
    // Size data of a barcode symbol.
    //
    internal class LineInfo
    {
        /// <summary>
        /// The region counts must be non-zero, because RegionRows and RegionColumns divide by them.
        /// The values are stored as given, and nothing here checks that they agree with each other.
        /// </summary>
        internal LineInfo(int symbolRows, int symbolColumns, int horizontalRegions, int verticalRegions, int dataCodewords, int errorCodewords, int blockCount, int blockErrorCodewords)
        {
            this.symbolRows = symbolRows;
            this.symbolColumns = symbolColumns;
            this.horizontalRegions = horizontalRegions;
            this.verticalRegions = verticalRegions;
            this.dataCodewords = dataCodewords;
            this.errorCodewords = errorCodewords;
            this.blockCount = blockCount;
            this.blockErrorCodewords = blockErrorCodewords;
        }

        internal int SymbolRows
        {
            get
            {
                return symbolRows;
            }
        }

        internal int SymbolColumns
        {
            get
            {
                return symbolColumns;
            }
        }

        // Rows of one data region.
        internal int RegionRows
        {
            get
            {
                // Each vertical region gives up two rows to its border. For example, a 32-row
                // symbol with 2 vertical regions gives (32 - 4) / 2 = 14 rows per region. Integer
                // division drops any remainder.
                return (symbolRows - 2 * verticalRegions) / verticalRegions;
            }
        }

        // Columns of one data region.
        internal int RegionColumns
        {
            get
            {
                // Same rule as RegionRows, applied to columns with the horizontal region count.
                return (symbolColumns - 2 * horizontalRegions) / horizontalRegions;
            }
        }

        internal int HorizontalRegionCount
        {
            get
            {
                return horizontalRegions;
            }
        }

        internal int VerticalRegionCount
        {
            get
            {
                return verticalRegions;
            }
        }

        // Rows of all data regions together.
        internal int DataRows
        {
            get
            {
                // Adds up the region rows without their borders, so 14 rows per region times 2
                // regions gives 28 data rows out of 32.
                return RegionRows * verticalRegions;
            }
        }

        // Columns of all data regions together.
        internal int DataColumns
        {
            get
            {
                return RegionColumns * horizontalRegions;
            }
        }

        internal int DataCodewordCount
        {
            get
            {
                return dataCodewords;
            }
        }

        internal int ErrorCodewordCount
        {
            get
            {
                return errorCodewords;
            }
        }

        internal int InterleavedBlockCount
        {
            get
            {
                return blockCount;
            }
        }

        internal int BlockErrorCodewordCount
        {
            get
            {
                return blockErrorCodewords;
            }
        }

        private int symbolRows;

        private int symbolColumns;

        private int horizontalRegions;

        private int verticalRegions;

        private int dataCodewords;

        private int errorCodewords;

        private int blockCount;

        private int blockErrorCodewords;
    }
}
