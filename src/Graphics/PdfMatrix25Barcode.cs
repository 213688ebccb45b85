/*
 * Configures a digits-only Code 25 variant: Initialize fills the shared symbolTable with one width
 * pattern per digit and one for character 255, which serves as both start and stop symbol.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfMatrix25Barcode : PdfCode25Barcode
	{
		public PdfMatrix25Barcode()
		{
		}

		public PdfMatrix25Barcode(string data) : base(data)
		{
		}

		protected override void Initialize()
		{
			// Start and stop are the same character, so the single entry added at the end of
			// Initialize serves both.
			startSymbol = stopSymbol = (char) 255;
			allowedSymbols = "0123456789";

			wideToNarrowRatio = 2.0;

			symbolTable['0'] = new SelectionQueue('0', 0, new byte[] { 1, 1, 2, 2, 1 });
			symbolTable['1'] = new SelectionQueue('1', 1, new byte[] { 2, 1, 1, 1, 2 });
			symbolTable['2'] = new SelectionQueue('2', 2, new byte[] { 1, 2, 1, 1, 2 });
			symbolTable['3'] = new SelectionQueue('3', 3, new byte[] { 2, 2, 1, 1, 1 });
			symbolTable['4'] = new SelectionQueue('4', 4, new byte[] { 1, 1, 2, 1, 2 });
			symbolTable['5'] = new SelectionQueue('5', 5, new byte[] { 2, 1, 2, 1, 1 });
			symbolTable['6'] = new SelectionQueue('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			symbolTable['7'] = new SelectionQueue('7', 7, new byte[] { 1, 1, 1, 2, 2 });
			symbolTable['8'] = new SelectionQueue('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			symbolTable['9'] = new SelectionQueue('9', 9, new byte[] { 1, 2, 1, 2, 1 });

			symbolTable[(char) 255] = new SelectionQueue(((char) 255), 0, new byte[] { 2, 1, 1, 1, 1 });
		}
	}
}
