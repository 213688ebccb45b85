using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PZN barcode.
	/// </summary>
	public class PdfPznBarcode : PdfCode39Barcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfPznBarcode class.
		/// </summary>
		public PdfPznBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfPznBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfPznBarcode(string data)
		{
			Data = data;
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfPznBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			allowedSymbols = "0123456789";
			// PZN data is 6 digits plus one check digit.
			requiredLength = new int[] { 6 };
			showCheckSum = true;
		}

		/// <summary>
		/// Get the symbols, which represent checksum for the barcode.
		/// </summary>
		/// <returns>An array of characters containing barcode checksum representation.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			int sum = 0;
			// Weights rise from 2 at the leftmost digit, using each symbol's table value. If those
			// values equal the digits, 123456 gives 112, 112 % 11 = 2, and the check is 2.
			int weight = 2;
			string barcodeData = GetDataToEncode(data);

			for (int i = 0; i < barcodeData.Length; i++)
			{
				SelectionQueue queue = symbolTable[barcodeData[i]];
				sum = sum + queue.SymbolValue * weight;

				weight += 1;
			}

			sum = sum % 11;

			// A remainder of 10 has no single-digit check, so no check symbol is produced.
			if (sum != 10)
			{
				char checkSum = GetSymbolByValue(sum);

				if (checkSum != 0)
				{
					return new char[] { checkSum };
				}
			}

			return null;
		}

		/// <summary>
		/// Get the symbols, which represent barcode data.
		/// </summary>
		/// <returns>A string containing barcode encoded representation.</returns>
		protected override string GetBarcodeSymbols()
		{
			// The dash goes in at index 1, right after the first symbol of the encoded string.
			return base.GetBarcodeSymbols().Insert(1, "-");
		}

		/// <summary>
		/// Gets the barcode displayed symbols.
		/// </summary>
		/// <returns>A string containing barcode displayed symbols.</returns>
		protected override string GetBarcodeText()
		{
			char checkSum = (char) 0;

			if (showCheckSum)
			{
				char[] temp = GetCheckSumSymbols();

				if (temp != null)
				{
					checkSum = temp[0];
				}
			}

			// The printed text always carries the "PZN-" label, whatever the bars contain.
			string text = "PZN-" + data;

			if (checkSum != 0)
			{
				text = text + checkSum;
			}

			return text;
		}
	}
}
