using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Code 32 barcode.
    /// </summary>
    public class PdfCode32Barcode : PdfCode39Barcode
    {
        /// <summary>
        /// Initializes a new instance of the PdfCode32Barcode class.
        /// </summary>
        public PdfCode32Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode32Barcode class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfCode32Barcode(string data)
        {
            // Data is set through the property instead of the base constructor, so any handling
            // the property applies runs here too.
            Data = data;
        }

        /// <summary>
        /// Initialize barcode encoding rules.
        /// </summary>
        protected override void Initialize()
        {
            startSymbol = '*';
            stopSymbol = '*';
            wideToNarrowRatio = 3.0;
            allowedSymbols = "0123456789";
            // GetCheckSumSymbols reads positions 0 to 7 directly. This single required length of 8
            // is what keeps those reads in range.
            requiredLength = new int[] { 8 };
            // The check digit is shown because it is part of the nine digits that get converted to
            // base 32.
            showCheckSum = true;

            // Only the characters in base32Digits, plus '*', are ever produced by the encoder.
            // Letters that do not appear in that string have no entry here.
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
            symbolTable['B'] = new SelectionQueue('B', 10, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
            symbolTable['C'] = new SelectionQueue('C', 11, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
            symbolTable['D'] = new SelectionQueue('D', 12, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
            symbolTable['F'] = new SelectionQueue('F', 13, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
            symbolTable['G'] = new SelectionQueue('G', 14, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
            symbolTable['H'] = new SelectionQueue('H', 15, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
            symbolTable['J'] = new SelectionQueue('J', 16, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
            symbolTable['K'] = new SelectionQueue('K', 17, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
            symbolTable['L'] = new SelectionQueue('L', 18, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
            symbolTable['M'] = new SelectionQueue('M', 19, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
            symbolTable['N'] = new SelectionQueue('N', 20, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
            symbolTable['P'] = new SelectionQueue('P', 21, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
            symbolTable['Q'] = new SelectionQueue('Q', 22, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
            symbolTable['R'] = new SelectionQueue('R', 23, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
            symbolTable['S'] = new SelectionQueue('S', 24, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
            symbolTable['T'] = new SelectionQueue('T', 25, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
            symbolTable['U'] = new SelectionQueue('U', 26, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
            symbolTable['V'] = new SelectionQueue('V', 27, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
            symbolTable['W'] = new SelectionQueue('W', 28, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
            symbolTable['X'] = new SelectionQueue('X', 29, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
            symbolTable['Y'] = new SelectionQueue('Y', 30, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
            symbolTable['Z'] = new SelectionQueue('Z', 31, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
            // '*' serves as both the start and the stop symbol, and its value of zero is not used
            // in any checksum.
            symbolTable['*'] = new SelectionQueue('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
        }

        /// <summary>
        /// Calculates a checksum value based on the encoding data.
        /// </summary>
        /// <returns>String that represents a check digit.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // Subtracting 48, the code of '0', turns each digit character into its value. Digits
            // at even positions are counted once, and digits at odd positions are doubled.
            int evenOdd = (data[0] - 48);
            int oddEven = 2 * (data[1] - 48);
            int evenOdd2 = (data[2] - 48);
            int oddEven2 = 2 * (data[3] - 48);
            int evenOdd3 = (data[4] - 48);
            int oddEven3 = 2 * (data[5] - 48);
            int evenOdd4 = (data[6] - 48);
            int oddEven4 = 2 * (data[7] - 48);

            // Each doubled digit contributes the sum of its own digits, so 16 counts as 1 + 6.
            int sumOE = oddEven / 10 + oddEven2 / 10 + oddEven3 / 10 + oddEven4 / 10 + oddEven % 10 + oddEven2 % 10 + oddEven3 % 10 + oddEven4 % 10;
            int sumEO = evenOdd + evenOdd2 + evenOdd3 + evenOdd4;
            // Example for "12345678": the undoubled sum is 1+3+5+7 = 16, the doubled values 4, 8,
            // 12 and 16 contribute 4+8+3+7 = 22, and the total is 38. 38 mod 10 gives the check
            // digit 8.
            int sum = (sumOE + sumEO) % 10;

            // The check digit is returned as its character, for example 8 becomes '8'.
            return new char[] { (char)(sum + 48) };
        }

        /// <summary>
        /// Convert a given the data sequence to a symbol character sequence.
        /// </summary>
        /// <returns>A string containing symbols that encodes a given barcode sequence.</returns>
        protected override string GetBarcodeSymbols()
        {
            //The Start Symbol
            string startSymbolString = (startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "";

            //The Stop Symbol
            string stopSymbolString = stopSymbol != 0 && showStartStopCharacters ? new string(stopSymbol, 1) : "";

            //Get the check sum symbol string or null
            char[] checkSumSymbol = GetCheckSumSymbols();
            // This string stays empty when no checksum is produced, leaving only the eight data
            // digits.
            string checkSumString = "";

            //Create the check sum string for appending to the data
            if (checkSumSymbol != null)
            {
                for (int idx = 0; idx < checkSumSymbol.Length; idx++)
                {
                    checkSumString += checkSumSymbol[idx];
                }
            }

            //Convert the data and surround it with the start and stop symbols
            return (startSymbolString + GetDataToEncode(data + checkSumString) + stopSymbolString);
        }

        /// <summary>
        /// Converts data sequence to code32.
        /// </summary>
        /// <returns>String that encodes the given data.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder originalDataBuilder = new StringBuilder();
            // The input is the eight data digits plus the check digit, at most 999999999, which
            // fits in an int.
            int data = int.Parse(originalData);
            // This loop converts the number to base 32, taking the least significant digit first.
            // For zero it never runs and the result is all padding zeros.
            while (data != 0)
            {
                int rem = data % 32;
                data = data / 32;
                // Inserting at the front puts the most significant base-32 digit first. For
                // example, 100 is 3*32 + 4, which gives "34".
                originalDataBuilder = originalDataBuilder.Insert(0, base32Digits[rem]);
            }
            // The converted digits are padded with leading "0" characters to a fixed six. For
            // example, 100 encodes as "000034".
            return originalDataBuilder.ToString().PadLeft(6, '0');
        }

        /// <summary>
        /// Returns data to encode in readable interpretation.
        /// </summary>
        /// <returns>String that represents a converted data to encode.</returns>
        protected override string GetBarcodeText()
        {
            // The "A" appears only in the human-readable text and is not part of the encoded bars.
            return "A" + base.GetBarcodeText();
        }

        #region Fields

        /// <summary>
        /// Index n is the base-32 digit for value n. The string holds exactly 32 characters,
        /// matching the 0 to 31 remainders of division by 32, and each one must have an entry in
        /// symbolTable.
        /// </summary>
        private string base32Digits = "0123456789BCDFGHJKLMNPQRSTUVWXYZ";

        #endregion
    }
}
