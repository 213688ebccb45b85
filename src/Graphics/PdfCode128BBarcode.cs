/*
 * Supplies the Code 128 set B tables to the PdfCode128Barcode base: the start symbol, the
 * characters that input text may contain, and a table that maps each character to a symbol value
 * and a width pattern. Initialize fills these after the base initialization has run.
 * GetDataToEncode hands the text back unchanged, so each input character is looked up in the table
 * as it stands. Printable ASCII from space to DEL takes values 0 to 95, and a few accented
 * characters stand in for the values above 95.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics {

	/// <summary>Defines the Code 128B <see cref="PdfBarcode">barcode</see>. This class represents Code 128 barcode symbology capable of encoding all 95 ASCII characters.</summary>
	public class PdfCode128BBarcode : PdfCode128Barcode {

		/// <summary>
		/// The shift character is one of the allowed input symbols, and the table below maps it to
		/// value 98; code elsewhere in the assembly can refer to it through this constant.
		/// </summary>
		internal const char ShiftSymbol = 'ô';

		/// <summary>
		/// The table maps this character to value 99, but it is left out of allowedSymbols, so it
		/// has an entry even though input text may not contain it.
		/// </summary>
		internal const char CodeCSymbol = 'ü';

		/// <summary>
		/// The table maps this character to value 101, and like CodeCSymbol it is absent from
		/// allowedSymbols.
		/// </summary>
		internal const char CodeASymbol = 'ú';

		/// <summary>Initializes a new instance of the PdfCode128BBarcode class.</summary>
		public PdfCode128BBarcode() {
			// Both constructors clear isMixedBarcode, so both construction paths start with the
			// same flag value.
			isMixedBarcode = false;
		}

		/// <summary>Initializes a new instance of the PdfCode128BBarcode class.</summary>
		/// <param name="data">The text that should be encoded in the <see cref="PdfBarcode">barcode</see>.</param>
		public PdfCode128BBarcode(string data) : base(data) {
			// This assignment runs after base(data) has finished, so it overrides any value the
			// base constructor gave the flag.
			isMixedBarcode = false;
		}

		/// <summary>Initializes the start symbol, the allowed characters and the symbol table of this barcode symbology.</summary>
		protected override void Initialize() {
			// The base initialization runs first, so every assignment below is applied after it,
			// and any entry written here replaces one the base stored under the same key.
			base.Initialize();
			// The start character is 'ý'; its table entry further down gives it value 104, and it
			// is not part of allowedSymbols.
			startSymbol = 'ý';
			// Every char here needs an entry in symbolTable below, or its lookup will fail.
			// The last five (ðñòóô) are symbols that may appear in the data; ü, ú, ý and ÿ have
			// table entries but are not allowed as input.
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007Fðñòóô";
			// For printable ASCII the value is the character code minus 32: space (32) gives 0,
			// 'A' (65) gives 33 and DEL (127) gives 95. The rows therefore run in character order
			// with no gaps up to DEL, and each row passes the character, its value and an array of
			// six widths.
			symbolTable[' '] = new SelectionQueue(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			symbolTable['!'] = new SelectionQueue('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			symbolTable['"'] = new SelectionQueue('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			symbolTable['#'] = new SelectionQueue('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			symbolTable['$'] = new SelectionQueue('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			symbolTable['%'] = new SelectionQueue('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			symbolTable['&'] = new SelectionQueue('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			// The apostrophe is written as the escape '\x27'; its code 39 minus 32 gives value 7,
			// which keeps it in sequence between '&' and '('.
			symbolTable['\x27'] = new SelectionQueue('\x27', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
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
			// The backslash needs the escape '\\'; its code 92 minus 32 gives 60.
			symbolTable['\\'] = new SelectionQueue('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			symbolTable[']'] = new SelectionQueue(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			symbolTable['^'] = new SelectionQueue('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			symbolTable['_'] = new SelectionQueue('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			symbolTable['`'] = new SelectionQueue('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			symbolTable['a'] = new SelectionQueue('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			symbolTable['b'] = new SelectionQueue('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			symbolTable['c'] = new SelectionQueue('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			symbolTable['d'] = new SelectionQueue('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			symbolTable['e'] = new SelectionQueue('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			symbolTable['f'] = new SelectionQueue('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			symbolTable['g'] = new SelectionQueue('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			symbolTable['h'] = new SelectionQueue('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			symbolTable['i'] = new SelectionQueue('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			symbolTable['j'] = new SelectionQueue('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			symbolTable['k'] = new SelectionQueue('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			symbolTable['l'] = new SelectionQueue('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			symbolTable['m'] = new SelectionQueue('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			symbolTable['n'] = new SelectionQueue('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			symbolTable['o'] = new SelectionQueue('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			symbolTable['p'] = new SelectionQueue('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			symbolTable['q'] = new SelectionQueue('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			symbolTable['r'] = new SelectionQueue('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			symbolTable['s'] = new SelectionQueue('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			symbolTable['t'] = new SelectionQueue('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			symbolTable['u'] = new SelectionQueue('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			symbolTable['v'] = new SelectionQueue('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			symbolTable['w'] = new SelectionQueue('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			symbolTable['x'] = new SelectionQueue('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			symbolTable['y'] = new SelectionQueue('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			symbolTable['z'] = new SelectionQueue('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			symbolTable['{'] = new SelectionQueue('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			symbolTable['|'] = new SelectionQueue('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			symbolTable['}'] = new SelectionQueue('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			symbolTable['~'] = new SelectionQueue('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			// DEL (127) gives 95, the last value that follows the code-minus-32 rule; every row
			// after this one gets its value by explicit assignment.
			symbolTable['\u007F'] = new SelectionQueue('\u007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// The four data symbols after DEL do not follow character order: ð gets 102, ñ gets
			// 97, ò gets 96 and ó gets 100. Their values come only from these rows, so reordering
			// or renumbering them changes what the symbols encode.
			symbolTable['ð'] = new SelectionQueue('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbolTable['ñ'] = new SelectionQueue('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbolTable['ò'] = new SelectionQueue('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			symbolTable['ó'] = new SelectionQueue('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			// These rows are keyed by the constants, so the table stays in step with them if a
			// constant's character changes; the three values are 98, 99 and 101.
			symbolTable[ShiftSymbol] = new SelectionQueue(ShiftSymbol, 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			symbolTable[CodeCSymbol] = new SelectionQueue(CodeCSymbol, 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			symbolTable[CodeASymbol] = new SelectionQueue(CodeASymbol, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			// This key has to match startSymbol as set at the top of Initialize; its value is 104,
			// the only one between 96 and 104 that no other row uses apart from 103, which has no
			// row.
			symbolTable['ý'] = new SelectionQueue('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// 'ÿ' differs from every other row: its value is -1 and its array has seven widths
			// instead of six. Like ý, ü and ú, it has a table entry but is not in allowedSymbols.
			symbolTable['ÿ'] = new SelectionQueue('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

#pragma warning disable CS1591
		/// <summary>
		/// The text is returned unchanged, with no mode switches or symbols inserted, so every
		/// character the caller passes, including any of ð, ñ, ò, ó and ô, is looked up directly in
		/// symbolTable.
		/// </summary>
		protected override string GetDataToEncode(string originalData) {
			return originalData;
		}
#pragma warning restore CS1591

	}

}
