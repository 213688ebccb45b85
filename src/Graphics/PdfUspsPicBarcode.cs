namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an USPS PIC barcode.
    /// </summary>
    public class PdfUspsPicBarcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsPicBarcode"/> class.
        /// </summary>
        public PdfUspsPicBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsPicBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to hide in barcode.</param>
        public PdfUspsPicBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes object internal data.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            allowedSymbols = "0123456789";

            // A 21-digit number starts with 91 and a 29-digit number starts with 420;
            // GetBarcodeText groups them that way.
            requiredLength = new int[] { 21, 29 };

            showCheckSum = true;

            enableCheckSum = true;
        }

        /// <summary>
        /// Returns barcode text into presentable for end user form.
        /// </summary>
        /// <returns>Barcode text into presentable for end user form.</returns>
        protected override string GetBarcodeText()
        {
            string data = this.GetDataForChecksum();

            // Spacing of the text follows the prefix: groups of four for 91 or a 21-digit number,
            // otherwise 3, 5, and then fours.
            if (data.StartsWith("91") || data.Length == 22)
            {
                return data.Substring(0, 4) + " " + data.Substring(4, 4) + " " + data.Substring(8, 4) + " " + data.Substring(12, 4) + " " + data.Substring(16, 4) + " " + data.Substring(20);
            }

            return data.Substring(0, 3) + " " + data.Substring(3, 5) + " " + data.Substring(8, 4) + " " + data.Substring(12, 4) + " " + data.Substring(16, 4) + " " + data.Substring(20, 4) + " " + data.Substring(24, 4) + " " + data.Substring(28);
        }

        internal protected override string GetDataForChecksum()
        {
            string data = this.data;

            // A 420 prefix followed by five ZIP digits is skipped, so the check digit covers only
            // the tracking part.
            if (data.StartsWith("420"))
            {
                data = data.Substring(8);
            }

            int iSum = 0;
            int iSumlong = 0;

            for (int i = 0; i < data.Length; i++)
            {
                // Positions 0, 2, 4 and so on from the left get weight 3. Example: digits 12 give
                // 3*1 + 2 = 5, and the check is 5.
                if (i % 2 == 0)
                {
                    iSumlong += 3 * (data[i] - '0');
                }
                else
                {
                    iSum += data[i] - '0';
                }
            }

            int iSumFinal = (iSum + iSumlong) % 10;
            // The second modulo turns a result of 10 into 0.
            iSumFinal = (10 - iSumFinal) % 10;

            // The full data, including any 420 prefix, comes back with the check digit added.
            return this.data + ((char)(iSumFinal + '0')).ToString();
        }

        /// <summary>
        /// Returns barcode symbol characters.
        /// </summary>
        /// <returns>A string containing barcode symbol characters.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startChar = (showStartStopCharacters && startSymbol != '\0') ? new string(startSymbol, 1) : "";

            string stopChar = (showStartStopCharacters && stopSymbol != '\0') ? new string(stopSymbol, 1) : "";

            string specialChar = new string('\u00F0', 1);

            // FNC1, then the digits packed in pairs, then the modulo 103 check symbol of Code 128,
            // which counts FNC1 too.
            string symbols = specialChar + GetDataToEncode(GetDataForChecksum());
            int sum = symbolTable[startSymbol].SymbolValue;
            for (int i = 0; i < symbols.Length; i++)
            {
                sum += symbolTable[symbols[i]].SymbolValue * (i + 1);
            }

            return startChar + symbols + GetSymbolByValue(sum % 103) + stopChar;
        }
    }
}
