namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines barcode symbology Code25 for generating bar codes.
    /// </summary>
    public class PdfCode25Barcode : Pdf1DBarcode
    {
        #region Fields
        /// <summary>
        /// Ratio of wide bars to narrow bars.
        /// </summary>
        protected double wideToNarrowRatio;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PdfCode25Barcode class.
        /// </summary>
        public PdfCode25Barcode() { }

        /// <summary>
        /// Initializes a new instance of the PdfCode25Barcode class using the
        /// specified data.
        /// </summary>
        /// <param name="data">Data to encode into bar code.</param>
        public PdfCode25Barcode(string data) : base(data) { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets ratio of wide bars to narrow bars.
        /// </summary>
        public double WideToNarrowRatio
        {
            get
            {
                return wideToNarrowRatio;
            }

            set
            {
                wideToNarrowRatio = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates all used symbols.
        /// </summary>
        protected override void Initialize()
        {
            // The start and stop symbols are stored with value 0 and must stay outside
            // allowedSymbols so they never appear as data.
            this.startSymbol = 'þ';
            this.stopSymbol = 'ÿ';
            this.allowedSymbols = "0123456789";
            // Wide elements are drawn at three times the narrow width unless WideToNarrowRatio is
            // changed later.
            this.wideToNarrowRatio = 3;

            // Each digit has nine elements that alternate bar and space, starting with a bar. Any
            // width above 1 is drawn wide and 1 is drawn narrow.
            symbolTable['0'] = new Pdf.NetStandard.SelectionQueue('0', 0, new byte[] { 1, 1, 1, 1, 3, 1, 3, 1, 1 });
            symbolTable['1'] = new Pdf.NetStandard.SelectionQueue('1', 1, new byte[] { 3, 1, 1, 1, 1, 1, 1, 1, 3 });
            symbolTable['2'] = new Pdf.NetStandard.SelectionQueue('2', 2, new byte[] { 1, 1, 3, 1, 1, 1, 1, 1, 3 });
            symbolTable['3'] = new Pdf.NetStandard.SelectionQueue('3', 3, new byte[] { 3, 1, 3, 1, 1, 1, 1, 1, 1 });
            symbolTable['4'] = new Pdf.NetStandard.SelectionQueue('4', 4, new byte[] { 1, 1, 1, 1, 3, 1, 1, 1, 3 });
            symbolTable['5'] = new Pdf.NetStandard.SelectionQueue('5', 5, new byte[] { 3, 1, 1, 1, 3, 1, 1, 1, 1 });
            symbolTable['6'] = new Pdf.NetStandard.SelectionQueue('6', 6, new byte[] { 1, 1, 3, 1, 3, 1, 1, 1, 1 });
            symbolTable['7'] = new Pdf.NetStandard.SelectionQueue('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 3, 1, 3 });
            symbolTable['8'] = new Pdf.NetStandard.SelectionQueue('8', 8, new byte[] { 3, 1, 1, 1, 1, 1, 3, 1, 1 });
            symbolTable['9'] = new Pdf.NetStandard.SelectionQueue('9', 9, new byte[] { 1, 1, 3, 1, 1, 1, 3, 1, 1 });

            symbolTable[this.startSymbol] = new Pdf.NetStandard.SelectionQueue(this.startSymbol, 0, new byte[] { 3, 1, 3, 1, 1 });
            symbolTable[this.stopSymbol] = new Pdf.NetStandard.SelectionQueue(this.stopSymbol, 0, new byte[] { 3, 1, 1, 1, 3 });
        }

        /// <summary>
        /// Gets symbols used for checksum calculation.
        /// </summary>
        /// <returns>Checksum symbols array.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] symbols = new char[1];
                int weightedSum = 0;

                // start from last symbol
                bool odd = true;
                // Weights go 3, 1, 3 and so on, counting from the rightmost digit.
                for (int i = data.Length - 1; i >= 0; --i)
                {
                    int weight = odd ? 3 : 1;
                    // Subtracting '0' only gives the digit value for the characters '0' to '9'.
                    int val = data[i] - 0x30;
                    weightedSum += (val * weight);
                    odd = !odd;
                }

                // A sum that is a multiple of 10 gives '0' here; without this branch 10 - 0 would
                // produce the character after '9'.
                if (weightedSum % 10 == 0)
                {
                    symbols[0] = '0';
                }
                else
                {
                    // For data "12": 2*3 + 1*1 = 7, so the check digit is 10 - 7 = 3.
                    symbols[0] = (char)(0x30 + (10 - (weightedSum % 10)));
                }

                return symbols;
            }

            return null;
        }

        /// <summary>
        /// Gets the width of a symbol in narrow bar units.
        /// </summary>
        /// <param name="symbol">Symbol.</param>
        /// <returns>Symbol width, or 0 for an unknown symbol.</returns>
        internal override double GetSymbolWidth(char symbol)
        {
            Pdf.NetStandard.SelectionQueue item = symbolTable[symbol];

            if (item == null)
            {
                // An unknown symbol takes no width, so it never shifts the layout.
                return 0;
            }

            return item.GetModuleWidth(this.wideToNarrowRatio);
        }

        /// <summary>
        /// Draws symbol bar.
        /// </summary>
        /// <param name="symbol">Symbol.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="height">Symbol height.</param>
        /// <param name="narrowWidth">Narrow bar width.</param>
        /// <returns>Drawn symbol width.</returns>
        internal override double RenderSymbol(char symbol, double x, double y, double height, double narrowWidth)
        {
            Pdf.NetStandard.SelectionQueue item = symbolTable[symbol];

            double startX = x;
            // Drawing is offset by the left margin, and startX is kept so the returned width
            // excludes both.
            x = left + x;

            if (item != null)
            {
                for (int i = 0; i < item.BarWidths.Length; ++i)
                {
                    // Even indexes are bars and get drawn; odd indexes are spaces and only move x
                    // forward.
                    if (i % 2 == 0)
                    {
                        if (item.BarWidths[i] > 1)
                        {
                            // The bar is narrowed by barWidthReduction and centered in its slot,
                            // while x still moves by the full slot width so the spacing stays the
                            // same.
                            barcodeRenderer.FillBar(x + (barWidthReduction / 2),
                                                      y,
                                                      (narrowWidth * wideToNarrowRatio) - barWidthReduction,
                                                      height,
                                                      barColor);

                            x += (narrowWidth * wideToNarrowRatio);
                        }
                        else
                        {
                            barcodeRenderer.FillBar(x + (barWidthReduction / 2),
                                                      y,
                                                      narrowWidth - barWidthReduction,
                                                      height,
                                                      barColor);

                            x += narrowWidth;
                        }
                    }
                    else
                    {
                        if (item.BarWidths[i] > 1)
                        {
                            x += (narrowWidth * wideToNarrowRatio);
                        }
                        else
                        {
                            x += narrowWidth;
                        }
                    }
                }
            }

            // An unknown symbol draws nothing and returns 0.
            return (x - left - startX);
        }
        #endregion
    }
}
