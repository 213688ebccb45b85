namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents UPC Type A barcode.
    /// </summary>
    public class PdfUpcaBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the PdfUpcaBarcode class.
        /// </summary>
        public PdfUpcaBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpcaBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to hide in barcode.</param>
        public PdfUpcaBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes object internal data.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            separateCheckDigit = true;

            splitData = true;

            // Eleven digits are entered; the twelfth, the check digit, is computed.
            requiredLength = new int[] { 11 };

            groupEncodeCount = 6;

            groupDisplayCount = 5;
        }

        /// <summary>
        /// Returns barcode text.
        /// </summary>
        /// <returns>A string containing barcode text.</returns>
        protected override string GetBarcodeText()
        {
            char[] checkSumSymbols = null;

            string checkSumStr = "";

            // With checksums disabled the text is just the eleven data digits.
            if (enableCheckSum)
            {
                checkSumSymbols = GetCheckSumSymbols();

                checkSumStr += checkSumSymbols[0];
            }

            return data + checkSumStr;
        }

        /// <summary>
        /// Returns barcode symbol characters.
        /// </summary>
        /// <returns>A string containing barcode symbol characters.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startChar = (showStartStopCharacters && startSymbol != '\0') ? new string(startSymbol, 1) : "";

            string stopChar = (showStartStopCharacters) && (stopSymbol != '\0') ? new string(stopSymbol, 1) : "";

            string barcodeText = GetBarcodeText();

            // A leading '0' is added before encoding, so the twelve UPC-A digits go through the
            // thirteen-digit EAN routine as if the first digit were 0.
            return startChar + GetDataToEncode("0" + barcodeText) + stopChar;
        }
    }
}
