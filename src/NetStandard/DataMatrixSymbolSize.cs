/*
 * Holds fixed geometry and capacity figures for Data Matrix symbol sizes. DataMatrixSymbolSize
 * stores the symbol dimensions, region counts and codeword counts, and derives the region and
 * mapping sizes from them. SymbolParameters stores a row count, a column count, a reserved count
 * and five further bytes. Neither type can be changed after it is constructed.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class DataMatrixSymbolSize
    {
        int symbolWidth;
        int symbolHeight;
        int verticalRegions;
        int horizontalRegions;
        int dataCapacity;
        int errorCodewords;
        int blockDataCapacity;
        int blockErrorCodewords;

        internal DataMatrixSymbolSize(int symbolWidth, int symbolHeight, int verticalRegions, int horizontalRegions,
            int dataCapacity, int errorCodewords, int blockDataCapacity, int blockErrorCodewords)
        {
            this.symbolWidth = symbolWidth;
            this.symbolHeight = symbolHeight;
            this.verticalRegions = verticalRegions;
            this.horizontalRegions = horizontalRegions;
            this.dataCapacity = dataCapacity;
            this.errorCodewords = errorCodewords;
            this.blockDataCapacity = blockDataCapacity;
            this.blockErrorCodewords = blockErrorCodewords;
        }

        internal int SymbolWidth
        {
            get { return symbolWidth; }
        }

        internal int SymbolHeight
        {
            get { return symbolHeight; }
        }

        /// <summary>
        /// Each horizontal region loses two modules to its border, so a 32-wide symbol with 2
        /// horizontal regions gives (32 - 4) / 2 = 14; integer division drops any remainder.
        /// </summary>
        internal int RegionWidth
        {
            get { return (symbolWidth - (2 * horizontalRegions)) / horizontalRegions; }
        }

        /// <summary>
        /// Height uses verticalRegions the same way, so a 16-high symbol with 1 vertical region
        /// gives (16 - 2) / 1 = 14.
        /// </summary>
        internal int RegionHeight
        {
            get { return (symbolHeight - (2 * verticalRegions)) / verticalRegions; }
        }

        internal int VerticalRegions
        {
            get { return verticalRegions; }
        }

        internal int HorizontalRegions
        {
            get { return horizontalRegions; }
        }

        /// <summary>
        /// Width of the data area with the region borders removed; for the 32-wide, two-region case
        /// this is 14 * 2 = 28.
        /// </summary>
        internal int MappingWidth
        {
            get { return RegionWidth * horizontalRegions; }
        }

        internal int MappingHeight
        {
            get { return RegionHeight * verticalRegions; }
        }

        internal int DataCapacity
        {
            get { return dataCapacity; }
        }

        internal int ErrorCodewords
        {
            get { return errorCodewords; }
        }

        internal int BlockDataCapacity
        {
            get { return blockDataCapacity; }
        }

        internal int BlockErrorCodewords
        {
            get { return blockErrorCodewords; }
        }
    }

    internal class SymbolParameters
    {
        byte columns;
        byte rows;
        byte reserved;
        byte parameter4;
        byte parameter5;
        byte parameter6;
        byte parameter7;
        byte parameter8;

        /// <summary>
        /// Rows come before columns in this constructor, the reverse of the field order.
        /// </summary>
        public SymbolParameters(byte rows, byte columns, byte reserved, byte parameter4,
            byte parameter5, byte parameter6, byte parameter7, byte parameter8)
        {
            this.columns = columns;
            this.rows = rows;
            this.reserved = reserved;
            this.parameter4 = parameter4;
            this.parameter5 = parameter5;
            this.parameter6 = parameter6;
            this.parameter7 = parameter7;
            this.parameter8 = parameter8;
        }

        public byte Columns
        {
            get { return columns; }
        }

        public byte Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Computed as columns * rows - reserved and cast to byte, so the result is kept modulo
        /// 256; 10 by 10 with 4 reserved gives 96.
        /// </summary>
        public byte Capacity
        {
            get { return (byte)(columns * rows - reserved); }
        }

        public byte Reserved
        {
            get { return (byte)(reserved); }
        }

        public byte Parameter4
        {
            get { return parameter4; }
        }

        public byte Parameter5
        {
            get { return parameter5; }
        }

        public byte Parameter6
        {
            get { return parameter6; }
        }

        public byte Parameter7
        {
            get { return parameter7; }
        }

        public byte Parameter8
        {
            get { return parameter8; }
        }
    }
}
