namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Implements IATA 2 of 5 Barcode Generator. 
    /// </summary>
    public class PdfIata25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIata25Barcode"/> class.
        /// </summary>
        public PdfIata25Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIata25Barcode"/> class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfIata25Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes internal defaults and storage.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = (char)254;
            this.stopSymbol = (char)255;
            this.allowedSymbols = "0123456789";
            // Wide elements are twice the width of narrow ones.
            this.wideToNarrowRatio = 2;

            // Each digit has nine elements of width 1 (narrow) or 2 (wide), two of them wide.
            this.symbolTable['0'] = new SelectionQueue('0', 0, new byte[] { 1, 1, 1, 1, 2, 1, 2, 1, 1 });

            this.symbolTable['1'] = new SelectionQueue('1', 1, new byte[] { 2, 1, 1, 1, 1, 1, 1, 1, 2 });

            this.symbolTable['2'] = new SelectionQueue('2', 2, new byte[] { 1, 1, 2, 1, 1, 1, 1, 1, 2 });

            this.symbolTable['3'] = new SelectionQueue('3', 3, new byte[] { 2, 1, 2, 1, 1, 1, 1, 1, 1 });

            this.symbolTable['4'] = new SelectionQueue('4', 4, new byte[] { 1, 1, 1, 1, 2, 1, 1, 1, 2 });

            this.symbolTable['5'] = new SelectionQueue('5', 5, new byte[] { 2, 1, 1, 1, 2, 1, 1, 1, 1 });

            this.symbolTable['6'] = new SelectionQueue('6', 6, new byte[] { 1, 1, 2, 1, 2, 1, 1, 1, 1 });

            this.symbolTable['7'] = new SelectionQueue('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 2, 1, 2 });

            this.symbolTable['8'] = new SelectionQueue('8', 8, new byte[] { 2, 1, 1, 1, 1, 1, 2, 1, 1 });

            this.symbolTable['9'] = new SelectionQueue('9', 9, new byte[] { 1, 1, 2, 1, 1, 1, 2, 1, 1 });

            // The start and stop patterns reuse the 254 and 255 codes, replacing what the base
            // sets for those keys.
            this.symbolTable[(char)254] = new SelectionQueue((char)254, 0, new byte[] { 1, 1, 1 });

            this.symbolTable[(char)255] = new SelectionQueue((char)255, 0, new byte[] { 2, 1, 1 });
        }
    }
}
