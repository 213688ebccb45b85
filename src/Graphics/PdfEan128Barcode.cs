/*
 * Builds a PdfCode128Barcode variant whose encoded data always begins with the character 'ð',
 * followed by an application identifier and then the user data. Each constructor clears
 * isMixedBarcode after the base constructor has run. Initialize keeps the base setup, then sets
 * 'ý' as the start symbol, replaces allowedSymbols and writes symbolTable entries for printable
 * characters and several extra characters. GetBarcodeText builds the caption with the identifier
 * in parentheses. GetBarcodeSymbols joins the start symbol, the prefixed data with its checksum
 * character, and the stop symbol. Both read applicationIdentifier when called, so it needs to be
 * set before they run.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfEan128Barcode : PdfCode128Barcode
    {
        /// <summary>
        /// Backing value for ApplicationIdentifier. It starts as null. String concatenation treats
        /// null as empty in GetDataToEncode, but GetBarcodeText still shows an empty pair of
        /// parentheses, as in "()123".
        /// </summary>
        private string applicationIdentifier;

        /// <summary>
        /// The setter does no checking: any string, including null or characters outside
        /// allowedSymbols, is stored as given. It only takes effect the next time the caption or
        /// symbols are built.
        /// </summary>
        public string ApplicationIdentifier
        {
            get
            {
                return applicationIdentifier;
            }
            set
            {
                applicationIdentifier = value;
            }
        }

        /// <summary>
        /// isMixedBarcode is set after the base constructor finishes, so any base code that reads
        /// it during construction still sees the base value. Once construction ends it is always
        /// false.
        /// </summary>
        public PdfEan128Barcode()
        {
            base.isMixedBarcode = false;
        }

        /// <summary>
        /// The data argument goes to the base constructor first; isMixedBarcode is cleared
        /// afterward, the same as in the parameterless constructor.
        /// </summary>
        public PdfEan128Barcode(string data) : base(data)
        {
            base.isMixedBarcode = false;
        }

        /// <summary>
        /// base.Initialize runs first, so every assignment here overrides the base value for the
        /// same field or symbolTable key. Nothing is cleared, so any base entries for keys not
        /// listed here stay as they were.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // 'ý' gets its own symbolTable entry below but is left out of allowedSymbols. Within
            // this class it reaches the output only through startSymbol in GetBarcodeSymbols.
            startSymbol = 'ý';
            allowedSymbols = " !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007fðñòóô";
            symbolTable[' '] = new SelectionQueue(' ', 0, new byte[6] {
                    2,
                    1,
                    2,
                    2,
                    2,
                    2
                });
            symbolTable['!'] = new SelectionQueue('!', 1, new byte[6] {
                    2,
                    2,
                    2,
                    1,
                    2,
                    2
                });
            symbolTable['"'] = new SelectionQueue('"', 2, new byte[6] {
                    2,
                    2,
                    2,
                    2,
                    2,
                    1
                });
            symbolTable['#'] = new SelectionQueue('#', 3, new byte[6] {
                    1,
                    2,
                    1,
                    2,
                    2,
                    3
                });
            symbolTable['$'] = new SelectionQueue('$', 4, new byte[6] {
                    1,
                    2,
                    1,
                    3,
                    2,
                    2
                });
            symbolTable['%'] = new SelectionQueue('%', 5, new byte[6] {
                    1,
                    3,
                    1,
                    2,
                    2,
                    2
                });
            symbolTable['&'] = new SelectionQueue('&', 6, new byte[6] {
                    1,
                    2,
                    2,
                    2,
                    1,
                    3
                });
            symbolTable['\''] = new SelectionQueue('\'', 7, new byte[6] {
                    1,
                    2,
                    2,
                    3,
                    1,
                    2
                });
            symbolTable['('] = new SelectionQueue('(', 8, new byte[6] {
                    1,
                    3,
                    2,
                    2,
                    1,
                    2
                });
            symbolTable[')'] = new SelectionQueue(')', 9, new byte[6] {
                    2,
                    2,
                    1,
                    2,
                    1,
                    3
                });
            symbolTable['*'] = new SelectionQueue('*', 10, new byte[6] {
                    2,
                    2,
                    1,
                    3,
                    1,
                    2
                });
            symbolTable['+'] = new SelectionQueue('+', 11, new byte[6] {
                    2,
                    3,
                    1,
                    2,
                    1,
                    2
                });
            symbolTable[','] = new SelectionQueue(',', 12, new byte[6] {
                    1,
                    1,
                    2,
                    2,
                    3,
                    2
                });
            symbolTable['-'] = new SelectionQueue('-', 13, new byte[6] {
                    1,
                    2,
                    2,
                    1,
                    3,
                    2
                });
            symbolTable['.'] = new SelectionQueue('.', 14, new byte[6] {
                    1,
                    2,
                    2,
                    2,
                    3,
                    1
                });
            symbolTable['/'] = new SelectionQueue('/', 15, new byte[6] {
                    1,
                    1,
                    3,
                    2,
                    2,
                    2
                });
            symbolTable['0'] = new SelectionQueue('0', 16, new byte[6] {
                    1,
                    2,
                    3,
                    1,
                    2,
                    2
                });
            symbolTable['1'] = new SelectionQueue('1', 17, new byte[6] {
                    1,
                    2,
                    3,
                    2,
                    2,
                    1
                });
            symbolTable['2'] = new SelectionQueue('2', 18, new byte[6] {
                    2,
                    2,
                    3,
                    2,
                    1,
                    1
                });
            symbolTable['3'] = new SelectionQueue('3', 19, new byte[6] {
                    2,
                    2,
                    1,
                    1,
                    3,
                    2
                });
            symbolTable['4'] = new SelectionQueue('4', 20, new byte[6] {
                    2,
                    2,
                    1,
                    2,
                    3,
                    1
                });
            symbolTable['5'] = new SelectionQueue('5', 21, new byte[6] {
                    2,
                    1,
                    3,
                    2,
                    1,
                    2
                });
            symbolTable['6'] = new SelectionQueue('6', 22, new byte[6] {
                    2,
                    2,
                    3,
                    1,
                    1,
                    2
                });
            symbolTable['7'] = new SelectionQueue('7', 23, new byte[6] {
                    3,
                    1,
                    2,
                    1,
                    3,
                    1
                });
            symbolTable['8'] = new SelectionQueue('8', 24, new byte[6] {
                    3,
                    1,
                    1,
                    2,
                    2,
                    2
                });
            symbolTable['9'] = new SelectionQueue('9', 25, new byte[6] {
                    3,
                    2,
                    1,
                    1,
                    2,
                    2
                });
            symbolTable[':'] = new SelectionQueue(':', 26, new byte[6] {
                    3,
                    2,
                    1,
                    2,
                    2,
                    1
                });
            symbolTable[';'] = new SelectionQueue(';', 27, new byte[6] {
                    3,
                    1,
                    2,
                    2,
                    1,
                    2
                });
            symbolTable['<'] = new SelectionQueue('<', 28, new byte[6] {
                    3,
                    2,
                    2,
                    1,
                    1,
                    2
                });
            symbolTable['='] = new SelectionQueue('=', 29, new byte[6] {
                    3,
                    2,
                    2,
                    2,
                    1,
                    1
                });
            symbolTable['>'] = new SelectionQueue('>', 30, new byte[6] {
                    2,
                    1,
                    2,
                    1,
                    2,
                    3
                });
            symbolTable['?'] = new SelectionQueue('?', 31, new byte[6] {
                    2,
                    1,
                    2,
                    3,
                    2,
                    1
                });
            symbolTable['@'] = new SelectionQueue('@', 32, new byte[6] {
                    2,
                    3,
                    2,
                    1,
                    2,
                    1
                });
            symbolTable['A'] = new SelectionQueue('A', 33, new byte[6] {
                    1,
                    1,
                    1,
                    3,
                    2,
                    3
                });
            symbolTable['B'] = new SelectionQueue('B', 34, new byte[6] {
                    1,
                    3,
                    1,
                    1,
                    2,
                    3
                });
            symbolTable['C'] = new SelectionQueue('C', 35, new byte[6] {
                    1,
                    3,
                    1,
                    3,
                    2,
                    1
                });
            symbolTable['D'] = new SelectionQueue('D', 36, new byte[6] {
                    1,
                    1,
                    2,
                    3,
                    1,
                    3
                });
            symbolTable['E'] = new SelectionQueue('E', 37, new byte[6] {
                    1,
                    3,
                    2,
                    1,
                    1,
                    3
                });
            symbolTable['F'] = new SelectionQueue('F', 38, new byte[6] {
                    1,
                    3,
                    2,
                    3,
                    1,
                    1
                });
            symbolTable['G'] = new SelectionQueue('G', 39, new byte[6] {
                    2,
                    1,
                    1,
                    3,
                    1,
                    3
                });
            symbolTable['H'] = new SelectionQueue('H', 40, new byte[6] {
                    2,
                    3,
                    1,
                    1,
                    1,
                    3
                });
            symbolTable['I'] = new SelectionQueue('I', 41, new byte[6] {
                    2,
                    3,
                    1,
                    3,
                    1,
                    1
                });
            symbolTable['J'] = new SelectionQueue('J', 42, new byte[6] {
                    1,
                    1,
                    2,
                    1,
                    3,
                    3
                });
            symbolTable['K'] = new SelectionQueue('K', 43, new byte[6] {
                    1,
                    1,
                    2,
                    3,
                    3,
                    1
                });
            symbolTable['L'] = new SelectionQueue('L', 44, new byte[6] {
                    1,
                    3,
                    2,
                    1,
                    3,
                    1
                });
            symbolTable['M'] = new SelectionQueue('M', 45, new byte[6] {
                    1,
                    1,
                    3,
                    1,
                    2,
                    3
                });
            symbolTable['N'] = new SelectionQueue('N', 46, new byte[6] {
                    1,
                    1,
                    3,
                    3,
                    2,
                    1
                });
            symbolTable['O'] = new SelectionQueue('O', 47, new byte[6] {
                    1,
                    3,
                    3,
                    1,
                    2,
                    1
                });
            symbolTable['P'] = new SelectionQueue('P', 48, new byte[6] {
                    3,
                    1,
                    3,
                    1,
                    2,
                    1
                });
            symbolTable['Q'] = new SelectionQueue('Q', 49, new byte[6] {
                    2,
                    1,
                    1,
                    3,
                    3,
                    1
                });
            symbolTable['R'] = new SelectionQueue('R', 50, new byte[6] {
                    2,
                    3,
                    1,
                    1,
                    3,
                    1
                });
            symbolTable['S'] = new SelectionQueue('S', 51, new byte[6] {
                    2,
                    1,
                    3,
                    1,
                    1,
                    3
                });
            symbolTable['T'] = new SelectionQueue('T', 52, new byte[6] {
                    2,
                    1,
                    3,
                    3,
                    1,
                    1
                });
            symbolTable['U'] = new SelectionQueue('U', 53, new byte[6] {
                    2,
                    1,
                    3,
                    1,
                    3,
                    1
                });
            symbolTable['V'] = new SelectionQueue('V', 54, new byte[6] {
                    3,
                    1,
                    1,
                    1,
                    2,
                    3
                });
            symbolTable['W'] = new SelectionQueue('W', 55, new byte[6] {
                    3,
                    1,
                    1,
                    3,
                    2,
                    1
                });
            symbolTable['X'] = new SelectionQueue('X', 56, new byte[6] {
                    3,
                    3,
                    1,
                    1,
                    2,
                    1
                });
            symbolTable['Y'] = new SelectionQueue('Y', 57, new byte[6] {
                    3,
                    1,
                    2,
                    1,
                    1,
                    3
                });
            symbolTable['Z'] = new SelectionQueue('Z', 58, new byte[6] {
                    3,
                    1,
                    2,
                    3,
                    1,
                    1
                });
            symbolTable['['] = new SelectionQueue('[', 59, new byte[6] {
                    3,
                    3,
                    2,
                    1,
                    1,
                    1
                });
            symbolTable['\\'] = new SelectionQueue('\\', 60, new byte[6] {
                    3,
                    1,
                    4,
                    1,
                    1,
                    1
                });
            symbolTable[']'] = new SelectionQueue(']', 61, new byte[6] {
                    2,
                    2,
                    1,
                    4,
                    1,
                    1
                });
            symbolTable['^'] = new SelectionQueue('^', 62, new byte[6] {
                    4,
                    3,
                    1,
                    1,
                    1,
                    1
                });
            symbolTable['_'] = new SelectionQueue('_', 63, new byte[6] {
                    1,
                    1,
                    1,
                    2,
                    2,
                    4
                });
            symbolTable['`'] = new SelectionQueue('`', 64, new byte[6] {
                    1,
                    1,
                    1,
                    4,
                    2,
                    2
                });
            // The same offset of 32 holds through the lower-case letters: 'a' (97) gets 65 and 'z'
            // (122) gets 90.
            symbolTable['a'] = new SelectionQueue('a', 65, new byte[6] {
                    1,
                    2,
                    1,
                    1,
                    2,
                    4
                });
            symbolTable['b'] = new SelectionQueue('b', 66, new byte[6] {
                    1,
                    2,
                    1,
                    4,
                    2,
                    1
                });
            symbolTable['c'] = new SelectionQueue('c', 67, new byte[6] {
                    1,
                    4,
                    1,
                    1,
                    2,
                    2
                });
            symbolTable['d'] = new SelectionQueue('d', 68, new byte[6] {
                    1,
                    4,
                    1,
                    2,
                    2,
                    1
                });
            symbolTable['e'] = new SelectionQueue('e', 69, new byte[6] {
                    1,
                    1,
                    2,
                    2,
                    1,
                    4
                });
            symbolTable['f'] = new SelectionQueue('f', 70, new byte[6] {
                    1,
                    1,
                    2,
                    4,
                    1,
                    2
                });
            symbolTable['g'] = new SelectionQueue('g', 71, new byte[6] {
                    1,
                    2,
                    2,
                    1,
                    1,
                    4
                });
            symbolTable['h'] = new SelectionQueue('h', 72, new byte[6] {
                    1,
                    2,
                    2,
                    4,
                    1,
                    1
                });
            symbolTable['i'] = new SelectionQueue('i', 73, new byte[6] {
                    1,
                    4,
                    2,
                    1,
                    1,
                    2
                });
            symbolTable['j'] = new SelectionQueue('j', 74, new byte[6] {
                    1,
                    4,
                    2,
                    2,
                    1,
                    1
                });
            symbolTable['k'] = new SelectionQueue('k', 75, new byte[6] {
                    2,
                    4,
                    1,
                    2,
                    1,
                    1
                });
            symbolTable['l'] = new SelectionQueue('l', 76, new byte[6] {
                    2,
                    2,
                    1,
                    1,
                    1,
                    4
                });
            symbolTable['m'] = new SelectionQueue('m', 77, new byte[6] {
                    4,
                    1,
                    3,
                    1,
                    1,
                    1
                });
            symbolTable['n'] = new SelectionQueue('n', 78, new byte[6] {
                    2,
                    4,
                    1,
                    1,
                    1,
                    2
                });
            symbolTable['o'] = new SelectionQueue('o', 79, new byte[6] {
                    1,
                    3,
                    4,
                    1,
                    1,
                    1
                });
            symbolTable['p'] = new SelectionQueue('p', 80, new byte[6] {
                    1,
                    1,
                    1,
                    2,
                    4,
                    2
                });
            symbolTable['q'] = new SelectionQueue('q', 81, new byte[6] {
                    1,
                    2,
                    1,
                    1,
                    4,
                    2
                });
            symbolTable['r'] = new SelectionQueue('r', 82, new byte[6] {
                    1,
                    2,
                    1,
                    2,
                    4,
                    1
                });
            symbolTable['s'] = new SelectionQueue('s', 83, new byte[6] {
                    1,
                    1,
                    4,
                    2,
                    1,
                    2
                });
            symbolTable['t'] = new SelectionQueue('t', 84, new byte[6] {
                    1,
                    2,
                    4,
                    1,
                    1,
                    2
                });
            symbolTable['u'] = new SelectionQueue('u', 85, new byte[6] {
                    1,
                    2,
                    4,
                    2,
                    1,
                    1
                });
            symbolTable['v'] = new SelectionQueue('v', 86, new byte[6] {
                    4,
                    1,
                    1,
                    2,
                    1,
                    2
                });
            symbolTable['w'] = new SelectionQueue('w', 87, new byte[6] {
                    4,
                    2,
                    1,
                    1,
                    1,
                    2
                });
            symbolTable['x'] = new SelectionQueue('x', 88, new byte[6] {
                    4,
                    2,
                    1,
                    2,
                    1,
                    1
                });
            symbolTable['y'] = new SelectionQueue('y', 89, new byte[6] {
                    2,
                    1,
                    2,
                    1,
                    4,
                    1
                });
            symbolTable['z'] = new SelectionQueue('z', 90, new byte[6] {
                    2,
                    1,
                    4,
                    1,
                    2,
                    1
                });
            symbolTable['{'] = new SelectionQueue('{', 91, new byte[6] {
                    4,
                    1,
                    2,
                    1,
                    2,
                    1
                });
            symbolTable['|'] = new SelectionQueue('|', 92, new byte[6] {
                    1,
                    1,
                    1,
                    1,
                    4,
                    3
                });
            symbolTable['}'] = new SelectionQueue('}', 93, new byte[6] {
                    1,
                    1,
                    1,
                    3,
                    4,
                    1
                });
            symbolTable['~'] = new SelectionQueue('~', 94, new byte[6] {
                    1,
                    3,
                    1,
                    1,
                    4,
                    1
                });
            symbolTable['\u007f'] = new SelectionQueue('\u007f', 95, new byte[6] {
                    1,
                    1,
                    4,
                    1,
                    1,
                    3
                });
            // From here the values no longer follow character order. 'ð' gets 102, while 'ñ' to
            // 'ö' get 97, 96, 100, 98, 99 and 101. None of these repeats a value from the
            // printable run, and each must stay paired with its own character when the table is
            // edited.
            symbolTable['ð'] = new SelectionQueue('ð', 102, new byte[6] {
                    4,
                    1,
                    1,
                    1,
                    3,
                    1
                });
            symbolTable['ñ'] = new SelectionQueue('ñ', 97, new byte[6] {
                    4,
                    1,
                    1,
                    1,
                    1,
                    3
                });
            symbolTable['ò'] = new SelectionQueue('ò', 96, new byte[6] {
                    1,
                    1,
                    4,
                    3,
                    1,
                    1
                });
            symbolTable['ó'] = new SelectionQueue('ó', 100, new byte[6] {
                    1,
                    1,
                    4,
                    1,
                    3,
                    1
                });
            symbolTable['ô'] = new SelectionQueue('ô', 98, new byte[6] {
                    4,
                    1,
                    1,
                    3,
                    1,
                    1
                });
            symbolTable['õ'] = new SelectionQueue('õ', 99, new byte[6] {
                    1,
                    1,
                    3,
                    1,
                    4,
                    1
                });
            symbolTable['ö'] = new SelectionQueue('ö', 101, new byte[6] {
                    3,
                    1,
                    1,
                    1,
                    4,
                    1
                });
            // The start symbol 'ý' carries 104, which is higher than every other value in the
            // table.
            symbolTable['ý'] = new SelectionQueue('ý', 104, new byte[6] {
                    2,
                    1,
                    1,
                    2,
                    1,
                    4
                });
            // 'ÿ' is the only entry with seven values and the only one whose second argument is
            // negative (-1). Initialize here does not assign it to stopSymbol.
            symbolTable['ÿ'] = new SelectionQueue('ÿ', -1, new byte[7] {
                    2,
                    3,
                    3,
                    1,
                    1,
                    1,
                    2
                });
        }

        /// <summary>
        /// Puts 'ð' and the application identifier in front of whatever it receives. With
        /// identifier "01" and input "12345" it returns "ð0112345". A null identifier adds nothing.
        /// GetBarcodeSymbols passes the data with its checksum character already appended, so the
        /// checksum ends up after the data, not after the prefix.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            return "ð" + applicationIdentifier + originalData;
        }

        /// <summary>
        /// Builds the caption from the identifier in parentheses and the raw data. It adds the
        /// checksum array's first character only when showCheckSum is true and GetCheckSumSymbols
        /// returns a non-null array. With identifier "01", data "123" and checksum 'K' the caption
        /// is "(01)123K"; with showCheckSum false it is "(01)123".
        /// </summary>
        protected override string GetBarcodeText()
        {
            string text = "";
            if (showCheckSum)
            {
                char[] checkSumSymbols = GetCheckSumSymbols();
                if (checkSumSymbols != null)
                {
                    // Only the first checksum character is shown, even if the returned array holds
                    // more than one.
                    text = new string(checkSumSymbols[0], 1);
                }
            }
            // The caption leaves out the 'ð' prefix that GetDataToEncode adds and any start or
            // stop symbol, so the shown text is not the same as the encoded character sequence.
            return "(" + applicationIdentifier + ")" + data + text;
        }

        /// <summary>
        /// Assembles the full character sequence: optional start symbol, then GetDataToEncode
        /// applied to the data plus checksum character, then optional stop symbol. Unlike
        /// GetBarcodeText, it does not check showCheckSum, so the checksum is included whenever
        /// GetCheckSumSymbols returns an array.
        /// </summary>
        protected override string GetBarcodeSymbols()
        {
            // A start symbol of '\0' counts as none, and showStartStopCharacters being false also
            // drops it. After Initialize the start symbol here is 'ý'.
            string text = ((startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "");
            string empty = string.Empty;
            // The stop symbol follows the same rule. Its value comes from stopSymbol, which this
            // class's Initialize does not set.
            empty = ((stopSymbol != 0 && showStartStopCharacters) ? new string(stopSymbol, 1) : "");
            // As in GetBarcodeText, a null checksum result (enableCheckSum false) adds nothing.
            char[] checkSumSymbols = GetCheckSumSymbols();
            // Only the first character of the checksum array is used, the same as in the caption.
            string text2 = checkSumSymbols != null ? new string(checkSumSymbols[0], 1) : "";
            // With start 'ý', identifier "01", data "123" and checksum 'K', the result is
            // "ýð01123K" followed by the stop symbol if one is shown. The checksum is part of
            // GetDataToEncode's argument, so it lands after the data and before the stop symbol.
            return text + GetDataToEncode(data + text2) + empty;
        }
    }
}
