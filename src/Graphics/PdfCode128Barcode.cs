/*
 * Turns a string into Code 128 symbols, choosing among code sets A, B and C as it goes and
 * computing the modulo 103 check value. GetDataToEncode clears and refills the inherited
 * symbolTable with patterns taken from fresh PdfCode128ABarcode, PdfCode128BBarcode and
 * PdfCode128CBarcode instances. It returns a string of keys into that table rather than the input
 * characters, and records checkSumSymbolOffset. GetCheckSumSymbols calls GetDataToEncode itself
 * and then uses that offset to find the key the check pattern was stored under. Both methods share
 * symbolTable, startSymbol, stopSymbol and the offset, and each encoding pass replaces whatever
 * the previous pass left.
 */
using System;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the support class to generate Code 128 barcodes.
	/// </summary>
	public class PdfCode128Barcode : Pdf1DBarcode
	{
		#region Protected members

		/// <summary>
		/// True if data contains mixed code 128 barcode type( A + B + C ), false otherwise.
		/// </summary>
		protected bool isMixedBarcode;

		#endregion

		#region Private members

		/// <summary>
		/// Distance between the check sum value and the key it is stored under; it is set each time
		/// GetDataToEncode encodes data.
		/// </summary>
		private int checkSumSymbolOffset;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfCode128Barcode class.
		/// </summary>
		public PdfCode128Barcode()
		{
			// Ten units of quiet zone on each side. A true isMixedBarcode makes GetCheckSumSymbols
			// rebuild the check key from checkSumSymbolOffset instead of looking it up by value.
			QuietZones.Left = QuietZones.Right = 10;
			isMixedBarcode = true;
		}

		/// <summary>
		/// Initializes a new instance of the PdfCode128Barcode class.
		/// </summary>
		/// <param name="data">The value to encode.</param>
		public PdfCode128Barcode(string data) : this()
		{
			// Chaining to the parameterless constructor sets the quiet zones and the mixed flag
			// before Data is assigned.
			Data = data;
		}

		#endregion

		#region Overriden members

		protected override void Initialize()
		{
			// GetDataToEncode overwrites stopSymbol on every call with the stop symbol of set A or
			// set B.
			stopSymbol = 'ÿ';
			// Accepts every character from 0 through 127, plus the five further characters listed
			// at the end.
			allowedSymbols = "\x00" +
							 "\x01" +
							 "\x02" +
							 "\x03" +
							 "\x04" +
							 "\x05" +
							 "\x06" +
							 "\x07" +
							 "\x08" +
							 "\x09" +
							 "\x0A" +
							 "\x0B" +
							 "\x0C" +
							 "\x0D" +
							 "\x0E" +
							 "\x0F" +
							 "\x10" +
							 "\x11" +
							 "\x12" +
							 "\x13" +
							 "\x14" +
							 "\x15" +
							 "\x16" +
							 "\x17" +
							 "\x18" +
							 "\x19" +
							 "\x1A" +
							 "\x1B" +
							 "\x1C" +
							 "\x1D" +
							 "\x1E" +
							 "\x1F" +
							 " !\"" +
							 "#$%&'()*+,-./0123456789:;<=>?@" +
							 "ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`" +
							 "abcdefghijklmnopqrstuvwxyz{|}~" +
							 "\x7F" +
							 "ðñòóô";
			// Adjacent symbols are drawn with no gap between them. The check symbol is computed,
			// but showCheckSum is off.
			intercharacterGapSize = 0;
			enableCheckSum = true;
			showCheckSum = false;
		}

		/// <summary>
		/// Re-encodes the current data so that symbolTable and checkSumSymbolOffset are fresh. It
		/// then recomputes the weighted sum over the returned keys and returns a one-element array
		/// holding the check key. It returns null when the check sum is disabled.
		/// </summary>
		internal protected override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				string s = GetDataToEncode(data);
				// The start value enters the sum without a weight. The key at index i gets weight
				// i + 1, which matches the weight counter in GetDataToEncode, where the first data
				// symbol has weight 1.
				int sum = symbolTable[startSymbol].SymbolValue;
				SelectionQueue k;

				for (int i = 0; i < s.Length; i++)
				{
					k = symbolTable[s[i]];
					// Keys whose entry is null add nothing. Because i still advances, the weights
					// of later keys are unchanged.
					if (k != null)
					{
						sum += k.SymbolValue * (i + 1);
					}
				}

				sum = sum % 103;
				char symbol = '\0';
				// In mixed mode the check value is mapped back to the key that GetFreeSymbolKey
				// chose. For example, a value of 82 stored under 338 gives an offset of 256, so
				// the method returns (char)338.
				if (isMixedBarcode)
				{
					symbol = (char)(sum + checkSumSymbolOffset);
				}
				else
				{
					symbol = GetSymbolByValue(sum);
				}

				return new char[] { symbol };
			}

			return null;
		}

		/// <summary>
		/// Picks a start set, walks the input while switching or shifting between sets, and stores
		/// each emitted pattern in symbolTable under its own key. Along the way it accumulates the
		/// weighted check sum and stores the check and stop patterns. It returns the sequence of
		/// keys to draw.
		/// </summary>
		protected override string GetDataToEncode(string originalData)
		{
			int checkSum = 0;
			SelectionQueue barcodeSymbol = null;
			// This method only reads the three helper instances, for their start, stop, switch and
			// data patterns and their allowed-character lists.
			PdfCode128ABarcode code128ABarcode = new PdfCode128ABarcode();
			PdfCode128BBarcode code128BBarcode = new PdfCode128BBarcode();
			PdfCode128CBarcode code128CBarcode = new PdfCode128CBarcode();

			// Clearing first keeps keys from an earlier call out of this encoding, and lets
			// GetFreeSymbolKey start from an empty table.
			symbolTable.Clear();
			string retVal = "";

			// Null or empty input yields an empty string, with only set A's start and stop entries
			// plus a '\0' entry. checkSumSymbolOffset is not updated on this path.
			if (string.IsNullOrEmpty(originalData))
			{
				startSymbol = code128ABarcode.StartSymbol;
				symbolTable[code128ABarcode.StartSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StartSymbol];
				stopSymbol = code128ABarcode.StopSymbol;
				symbolTable[code128ABarcode.StopSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StopSymbol];
				symbolTable['\0'] = code128ABarcode.SymbolTable['\0'];
			}
			else if (originalData.Length == 1)
			{
				// A single character uses set A when A allows it, and set B otherwise. Set C is
				// only ever entered from two digits.
				if (code128ABarcode.AllowedSymbols.IndexOf(originalData[0]) != -1)
				{
					// The start value 103 is added without a weight, and the character has weight
					// 1. The sum is therefore 103 + v, and the check value is simply v % 103.
					checkSum = 103;
					startSymbol = code128ABarcode.StartSymbol;
					symbolTable[code128ABarcode.StartSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StartSymbol];
					stopSymbol = code128ABarcode.StopSymbol;
					symbolTable[code128ABarcode.StopSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StopSymbol];
					symbolTable[originalData[0]] = code128ABarcode.SymbolTable[originalData[0]];

					barcodeSymbol = code128ABarcode.SymbolTable[originalData[0]];
					checkSum = (checkSum + barcodeSymbol.SymbolValue) % 103;

					// The check pattern goes under the first free key at or above (char)checkSum,
					// stepping by 256. For example, a check value of 65 when key 65 already holds
					// the data character ends up at 321.
					char cs = GetFreeSymbolKey((char)checkSum);
					// The offset is 0 or a multiple of 256. It lets GetCheckSumSymbols turn its
					// recomputed sum back into this key.
					checkSumSymbolOffset = cs - checkSum;
					symbolTable[cs] = code128ABarcode.SymbolTable[code128ABarcode.GetSymbolByValue(checkSum)];

					// The input is returned unchanged here because its only character was stored
					// under itself.
					retVal = originalData;
				}
				else
				{
					// Characters that set A lacks start set B, whose start value is 104.
					checkSum = 104;
					startSymbol = code128BBarcode.StartSymbol;
					symbolTable[code128BBarcode.StartSymbol] = code128BBarcode.SymbolTable[code128BBarcode.StartSymbol];
					stopSymbol = code128BBarcode.StopSymbol;
					symbolTable[code128BBarcode.StopSymbol] = code128BBarcode.SymbolTable[code128BBarcode.StopSymbol];
					symbolTable[originalData[0]] = code128BBarcode.SymbolTable[originalData[0]];

					barcodeSymbol = code128BBarcode.SymbolTable[originalData[0]];
					checkSum = (checkSum + barcodeSymbol.SymbolValue) % 103;

					char cs = GetFreeSymbolKey((char)checkSum);
					checkSumSymbolOffset = cs - checkSum;
					symbolTable[cs] = code128BBarcode.SymbolTable[code128BBarcode.GetSymbolByValue(checkSum)];

					retVal = originalData;
				}
			}
			else
			{
				string currentBarcodeType = "";
				int position = 0;
				int weight = 1;
				StringBuilder sb = new StringBuilder();

				// The start set is chosen from the first two characters. Two digits pick C.
				// Otherwise B wins over A when both characters fit both sets. Failing that, the
				// first character alone decides between B and A.
				if (char.IsDigit(originalData[0]) && char.IsDigit(originalData[1]))
				{
					currentBarcodeType = "C";
					checkSum = 105;
					startSymbol = code128CBarcode.StartSymbol;
					symbolTable[code128CBarcode.StartSymbol] = code128CBarcode.SymbolTable[code128CBarcode.StartSymbol];

					// Two digits become one character whose code is their number. For example,
					// "42" gives (char)42, which is then the key into set C's table.
					char c = (char)(((originalData[0] - '0') * 10) + (originalData[1] - '0'));
					// The pair's code may equal a key already in the table, so it is stored under
					// a free key, and that key is what goes into the string.
					char cs = GetFreeSymbolKey(c);
					symbolTable[cs] = code128CBarcode.SymbolTable[c];
					sb.Append(cs);
					position += 2;

					barcodeSymbol = code128CBarcode.SymbolTable[c];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;
				}
				else if (code128BBarcode.AllowedSymbols.IndexOf(originalData[0]) != -1 && code128BBarcode.AllowedSymbols.IndexOf(originalData[1]) != -1)
				{
					currentBarcodeType = "B";
					checkSum = 104;
					startSymbol = code128BBarcode.StartSymbol;
					symbolTable[code128BBarcode.StartSymbol] = code128BBarcode.SymbolTable[code128BBarcode.StartSymbol];

					char cs = GetFreeSymbolKey(originalData[0]);
					symbolTable[cs] = code128BBarcode.SymbolTable[originalData[0]];
					sb.Append(cs);
					cs = GetFreeSymbolKey(originalData[1]);
					symbolTable[cs] = code128BBarcode.SymbolTable[originalData[1]];
					sb.Append(cs);
					position += 2;

					barcodeSymbol = code128BBarcode.SymbolTable[originalData[0]];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;

					barcodeSymbol = code128BBarcode.SymbolTable[originalData[1]];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;
				}
				else if (code128ABarcode.AllowedSymbols.IndexOf(originalData[0]) != -1 && code128ABarcode.AllowedSymbols.IndexOf(originalData[1]) != -1)
				{
					currentBarcodeType = "A";
					checkSum = 103;
					startSymbol = code128ABarcode.StartSymbol;
					symbolTable[code128ABarcode.StartSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StartSymbol];

					char cs = GetFreeSymbolKey(originalData[0]);
					symbolTable[cs] = code128ABarcode.SymbolTable[originalData[0]];
					sb.Append(cs);
					cs = GetFreeSymbolKey(originalData[1]);
					symbolTable[cs] = code128ABarcode.SymbolTable[originalData[1]];
					sb.Append(cs);
					position += 2;

					barcodeSymbol = code128ABarcode.SymbolTable[originalData[0]];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;

					barcodeSymbol = code128ABarcode.SymbolTable[originalData[1]];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;
				}
				else if (code128BBarcode.AllowedSymbols.IndexOf(originalData[0]) != -1)
				{
					// Only the first character is consumed here; the loop decides from the second
					// character on.
					currentBarcodeType = "B";
					checkSum = 104;
					startSymbol = code128BBarcode.StartSymbol;
					symbolTable[code128BBarcode.StartSymbol] = code128BBarcode.SymbolTable[code128BBarcode.StartSymbol];

					char cs = GetFreeSymbolKey(originalData[0]);
					symbolTable[cs] = code128BBarcode.SymbolTable[originalData[0]];
					sb.Append(cs);
					position++;

					barcodeSymbol = code128BBarcode.SymbolTable[originalData[0]];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;
				}
				else
				{
					// This is the fallback when set B does not allow the first character.
					currentBarcodeType = "A";
					checkSum = 103;
					startSymbol = code128ABarcode.StartSymbol;
					symbolTable[code128ABarcode.StartSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StartSymbol];

					char cs = GetFreeSymbolKey(originalData[0]);
					symbolTable[cs] = code128ABarcode.SymbolTable[originalData[0]];
					sb.Append(cs);
					position++;

					barcodeSymbol = code128ABarcode.SymbolTable[originalData[0]];
					checkSum += barcodeSymbol.SymbolValue * weight;
					weight++;
				}

				// Each pass runs the A, B and C blocks in that order, so a switch made in one
				// block is acted on by a later block in the same pass. A block that switches sets
				// does not advance position.
				while (position < originalData.Length)
				{
					if (currentBarcodeType == "A")
					{
						int pttrn;

						// Counts the digits in a row starting at position. For example, "AB12345"
						// at position 2 gives a run of 5.
						for (pttrn = 0; (position + pttrn) < originalData.Length; pttrn++)
							if (!char.IsDigit(originalData[position + pttrn])) break;

						// A run of four or more digits switches to set C. The switch symbol is
						// stored under its own fixed key, so repeated switches reuse that entry,
						// while later data characters equal to it are moved aside by
						// GetFreeSymbolKey.
						if (pttrn >= 4)
						{
							currentBarcodeType = "C";
							sb.Append(PdfCode128ABarcode.CodeCSymbol);
							symbolTable[PdfCode128ABarcode.CodeCSymbol] = code128ABarcode.SymbolTable[PdfCode128ABarcode.CodeCSymbol];

							barcodeSymbol = code128ABarcode.SymbolTable[PdfCode128ABarcode.CodeCSymbol];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
						else if (code128ABarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
						{
							char cs = GetFreeSymbolKey(originalData[position]);
							sb.Append(cs);
							symbolTable[cs] = code128ABarcode.SymbolTable[originalData[position]];

							barcodeSymbol = code128ABarcode.SymbolTable[originalData[position]];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
							position++;
						}
						else if (code128BBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
						{
							// If the next character also fits set B, the whole set changes to B,
							// and the B block encodes the character in this same pass. A lone B
							// character instead gets a shift symbol followed by its B pattern, and
							// the set stays A. The shift and the character each take their own
							// weight.
							if (position + 1 < originalData.Length && code128BBarcode.AllowedSymbols.IndexOf(originalData[position + 1]) != -1)
							{
								currentBarcodeType = "B";
								sb.Append(PdfCode128ABarcode.CodeBSymbol);
								symbolTable[PdfCode128ABarcode.CodeBSymbol] = code128ABarcode.SymbolTable[PdfCode128ABarcode.CodeBSymbol];

								barcodeSymbol = code128ABarcode.SymbolTable[PdfCode128ABarcode.CodeBSymbol];
								checkSum += barcodeSymbol.SymbolValue * weight;
								weight++;
							}
							else
							{
								sb.Append(PdfCode128ABarcode.ShiftSymbol);
								symbolTable[PdfCode128ABarcode.ShiftSymbol] = code128ABarcode.SymbolTable[PdfCode128ABarcode.ShiftSymbol];
								char cs = GetFreeSymbolKey(originalData[position]);
								sb.Append(cs);
								symbolTable[cs] = code128BBarcode.SymbolTable[originalData[position]];

								barcodeSymbol = code128ABarcode.SymbolTable[PdfCode128ABarcode.ShiftSymbol];
								checkSum += barcodeSymbol.SymbolValue * weight;
								weight++;
								barcodeSymbol = code128BBarcode.SymbolTable[originalData[position]];
								checkSum += barcodeSymbol.SymbolValue * weight;
								weight++;
								position++;
							}
						}
					}

					// Mirrors the A block with the roles of A and B swapped, including the
					// four-digit switch to C and the shift for a lone A character.
					if (currentBarcodeType == "B")
					{
						int pttrn;

						for (pttrn = 0; (position + pttrn) < originalData.Length; pttrn++)
							if (!char.IsDigit(originalData[position + pttrn])) break;

						if (pttrn >= 4)
						{
							currentBarcodeType = "C";
							sb.Append(PdfCode128BBarcode.CodeCSymbol);
							symbolTable[PdfCode128BBarcode.CodeCSymbol] = code128BBarcode.SymbolTable[PdfCode128BBarcode.CodeCSymbol];

							barcodeSymbol = code128BBarcode.SymbolTable[PdfCode128BBarcode.CodeCSymbol];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
						else if (code128BBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
						{
							char cs = GetFreeSymbolKey(originalData[position]);
							sb.Append(cs);
							symbolTable[cs] = code128BBarcode.SymbolTable[originalData[position]];

							barcodeSymbol = code128BBarcode.SymbolTable[originalData[position]];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
							position++;
						}
						else if (code128ABarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
						{
							if (position + 1 < originalData.Length && code128ABarcode.AllowedSymbols.IndexOf(originalData[position + 1]) != -1)
							{
								currentBarcodeType = "A";
								sb.Append(PdfCode128BBarcode.CodeASymbol);
								symbolTable[PdfCode128BBarcode.CodeASymbol] = code128BBarcode.SymbolTable[PdfCode128BBarcode.CodeASymbol];

								barcodeSymbol = code128BBarcode.SymbolTable[PdfCode128BBarcode.CodeASymbol];
								checkSum += barcodeSymbol.SymbolValue * weight;
								weight++;
							}
							else
							{
								sb.Append(PdfCode128BBarcode.ShiftSymbol);
								symbolTable[PdfCode128BBarcode.ShiftSymbol] = code128BBarcode.SymbolTable[PdfCode128BBarcode.ShiftSymbol];
								char cs = GetFreeSymbolKey(originalData[position]);
								sb.Append(cs);
								symbolTable[cs] = code128ABarcode.SymbolTable[originalData[position]];

								barcodeSymbol = code128BBarcode.SymbolTable[PdfCode128BBarcode.ShiftSymbol];
								checkSum += barcodeSymbol.SymbolValue * weight;
								weight++;
								barcodeSymbol = code128ABarcode.SymbolTable[originalData[position]];
								checkSum += barcodeSymbol.SymbolValue * weight;
								weight++;
								position++;
							}
						}
					}

					if (currentBarcodeType == "C")
					{
						// Needs two digits still to come. A trailing single digit, such as the 5
						// in "12345", falls through to a switch to B or A, and the next pass
						// encodes it there.
						if (position + 1 < originalData.Length && char.IsDigit(originalData[position]) && char.IsDigit(originalData[position + 1]))
						{
							char c = (char)(((originalData[position] - '0') * 10) + (originalData[position + 1] - '0'));
							char cs = GetFreeSymbolKey(c);
							symbolTable[cs] = code128CBarcode.SymbolTable[c];
							sb.Append(cs);
							position += 2;

							barcodeSymbol = code128CBarcode.SymbolTable[c];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
						else if (position + 1 < originalData.Length &&
							code128BBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1 &&
							code128BBarcode.AllowedSymbols.IndexOf(originalData[position + 1]) != -1)
						{
							// With two B characters ahead, switch to set B and let the next pass
							// encode them.
							currentBarcodeType = "B";
							sb.Append(PdfCode128CBarcode.CodeSetBSymbol);
							symbolTable[PdfCode128CBarcode.CodeSetBSymbol] = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetBSymbol];

							barcodeSymbol = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetBSymbol];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
						else if (position + 1 < originalData.Length &&
							code128ABarcode.AllowedSymbols.IndexOf(originalData[position]) != -1 &&
							code128ABarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
						{
							currentBarcodeType = "A";
							sb.Append(PdfCode128CBarcode.CodeSetASymbol);
							symbolTable[PdfCode128CBarcode.CodeSetASymbol] = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetASymbol];

							barcodeSymbol = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetASymbol];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
						else if (code128BBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
						{
							// Otherwise the current character alone decides: set B if B allows it,
							// and set A otherwise.
							currentBarcodeType = "B";
							sb.Append(PdfCode128CBarcode.CodeSetBSymbol);
							symbolTable[PdfCode128CBarcode.CodeSetBSymbol] = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetBSymbol];

							barcodeSymbol = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetBSymbol];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
						else
						{
							currentBarcodeType = "A";
							sb.Append(PdfCode128CBarcode.CodeSetASymbol);
							symbolTable[PdfCode128CBarcode.CodeSetASymbol] = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetASymbol];

							barcodeSymbol = code128CBarcode.SymbolTable[PdfCode128CBarcode.CodeSetASymbol];
							checkSum += barcodeSymbol.SymbolValue * weight;
							weight++;
						}
					}
				}

				// The sum is reduced only once, at the end. If the pairs of "1234" carry the
				// values 12 and 34, the sum is 105 + 12*1 + 34*2 = 185, which gives 82.
				checkSum = checkSum % 103;
				// The check pattern is looked up by value in set A's table, whichever set is
				// active at the end.
				char bc = code128ABarcode.GetSymbolByValue(checkSum);
				char finalChar = GetFreeSymbolKey((char)checkSum);
				// GetCheckSumSymbols adds this offset to its own sum. When that sum equals this
				// one, the result is finalChar.
				checkSumSymbolOffset = finalChar - checkSum;
				symbolTable[finalChar] = code128ABarcode.SymbolTable[bc];
				// Every multi-character encoding ends with set A's stop symbol.
				stopSymbol = code128ABarcode.StopSymbol;
				symbolTable[code128ABarcode.StopSymbol] = code128ABarcode.SymbolTable[code128ABarcode.StopSymbol];

				// The result holds one key per data, switch and shift symbol, in order. These are
				// exactly the symbols GetCheckSumSymbols weights.
				retVal = sb.ToString();
			}

			return retVal;
		}

		/// <summary>
		/// Returns symbol itself when it is not yet a key. Otherwise it steps upward by 256 until a
		/// key is free: if 65 is taken the result is 321, and if 321 is taken too it is 577.
		/// Keeping the low byte gives repeated characters, and characters from different sets, each
		/// their own entry.
		/// </summary>
		private char GetFreeSymbolKey(char symbol)
		{
			while (symbolTable.ContainsKey(symbol))
				symbol += (char)256;

			return symbol;
		}

		#endregion
	}
}
