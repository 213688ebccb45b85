/*
 * Draws a UPC-E barcode from seven digits: a number-system digit followed by six data digits. For
 * the check digit, the data is first expanded into its 11-digit UPC-A form; the check digit is
 * then shown after the seven digits in the text. In the bars, only the six data digits are
 * encoded. The number-system digit and the check digit together choose a row of parity offsets,
 * and that row shifts each digit's symbol character. ValidateData limits the first digit to 0 or
 * 1, and this matches the two halves of the parity table.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents UPC Type E barcode.
    /// </summary>
    public class PdfUpceBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Twenty rows of six offsets each; GetDataToEncode picks one row per barcode, with one
        /// entry per encoded digit.
        /// </summary>
        private byte[][] parityPatterns;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpceBarcode"/> class.
        /// </summary>
        public PdfUpceBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpceBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to hide in barcode.</param>
        public PdfUpceBarcode(string data)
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

            splitData = false;

            // Seven digits: the number-system digit at index 0, then the six digits that become
            // bars.
            requiredLength = new int[] { 7 };

            // Rows 0 to 9 are used when the number-system digit is 0, and rows 10 to 19 when it is
            // 1; within each half, the check digit selects the row.
            parityPatterns = new byte[20][];

            parityPatterns[0] = new byte[] { 16, 16, 16, 0, 0, 0 }; parityPatterns[5] = new byte[] { 16, 0, 0, 16, 16, 0 }; parityPatterns[10] = new byte[] { 0, 0, 0, 16, 16, 16 }; parityPatterns[15] = new byte[] { 0, 16, 16, 0, 0, 16 };
            parityPatterns[1] = new byte[] { 16, 16, 0, 16, 0, 0 }; parityPatterns[6] = new byte[] { 16, 0, 0, 0, 16, 16 }; parityPatterns[11] = new byte[] { 0, 0, 16, 0, 16, 16 }; parityPatterns[16] = new byte[] { 0, 16, 16, 16, 0, 0 };
            parityPatterns[2] = new byte[] { 16, 16, 0, 0, 16, 0 }; parityPatterns[7] = new byte[] { 16, 0, 16, 0, 16, 0 }; parityPatterns[12] = new byte[] { 0, 0, 16, 16, 0, 16 }; parityPatterns[17] = new byte[] { 0, 16, 0, 16, 0, 16 };
            parityPatterns[3] = new byte[] { 16, 16, 0, 0, 0, 16 }; parityPatterns[8] = new byte[] { 16, 0, 16, 0, 0, 16 }; parityPatterns[13] = new byte[] { 0, 0, 16, 16, 16, 0 }; parityPatterns[18] = new byte[] { 0, 16, 0, 16, 16, 0 };
            parityPatterns[4] = new byte[] { 16, 0, 16, 16, 0, 0 }; parityPatterns[9] = new byte[] { 16, 0, 0, 16, 0, 16 }; parityPatterns[14] = new byte[] { 0, 16, 0, 0, 16, 16 }; parityPatterns[19] = new byte[] { 0, 16, 16, 0, 16, 0 };

            symbolTable['\u00FF'] = new Mivoza.Pdf.NetStandard.SelectionQueue('\u00FF', 0, new byte[] { 0, 1, 1, 1, 1, 1, 1 });
        }

        /// <summary>
        /// Returns barcode text.
        /// </summary>
        /// <returns>A string containing barcode text.</returns>
        protected override string GetBarcodeText()
        {
            // The check digit is computed over the 11-digit expansion, not over the seven digits
            // as entered.
            string upcaData = ExpandToUpca(data);

            string checkSum = new string(GetCheckSumSymbols(upcaData));

            return data + checkSum;
        }

        /// <summary>
        /// Returns barcode symbol characters.
        /// </summary>
        /// <returns>A string containing barcode symbol characters.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startChar = (showStartStopCharacters && startSymbol != '\0') ? new string(startSymbol, 1) : "";

            string stopChar = (showStartStopCharacters && stopSymbol != '\0') ? new string(stopSymbol, 1) : "";

            // The leading digit is dropped, so exactly six characters are encoded, one for each
            // entry of a parity row.
            return startChar + GetDataToEncode(data.Substring(1)) + stopChar;
        }

        /// <summary>
        /// Returns data to encode.
        /// </summary>
        /// <param name="originalData">Data to based resulting data on.</param>
        /// <returns>A string translated in '0' and '1' symbols.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            var sb = new System.Text.StringBuilder();

            // Parity depends on the whole field data, while the digits come from originalData; the
            // two must agree in length with the six-entry row.
            string upcaData = ExpandToUpca(data);

            int nUpca = GetCheckSumSymbols(upcaData)[0] - '0';

            // For example, check digit 7 with number system 1 selects row 17.
            nUpca = (data[0] == '0') ? nUpca : nUpca + 10;

            byte[] parity = parityPatterns[nUpca];

            for (int i = 0; i < originalData.Length; i++)
            {
                int digitValue = originalData[i] - '0';

                // Each digit value 0 to 9 is raised by that position's offset from the row, and
                // the sum is used as the symbol character.
                sb.Append((char)(digitValue + parity[i]));
            }

            return sb.ToString();
        }

        private string ExpandToUpca(string upceData)
        {
            string res = string.Empty;

            // The last digit chooses the expansion rule, and every branch produces 10 characters.
            // For example, "0123455" becomes "12345" + "0000" + "5", and "0123450" becomes "12" +
            // "0" + "0000" + "345".
            if (upceData[6] == '0' || upceData[6] == '1' || upceData[6] == '2')
            {
                res = upceData.Substring(1, 2) + upceData.Substring(6, 1) + "0000" + upceData.Substring(3, 3);
            }

            if (upceData[6] == '3')
            {
                res = upceData.Substring(1, 3) + "00000" + upceData.Substring(4, 2);
            }

            if (upceData[6] == '4')
            {
                res = upceData.Substring(1, 4) + "00000" + upceData.Substring(5, 1);
            }

            if (upceData[6] == '5' || upceData[6] == '6' || upceData[6] == '7' || upceData[6] == '8' || upceData[6] == '9')
            {
                res = upceData.Substring(1, 5) + "0000" + upceData.Substring(6, 1);
            }

            // Putting the number-system digit back in front gives the 11-digit form; "0123455"
            // expands to "01234500005".
            return upceData.Substring(0, 1) + res;
        }

        internal protected override bool ValidateData(string rawData)
        {
            bool ret = base.ValidateData(rawData);

            if (ret)
            {
                // The base checks run first; any first character other than '0' or '1' then fails.
                if (rawData[0] != '0')
                {
                    if (rawData[0] != '1')
                    {
                        ret = false;
                    }
                }
            }

            return ret;
        }
    }
}
