using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics {

	/// <summary>Defines the Code 128B <see cref="PdfBarcode">barcode</see>. This class represents Code 128 barcode symbology capable of encoding all 95 ASCII characters.</summary>
	public class PdfCode128BBarcode : PdfCode128Barcode {

		/// <summary>
		/// This must match the key of the value-98 entry in the table that Initialize fills.
		/// </summary>
		internal const char ShiftSymbol = 'ô';

		/// <summary>
		/// This must match the key of the value-99 entry in the table that Initialize fills.
		/// </summary>
		internal const char CodeCSymbol = 'ü';

		/// <summary>
		/// This must match the key of the value-101 entry in the table that Initialize fills.
		/// </summary>
		internal const char CodeASymbol = 'ú';

		/// <summary>Initializes a new instance of the PdfCode128BBarcode class.</summary>
		public PdfCode128BBarcode() {
			// This barcode uses only subset B, so data is never split across subsets.
			isMixedBarcode = false;
		}

		/// <summary>Initializes a new instance of the PdfCode128BBarcode class.</summary>
		/// <param name="data">The text that should be encoded in the <see cref="PdfBarcode">barcode</see>.</param>
		public PdfCode128BBarcode(string data) : base(data) {
			// This barcode uses only subset B, so data is never split across subsets.
			isMixedBarcode = false;
		}

		/// <summary>Initializes the start symbol, the allowed characters and the symbol table of this barcode symbology.</summary>
		protected override void Initialize() {
			// The base setup runs first so the assignments below replace its start symbol and
			// allowed set and add to its table, rather than being overwritten by it.
			base.Initialize();
			// Start symbol ý maps to value 104 in the table below; it begins every barcode of this
			// kind.
			startSymbol = 'ý';
			// Every char here needs an entry in propStoreHeader below, or its lookup will fail.
			// The last five (ðñòóô) are symbols that may appear in the data; ü, ú, ý and ÿ have
			// table entries but are not allowed as input.
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007Fðñòóô";
			// Each entry holds the char, its code value and six bar-and-space widths in modules,
			// starting with a bar. Every six-width pattern sums to 11 modules, e.g. space is
			// 2+1+2+2+2+2 = 11, so a changed width must keep that total.
			propStoreHeader[' '] = new SelectionQueue(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			propStoreHeader['!'] = new SelectionQueue('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			propStoreHeader['"'] = new SelectionQueue('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			propStoreHeader['#'] = new SelectionQueue('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			propStoreHeader['$'] = new SelectionQueue('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			propStoreHeader['%'] = new SelectionQueue('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			propStoreHeader['&'] = new SelectionQueue('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			propStoreHeader['\x27'] = new SelectionQueue('\x27', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			propStoreHeader['('] = new SelectionQueue('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			propStoreHeader[')'] = new SelectionQueue(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			propStoreHeader['*'] = new SelectionQueue('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			propStoreHeader['+'] = new SelectionQueue('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			propStoreHeader[','] = new SelectionQueue(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			propStoreHeader['-'] = new SelectionQueue('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			propStoreHeader['.'] = new SelectionQueue('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			propStoreHeader['/'] = new SelectionQueue('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			propStoreHeader['0'] = new SelectionQueue('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			propStoreHeader['1'] = new SelectionQueue('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			propStoreHeader['2'] = new SelectionQueue('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			propStoreHeader['3'] = new SelectionQueue('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			propStoreHeader['4'] = new SelectionQueue('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			propStoreHeader['5'] = new SelectionQueue('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			propStoreHeader['6'] = new SelectionQueue('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			propStoreHeader['7'] = new SelectionQueue('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			propStoreHeader['8'] = new SelectionQueue('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			propStoreHeader['9'] = new SelectionQueue('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			propStoreHeader[':'] = new SelectionQueue(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			propStoreHeader[';'] = new SelectionQueue(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			propStoreHeader['<'] = new SelectionQueue('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			propStoreHeader['='] = new SelectionQueue('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			propStoreHeader['>'] = new SelectionQueue('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			propStoreHeader['?'] = new SelectionQueue('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			propStoreHeader['@'] = new SelectionQueue('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			propStoreHeader['A'] = new SelectionQueue('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			propStoreHeader['B'] = new SelectionQueue('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			propStoreHeader['C'] = new SelectionQueue('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			propStoreHeader['D'] = new SelectionQueue('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			propStoreHeader['E'] = new SelectionQueue('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			propStoreHeader['F'] = new SelectionQueue('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			propStoreHeader['G'] = new SelectionQueue('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			propStoreHeader['H'] = new SelectionQueue('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			propStoreHeader['I'] = new SelectionQueue('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			propStoreHeader['J'] = new SelectionQueue('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			propStoreHeader['K'] = new SelectionQueue('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			propStoreHeader['L'] = new SelectionQueue('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			propStoreHeader['M'] = new SelectionQueue('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			propStoreHeader['N'] = new SelectionQueue('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			propStoreHeader['O'] = new SelectionQueue('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			propStoreHeader['P'] = new SelectionQueue('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			propStoreHeader['Q'] = new SelectionQueue('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			propStoreHeader['R'] = new SelectionQueue('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			propStoreHeader['S'] = new SelectionQueue('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			propStoreHeader['T'] = new SelectionQueue('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			propStoreHeader['U'] = new SelectionQueue('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			propStoreHeader['V'] = new SelectionQueue('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			propStoreHeader['W'] = new SelectionQueue('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			propStoreHeader['X'] = new SelectionQueue('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			propStoreHeader['Y'] = new SelectionQueue('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			propStoreHeader['Z'] = new SelectionQueue('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			propStoreHeader['['] = new SelectionQueue('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			propStoreHeader['\\'] = new SelectionQueue('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			propStoreHeader[']'] = new SelectionQueue(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			propStoreHeader['^'] = new SelectionQueue('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			propStoreHeader['_'] = new SelectionQueue('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			propStoreHeader['`'] = new SelectionQueue('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			propStoreHeader['a'] = new SelectionQueue('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			propStoreHeader['b'] = new SelectionQueue('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			propStoreHeader['c'] = new SelectionQueue('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			propStoreHeader['d'] = new SelectionQueue('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			propStoreHeader['e'] = new SelectionQueue('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			propStoreHeader['f'] = new SelectionQueue('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			propStoreHeader['g'] = new SelectionQueue('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			propStoreHeader['h'] = new SelectionQueue('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			propStoreHeader['i'] = new SelectionQueue('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			propStoreHeader['j'] = new SelectionQueue('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			propStoreHeader['k'] = new SelectionQueue('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			propStoreHeader['l'] = new SelectionQueue('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			propStoreHeader['m'] = new SelectionQueue('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			propStoreHeader['n'] = new SelectionQueue('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			propStoreHeader['o'] = new SelectionQueue('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			propStoreHeader['p'] = new SelectionQueue('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			propStoreHeader['q'] = new SelectionQueue('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			propStoreHeader['r'] = new SelectionQueue('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			propStoreHeader['s'] = new SelectionQueue('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			propStoreHeader['t'] = new SelectionQueue('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			propStoreHeader['u'] = new SelectionQueue('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			propStoreHeader['v'] = new SelectionQueue('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			propStoreHeader['w'] = new SelectionQueue('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			propStoreHeader['x'] = new SelectionQueue('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			propStoreHeader['y'] = new SelectionQueue('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			propStoreHeader['z'] = new SelectionQueue('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			propStoreHeader['{'] = new SelectionQueue('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			propStoreHeader['|'] = new SelectionQueue('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			propStoreHeader['}'] = new SelectionQueue('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			propStoreHeader['~'] = new SelectionQueue('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			// DEL is the last plain character, so code values 0..95 follow ASCII order. The value
			// is the char code minus 32, e.g. 'A' (65) gives 33.
			propStoreHeader['\u007F'] = new SelectionQueue('\u007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// The special symbols are not listed in code order: ð maps to 102, ñ to 97, ò to 96, ó
			// to 100, ô to 98, ü to 99, ú to 101. Each char must keep its own value, not the next
			// number in line.
			propStoreHeader['ð'] = new SelectionQueue('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			propStoreHeader['ñ'] = new SelectionQueue('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			propStoreHeader['ò'] = new SelectionQueue('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			propStoreHeader['ó'] = new SelectionQueue('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			propStoreHeader['ô'] = new SelectionQueue('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			propStoreHeader['ü'] = new SelectionQueue('ü', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			propStoreHeader['ú'] = new SelectionQueue('ú', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			propStoreHeader['ý'] = new SelectionQueue('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// Value -1 keeps this entry out of the 0..104 code range; its pattern has seven widths
			// summing to 13, where every other entry has six widths summing to 11.
			propStoreHeader['ÿ'] = new SelectionQueue('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

#pragma warning disable CS1591
		/// <summary>
		/// Data is returned as given, with no subset switches or extra symbols added. It must hold
		/// only characters from allowedSymbols.
		/// </summary>
		protected override string GetDataToEncode(string originalData) {
			return originalData;
		}
#pragma warning restore CS1591

	}

}
