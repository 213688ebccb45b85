namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents SSCC-18 barcode.
    /// </summary>
    public class PdfSscc18Barcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSscc18Barcode"/> class.
        /// </summary>
        public PdfSscc18Barcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSscc18Barcode"/> class.
        /// </summary>
        /// <param name="data">The data to hide in barcode.</param>
        public PdfSscc18Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes object internal data.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Only digits pass validation, so the checksum loop can take each character minus '0'
            // as its value.
            allowedSymbols = "0123456789";

            // Seventeen data digits plus the computed check digit make the eighteen digits the
            // symbol needs.
            requiredLength = new int[] { 17 };

            showCheckSum = true;

            enableCheckSum = true;
        }

        /// <summary>
        /// Returns Check sum symbols.
        /// </summary>
        /// <returns>Check sum symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] ret = new char[1];

                int sum = 0;

                bool bMultiplyBy3 = true;

                // Weights run from the rightmost digit, 3,1,3,1,..., so the rightmost data digit
                // always gets weight 3 whatever the length.
                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int multiplyBy = (bMultiplyBy3 ? 3 : 1);

                    int nData = data[i] - '0';

                    sum += nData * multiplyBy;

                    bMultiplyBy3 = !bMultiplyBy3;
                }

                // Check digit is the amount that brings the sum up to the next multiple of ten.
                // Example: sum 87 gives 3; sum 90 gives 0, not 10.
                if (sum % 10 == 0)
                {
                    ret[0] = '0';
                }
                else
                {
                    ret[0] = (char)('0' + (10 - sum % 10));
                }

                return ret;
            }

            // Returns null when checksums are disabled, and callers must allow for that.
            return null;
        }

        /// <summary>
        /// Returns barcode text.
        /// </summary>
        /// <returns>Barcode text.</returns>
        protected override string GetBarcodeText()
        {
            string checkSum = "";

            if (showCheckSum)
            {
                char[] symbols = GetCheckSumSymbols();

                if (symbols != null)
                {
                    checkSum = new string(symbols[0], 1);
                }
            }

            // The (00) prefix is for display only; the encoded symbols carry "00" without
            // brackets.
            return "(00)" + data + checkSum;
        }

        //
        // Application identifier 00 is defined as a constant (00) 
        // The use of this identifier is restricted to SSCC.
        //
        /// <summary>
        /// Returns barcode symbols.
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startChar = (showStartStopCharacters && startSymbol != '\0') ? new string(startSymbol, 1) : "";

            string stopChar = (showStartStopCharacters && stopSymbol != '\0') ? new string(stopSymbol, 1) : "";

            string specialChar = new string('\u00F0', 1);


            // With enableCheckSum false there is no check digit.
            char[] checkSumSymbols = GetCheckSumSymbols();
            string checkSum = checkSumSymbols != null ? new string(checkSumSymbols[0], 1) : "";

            // FNC1, then the digits packed in pairs, then the modulo 103 check symbol of Code 128.
            string symbols = specialChar + GetDataToEncode("00" + data + checkSum);
            int sum = symbolTable[startSymbol].SymbolValue;
            for (int i = 0; i < symbols.Length; i++)
            {
                sum += symbolTable[symbols[i]].SymbolValue * (i + 1);
            }

            return startChar + symbols + GetSymbolByValue(sum % 103) + stopChar;
        }
    }
}
