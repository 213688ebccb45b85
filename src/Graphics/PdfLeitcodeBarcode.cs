using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Leitcode barcode.
	/// </summary>
	public class PdfLeitcodeBarcode : PdfCode25InterleavedBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfLeitcodeBarcode class.
		/// </summary>
		public PdfLeitcodeBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfLeitcodeBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfLeitcodeBarcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfLeitcodeBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Leitcode data is 13 digits; the check digit brings the text to the 14 characters
			// sliced in GetBarcodeText.
			requiredLength = new int[] { 13 };
			showCheckSum = true;
		}

		/// <summary>
		/// Get the symbols, which represent checksum for the barcode.
		/// </summary>
		/// <returns>An array of characters containing barcode checksum representation.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			char[] result = new char[1];
			int sum = 0;
			// Weights 4 and 9 alternate from the leftmost digit, the same rule as Identcode.
			int[] weights = new int[] { 4, 9 };

			for (int i = 0; i < data.Length; i++)
			{
				sum = sum + (data[i] - '0') * weights[i % 2];
			}

			sum = sum % 10;
			// The outer % 10 maps a remainder of 0 to check digit 0 instead of 10.
			sum = (10 - sum) % 10;
			result[0] = (char) (sum + '0');

			return result;
		}

		/// <summary>
		/// Gets the barcode displayed symbols.
		/// </summary>
		/// <returns>A string containing barcode displayed symbols.</returns>
		protected override string GetBarcodeText()
		{
			string text = base.GetBarcodeText();

			// This needs at least 14 characters and prints them grouped 5.3 3.2 1.
			text = text.Substring(0, 5) + "." + text.Substring(5, 3) + " " + text.Substring(8, 3) + "." + text.Substring(11, 2) + " " + text.Substring(13, 1);
			
			return text;
		}
	}
}
