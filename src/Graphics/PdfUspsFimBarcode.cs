namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents pdf USPS FIM barcode.
    /// </summary>
    public class PdfUspsFimBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsFimBarcode"/> class.
        /// </summary>
        public PdfUspsFimBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsFimBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to hide in barcode.</param>
        public PdfUspsFimBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes object internal data.
        /// </summary>
        protected override void Initialize()
        {
            startSymbol = '\0';

            stopSymbol = '\0';

            enableCheckSum = false;

            showCheckSum = false;

            // A FIM mark is one letter; each letter maps to its own bar pattern below.
            allowedSymbols = "ABCD";

            intercharacterGapSize = 0;

            // Exactly one symbol is allowed.
            requiredLength = new int[] { 1 };

            barcodeTextPosition = PdfBarcodeTextPosition.None;

            symbolTable['A'] = new Mivoza.Pdf.NetStandard.SelectionQueue('A', 0, new byte[] { 1, 1, 1, 5, 1, 5, 1, 1, 1 });

            symbolTable['B'] = new Mivoza.Pdf.NetStandard.SelectionQueue('B', 1, new byte[] { 1, 3, 1, 1, 1, 3, 1, 1, 1, 3, 1 });

            symbolTable['C'] = new Mivoza.Pdf.NetStandard.SelectionQueue('C', 2, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1, 1, 1 });

            symbolTable['D'] = new Mivoza.Pdf.NetStandard.SelectionQueue('D', 3, new byte[] { 1, 1, 1, 1, 1, 3, 1, 3, 1, 1, 1, 1, 1 });
        }
    }
}
