using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode93ExtendedBarcode : PdfCode93Barcode
    {
        /// <summary>
        /// Maps each input character to the characters that replace it. It is null until Initialize
        /// assigns it, and after that it holds one key for each of the 128 characters listed in
        /// allowedSymbols; no two keys share the same replacement sequence.
        /// </summary>
        private Dictionary<char, char[]> extendedSymbols;

        public PdfCode93ExtendedBarcode()
        {
        }

        /// <summary>
        /// Passes data to the PdfCode93Barcode constructor unchanged. No character replacement
        /// happens here; that happens later in GetDataToEncode.
        /// </summary>
        public PdfCode93ExtendedBarcode(string data) : base(data)
        {
        }

        /// <summary>
        /// The base setup runs first, and only then are allowedSymbols overwritten and
        /// extendedSymbols built. Any value the base assigns to allowedSymbols is therefore
        /// replaced, not merged.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            allowedSymbols = "\u0000\u0001\u0002\u0003\u0004\u0005\u0006\u0007\b\t\n\u000b\f\r\u000e\u000f\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007f";
            // A new dictionary is created on every call, so running Initialize again discards the
            // previous table. The indexer assignments below overwrite rather than throw if a key
            // were ever repeated.
            extendedSymbols = new Dictionary<char, char[]>();
            extendedSymbols['\u0000'] = new char[2] {
                    'ü',
                    'U'
                };
            extendedSymbols['\u0001'] = new char[2] {
                    'û',
                    'A'
                };
            extendedSymbols['\u0002'] = new char[2] {
                    'û',
                    'B'
                };
            extendedSymbols['\u0003'] = new char[2] {
                    'û',
                    'C'
                };
            extendedSymbols['\u0004'] = new char[2] {
                    'û',
                    'D'
                };
            extendedSymbols['\u0005'] = new char[2] {
                    'û',
                    'E'
                };
            extendedSymbols['\u0006'] = new char[2] {
                    'û',
                    'F'
                };
            extendedSymbols['\a'] = new char[2] {
                    'û',
                    'G'
                };
            extendedSymbols['\b'] = new char[2] {
                    'û',
                    'H'
                };
            extendedSymbols['\t'] = new char[2] {
                    'û',
                    'I'
                };
            extendedSymbols['\n'] = new char[2] {
                    'û',
                    'J'
                };
            extendedSymbols['\u000b'] = new char[2] {
                    'û',
                    'K'
                };
            extendedSymbols['\f'] = new char[2] {
                    'û',
                    'L'
                };
            extendedSymbols['\r'] = new char[2] {
                    'û',
                    'M'
                };
            extendedSymbols['\u000e'] = new char[2] {
                    'û',
                    'N'
                };
            extendedSymbols['\u000f'] = new char[2] {
                    'û',
                    'O'
                };
            extendedSymbols['\u0010'] = new char[2] {
                    'û',
                    'P'
                };
            extendedSymbols['\u0011'] = new char[2] {
                    'û',
                    'Q'
                };
            extendedSymbols['\u0012'] = new char[2] {
                    'û',
                    'R'
                };
            extendedSymbols['\u0013'] = new char[2] {
                    'û',
                    'S'
                };
            extendedSymbols['\u0014'] = new char[2] {
                    'û',
                    'T'
                };
            extendedSymbols['\u0015'] = new char[2] {
                    'û',
                    'U'
                };
            extendedSymbols['\u0016'] = new char[2] {
                    'û',
                    'V'
                };
            extendedSymbols['\u0017'] = new char[2] {
                    'û',
                    'W'
                };
            extendedSymbols['\u0018'] = new char[2] {
                    'û',
                    'X'
                };
            extendedSymbols['\u0019'] = new char[2] {
                    'û',
                    'Y'
                };
            extendedSymbols['\u001a'] = new char[2] {
                    'û',
                    'Z'
                };
            extendedSymbols['\u001b'] = new char[2] {
                    'ü',
                    'A'
                };
            extendedSymbols['\u001c'] = new char[2] {
                    'ü',
                    'B'
                };
            extendedSymbols['\u001d'] = new char[2] {
                    'ü',
                    'C'
                };
            extendedSymbols['\u001e'] = new char[2] {
                    'ü',
                    'D'
                };
            extendedSymbols['\u001f'] = new char[2] {
                    'ü',
                    'E'
                };
            // Space maps to itself as a one-element array, so it adds one output character instead
            // of two.
            extendedSymbols[' '] = new char[1] {
                    ' '
                };
            // Punctuation from '!' to '/' maps in order to 'ý' followed by A to O. For example,
            // '%' (code 37) is the fifth in the run and becomes 'ý','E'.
            extendedSymbols['!'] = new char[2] {
                    'ý',
                    'A'
                };
            extendedSymbols['"'] = new char[2] {
                    'ý',
                    'B'
                };
            extendedSymbols['#'] = new char[2] {
                    'ý',
                    'C'
                };
            extendedSymbols['$'] = new char[2] {
                    'ý',
                    'D'
                };
            extendedSymbols['%'] = new char[2] {
                    'ý',
                    'E'
                };
            extendedSymbols['&'] = new char[2] {
                    'ý',
                    'F'
                };
            extendedSymbols['\''] = new char[2] {
                    'ý',
                    'G'
                };
            extendedSymbols['('] = new char[2] {
                    'ý',
                    'H'
                };
            extendedSymbols[')'] = new char[2] {
                    'ý',
                    'I'
                };
            extendedSymbols['*'] = new char[2] {
                    'ý',
                    'J'
                };
            extendedSymbols['+'] = new char[2] {
                    'ý',
                    'K'
                };
            extendedSymbols[','] = new char[2] {
                    'ý',
                    'L'
                };
            extendedSymbols['-'] = new char[2] {
                    'ý',
                    'M'
                };
            extendedSymbols['.'] = new char[2] {
                    'ý',
                    'N'
                };
            extendedSymbols['/'] = new char[2] {
                    'ý',
                    'O'
                };
            // Digits, like capital letters and space, map to themselves, so an input such as "A1"
            // comes out of GetDataToEncode unchanged.
            extendedSymbols['0'] = new char[1] {
                    '0'
                };
            extendedSymbols['1'] = new char[1] {
                    '1'
                };
            extendedSymbols['2'] = new char[1] {
                    '2'
                };
            extendedSymbols['3'] = new char[1] {
                    '3'
                };
            extendedSymbols['4'] = new char[1] {
                    '4'
                };
            extendedSymbols['5'] = new char[1] {
                    '5'
                };
            extendedSymbols['6'] = new char[1] {
                    '6'
                };
            extendedSymbols['7'] = new char[1] {
                    '7'
                };
            extendedSymbols['8'] = new char[1] {
                    '8'
                };
            extendedSymbols['9'] = new char[1] {
                    '9'
                };
            // ':' does not continue the 'ý' run after O; it takes 'ý','Z'.
            extendedSymbols[':'] = new char[2] {
                    'ý',
                    'Z'
                };
            // ';' to '?' continue the 'ü' run with F to J, and '@' below jumps to 'V'. The letter
            // after 'ü' therefore cannot be derived from the character code with one offset; each
            // entry must be kept as written.
            extendedSymbols[';'] = new char[2] {
                    'ü',
                    'F'
                };
            extendedSymbols['<'] = new char[2] {
                    'ü',
                    'G'
                };
            extendedSymbols['='] = new char[2] {
                    'ü',
                    'H'
                };
            extendedSymbols['>'] = new char[2] {
                    'ü',
                    'I'
                };
            extendedSymbols['?'] = new char[2] {
                    'ü',
                    'J'
                };
            extendedSymbols['@'] = new char[2] {
                    'ü',
                    'V'
                };
            extendedSymbols['A'] = new char[1] {
                    'A'
                };
            extendedSymbols['B'] = new char[1] {
                    'B'
                };
            extendedSymbols['C'] = new char[1] {
                    'C'
                };
            extendedSymbols['D'] = new char[1] {
                    'D'
                };
            extendedSymbols['E'] = new char[1] {
                    'E'
                };
            extendedSymbols['F'] = new char[1] {
                    'F'
                };
            extendedSymbols['G'] = new char[1] {
                    'G'
                };
            extendedSymbols['H'] = new char[1] {
                    'H'
                };
            extendedSymbols['I'] = new char[1] {
                    'I'
                };
            extendedSymbols['J'] = new char[1] {
                    'J'
                };
            extendedSymbols['K'] = new char[1] {
                    'K'
                };
            extendedSymbols['L'] = new char[1] {
                    'L'
                };
            extendedSymbols['M'] = new char[1] {
                    'M'
                };
            extendedSymbols['N'] = new char[1] {
                    'N'
                };
            extendedSymbols['O'] = new char[1] {
                    'O'
                };
            extendedSymbols['P'] = new char[1] {
                    'P'
                };
            extendedSymbols['Q'] = new char[1] {
                    'Q'
                };
            extendedSymbols['R'] = new char[1] {
                    'R'
                };
            extendedSymbols['S'] = new char[1] {
                    'S'
                };
            extendedSymbols['T'] = new char[1] {
                    'T'
                };
            extendedSymbols['U'] = new char[1] {
                    'U'
                };
            extendedSymbols['V'] = new char[1] {
                    'V'
                };
            extendedSymbols['W'] = new char[1] {
                    'W'
                };
            extendedSymbols['X'] = new char[1] {
                    'X'
                };
            extendedSymbols['Y'] = new char[1] {
                    'Y'
                };
            extendedSymbols['Z'] = new char[1] {
                    'Z'
                };
            // '[' to '_' take 'ü' with K to O, and '`' takes 'ü','W'.
            extendedSymbols['['] = new char[2] {
                    'ü',
                    'K'
                };
            extendedSymbols['\\'] = new char[2] {
                    'ü',
                    'L'
                };
            extendedSymbols[']'] = new char[2] {
                    'ü',
                    'M'
                };
            extendedSymbols['^'] = new char[2] {
                    'ü',
                    'N'
                };
            extendedSymbols['_'] = new char[2] {
                    'ü',
                    'O'
                };
            extendedSymbols['`'] = new char[2] {
                    'ü',
                    'W'
                };
            // Lower-case letters map to 'þ' followed by their upper-case form, so 'a' becomes
            // 'þ','A' and each lower-case letter doubles in length. For example, "ab" becomes
            // "þAþB".
            extendedSymbols['a'] = new char[2] {
                    'þ',
                    'A'
                };
            extendedSymbols['b'] = new char[2] {
                    'þ',
                    'B'
                };
            extendedSymbols['c'] = new char[2] {
                    'þ',
                    'C'
                };
            extendedSymbols['d'] = new char[2] {
                    'þ',
                    'D'
                };
            extendedSymbols['e'] = new char[2] {
                    'þ',
                    'E'
                };
            extendedSymbols['f'] = new char[2] {
                    'þ',
                    'F'
                };
            extendedSymbols['g'] = new char[2] {
                    'þ',
                    'G'
                };
            extendedSymbols['h'] = new char[2] {
                    'þ',
                    'H'
                };
            extendedSymbols['i'] = new char[2] {
                    'þ',
                    'I'
                };
            extendedSymbols['j'] = new char[2] {
                    'þ',
                    'J'
                };
            extendedSymbols['k'] = new char[2] {
                    'þ',
                    'K'
                };
            extendedSymbols['l'] = new char[2] {
                    'þ',
                    'L'
                };
            extendedSymbols['m'] = new char[2] {
                    'þ',
                    'M'
                };
            extendedSymbols['n'] = new char[2] {
                    'þ',
                    'N'
                };
            extendedSymbols['o'] = new char[2] {
                    'þ',
                    'O'
                };
            extendedSymbols['p'] = new char[2] {
                    'þ',
                    'P'
                };
            extendedSymbols['q'] = new char[2] {
                    'þ',
                    'Q'
                };
            extendedSymbols['r'] = new char[2] {
                    'þ',
                    'R'
                };
            extendedSymbols['s'] = new char[2] {
                    'þ',
                    'S'
                };
            extendedSymbols['t'] = new char[2] {
                    'þ',
                    'T'
                };
            extendedSymbols['u'] = new char[2] {
                    'þ',
                    'U'
                };
            extendedSymbols['v'] = new char[2] {
                    'þ',
                    'V'
                };
            extendedSymbols['w'] = new char[2] {
                    'þ',
                    'W'
                };
            extendedSymbols['x'] = new char[2] {
                    'þ',
                    'X'
                };
            extendedSymbols['y'] = new char[2] {
                    'þ',
                    'Y'
                };
            extendedSymbols['z'] = new char[2] {
                    'þ',
                    'Z'
                };
            extendedSymbols['{'] = new char[2] {
                    'ü',
                    'P'
                };
            extendedSymbols['|'] = new char[2] {
                    'ü',
                    'Q'
                };
            extendedSymbols['}'] = new char[2] {
                    'ü',
                    'R'
                };
            extendedSymbols['~'] = new char[2] {
                    'ü',
                    'S'
                };
            extendedSymbols['\u007f'] = new char[2] {
                    'ü',
                    'T'
                };
        }

        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int num = 0;
            while (num < originalData.Length)
            {
                char[] array = extendedSymbols[originalData[num]];
                if (array != null)
                {
                    // Characters are appended in array order, so the prefix always comes before
                    // its letter, as with 'þ' before 'A'.
                    foreach (char value in array)
                    {
                        stringBuilder.Append(value);
                    }
                }
                num++;
            }
            return stringBuilder.ToString();
        }
    }
}
