using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Code 39 barcode: digits, upper case letters and - . space $ / + %, framed by
    /// '*' start and stop symbols, with an optional modulo 43 check symbol.
    /// </summary>
    public class PdfCode39Barcode : Pdf1DBarcode
    {
        #region Fields
        /// <summary>
        /// Ratio of wide bars to narrow bars.
        /// </summary>
        protected double wideToNarrowRatio;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PdfCode39Barcode class.
        /// </summary>
        public PdfCode39Barcode() { }

        /// <summary>
        /// Initializes a new instance of the PdfCode39Barcode class using the specified data.
        /// </summary>
        /// <param name="data">Data to encode into bar code.</param>
        public PdfCode39Barcode(string data) : base(data) { }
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
            this.startSymbol = '*';
            this.stopSymbol = '*';
            this.allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
            this.wideToNarrowRatio = 3;

            // Nine elements a symbol, bar first; 3 marks a wide element, 1 a narrow one. The values
            // are the check sum values of the standard.
            symbolTable['0'] = new SelectionQueue('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
            symbolTable['1'] = new SelectionQueue('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
            symbolTable['2'] = new SelectionQueue('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
            symbolTable['3'] = new SelectionQueue('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
            symbolTable['4'] = new SelectionQueue('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
            symbolTable['5'] = new SelectionQueue('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
            symbolTable['6'] = new SelectionQueue('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
            symbolTable['7'] = new SelectionQueue('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
            symbolTable['8'] = new SelectionQueue('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
            symbolTable['9'] = new SelectionQueue('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
            symbolTable['A'] = new SelectionQueue('A', 10, new byte[] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
            symbolTable['B'] = new SelectionQueue('B', 11, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
            symbolTable['C'] = new SelectionQueue('C', 12, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
            symbolTable['D'] = new SelectionQueue('D', 13, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
            symbolTable['E'] = new SelectionQueue('E', 14, new byte[] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
            symbolTable['F'] = new SelectionQueue('F', 15, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
            symbolTable['G'] = new SelectionQueue('G', 16, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
            symbolTable['H'] = new SelectionQueue('H', 17, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
            symbolTable['I'] = new SelectionQueue('I', 18, new byte[] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
            symbolTable['J'] = new SelectionQueue('J', 19, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
            symbolTable['K'] = new SelectionQueue('K', 20, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
            symbolTable['L'] = new SelectionQueue('L', 21, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
            symbolTable['M'] = new SelectionQueue('M', 22, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
            symbolTable['N'] = new SelectionQueue('N', 23, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
            symbolTable['O'] = new SelectionQueue('O', 24, new byte[] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
            symbolTable['P'] = new SelectionQueue('P', 25, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
            symbolTable['Q'] = new SelectionQueue('Q', 26, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
            symbolTable['R'] = new SelectionQueue('R', 27, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
            symbolTable['S'] = new SelectionQueue('S', 28, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
            symbolTable['T'] = new SelectionQueue('T', 29, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
            symbolTable['U'] = new SelectionQueue('U', 30, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
            symbolTable['V'] = new SelectionQueue('V', 31, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
            symbolTable['W'] = new SelectionQueue('W', 32, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
            symbolTable['X'] = new SelectionQueue('X', 33, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
            symbolTable['Y'] = new SelectionQueue('Y', 34, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
            symbolTable['Z'] = new SelectionQueue('Z', 35, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
            symbolTable['-'] = new SelectionQueue('-', 36, new byte[] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
            symbolTable['.'] = new SelectionQueue('.', 37, new byte[] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
            symbolTable[' '] = new SelectionQueue(' ', 38, new byte[] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
            symbolTable['$'] = new SelectionQueue('$', 39, new byte[] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
            symbolTable['/'] = new SelectionQueue('/', 40, new byte[] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
            symbolTable['+'] = new SelectionQueue('+', 41, new byte[] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
            symbolTable['%'] = new SelectionQueue('%', 42, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
            symbolTable['*'] = new SelectionQueue('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
        }

        /// <summary>
        /// Gets the modulo 43 check symbol of the encoded symbols.
        /// </summary>
        /// <returns>Checksum symbols array.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                string symbols = GetDataToEncode(data);
                int sum = 0;
                for (int i = 0; i < symbols.Length; i++)
                {
                    sum += symbolTable[symbols[i]].SymbolValue;
                }

                return new char[] { GetSymbolByValue(sum % 43) };
            }

            return null;
        }

        /// <summary>
        /// Gets the width of a symbol in narrow bar units.
        /// </summary>
        /// <param name="symbol">Symbol.</param>
        /// <returns>Symbol width.</returns>
        internal override double GetSymbolWidth(char symbol)
        {
            return symbolTable[symbol].GetModuleWidth(this.wideToNarrowRatio);
        }

        /// <summary>
        /// Draws the bars of a symbol.
        /// </summary>
        /// <param name="symbol">Symbol.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="height">Symbol height.</param>
        /// <param name="narrowWidth">Narrow bar width.</param>
        /// <returns>Drawn symbol width.</returns>
        internal override double RenderSymbol(char symbol, double x, double y, double height, double narrowWidth)
        {
            SelectionQueue item = symbolTable[symbol];

            double startX = x;
            x = left + x;
            for (int i = 0; i < item.BarWidths.Length; ++i)
            {
                double width = item.BarWidths[i] > 1 ? narrowWidth * wideToNarrowRatio : narrowWidth;
                // Even indexes are bars, odd indexes are spaces.
                if (i % 2 == 0)
                {
                    barcodeRenderer.FillBar(x + (barWidthReduction / 2), y, width - barWidthReduction, height, barColor);
                }

                x += width;
            }

            return (x - left - startX);
        }
        #endregion
    }
}
