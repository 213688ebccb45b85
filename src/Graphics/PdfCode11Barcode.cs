using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Code 11 barcode: 1D barcode with 0123456789- symbol set.
	/// </summary>
	public class PdfCode11Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfCode11Barcode class.
		/// </summary>
		public PdfCode11Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfCode11Barcode class with the specified data.
		/// </summary>
		/// <param name="data">
		/// The barcode data.
		/// </param>
		public PdfCode11Barcode(string data) : base(data)
		{	
		}

		/// <summary>
		/// Initializes barcode symbols library.
		/// </summary>
		protected override void Initialize()
		{
#pragma warning disable 0618

			//set default values
			startSymbol = '*';
			stopSymbol = '*';
			// '*' is only used for start and stop and is rejected in data.
			allowedSymbols = "0123456789-";
			//default value
			enableCheckSum = true;

			//0
			symbolTable['0'] = new Mivoza.Pdf.NetStandard.SelectionQueue('0', 0, new byte[] { 1, 1, 1, 1, 2 });
			//1
			symbolTable['1'] = new Mivoza.Pdf.NetStandard.SelectionQueue('1', 1, new byte[] { 2, 1, 1, 1, 2 });
			//2
			symbolTable['2'] = new Mivoza.Pdf.NetStandard.SelectionQueue('2', 2, new byte[] { 1, 2, 1, 1, 2 });
			//3
			symbolTable['3'] = new Mivoza.Pdf.NetStandard.SelectionQueue('3', 3, new byte[] { 2, 2, 1, 1, 1 });
			//4
			symbolTable['4'] = new Mivoza.Pdf.NetStandard.SelectionQueue('4', 4, new byte[] { 1, 1, 2, 1, 2 });
			//5
			symbolTable['5'] = new Mivoza.Pdf.NetStandard.SelectionQueue('5', 5, new byte[] { 2, 1, 2, 1, 1 });
			//6
			symbolTable['6'] = new Mivoza.Pdf.NetStandard.SelectionQueue('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			//7
			symbolTable['7'] = new Mivoza.Pdf.NetStandard.SelectionQueue('7', 7, new byte[] { 1, 1, 1, 2, 2 });
			//8
			symbolTable['8'] = new Mivoza.Pdf.NetStandard.SelectionQueue('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			//9
			symbolTable['9'] = new Mivoza.Pdf.NetStandard.SelectionQueue('9', 9, new byte[] { 2, 1, 1, 1, 1 });
			//-
			symbolTable['-'] = new Mivoza.Pdf.NetStandard.SelectionQueue('-', 10, new byte[] { 1, 1, 2, 1, 1 });
			//*
			symbolTable['*'] = new Mivoza.Pdf.NetStandard.SelectionQueue('*', 0, new byte[] { 1, 1, 2, 2, 1 });

#pragma warning restore 0618
		}

		/// <summary>
		/// Gets an array of check symbols, depending on the current settings and barcode data.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				//weights are counted from the rightmost character
				char check1 = '\0', check2 = '\0';
				int sum = 0, weight = 0;
				int weightedSum1 = 0, weightedSum2 = 0;

				//generate checksum 1
				string dataToCheck = data;
				int dataLength = dataToCheck.Length;
				for (int i = 0; i < dataLength; i++)
				{
					// Weights cycle 1..10 from the right. For "123" the sum is 1*3 + 2*2 + 3*1 =
					// 10, so check1 is '-'.
					weight = ((dataLength - i) % 10);
					if (weight == 0)
					{
						weight = 10;
					}
					Mivoza.Pdf.NetStandard.SelectionQueue currentSymbol = symbolTable[dataToCheck[i]];
					if (currentSymbol != null)
					{
						weightedSum1 += (currentSymbol.SymbolValue * weight);
					}
				}
				sum = weightedSum1 % 11;
				check1 = GetSymbolByValue(sum);
				if (check1 != '\0')
				{
					dataToCheck = dataToCheck + check1.ToString();
				}

				//generate checksum 2
				if (dataToCheck.Length >= 10)
				{
					weightedSum2 = 0;
					dataLength = dataToCheck.Length;
					for (int i = 0; i < dataLength; i++)
					{
						// The second weighting cycles 1..9 from the right and includes the first
						// check symbol.
						weight = ((dataLength - i) % 9);
						if (weight == 0)
						{
							weight = 9;
						}
						Mivoza.Pdf.NetStandard.SelectionQueue currentSymbol = symbolTable[dataToCheck[i]];
						if (currentSymbol != null)
						{
							weightedSum2 += (currentSymbol.SymbolValue * weight);
						}
					}
					sum = weightedSum2 % 11;
					check2 = GetSymbolByValue(sum);
				}

				int checkCount = 1;
				if (check2 != '\0')
				{
					checkCount++;
				}
				char[] checks = new char[checkCount];
				checks[0] = check1;
				if (check2 != '\0')
				{
					checks[1] = check2;
				}
				return checks;
			}
			return null;
		}

	}
}
