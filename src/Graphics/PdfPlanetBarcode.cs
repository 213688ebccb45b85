using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PLANET barcode.
	/// </summary>
	public class PdfPlanetBarcode : PdfPostalBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfPlanetBarcode class.
		/// </summary>
		public PdfPlanetBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfPlanetBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfPlanetBarcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfPlanetBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Code 42 is '*', the full-height frame bar drawn at both ends.
			startSymbol = stopSymbol = (char) 42;
			enableCheckSum = true;
			allowedSymbols = "0123456789";
			// Valid lengths are 12 or 14 data digits, with the check digit added on top.
			requiredLength = new int[] { 12, 14 };

			// Each digit is five bars, with 2 meaning tall and 1 meaning short. These patterns
			// invert the POSTNET ones.
			symbolTable['0'] = new ToolboxOptions('0', 0, new byte[] { 1, 1, 2, 2, 2 });
			symbolTable['1'] = new ToolboxOptions('1', 1, new byte[] { 2, 2, 2, 1, 1 });
			symbolTable['2'] = new ToolboxOptions('2', 2, new byte[] { 2, 2, 1, 2, 1 });
			symbolTable['3'] = new ToolboxOptions('3', 3, new byte[] { 2, 2, 1, 1, 2 });
			symbolTable['4'] = new ToolboxOptions('4', 4, new byte[] { 2, 1, 2, 2, 1 });
			symbolTable['5'] = new ToolboxOptions('5', 5, new byte[] { 2, 1, 2, 1, 2 });
			symbolTable['6'] = new ToolboxOptions('6', 6, new byte[] { 2, 1, 1, 2, 2 });
			symbolTable['7'] = new ToolboxOptions('7', 7, new byte[] { 1, 2, 2, 2, 1 });
			symbolTable['8'] = new ToolboxOptions('8', 8, new byte[] { 1, 2, 2, 1, 2 });
			symbolTable['9'] = new ToolboxOptions('9', 9, new byte[] { 1, 2, 1, 2, 2 });

			symbolTable['*'] = new ToolboxOptions('*', 0, new byte[] { 2 });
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
				int sum = 0;

				// The weights are all 1, so the direction of the loop does not matter.
				for (int i = data.Length - 1; i >= 0; i--)
				{
					int numberValue = data[i] - '0';

					sum = sum + numberValue;
				}

				// The check digit makes the total digit sum a multiple of 10. For 12345 the sum is
				// 15 and the check is 5. A sum of 0 mod 10 gives '0', not 10.
				if (sum % 10 == 0)
				{
					result[0] = '0';
				}
				else
				{
					result[0] = (char) ('0' + (10 - (sum % 10)));
				}

				return result;
			}

			return null;
		}
	}
}
