/*
 * Defines the Code 93 symbology: its allowed characters, the bar widths and value of each symbol,
 * and the two check symbols. Initialize fills symbolTable with each symbol's value and widths, and
 * GetCheckSumSymbols reads those values. GetCheckSumSymbols first gets the text to encode from
 * GetDataToEncode. It computes check symbol C over that text, then computes K over the text with C
 * added, so C must be computed first.
 */
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Implements barcode with Code 93 symbology.
	/// </summary>
	public class PdfCode93Barcode
		:
		Pdf1DBarcode
	{
		#region Constructors
		public PdfCode93Barcode()
			: base()
		{
		}

		/// <summary>
		/// This chains to the parameterless constructor, then sets Data.
		/// </summary>
		public PdfCode93Barcode(string data)
			: this()
		{
			this.Data = data;
		}
		#endregion

		/// <summary>
		/// Initializes Code 93 barcode symbology.
		/// </summary>
		protected override void Initialize()
		{
			//Encoding.
			this.startSymbol = '*';
			// The stop symbol is kept apart from the start symbol '*' because its pattern below
			// has one more width.
			this.stopSymbol = 'ÿ';

			// These 43 characters are the only ones accepted as data. The characters 'û' to 'þ'
			// are in the table but not in this list.
			this.allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

			// Enabled by default, so GetCheckSumSymbols returns two symbols instead of null.
			this.enableCheckSum = true;

			// Set to zero, so the symbols follow one another with no extra gap between them.
			this.intercharacterGapSize = 0;

			// Each entry holds a character, its value for the checksum, and six widths that add up
			// to nine. For '0' that is 1+3+1+1+1+2.
			this.symbolTable['0'] = new SelectionQueue('0', 0, new byte[] { 1, 3, 1, 1, 1, 2 });
			this.symbolTable['1'] = new SelectionQueue('1', 1, new byte[] { 1, 1, 1, 2, 1, 3 });
			this.symbolTable['2'] = new SelectionQueue('2', 2, new byte[] { 1, 1, 1, 3, 1, 2 });
			this.symbolTable['3'] = new SelectionQueue('3', 3, new byte[] { 1, 1, 1, 4, 1, 1 });
			this.symbolTable['4'] = new SelectionQueue('4', 4, new byte[] { 1, 2, 1, 1, 1, 3 });
			this.symbolTable['5'] = new SelectionQueue('5', 5, new byte[] { 1, 2, 1, 2, 1, 2 });
			this.symbolTable['6'] = new SelectionQueue('6', 6, new byte[] { 1, 2, 1, 3, 1, 1 });
			this.symbolTable['7'] = new SelectionQueue('7', 7, new byte[] { 1, 1, 1, 1, 1, 4 });
			this.symbolTable['8'] = new SelectionQueue('8', 8, new byte[] { 1, 3, 1, 2, 1, 1 });
			this.symbolTable['9'] = new SelectionQueue('9', 9, new byte[] { 1, 4, 1, 1, 1, 1 });
			this.symbolTable['A'] = new SelectionQueue('A', 10, new byte[] { 2, 1, 1, 1, 1, 3 });
			this.symbolTable['B'] = new SelectionQueue('B', 11, new byte[] { 2, 1, 1, 2, 1, 2 });
			this.symbolTable['C'] = new SelectionQueue('C', 12, new byte[] { 2, 1, 1, 3, 1, 1 });
			this.symbolTable['D'] = new SelectionQueue('D', 13, new byte[] { 2, 2, 1, 1, 1, 2 });
			this.symbolTable['E'] = new SelectionQueue('E', 14, new byte[] { 2, 2, 1, 2, 1, 1 });
			this.symbolTable['F'] = new SelectionQueue('F', 15, new byte[] { 2, 3, 1, 1, 1, 1 });
			this.symbolTable['G'] = new SelectionQueue('G', 16, new byte[] { 1, 1, 2, 1, 1, 3 });
			this.symbolTable['H'] = new SelectionQueue('H', 17, new byte[] { 1, 1, 2, 2, 1, 2 });
			this.symbolTable['I'] = new SelectionQueue('I', 18, new byte[] { 1, 1, 2, 3, 1, 1 });
			this.symbolTable['J'] = new SelectionQueue('J', 19, new byte[] { 1, 2, 2, 1, 1, 2 });
			this.symbolTable['K'] = new SelectionQueue('K', 20, new byte[] { 1, 3, 2, 1, 1, 1 });
			this.symbolTable['L'] = new SelectionQueue('L', 21, new byte[] { 1, 1, 1, 1, 2, 3 });
			this.symbolTable['M'] = new SelectionQueue('M', 22, new byte[] { 1, 1, 1, 2, 2, 2 });
			this.symbolTable['N'] = new SelectionQueue('N', 23, new byte[] { 1, 1, 1, 3, 2, 1 });
			this.symbolTable['O'] = new SelectionQueue('O', 24, new byte[] { 1, 2, 1, 1, 2, 2 });
			this.symbolTable['P'] = new SelectionQueue('P', 25, new byte[] { 1, 3, 1, 1, 2, 1 });
			this.symbolTable['Q'] = new SelectionQueue('Q', 26, new byte[] { 2, 1, 2, 1, 1, 2 });
			this.symbolTable['R'] = new SelectionQueue('R', 27, new byte[] { 2, 1, 2, 2, 1, 1 });
			this.symbolTable['S'] = new SelectionQueue('S', 28, new byte[] { 2, 1, 1, 1, 2, 2 });
			this.symbolTable['T'] = new SelectionQueue('T', 29, new byte[] { 2, 1, 1, 2, 2, 1 });
			this.symbolTable['U'] = new SelectionQueue('U', 30, new byte[] { 2, 2, 1, 1, 2, 1 });
			this.symbolTable['V'] = new SelectionQueue('V', 31, new byte[] { 2, 2, 2, 1, 1, 1 });
			this.symbolTable['W'] = new SelectionQueue('W', 32, new byte[] { 1, 1, 2, 1, 2, 2 });
			this.symbolTable['X'] = new SelectionQueue('X', 33, new byte[] { 1, 1, 2, 2, 2, 1 });
			this.symbolTable['Y'] = new SelectionQueue('Y', 34, new byte[] { 1, 2, 2, 1, 2, 1 });
			this.symbolTable['Z'] = new SelectionQueue('Z', 35, new byte[] { 1, 2, 3, 1, 1, 1 });
			this.symbolTable['-'] = new SelectionQueue('-', 36, new byte[] { 1, 2, 1, 1, 3, 1 });
			this.symbolTable['.'] = new SelectionQueue('.', 37, new byte[] { 3, 1, 1, 1, 1, 2 });
			this.symbolTable[' '] = new SelectionQueue(' ', 38, new byte[] { 3, 1, 1, 2, 1, 1 });
			this.symbolTable['$'] = new SelectionQueue('$', 39, new byte[] { 3, 2, 1, 1, 1, 1 });
			this.symbolTable['/'] = new SelectionQueue('/', 40, new byte[] { 1, 1, 2, 1, 3, 1 });
			this.symbolTable['+'] = new SelectionQueue('+', 41, new byte[] { 1, 1, 3, 1, 2, 1 });
			this.symbolTable['%'] = new SelectionQueue('%', 42, new byte[] { 2, 1, 1, 1, 3, 1 });
			// The start symbol and stop symbol both have value 0. The stop pattern adds a seventh
			// width, so it totals ten.
			this.symbolTable['*'] = new SelectionQueue('*', 0, new byte[] { 1, 1, 1, 1, 4, 1 });
			this.symbolTable['ÿ'] = new SelectionQueue('ÿ', 0, new byte[] { 1, 1, 1, 1, 4, 1, 1 });

			// These four symbols take values 43–46. Together with 0–42, they give a symbol for
			// every remainder that mod 47 can produce.
			this.symbolTable['û'] = new SelectionQueue('û', 43, new byte[] { 1, 2, 1, 2, 2, 1 });
			this.symbolTable['ü'] = new SelectionQueue('ü', 44, new byte[] { 3, 1, 2, 1, 1, 1 });
			this.symbolTable['ý'] = new SelectionQueue('ý', 45, new byte[] { 3, 1, 1, 1, 2, 1 });
			this.symbolTable['þ'] = new SelectionQueue('þ', 46, new byte[] { 1, 2, 2, 2, 1, 1 });
		}

		/// <summary>
		/// Returns check symbols C and K as a two-element array, or null when checksums are off. A
		/// slot stays '\0' if GetSymbolByValue returns '\0' for that sum.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (this.enableCheckSum == true)
			{
				char[] symbols = new char[2];

				//Calculate first check symbol C.
				int sum = 0;

				string dataInput = this.GetDataToEncode(this.data);
				int length = dataInput.Length;
				for (int i = 0; i < length; i++)
				{
					// Weights count up from 1 at the rightmost character and wrap after 20. With
					// 25 characters, index 5 has weight 20 % 20 = 0, which becomes 20. Worked
					// example for "AB": the sum is 10·2 + 11·1 = 31, and in this table value 31 is
					// 'V'.
					int weight = (length - i) % 20;

					if (weight == 0)
					{
						weight = 20;
					}

					SelectionQueue container = this.symbolTable[dataInput[i]];

					if (container != null)
					{
						sum = sum + container.SymbolValue * weight;
					}
				}

				// Taking the sum mod 47 keeps it within the 0–46 range of symbol values.
				sum = sum % 47;
				char checkSymbolC = this.GetSymbolByValue(sum);

				if (checkSymbolC != '\0')
				{
					symbols[0] = checkSymbolC;
					// C is added to the text before K is computed, so K also covers C.
					dataInput += checkSymbolC;
				}

				//Calculate second check symbol K.
				sum = 0;
				length = dataInput.Length;

				for (int i = 0; i < length; i++)
				{
					// Same scheme, but the weights wrap after 15. For "ABV" the sum is 10·3 + 11·2
					// + 31·1 = 83, and 83 mod 47 = 36, which is '-'.
					int weight = (length - i) % 15;

					if (weight == 0)
					{
						weight = 15;
					}

					SelectionQueue container = this.symbolTable[dataInput[i]];

					if (container != null)
					{
						sum = sum + container.SymbolValue * weight;
					}
				}

				sum = sum % 47;
				char checkSymbolK = this.GetSymbolByValue(sum);

				if (checkSymbolK != '\0')
				{
					symbols[1] = checkSymbolK;
				}

				// Element 0 holds C and element 1 holds K, in the order the two were computed.
				return symbols;
			}
			else
				return null;
		}

	}
}
