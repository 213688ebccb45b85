/*
 * Encodes digits and capital letters with '(' and ')' as start and stop symbols and a single check
 * character. Each data symbol's SymbolValue packs a row number in its high byte and a column in
 * its low byte. GetCheckSumSymbols sums both parts over the data, takes each modulo 6 and looks
 * the result up in checkSumTable, which Initialize fills. PdfKixBarcode and
 * PdfSingaporePostBarcode derive from this class; the former clears the start and stop symbols and
 * returns no checksum.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents RM4SCC barcode.
	/// </summary>
	public class PdfRm4sccBarcode : PdfPostalBarcode
	{
		/// <summary>
		/// A 6 by 6 grid where the entry at [row][column] is the symbol whose SymbolValue has that
		/// row as its high byte and that column as its low byte. For example, 'C' (769 = 3*256 + 1)
		/// sits at [3][1].
		/// </summary>
		private char[][] checkSumTable;
		/// <summary>
		/// Initializes a new instance of the PdfRm4sccBarcode class.
		/// </summary>
		public PdfRm4sccBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfRm4sccBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfRm4sccBarcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfRm4sccBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			// Base setup runs first, so the assignments below replace whatever it sets for the
			// same fields.
			base.Initialize();

			startSymbol = '(';
			stopSymbol = ')';
			enableCheckSum = true;
			allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

			checkSumTable = new char[6][];
			checkSumTable[0] = new char[] { 'Z', 'U', 'V', 'W', 'X', 'Y' };
			checkSumTable[1] = new char[] { '5', '0', '1', '2', '3', '4' };
			checkSumTable[2] = new char[] { 'B', '6', '7', '8', '9', 'A' };
			checkSumTable[3] = new char[] { 'H', 'C', 'D', 'E', 'F', 'G' };
			checkSumTable[4] = new char[] { 'N', 'I', 'J', 'K', 'L', 'M' };
			checkSumTable[5] = new char[]{ 'T', 'O', 'P', 'Q', 'R', 'S' };

			symbolTable['0'] = new ToolboxOptions('0', 257, new byte[] { 0, 0, 2, 2 });
			symbolTable['1'] = new ToolboxOptions('1', 258, new byte[] { 0, 6, 3, 2 });
			symbolTable['2'] = new ToolboxOptions('2', 259, new byte[] { 0, 6, 2, 3 });
			symbolTable['3'] = new ToolboxOptions('3', 260, new byte[] { 6, 0, 3, 2 });
			symbolTable['4'] = new ToolboxOptions('4', 261, new byte[] { 6, 0, 2, 3 });
			symbolTable['5'] = new ToolboxOptions('5', 256, new byte[] { 6, 6, 3, 3 });
			symbolTable['6'] = new ToolboxOptions('6', 513, new byte[] { 0, 3, 6, 2 });
			symbolTable['7'] = new ToolboxOptions('7', 514, new byte[] { 0, 2, 0, 2 });
			symbolTable['8'] = new ToolboxOptions('8', 515, new byte[] { 0, 2, 6, 3 });
			symbolTable['9'] = new ToolboxOptions('9', 516, new byte[] { 6, 3, 0, 2 });
			symbolTable['A'] = new ToolboxOptions('A', 517, new byte[] { 6, 3, 6, 3 });
			symbolTable['B'] = new ToolboxOptions('B', 512, new byte[] { 6, 2, 0, 3 });
			symbolTable['C'] = new ToolboxOptions('C', 769, new byte[] { 0, 3, 2, 6 });
			symbolTable['D'] = new ToolboxOptions('D', 770, new byte[] { 0, 2, 3, 6 });
			symbolTable['E'] = new ToolboxOptions('E', 771, new byte[] { 0, 2, 2, 0 });
			symbolTable['F'] = new ToolboxOptions('F', 772, new byte[] { 6, 3, 3, 6 });
			symbolTable['G'] = new ToolboxOptions('G', 773, new byte[] { 6, 3, 2, 0 });
			symbolTable['H'] = new ToolboxOptions('H', 768, new byte[] { 6, 2, 3, 0 });
			symbolTable['I'] = new ToolboxOptions('I', 1025, new byte[] { 3, 0, 6, 2 });
			symbolTable['J'] = new ToolboxOptions('J', 1026, new byte[] { 3, 6, 0, 2 });
			symbolTable['K'] = new ToolboxOptions('K', 1027, new byte[] { 3, 6, 6, 3 });
			symbolTable['L'] = new ToolboxOptions('L', 1028, new byte[] { 2, 0, 0, 2 });
			symbolTable['M'] = new ToolboxOptions('M', 1029, new byte[] { 2, 0, 6, 3 });
			symbolTable['N'] = new ToolboxOptions('N', 1024, new byte[] { 2, 6, 0, 3 });
			symbolTable['O'] = new ToolboxOptions('O', 1281, new byte[] { 3, 0, 2, 6 });
			symbolTable['P'] = new ToolboxOptions('P', 1282, new byte[] { 3, 6, 3, 6 });
			symbolTable['Q'] = new ToolboxOptions('Q', 1283, new byte[] { 3, 6, 2, 0 });
			symbolTable['R'] = new ToolboxOptions('R', 1284, new byte[] { 2, 0, 3, 6 });
			symbolTable['S'] = new ToolboxOptions('S', 1285, new byte[] { 2, 0, 2, 0 });
			symbolTable['T'] = new ToolboxOptions('T', 1280, new byte[] { 2, 6, 3, 0 });
			symbolTable['U'] = new ToolboxOptions('U', 1, new byte[] { 3, 3, 6, 6 });
			symbolTable['V'] = new ToolboxOptions('V', 2, new byte[] { 3, 2, 0, 6 });
			symbolTable['W'] = new ToolboxOptions('W', 3, new byte[] { 3, 2, 6, 0 });
			symbolTable['X'] = new ToolboxOptions('X', 4, new byte[] { 2, 3, 0, 6 });
			symbolTable['Y'] = new ToolboxOptions('Y', 5, new byte[] { 2, 3, 6, 0 });
			symbolTable['Z'] = new ToolboxOptions('Z', 0, new byte[] { 2, 2, 0, 0 });
			// Start and stop get value 0, but the checksum loop reads only data, so they never
			// enter the sum.
			symbolTable['('] = new ToolboxOptions('(', 0, new byte[] { 3 });
			symbolTable[')'] = new ToolboxOptions(')', 0, new byte[] { 2 });
		}

		/// <summary>
		/// Get the symbols, which represent checksum for the barcode.
		/// </summary>
		/// <returns>An array of characters containing barcode checksum representation.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				char[] result = new char[1];
				int weightClass = 0;
				int weightPosition = 0;

				for (int i = 0; i < data.Length; i++)
				{
					// The cast holds for every entry set in Initialize, because all of them are
					// ToolboxOptions.
					ToolboxOptions current = (ToolboxOptions) symbolTable[data[i]];

					weightClass = weightClass + (current.SymbolValue >> 8);
					weightPosition = weightPosition + (current.SymbolValue & 0xFF);
				}

				// For "A1": 'A' is 517 (row 2, column 5) and '1' is 258 (row 1, column 2). That
				// gives sums 3 and 7, which reduce to 3 and 1, so the check character is
				// checkSumTable[3][1] = 'C'.
				weightClass = weightClass % 6;
				weightPosition = weightPosition % 6;

				result[0] = checkSumTable[weightClass][weightPosition];

				return result;
			}

			// Returns null, not an empty array, when checksums are disabled.
			return null;
		}
	}
}
