/*
 * Configures the subset A variant of the Code128 barcode by filling state inherited from
 * PdfCode128Barcode inside an Initialize override: the start symbol, the string of allowed input
 * characters, and the symbol table. Each table entry is a SelectionQueue that pairs a character
 * with an integer value and a byte array. Both constructors set isMixedBarcode to false.
 * GetDataToEncode returns its input unchanged, so the data is looked up in this table exactly as
 * the caller gave it.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a class that implements the Code128 one-dimensional barcode symbology - subset A.
    /// </summary>
    public class PdfCode128ABarcode : PdfCode128Barcode
    {
        /// <summary>
        /// Initializes a new instance of the PdfCode128ABarcode class.
        /// </summary>

        public PdfCode128ABarcode()
        {
            // The parameterless path sets the inherited isMixedBarcode flag to false, matching the
            // data constructor, so either way of building the object leaves the flag in the same
            // state.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode128ABarcode class.
        /// </summary>
        /// <param name="data">Barcode data</param>

        public PdfCode128ABarcode(string data)
            : base(data)
        {
            // The base constructor runs first with the data, then this line sets isMixedBarcode to
            // false. Any value the base constructor gave the flag is overwritten here.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Method that initializes implementation specific members.
        /// </summary>
        /// <remarks>
        /// overriden in derived classes to initialize their own implementation
        /// specific members.
        /// </remarks>

        protected override void Initialize()
        {
            // The base setup runs before anything is assigned here. For any key set both there and
            // below, the later indexer assignment below is the one that remains.
            base.Initialize();

            // The start symbol is a character outside the printable range, and it has its own
            // entry in the table further down, at value 103.
            startSymbol = '\x00F9';
            allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_\u00F0\u00F1\u00F2\u00F3\u00F4";

            // Control characters take values 64 through 95, their character code plus 64. For
            // example, '\x0001' (code 1) maps to 65 and '\x001F' (code 31) maps to 95. Every entry
            // passes the character, its value and a byte array to SelectionQueue; the key is
            // repeated as the first argument.
            symbolTable['\0'] = new SelectionQueue('\0', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            symbolTable['\x0001'] = new SelectionQueue('\x0001', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            symbolTable['\x0002'] = new SelectionQueue('\x0002', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            symbolTable['\x0003'] = new SelectionQueue('\x0003', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            symbolTable['\x0004'] = new SelectionQueue('\x0004', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            symbolTable['\x0005'] = new SelectionQueue('\x0005', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            symbolTable['\x0006'] = new SelectionQueue('\x0006', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            symbolTable['\x0007'] = new SelectionQueue('\x0007', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            symbolTable['\x0008'] = new SelectionQueue('\x0008', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            symbolTable['\x0009'] = new SelectionQueue('\x0009', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            symbolTable['\x000A'] = new SelectionQueue('\x000A', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            symbolTable['\x000B'] = new SelectionQueue('\x000B', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            symbolTable['\x000C'] = new SelectionQueue('\x000C', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            symbolTable['\x000D'] = new SelectionQueue('\x000D', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            symbolTable['\x000E'] = new SelectionQueue('\x000E', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            symbolTable['\x000F'] = new SelectionQueue('\x000F', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            symbolTable['\x0010'] = new SelectionQueue('\x0010', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            symbolTable['\x0011'] = new SelectionQueue('\x0011', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            symbolTable['\x0012'] = new SelectionQueue('\x0012', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            symbolTable['\x0013'] = new SelectionQueue('\x0013', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            symbolTable['\x0014'] = new SelectionQueue('\x0014', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            symbolTable['\x0015'] = new SelectionQueue('\x0015', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            symbolTable['\x0016'] = new SelectionQueue('\x0016', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            symbolTable['\x0017'] = new SelectionQueue('\x0017', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            symbolTable['\x0018'] = new SelectionQueue('\x0018', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            symbolTable['\x0019'] = new SelectionQueue('\x0019', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            symbolTable['\x001A'] = new SelectionQueue('\x001A', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            symbolTable['\x001B'] = new SelectionQueue('\x001B', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            symbolTable['\x001C'] = new SelectionQueue('\x001C', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            symbolTable['\x001D'] = new SelectionQueue('\x001D', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            symbolTable['\x001E'] = new SelectionQueue('\x001E', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            symbolTable['\x001F'] = new SelectionQueue('\x001F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // From space to underscore, each value is the character code minus 32. For example, '
            // ' (32) gives 0, 'A' (65) gives 33 and '_' (95) gives 63. Together with the
            // control-character block, values 0 through 95 are each used exactly once.
            symbolTable[' '] = new SelectionQueue(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            symbolTable['!'] = new SelectionQueue('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            symbolTable['\"'] = new SelectionQueue('\"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            symbolTable['#'] = new SelectionQueue('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            symbolTable['$'] = new SelectionQueue('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            symbolTable['%'] = new SelectionQueue('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            symbolTable['&'] = new SelectionQueue('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            symbolTable['\''] = new SelectionQueue('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            symbolTable['('] = new SelectionQueue('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            symbolTable[')'] = new SelectionQueue(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            symbolTable['*'] = new SelectionQueue('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            symbolTable['+'] = new SelectionQueue('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            symbolTable[','] = new SelectionQueue(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            symbolTable['-'] = new SelectionQueue('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            symbolTable['.'] = new SelectionQueue('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            symbolTable['/'] = new SelectionQueue('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            symbolTable['0'] = new SelectionQueue('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            symbolTable['1'] = new SelectionQueue('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            symbolTable['2'] = new SelectionQueue('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            symbolTable['3'] = new SelectionQueue('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            symbolTable['4'] = new SelectionQueue('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            symbolTable['5'] = new SelectionQueue('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            symbolTable['6'] = new SelectionQueue('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            symbolTable['7'] = new SelectionQueue('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            symbolTable['8'] = new SelectionQueue('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            symbolTable['9'] = new SelectionQueue('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            symbolTable[':'] = new SelectionQueue(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            symbolTable[';'] = new SelectionQueue(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            symbolTable['<'] = new SelectionQueue('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            symbolTable['='] = new SelectionQueue('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            symbolTable['>'] = new SelectionQueue('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            symbolTable['?'] = new SelectionQueue('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            symbolTable['@'] = new SelectionQueue('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            symbolTable['A'] = new SelectionQueue('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            symbolTable['B'] = new SelectionQueue('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            symbolTable['C'] = new SelectionQueue('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            symbolTable['D'] = new SelectionQueue('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            symbolTable['E'] = new SelectionQueue('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            symbolTable['F'] = new SelectionQueue('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            symbolTable['G'] = new SelectionQueue('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            symbolTable['H'] = new SelectionQueue('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            symbolTable['I'] = new SelectionQueue('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            symbolTable['J'] = new SelectionQueue('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            symbolTable['K'] = new SelectionQueue('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            symbolTable['L'] = new SelectionQueue('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            symbolTable['M'] = new SelectionQueue('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            symbolTable['N'] = new SelectionQueue('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            symbolTable['O'] = new SelectionQueue('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            symbolTable['P'] = new SelectionQueue('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            symbolTable['Q'] = new SelectionQueue('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            symbolTable['R'] = new SelectionQueue('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            symbolTable['S'] = new SelectionQueue('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            symbolTable['T'] = new SelectionQueue('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            symbolTable['U'] = new SelectionQueue('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            symbolTable['V'] = new SelectionQueue('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            symbolTable['W'] = new SelectionQueue('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            symbolTable['X'] = new SelectionQueue('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            symbolTable['Y'] = new SelectionQueue('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            symbolTable['Z'] = new SelectionQueue('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            symbolTable['['] = new SelectionQueue('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            symbolTable['\\'] = new SelectionQueue('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            symbolTable[']'] = new SelectionQueue(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            symbolTable['^'] = new SelectionQueue('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            symbolTable['_'] = new SelectionQueue('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            // The four characters \x00F0 to \x00F3 are not numbered in key order: they map to 102,
            // 97, 96 and 101 respectively. Any change to a value here must stay consistent with
            // the other entries, because no two keys in this table share a value.
            symbolTable['\x00F0'] = new SelectionQueue('\x00F0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            symbolTable['\x00F1'] = new SelectionQueue('\x00F1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            symbolTable['\x00F2'] = new SelectionQueue('\x00F2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            symbolTable['\x00F3'] = new SelectionQueue('\x00F3', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // These three entries use the constants declared below rather than literals, so the
            // keys and the values 98, 99 and 100 stay tied to the names the rest of the code
            // refers to. CodeCSymbol and CodeBSymbol are table keys but are not in allowedSymbols.
            symbolTable[ShiftSymbol] = new SelectionQueue(ShiftSymbol, 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            symbolTable[CodeCSymbol] = new SelectionQueue(CodeCSymbol, 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            symbolTable[CodeBSymbol] = new SelectionQueue(CodeBSymbol, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            // This is the entry for the character assigned to startSymbol above. Changing one
            // without the other would leave the start symbol with no matching table entry, or with
            // the wrong one.
            symbolTable['\x00F9'] = new SelectionQueue('\x00F9', 103, new byte[] { 2, 1, 1, 4, 1, 2 });
            // This entry is the only one with a value of -1 and the only one with a seven-element
            // byte array; the others all have six. Its key is not in allowedSymbols.
            symbolTable['\x00FF'] = new SelectionQueue('\x00FF', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Internal constants are visible across the assembly. ShiftSymbol is \x00F4, the last
        /// character of allowedSymbols, and it keys the table entry with value 98.
        /// </summary>
        internal const char ShiftSymbol = '\x00F4';
        /// <summary>
        /// Keys the table entry with value 99. This character is absent from allowedSymbols.
        /// </summary>
        internal const char CodeCSymbol = '\x00FC';
        /// <summary>
        /// Keys the table entry with value 100. Like CodeCSymbol, it is absent from allowedSymbols.
        /// </summary>
        internal const char CodeBSymbol = '\x00FB';

        /// <summary>
        /// Subset A applies no conversion step before encoding. The override leaves characters
        /// outside allowedSymbols in place rather than filtering or mapping them.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // The same string instance comes back. A null or empty input is returned as it is,
            // with no check made here.
            return originalData;
        }
    }
}
