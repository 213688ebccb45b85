using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Identcode barcode.
	/// </summary>
	public class PdfIdentcodeBarcode : PdfCode25InterleavedBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfIdentcodeBarcode class.
		/// </summary>
		public PdfIdentcodeBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfIdentcodeBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfIdentcodeBarcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfIdentcodeBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			// The base setup runs first so the settings below override whatever the parent
			// assigns.
			base.Initialize();

			// Identcode data is 11 digits; the check digit brings the text to the 12 characters
			// that the layout in GetBarcodeText slices.
			requiredLength = new int[] { 11 };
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
			// Weights 4 and 9 alternate from the leftmost digit. For 12345678901 the sum is 284,
			// 284 % 10 = 4, and the check digit is 6.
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

			// This needs at least 12 characters. For 123456789016 it prints "12.345 678.901 6".
			text = text.Substring(0, 2) + "." + text.Substring(2, 3) + " " + text.Substring(5, 3) + "." + text.Substring(8, 3) + " " + text.Substring(11, 1);

			return text;
		}
	}
}
