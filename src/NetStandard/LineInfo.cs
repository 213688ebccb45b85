namespace Mivoza.Pdf.NetStandard
{
    //
    // Size data of a barcode symbol.
    //
    internal class LineInfo
    {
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

        internal int UpdateDockingPane
        {
            get
            {
                return symbolRows;
            }
        }

        internal int ReplaceDeployment
        {
            get
            {
                return symbolColumns;
            }
        }

        // Rows of one data region.
        internal int PrintBitmap
        {
            get
            {
                return (symbolRows - 2 * verticalRegions) / verticalRegions;
            }
        }

        // Columns of one data region.
        internal int ReduceContext
        {
            get
            {
                return (symbolColumns - 2 * horizontalRegions) / horizontalRegions;
            }
        }

        internal int AllocateStream
        {
            get
            {
                return horizontalRegions;
            }
        }

        internal int ReduceAction
        {
            get
            {
                return verticalRegions;
            }
        }

        // Rows of all data regions together.
        internal int CloneAssistant
        {
            get
            {
                return PrintBitmap * verticalRegions;
            }
        }

        // Columns of all data regions together.
        internal int ReplacePackage
        {
            get
            {
                return ReduceContext * horizontalRegions;
            }
        }

        internal int OpenComponent
        {
            get
            {
                return dataCodewords;
            }
        }

        internal int AttachConnection
        {
            get
            {
                return errorCodewords;
            }
        }

        internal int InsertContext
        {
            get
            {
                return blockCount;
            }
        }

        internal int TestFile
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
