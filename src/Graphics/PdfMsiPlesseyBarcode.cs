/*
 * Builds a digits-only barcode with a modulo 11 check digit. Initialize sets character 254 as the
 * start symbol and 255 as the stop symbol, and gives each digit an eight-element pattern in
 * symbolTable. GetCheckSumSymbols computes the check from the data string and returns one or two
 * digits, or null when enableCheckSum is false.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfMsiPlesseyBarcode : Pdf1DBarcode
	{
		public PdfMsiPlesseyBarcode()
		{
		}

		public PdfMsiPlesseyBarcode(string data) : base(data)
		{
		}

		protected override void Initialize()
		{
			startSymbol = (char) 254;
			stopSymbol = (char) 255;
			enableCheckSum = true;
			allowedSymbols = "0123456789";
			intercharacterGapSize = 0.0;

			symbolTable['0'] = new SelectionQueue('0', 0, new byte[] { 1, 2, 1, 2, 1, 2, 1, 2});
			symbolTable['1'] = new SelectionQueue('1', 1, new byte[] { 1, 2, 1, 2, 1, 2, 2, 1});
			symbolTable['2'] = new SelectionQueue('2', 2, new byte[] { 1, 2, 1, 2, 2, 1, 1, 2});
			symbolTable['3'] = new SelectionQueue('3', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1});
			symbolTable['4'] = new SelectionQueue('4', 4, new byte[] { 1, 2, 2, 1, 1, 2, 1, 2});
			symbolTable['5'] = new SelectionQueue('5', 5, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1});
			symbolTable['6'] = new SelectionQueue('6', 6, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2});
			symbolTable['7'] = new SelectionQueue('7', 7, new byte[] { 1, 2, 2, 1, 2, 1, 2, 1});
			symbolTable['8'] = new SelectionQueue('8', 8, new byte[] { 2, 1, 1, 2, 1, 2, 1, 2});
			symbolTable['9'] = new SelectionQueue('9', 9, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1});

			// Start and stop patterns are shorter than the eight-element digit patterns and use
			// characters outside allowedSymbols.
			symbolTable[(char) 254] = new SelectionQueue(((char) 254), 0, new byte[] { 2, 1 });
			symbolTable[(char) 255] = new SelectionQueue(((char) 255), 0, new byte[] { 1, 2, 1 });
		}

		protected internal override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				char[] result = new char[1];
				int sum = 0;
				int weightMax = 2;

				// Weights run from the rightmost digit as 2, 3, 4, 5, 6, 7 and then restart at 2.
				// For "1234": 4*2 + 3*3 + 2*4 + 1*5 = 30, and 30 % 11 = 8, so the check digit is
				// 11 - 8 = 3.
				for (int i = data.Length - 1; i >= 0; i--)
				{
					int numberValue = data[i] - '0';

					sum = sum + numberValue * weightMax;

					weightMax += 1;

					if (weightMax > 7)
					{
						weightMax = 2;
					}
				}

				// A remainder of 0 yields '0' rather than 11; a remainder of 1 yields the two digits "10".
				if (sum % 11 == 0)
				{
					result[0] = '0';
				}
				else if (sum % 11 == 1)
				{
					return new char[] { '1', '0' };
				}
				else
				{
					result[0] = (char) ('0' + (11 - (sum % 11)));
				}

				return result;
			}

			return null;
		}
	}
}
