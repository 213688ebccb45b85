/*
 * Defines a Codabar barcode by filling the Pdf1DBarcode symbol table with a seven-entry width
 * pattern for each digit, each punctuation mark, and the A and B framing characters. The inherited
 * Render and GetBarcodeWidth measure and draw from these patterns. Entries alternate bar and space
 * starting with a bar, since only even indexes are filled. Every symbol value is 0 and no checksum
 * method is overridden, so EnableCheckSum adds no characters.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Codabar barcode: 1D barcode with 0123456789-$:/.+ symbol set.
	/// </summary>
	public class PdfCodabarBarcode : Pdf1DBarcode
	{
		///<summary>
		/// Initializes a new instance of the PdfCodabarBarcode class.
		///</summary>
		public PdfCodabarBarcode()
		{
		}

		///<summary>
		/// Initializes a new instance of the PdfCodabarBarcode class.
		///</summary> 
		/// <param name="data">
		/// The barcode data.
		/// </param>
		public PdfCodabarBarcode(string data)
		{
			// This constructor implicitly chains to the parameterless base constructor, which has
			// already run Initialize, so allowedSymbols is set by the time the setter validates.
			Data = data;
		}

		/// <summary>
		/// Initializes Codabar symbols library.
		/// </summary>
		protected override void Initialize()
		{
			// With the default showStartStopCharacters, 'A' and 'B' frame the encoded data. For
			// data "0" with left and right quiet zones of 2 and a gap of 1, the width is 2 + 10
			// ('A') + 1 + 9 ('0') + 1 + 10 ('B') + 2 = 35 X dimensions.
			startSymbol = 'A';
			stopSymbol = 'B';
			// 'A' and 'B' are not in this list, so data may not contain them; null, empty or data
			// of any length made of these symbols passes validation.
			allowedSymbols = "0123456789-$:/.+";
#pragma warning disable 0618
			//0
			symbolTable['0'] = new Mivoza.Pdf.NetStandard.SelectionQueue('0', 0, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
			//1
			symbolTable['1'] = new Mivoza.Pdf.NetStandard.SelectionQueue('1', 0, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
			//2
			symbolTable['2'] = new Mivoza.Pdf.NetStandard.SelectionQueue('2', 0, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
			//3
			symbolTable['3'] = new Mivoza.Pdf.NetStandard.SelectionQueue('3', 0, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
			//4
			symbolTable['4'] = new Mivoza.Pdf.NetStandard.SelectionQueue('4', 0, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
			//5
			symbolTable['5'] = new Mivoza.Pdf.NetStandard.SelectionQueue('5', 0, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
			//6
			symbolTable['6'] = new Mivoza.Pdf.NetStandard.SelectionQueue('6', 0, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
			//7
			symbolTable['7'] = new Mivoza.Pdf.NetStandard.SelectionQueue('7', 0, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
			//8
			symbolTable['8'] = new Mivoza.Pdf.NetStandard.SelectionQueue('8', 0, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
			//9
			symbolTable['9'] = new Mivoza.Pdf.NetStandard.SelectionQueue('9', 0, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
			//-
			symbolTable['-'] = new Mivoza.Pdf.NetStandard.SelectionQueue('-', 0, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
			//$
			symbolTable['$'] = new Mivoza.Pdf.NetStandard.SelectionQueue('$', 0, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
			//:
			symbolTable[':'] = new Mivoza.Pdf.NetStandard.SelectionQueue(':', 0, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
			// /
			symbolTable['/'] = new Mivoza.Pdf.NetStandard.SelectionQueue('/', 0, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
			//.
			symbolTable['.'] = new Mivoza.Pdf.NetStandard.SelectionQueue('.', 0, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
			//+
			symbolTable['+'] = new Mivoza.Pdf.NetStandard.SelectionQueue('+', 0, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
			//A
			symbolTable['A'] = new Mivoza.Pdf.NetStandard.SelectionQueue('A', 0, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
			//B
			symbolTable['B'] = new Mivoza.Pdf.NetStandard.SelectionQueue('B', 0, new byte[] { 1, 2, 1, 2, 1, 1, 2 });

#pragma warning restore 0618
		}
	}
}
