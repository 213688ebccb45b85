/*
 * Encodes a string of decimal digits as an interleaved 2 of 5 barcode by turning each pair of
 * digits into one symbol character whose value is 0 to 99. Initialize sets a digit-only alphabet,
 * start and stop markers and a symbol table keyed by those pair values. GetBarcodeSymbols appends
 * any checksum characters to the data, hands the combined string to GetDataToEncode for pairing,
 * and wraps the result in the start and stop markers when they are shown. When the data and
 * checksum hold only digits, each character GetBarcodeSymbols returns is a key that Initialize put
 * in the symbol table.
 */
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Code 2 of 5 Interleaved barcode.
    /// </summary>
    public class PdfCode25InterleavedBarcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the PdfCode25InterleavedBarcode class.
        /// </summary>
        public PdfCode25InterleavedBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode25InterleavedBarcode class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfCode25InterleavedBarcode(string data) : base(data)
        {
        }

        /// <summary>
        ///  Initialize barcode encoding rules.
        /// </summary>
        protected override void Initialize()
        {
            // The start and stop markers use 0xFE and 0xFF, which lie above 0x63, the largest
            // value a digit pair can produce (99). Because of this they can never collide with a
            // data key in symbolTable.
            startSymbol = (char)0xFE;
            stopSymbol = (char)0xFF;
            // Only decimal digits are listed because GetDataToEncode parses each two-character
            // slice as a base-10 number.
            allowedSymbols = "0123456789";
            // A gap size of 0 sets no spacing between adjacent symbols.
            intercharacterGapSize = 0;
            wideToNarrowRatio = 3.0;

            // The table has 100 data entries, keyed '\x0000' through '\x0063', one for each
            // possible two-digit pair value 00 to 99. Each entry holds 10 width values, and its
            // second argument repeats the key's numeric value. If any key in that range is
            // removed, GetDataToEncode can produce a character that has no entry.
            symbolTable['\x0000'] = new SelectionQueue('\x0000', 0x00, new byte[] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 }); //0x00
            symbolTable['\x0001'] = new SelectionQueue('\x0001', 0x01, new byte[] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 }); //0x01
            symbolTable['\x0002'] = new SelectionQueue('\x0002', 0x02, new byte[] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 }); //0x02
            symbolTable['\x0003'] = new SelectionQueue('\x0003', 0x03, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 }); //0x03
            symbolTable['\x0004'] = new SelectionQueue('\x0004', 0x04, new byte[] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 }); //0x04
            symbolTable['\x0005'] = new SelectionQueue('\x0005', 0x05, new byte[] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 }); //0x05
            symbolTable['\x0006'] = new SelectionQueue('\x0006', 0x06, new byte[] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 }); //0x06
            symbolTable['\x0007'] = new SelectionQueue('\x0007', 0x07, new byte[] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 }); //0x07
            symbolTable['\x0008'] = new SelectionQueue('\x0008', 0x08, new byte[] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 }); //0x08
            symbolTable['\x0009'] = new SelectionQueue('\x0009', 0x09, new byte[] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 }); //0x09
            symbolTable['\x000A'] = new SelectionQueue('\x000A', 0x0A, new byte[] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 }); //0x0A
            symbolTable['\x000B'] = new SelectionQueue('\x000B', 0x0B, new byte[] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 }); //0x0B
            symbolTable['\x000C'] = new SelectionQueue('\x000C', 0x0C, new byte[] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 }); //0x0C
            symbolTable['\x000D'] = new SelectionQueue('\x000D', 0x0D, new byte[] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 }); //0x0D
            symbolTable['\x000E'] = new SelectionQueue('\x000E', 0x0E, new byte[] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 }); //0x0E
            symbolTable['\x000F'] = new SelectionQueue('\x000F', 0x0F, new byte[] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 }); //0x0F
            symbolTable['\x0010'] = new SelectionQueue('\x0010', 0x10, new byte[] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 }); //0x10
            symbolTable['\x0011'] = new SelectionQueue('\x0011', 0x11, new byte[] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 }); //0x11
            symbolTable['\x0012'] = new SelectionQueue('\x0012', 0x12, new byte[] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 }); //0x12
            symbolTable['\x0013'] = new SelectionQueue('\x0013', 0x13, new byte[] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 }); //0x13
            symbolTable['\x0014'] = new SelectionQueue('\x0014', 0x14, new byte[] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 }); //0x14
            symbolTable['\x0015'] = new SelectionQueue('\x0015', 0x15, new byte[] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 }); //0x15
            symbolTable['\x0016'] = new SelectionQueue('\x0016', 0x16, new byte[] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 }); //0x16
            symbolTable['\x0017'] = new SelectionQueue('\x0017', 0x17, new byte[] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 }); //0x17
            symbolTable['\x0018'] = new SelectionQueue('\x0018', 0x18, new byte[] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 }); //0x18
            symbolTable['\x0019'] = new SelectionQueue('\x0019', 0x19, new byte[] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 }); //0x19
            symbolTable['\x001A'] = new SelectionQueue('\x001A', 0x1A, new byte[] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 }); //0x1A
            symbolTable['\x001B'] = new SelectionQueue('\x001B', 0x1B, new byte[] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 }); //0x1B
            symbolTable['\x001C'] = new SelectionQueue('\x001C', 0x1C, new byte[] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 }); //0x1C
            symbolTable['\x001D'] = new SelectionQueue('\x001D', 0x1D, new byte[] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 }); //0x1D
            symbolTable['\x001E'] = new SelectionQueue('\x001E', 0x1E, new byte[] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 }); //0x1E
            symbolTable['\x001F'] = new SelectionQueue('\x001F', 0x1F, new byte[] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 }); //0x1F
            symbolTable['\x0020'] = new SelectionQueue('\x0020', 0x20, new byte[] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 }); //0x20
            symbolTable['\x0021'] = new SelectionQueue('\x0021', 0x21, new byte[] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 }); //0x21
            symbolTable['\x0022'] = new SelectionQueue('\x0022', 0x22, new byte[] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 }); //0x22
            symbolTable['\x0023'] = new SelectionQueue('\x0023', 0x23, new byte[] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 }); //0x23
            symbolTable['\x0024'] = new SelectionQueue('\x0024', 0x24, new byte[] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 }); //0x24
            symbolTable['\x0025'] = new SelectionQueue('\x0025', 0x25, new byte[] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 }); //0x25
            symbolTable['\x0026'] = new SelectionQueue('\x0026', 0x26, new byte[] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 }); //0x26
            symbolTable['\x0027'] = new SelectionQueue('\x0027', 0x27, new byte[] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 }); //0x27
            symbolTable['\x0028'] = new SelectionQueue('\x0028', 0x28, new byte[] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 }); //0x28
            symbolTable['\x0029'] = new SelectionQueue('\x0029', 0x29, new byte[] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 }); //0x29
            symbolTable['\x002A'] = new SelectionQueue('\x002A', 0x2A, new byte[] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 }); //0x2A
            symbolTable['\x002B'] = new SelectionQueue('\x002B', 0x2B, new byte[] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 }); //0x2B
            symbolTable['\x002C'] = new SelectionQueue('\x002C', 0x2C, new byte[] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 }); //0x2C
            symbolTable['\x002D'] = new SelectionQueue('\x002D', 0x2D, new byte[] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 }); //0x2D
            symbolTable['\x002E'] = new SelectionQueue('\x002E', 0x2E, new byte[] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 }); //0x2E
            symbolTable['\x002F'] = new SelectionQueue('\x002F', 0x2F, new byte[] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 }); //0x2F
            symbolTable['\x0030'] = new SelectionQueue('\x0030', 0x30, new byte[] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 }); //0x30
            symbolTable['\x0031'] = new SelectionQueue('\x0031', 0x31, new byte[] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 }); //0x31
            symbolTable['\x0032'] = new SelectionQueue('\x0032', 0x32, new byte[] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 }); //0x32
            symbolTable['\x0033'] = new SelectionQueue('\x0033', 0x33, new byte[] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 }); //0x33
            symbolTable['\x0034'] = new SelectionQueue('\x0034', 0x34, new byte[] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 }); //0x34
            symbolTable['\x0035'] = new SelectionQueue('\x0035', 0x35, new byte[] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 }); //0x35
            symbolTable['\x0036'] = new SelectionQueue('\x0036', 0x36, new byte[] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 }); //0x36
            symbolTable['\x0037'] = new SelectionQueue('\x0037', 0x37, new byte[] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 }); //0x37
            symbolTable['\x0038'] = new SelectionQueue('\x0038', 0x38, new byte[] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 }); //0x38
            symbolTable['\x0039'] = new SelectionQueue('\x0039', 0x39, new byte[] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 }); //0x39
            symbolTable['\x003A'] = new SelectionQueue('\x003A', 0x3A, new byte[] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 }); //0x3A
            symbolTable['\x003B'] = new SelectionQueue('\x003B', 0x3B, new byte[] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 }); //0x3B
            symbolTable['\x003C'] = new SelectionQueue('\x003C', 0x3C, new byte[] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 }); //0x3C
            symbolTable['\x003D'] = new SelectionQueue('\x003D', 0x3D, new byte[] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 }); //0x3D
            symbolTable['\x003E'] = new SelectionQueue('\x003E', 0x3E, new byte[] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 }); //0x3E
            symbolTable['\x003F'] = new SelectionQueue('\x003F', 0x3F, new byte[] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 }); //0x3F
            symbolTable['\x0040'] = new SelectionQueue('\x0040', 0x40, new byte[] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 }); //0x40
            symbolTable['\x0041'] = new SelectionQueue('\x0041', 0x41, new byte[] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 }); //0x41
            symbolTable['\x0042'] = new SelectionQueue('\x0042', 0x42, new byte[] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 }); //0x42
            symbolTable['\x0043'] = new SelectionQueue('\x0043', 0x43, new byte[] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 }); //0x43
            symbolTable['\x0044'] = new SelectionQueue('\x0044', 0x44, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 }); //0x44
            symbolTable['\x0045'] = new SelectionQueue('\x0045', 0x45, new byte[] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 }); //0x45
            symbolTable['\x0046'] = new SelectionQueue('\x0046', 0x46, new byte[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 }); //0x46
            symbolTable['\x0047'] = new SelectionQueue('\x0047', 0x47, new byte[] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 }); //0x47
            symbolTable['\x0048'] = new SelectionQueue('\x0048', 0x48, new byte[] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 }); //0x48
            symbolTable['\x0049'] = new SelectionQueue('\x0049', 0x49, new byte[] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 }); //0x49
            symbolTable['\x004A'] = new SelectionQueue('\x004A', 0x4A, new byte[] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 }); //0x4A
            symbolTable['\x004B'] = new SelectionQueue('\x004B', 0x4B, new byte[] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 }); //0x4B
            symbolTable['\x004C'] = new SelectionQueue('\x004C', 0x4C, new byte[] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 }); //0x4C
            symbolTable['\x004D'] = new SelectionQueue('\x004D', 0x4D, new byte[] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 }); //0x4D
            symbolTable['\x004E'] = new SelectionQueue('\x004E', 0x4E, new byte[] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 }); //0x4E
            symbolTable['\x004F'] = new SelectionQueue('\x004F', 0x4F, new byte[] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 }); //0x4F
            symbolTable['\x0050'] = new SelectionQueue('\x0050', 0x50, new byte[] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 }); //0x50
            symbolTable['\x0051'] = new SelectionQueue('\x0051', 0x51, new byte[] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 }); //0x51
            symbolTable['\x0052'] = new SelectionQueue('\x0052', 0x52, new byte[] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 }); //0x52
            symbolTable['\x0053'] = new SelectionQueue('\x0053', 0x53, new byte[] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 }); //0x53
            symbolTable['\x0054'] = new SelectionQueue('\x0054', 0x54, new byte[] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 }); //0x54
            symbolTable['\x0055'] = new SelectionQueue('\x0055', 0x55, new byte[] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 }); //0x55
            symbolTable['\x0056'] = new SelectionQueue('\x0056', 0x56, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 }); //0x56
            symbolTable['\x0057'] = new SelectionQueue('\x0057', 0x57, new byte[] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 }); //0x57
            symbolTable['\x0058'] = new SelectionQueue('\x0058', 0x58, new byte[] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 }); //0x58
            symbolTable['\x0059'] = new SelectionQueue('\x0059', 0x59, new byte[] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 }); //0x59
            symbolTable['\x005A'] = new SelectionQueue('\x005A', 0x5A, new byte[] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 }); //0x5A
            symbolTable['\x005B'] = new SelectionQueue('\x005B', 0x5B, new byte[] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 }); //0x5B
            symbolTable['\x005C'] = new SelectionQueue('\x005C', 0x5C, new byte[] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 }); //0x5C
            symbolTable['\x005D'] = new SelectionQueue('\x005D', 0x5D, new byte[] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 }); //0x5D
            symbolTable['\x005E'] = new SelectionQueue('\x005E', 0x5E, new byte[] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 }); //0x5E
            symbolTable['\x005F'] = new SelectionQueue('\x005F', 0x5F, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 }); //0x5F
            symbolTable['\x0060'] = new SelectionQueue('\x0060', 0x60, new byte[] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 }); //0x60
            symbolTable['\x0061'] = new SelectionQueue('\x0061', 0x61, new byte[] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 }); //0x61
            symbolTable['\x0062'] = new SelectionQueue('\x0062', 0x62, new byte[] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 }); //0x62
            symbolTable['\x0063'] = new SelectionQueue('\x0063', 0x63, new byte[] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 }); //0x63
            // The start and stop entries are shorter than the data entries, with 4 and 3 width
            // values. Both carry 0x00 as their second argument instead of their key's value,
            // because no digit pair can map to them.
            symbolTable[(char)0xFE] = new SelectionQueue((char)0xFE, 0x00, new byte[] { 1, 1, 1, 1 }); //0xFE, Not Convertable
            // This entry must stay keyed by the same character that stopSymbol is set to above,
            // and the start entry likewise by startSymbol. Otherwise the wrapper characters that
            // GetBarcodeSymbols adds would have no table entry.
            symbolTable[(char)0xFF] = new SelectionQueue((char)0xFF, 0x00, new byte[] { 2, 1, 1 }); //0xFF, Not Convertable
        }

        /// <summary>
        /// Convert a given data string sequence to a symbol character sequence.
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
            // The string stays empty when GetCheckSumSymbols returns null, so in that case only
            // the data itself is paired and encoded.
            string checkSumString = "";

            //Create the check sum string for appending to the data
            if (checkSumSymbol != null)
            {
                // The checksum characters are joined in array order and appended after the data,
                // so they take part in the pairing and in the odd-length padding. For example,
                // data "1234" with one checksum digit '5' becomes "12345", which is then padded to
                // "012345".
                for (int idx = 0; idx < checkSumSymbol.Length; idx++)
                {
                    // Each character is appended one at a time. For a single-character checksum
                    // this gives the same result as converting the array directly.
                    checkSumString += checkSumSymbol[idx];
                }
            }

            //Convert the data and surround it with the start and stop symbols
            return (startSymbolString + GetDataToEncode(data + checkSumString) + stopSymbolString);
        }

        /// <summary>
        ///  Converts the characters in a string to barcode data using the data extended table for code25.
        /// </summary>
        /// <param name="originalData">Text to encode.</param>
        /// <returns>String that encodes the given data.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // The builder collects one output character per digit pair, so its final length is
            // half the padded input length.
            StringBuilder originalDataBuilder = new StringBuilder();

            //Create a local modified sequence so we don't change the original data
            string localData = originalData;

            //The sequence must be even, so pad with a leading 0 if it is odd
            if (localData.Length % 2 == 1)
            {
                // Adding a leading zero keeps the numeric meaning while making the length even, so
                // every slice below has exactly two characters. For example, "123" becomes "0123",
                // which splits into the pairs 01 and 23. An empty string has length 0, so it is
                // not padded and the loop below does not run, giving an empty result.
                localData = "0" + localData;
            }

            //Now in this technique, every two characters from data sequence are converted to a single
            //character that signifies its character. This lookup table is 0..99 only

            for (int idx = 0; idx < localData.Length; idx += 2)
            {
                // The loop steps by 2 over an even-length string, so Substring(idx, 2) always
                // stays in range. A two-digit slice parses to 0 to 99, and that value cast to char
                // matches the symbolTable keys '\x0000' to '\x0063'. For example, the slice "45"
                // gives 45, which is the character '\x002D'. Slices that are not numbers make
                // int.Parse throw a FormatException.
                char val = (char)int.Parse(localData.Substring(idx, 2));
                // Pairs are appended left to right, so the output keeps the digit order. For
                // example, "012345" produces '\x0001', '\x0017' and '\x002D' in that order.
                originalDataBuilder = originalDataBuilder.Append(val);
            }

            // The result holds only data characters. The start and stop markers are added by
            // GetBarcodeSymbols, not here. For example, 5 input digits are padded to 6 and return
            // 3 characters.
            return originalDataBuilder.ToString();
        }
    }
}
