namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Scc14 barcode.
	/// </summary>
	public class PdfScc14Barcode : PdfCode128CBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfScc14Barcode class.
		/// </summary>
		public PdfScc14Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfScc14Barcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfScc14Barcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfScc14Barcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			allowedSymbols = "0123456789";
			// The data is 13 digits; the check digit completes the 14-digit number.
			requiredLength = new int[] { 13 };
			showCheckSum = true;
			enableCheckSum = true;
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
				// Weights 3,1,3,... start at the rightmost digit. For 1234567890123 the sum is
				// 109, so the check is 1.
				bool weightIsThree = true;

				for (int i = data.Length - 1; i >= 0; i--)
				{
					int weight = weightIsThree ? 3 : 1;
					int numValue = data[i] - 48;
					sum = sum + numValue * weight;
					weightIsThree = !weightIsThree;
				}

				// A sum that is a multiple of 10 gives '0' rather than 10.
				if (sum % 10 == 0)
				{
					result[0] = '0';
				}
				else
				{
					result[0] = (char)(48 + (10 - sum % 10));
				}

				return result;
			}

			return null;
		}

		/// <summary>
		/// Gets barcode displayed text.
		/// </summary>
		/// <returns>Barcode displayed text, including checksum.</returns>
		protected override string GetBarcodeText()
		{
			string checkSumSymbols = "";

			if (showCheckSum)
			{
				char[] temp = GetCheckSumSymbols();

				if (temp != null)
				{
					checkSumSymbols = new string(temp[0], 1);
				}
			}

			// For 1234567890123 this prints "(01)12345678901231".
			return "(01)" + data + checkSumSymbols;
		}

		/// <summary>
		/// Gets barcode representation symbols.
		/// </summary>
		/// <returns>String, containing barcode representation symbols, including start, data, checksum, and stop symbols.</returns>
		protected override string GetBarcodeSymbols()
		{
			string start = (startSymbol == 0 || !showStartStopCharacters) ? "" : new string(startSymbol, 1);
			string stop = (stopSymbol == 0 || !showStartStopCharacters) ? "" : new string(stopSymbol, 1);
			// 0xF0 is placed right after the start symbol and ahead of the "01" digits. It is not
			// part of the printed text.
			string gs1128 = new string((char) 0xF0, 1);
			// GetCheckSumSymbols returns null when enableCheckSum is false; Initialize sets it to
			// true.
			string checkSumSymbols = new string(GetCheckSumSymbols()[0], 1);

			// FNC1, then the digits packed in pairs, then the modulo 103 check symbol of Code 128.
			string symbols = gs1128 + GetDataToEncode("01" + data + checkSumSymbols);
			int sum = symbolTable[startSymbol].SymbolValue;
			for (int i = 0; i < symbols.Length; i++)
			{
				sum += symbolTable[symbols[i]].SymbolValue * (i + 1);
			}

			return start + symbols + GetSymbolByValue(sum % 103) + stop;
		}
	}
}
