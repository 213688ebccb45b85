/*
 * Encodes digit strings as Code 128 set C bars, where each pair of digits becomes one symbol whose
 * value is the pair's number. Initialize fills the inherited symbol table with the 100 pair
 * symbols, the start and code-set switch symbols, and a seven-width entry. GetDataToEncode turns
 * the digit string into characters whose codes are exactly those table keys. GetCheckSumSymbols
 * repeats the same pairing over GetDataForChecksum to build a single mod-103 check symbol. Both
 * paths pad odd-length input with a leading zero, and they must keep the same rule so the checksum
 * covers the pairs that are drawn.
 */
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines barcode symbology Code128C for generating bar codes.
    /// </summary>
    public class PdfCode128CBarcode : PdfCode128Barcode
    {
        /// <summary>
        /// Symbol that switches to code set A (value 101).
        /// </summary>
        internal const char CodeSetASymbol = 'ú';

        /// <summary>
        /// Symbol that switches to code set B (value 100).
        /// </summary>
        internal const char CodeSetBSymbol = 'û';

        /// <summary>
        /// Initializes a new instance of the PdfCode128CBarcode class.
        /// </summary>
        public PdfCode128CBarcode() { }

        /// <summary>
        /// Initializes a new instance of the PdfCode128CBarcode class using the
        /// specified data.
        /// </summary>
        /// <param name="data">Data to encode into bar code.</param>
        public PdfCode128CBarcode(string data) : base(data) { }

        /// <summary>
        /// Creates all used symbols.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first, so the start symbol, allowed symbols and table entries
            // assigned below take precedence over anything it set.
            base.Initialize();

            // The start symbol is registered further down with value 105, which GetCheckSumSymbols
            // uses as the first term of its weighted sum.
            this.startSymbol = 'þ';
            // Position matters in this string: index 10, 'ð', is read back by position when its
            // table entry is created.
            this.allowedSymbols = "0123456789ð";

            // Keys '\x00' to '\x63' stand for the digit pairs 00 to 99. GetDataToEncode emits a
            // character whose code equals each pair's number, so every encoded character lands
            // directly on one of these entries. Each entry holds the key, the pair's value used in
            // the checksum, and six widths in modules; for pair 00 they add up to 2+1+2+2+2+2 =
            // 11.
            symbolTable['\x00'] = new Pdf.NetStandard.SelectionQueue('\x00', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            symbolTable['\x01'] = new Pdf.NetStandard.SelectionQueue('\x01', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            symbolTable['\x02'] = new Pdf.NetStandard.SelectionQueue('\x02', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            symbolTable['\x03'] = new Pdf.NetStandard.SelectionQueue('\x03', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            symbolTable['\x04'] = new Pdf.NetStandard.SelectionQueue('\x04', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            symbolTable['\x05'] = new Pdf.NetStandard.SelectionQueue('\x05', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            symbolTable['\x06'] = new Pdf.NetStandard.SelectionQueue('\x06', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            symbolTable['\x07'] = new Pdf.NetStandard.SelectionQueue('\x07', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            symbolTable['\x08'] = new Pdf.NetStandard.SelectionQueue('\x08', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            symbolTable['\x09'] = new Pdf.NetStandard.SelectionQueue('\x09', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            symbolTable['\x0A'] = new Pdf.NetStandard.SelectionQueue('\x0A', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            symbolTable['\x0B'] = new Pdf.NetStandard.SelectionQueue('\x0B', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            symbolTable['\x0C'] = new Pdf.NetStandard.SelectionQueue('\x0C', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            symbolTable['\x0D'] = new Pdf.NetStandard.SelectionQueue('\x0D', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            symbolTable['\x0E'] = new Pdf.NetStandard.SelectionQueue('\x0E', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            symbolTable['\x0F'] = new Pdf.NetStandard.SelectionQueue('\x0F', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            symbolTable['\x10'] = new Pdf.NetStandard.SelectionQueue('\x10', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            symbolTable['\x11'] = new Pdf.NetStandard.SelectionQueue('\x11', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            symbolTable['\x12'] = new Pdf.NetStandard.SelectionQueue('\x12', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            symbolTable['\x13'] = new Pdf.NetStandard.SelectionQueue('\x13', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            symbolTable['\x14'] = new Pdf.NetStandard.SelectionQueue('\x14', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            symbolTable['\x15'] = new Pdf.NetStandard.SelectionQueue('\x15', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            symbolTable['\x16'] = new Pdf.NetStandard.SelectionQueue('\x16', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            symbolTable['\x17'] = new Pdf.NetStandard.SelectionQueue('\x17', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            symbolTable['\x18'] = new Pdf.NetStandard.SelectionQueue('\x18', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            symbolTable['\x19'] = new Pdf.NetStandard.SelectionQueue('\x19', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            symbolTable['\x1A'] = new Pdf.NetStandard.SelectionQueue('\x1A', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            symbolTable['\x1B'] = new Pdf.NetStandard.SelectionQueue('\x1B', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            symbolTable['\x1C'] = new Pdf.NetStandard.SelectionQueue('\x1C', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            symbolTable['\x1D'] = new Pdf.NetStandard.SelectionQueue('\x1D', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            symbolTable['\x1E'] = new Pdf.NetStandard.SelectionQueue('\x1E', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            symbolTable['\x1F'] = new Pdf.NetStandard.SelectionQueue('\x1F', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            symbolTable['\x20'] = new Pdf.NetStandard.SelectionQueue('\x20', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            symbolTable['\x21'] = new Pdf.NetStandard.SelectionQueue('\x21', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            symbolTable['\x22'] = new Pdf.NetStandard.SelectionQueue('\x22', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            symbolTable['\x23'] = new Pdf.NetStandard.SelectionQueue('\x23', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            symbolTable['\x24'] = new Pdf.NetStandard.SelectionQueue('\x24', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            symbolTable['\x25'] = new Pdf.NetStandard.SelectionQueue('\x25', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            symbolTable['\x26'] = new Pdf.NetStandard.SelectionQueue('\x26', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            symbolTable['\x27'] = new Pdf.NetStandard.SelectionQueue('\x27', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            symbolTable['\x28'] = new Pdf.NetStandard.SelectionQueue('\x28', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            symbolTable['\x29'] = new Pdf.NetStandard.SelectionQueue('\x29', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            symbolTable['\x2A'] = new Pdf.NetStandard.SelectionQueue('\x2A', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            symbolTable['\x2B'] = new Pdf.NetStandard.SelectionQueue('\x2B', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            symbolTable['\x2C'] = new Pdf.NetStandard.SelectionQueue('\x2C', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            symbolTable['\x2D'] = new Pdf.NetStandard.SelectionQueue('\x2D', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            symbolTable['\x2E'] = new Pdf.NetStandard.SelectionQueue('\x2E', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            symbolTable['\x2F'] = new Pdf.NetStandard.SelectionQueue('\x2F', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            symbolTable['\x30'] = new Pdf.NetStandard.SelectionQueue('\x30', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            symbolTable['\x31'] = new Pdf.NetStandard.SelectionQueue('\x31', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            symbolTable['\x32'] = new Pdf.NetStandard.SelectionQueue('\x32', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            symbolTable['\x33'] = new Pdf.NetStandard.SelectionQueue('\x33', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            symbolTable['\x34'] = new Pdf.NetStandard.SelectionQueue('\x34', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            symbolTable['\x35'] = new Pdf.NetStandard.SelectionQueue('\x35', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            symbolTable['\x36'] = new Pdf.NetStandard.SelectionQueue('\x36', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            symbolTable['\x37'] = new Pdf.NetStandard.SelectionQueue('\x37', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            symbolTable['\x38'] = new Pdf.NetStandard.SelectionQueue('\x38', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            symbolTable['\x39'] = new Pdf.NetStandard.SelectionQueue('\x39', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            symbolTable['\x3A'] = new Pdf.NetStandard.SelectionQueue('\x3A', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            symbolTable['\x3B'] = new Pdf.NetStandard.SelectionQueue('\x3B', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            symbolTable['\x3C'] = new Pdf.NetStandard.SelectionQueue('\x3C', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            symbolTable['\x3D'] = new Pdf.NetStandard.SelectionQueue('\x3D', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            symbolTable['\x3E'] = new Pdf.NetStandard.SelectionQueue('\x3E', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            symbolTable['\x3F'] = new Pdf.NetStandard.SelectionQueue('\x3F', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            symbolTable['\x40'] = new Pdf.NetStandard.SelectionQueue('\x40', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            symbolTable['\x41'] = new Pdf.NetStandard.SelectionQueue('\x41', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            symbolTable['\x42'] = new Pdf.NetStandard.SelectionQueue('\x42', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            symbolTable['\x43'] = new Pdf.NetStandard.SelectionQueue('\x43', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            symbolTable['\x44'] = new Pdf.NetStandard.SelectionQueue('\x44', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            symbolTable['\x45'] = new Pdf.NetStandard.SelectionQueue('\x45', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            symbolTable['\x46'] = new Pdf.NetStandard.SelectionQueue('\x46', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            symbolTable['\x47'] = new Pdf.NetStandard.SelectionQueue('\x47', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            symbolTable['\x48'] = new Pdf.NetStandard.SelectionQueue('\x48', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            symbolTable['\x49'] = new Pdf.NetStandard.SelectionQueue('\x49', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            symbolTable['\x4A'] = new Pdf.NetStandard.SelectionQueue('\x4A', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            symbolTable['\x4B'] = new Pdf.NetStandard.SelectionQueue('\x4B', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            symbolTable['\x4C'] = new Pdf.NetStandard.SelectionQueue('\x4C', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            symbolTable['\x4D'] = new Pdf.NetStandard.SelectionQueue('\x4D', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            symbolTable['\x4E'] = new Pdf.NetStandard.SelectionQueue('\x4E', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            symbolTable['\x4F'] = new Pdf.NetStandard.SelectionQueue('\x4F', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            symbolTable['\x50'] = new Pdf.NetStandard.SelectionQueue('\x50', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            symbolTable['\x51'] = new Pdf.NetStandard.SelectionQueue('\x51', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            symbolTable['\x52'] = new Pdf.NetStandard.SelectionQueue('\x52', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            symbolTable['\x53'] = new Pdf.NetStandard.SelectionQueue('\x53', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            symbolTable['\x54'] = new Pdf.NetStandard.SelectionQueue('\x54', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            symbolTable['\x55'] = new Pdf.NetStandard.SelectionQueue('\x55', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            symbolTable['\x56'] = new Pdf.NetStandard.SelectionQueue('\x56', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            symbolTable['\x57'] = new Pdf.NetStandard.SelectionQueue('\x57', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            symbolTable['\x58'] = new Pdf.NetStandard.SelectionQueue('\x58', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            symbolTable['\x59'] = new Pdf.NetStandard.SelectionQueue('\x59', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            symbolTable['\x5A'] = new Pdf.NetStandard.SelectionQueue('\x5A', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            symbolTable['\x5B'] = new Pdf.NetStandard.SelectionQueue('\x5B', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            symbolTable['\x5C'] = new Pdf.NetStandard.SelectionQueue('\x5C', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            symbolTable['\x5D'] = new Pdf.NetStandard.SelectionQueue('\x5D', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            symbolTable['\x5E'] = new Pdf.NetStandard.SelectionQueue('\x5E', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            symbolTable['\x5F'] = new Pdf.NetStandard.SelectionQueue('\x5F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            symbolTable['\x60'] = new Pdf.NetStandard.SelectionQueue('\x60', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            symbolTable['\x61'] = new Pdf.NetStandard.SelectionQueue('\x61', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            symbolTable['\x62'] = new Pdf.NetStandard.SelectionQueue('\x62', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            symbolTable['\x63'] = new Pdf.NetStandard.SelectionQueue('\x63', 99, new byte[] { 1, 1, 3, 1, 4, 1 });

            // The entry is tied to whatever character sits at index 10 of allowedSymbols.
            // Reordering that string would attach value 102 to a different character.
            symbolTable[allowedSymbols[10]] = new Pdf.NetStandard.SelectionQueue(allowedSymbols[10], 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            symbolTable[CodeSetASymbol] = new Pdf.NetStandard.SelectionQueue(CodeSetASymbol, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            symbolTable[CodeSetBSymbol] = new Pdf.NetStandard.SelectionQueue(CodeSetBSymbol, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            // Value 105 is the start symbol's checksum contribution. It is added unweighted before
            // any data pairs.
            symbolTable[this.startSymbol] = new Pdf.NetStandard.SelectionQueue(this.startSymbol, 105, new byte[] { 2, 1, 1, 2, 3, 2 });
            // Unlike the others, this entry has seven widths and value -1. A checksum reduced mod
            // 103 lies in 0 to 102, so no checksum result matches it.
            symbolTable['ÿ'] = new Pdf.NetStandard.SelectionQueue('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Gets symbols used for checksum calculation.
        /// </summary>
        /// <returns>Checksum symbols array.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // With checksums disabled, the method returns null rather than an empty array.
            if (enableCheckSum)
            {
                // The start symbol is looked up first because its value is the first, unweighted
                // term of the sum.
                Pdf.NetStandard.SelectionQueue queue = symbolTable[startSymbol];
                int weightedSum = queue.SymbolValue;
                // The raw data is used here, not the paired output of GetDataToEncode. That is why
                // the padding below repeats that method's rule, so that both produce the same
                // pairs.
                string codeD = GetDataForChecksum();

                // An odd length leaves one digit unpaired, so a zero is prefixed.
                if (codeD.Length % 2 == 1)
                {
                    // For example, "123" becomes "0123", giving pairs 01 and 23, the same pairs
                    // GetDataToEncode produces.
                    codeD = "0" + codeD;
                }

                // Steps two characters at a time. After padding the length is even, so every
                // Substring call gets a full pair.
                for (int i = 0; i < codeD.Length; i += 2)
                {
                    // int.Parse throws a FormatException if the two characters are not a number.
                    int pair = int.Parse(codeD.Substring(i, 2));
                    // The cast gives the same key character GetDataToEncode emits for this pair;
                    // for example, 23 becomes '\x17'.
                    queue = symbolTable[(char)pair];

                    // A key with no entry is skipped rather than failing. Initialize sets entries
                    // for all pairs 00 to 99.
                    if (queue != null)
                    {
                        // The weight is the 1-based pair position, so i = 0, 2, 4 gives weights 1,
                        // 2, 3. For "1234" the sum is 105 + 12×1 + 34×2 = 185.
                        weightedSum += queue.SymbolValue * (i / 2 + 1);
                    }
                }

                // Continuing the example, 185 mod 103 = 82, so the check value is 82. Since the
                // sum is never negative, the result is always in 0 to 102.
                weightedSum %= 103;
                // The remainder is turned back into a symbol character, so the returned array
                // holds a table key rather than a number.
                char checkSum = GetSymbolByValue(weightedSum);
                return new char[] { checkSum };
            }

            // Reached only when enableCheckSum is false.
            return null;
        }

        /// <summary>
        /// Gets data which are used for symbol checksum calculation.
        /// </summary>
        /// <returns>Data for checksum calculation.</returns>
        protected internal virtual string GetDataForChecksum()
        {
            // Returns the data string before any pairing. An override can supply different text,
            // which GetCheckSumSymbols then pads and pairs in the same way.
            return data;
        }

        /// <summary>
        /// Gets data for encode.
        /// Adds zero on left if string length is odd.
        /// </summary>
        /// <param name="originalData">Original data.</param>
        /// <returns>Data for encode.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder dataToEncode = new StringBuilder();

            string workingData = originalData;
            // Matches the checksum padding: "12345" becomes "012345", giving pairs 01, 23 and 45.
            if (originalData.Length % 2 == 1)
            {
                workingData = "0" + workingData;
            }

            // The padded length is even, so the loop always reads whole pairs and never runs past
            // the end.
            for (int i = 0; i < workingData.Length; i += 2)
            {
                // Each pair becomes one character whose code is the pair's number; for example,
                // "01", "23" and "45" give '\x01', '\x17' and '\x2D'. These are the keys of the
                // table built in Initialize.
                char pair = (char)int.Parse(workingData.Substring(i, 2));
                dataToEncode = dataToEncode.Append(pair);
            }

            // The result has half as many characters as the padded input; for example, "12345"
            // gives three.
            return dataToEncode.ToString();
        }
    }
}
