/*
 * Holds the ITU-T T.4 bit codes for white and black run lengths and for the 2D coding modes, each
 * as a string of '0' and '1' characters. The two run tables are lookups from a code key to its run
 * length. BuildRuns fills them in static initialisation, and Key packs a code into that key.
 * RunCodes goes the other way: it splits a run length into the sequence of codes that writes it.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Filters
{
	/// <summary>
	/// The code tables of ITU-T T.4 (run lengths and 2D modes), shared by the CCITT decoder and
	/// encoder.
	/// </summary>
	internal static class CcittCodes
	{
		// Terminating codes for runs 0-63, then make-up codes for 64, 128, ... 1728.
		private static readonly string[] WhiteCodes = {
			"00110101", "000111", "0111", "1000", "1011", "1100", "1110", "1111", "10011", "10100", "00111", "01000",
			"001000", "000011", "110100", "110101", "101010", "101011", "0100111", "0001100", "0001000", "0010111",
			"0000011", "0000100", "0101000", "0101011", "0010011", "0100100", "0011000", "00000010", "00000011",
			"00011010", "00011011", "00010010", "00010011", "00010100", "00010101", "00010110", "00010111", "00101000",
			"00101001", "00101010", "00101011", "00101100", "00101101", "00000100", "00000101", "00001010", "00001011",
			"01010010", "01010011", "01010100", "01010101", "00100100", "00100101", "01011000", "01011001", "01011010",
			"01011011", "01001010", "01001011", "00110010", "00110011", "00110100",
			"11011", "10010", "010111", "0110111", "00110110", "00110111", "01100100", "01100101", "01101000",
			"01100111", "011001100", "011001101", "011010010", "011010011", "011010100", "011010101", "011010110",
			"011010111", "011011000", "011011001", "011011010", "011011011", "010011000", "010011001", "010011010",
			"011000", "010011011" };

		/// <summary>
		/// Same layout as WhiteCodes: index 0-63 are terminating codes, and the later entries are
		/// make-up codes in steps of 64.
		/// </summary>
		private static readonly string[] BlackCodes = {
			"0000110111", "010", "11", "10", "011", "0011", "0010", "00011", "000101", "000100", "0000100", "0000101",
			"0000111", "00000100", "00000111", "000011000", "0000010111", "0000011000", "0000001000", "00001100111",
			"00001101000", "00001101100", "00000110111", "00000101000", "00000010111", "00000011000", "000011001010",
			"000011001011", "000011001100", "000011001101", "000001101000", "000001101001", "000001101010",
			"000001101011", "000011010010", "000011010011", "000011010100", "000011010101", "000011010110",
			"000011010111", "000001101100", "000001101101", "000011011010", "000011011011", "000001010100",
			"000001010101", "000001010110", "000001010111", "000001100100", "000001100101", "000001010010",
			"000001010011", "000000100100", "000000110111", "000000111000", "000000100111", "000000101000",
			"000001011000", "000001011001", "000000101011", "000000101100", "000001011010", "000001100110",
			"000001100111",
			"0000001111", "000011001000", "000011001001", "000001011011", "000000110011", "000000110100",
			"000000110101", "0000001101100", "0000001101101", "0000001001010", "0000001001011", "0000001001100",
			"0000001001101", "0000001110010", "0000001110011", "0000001110100", "0000001110101", "0000001110110",
			"0000001110111", "0000001010010", "0000001010011", "0000001010100", "0000001010101", "0000001011010",
			"0000001011011", "0000001100100", "0000001100101" };

		// Make-up codes for 1792, 1856, ... 2560, the same for both colours.
		private static readonly string[] ExtendedCodes = {
			"00000001000", "00000001100", "00000001101", "000000010010", "000000010011", "000000010100",
			"000000010101", "000000010110", "000000010111", "000000011100", "000000011101", "000000011110",
			"000000011111" };

		/// <summary>Run length of each code, by (length &lt;&lt; 16) | code bits.</summary>
		internal static readonly Dictionary<int, int> WhiteRuns = BuildRuns(WhiteCodes);
		internal static readonly Dictionary<int, int> BlackRuns = BuildRuns(BlackCodes);

		/// <summary>Mode codes: pass, horizontal, vertical -3..3, as (length, bits).</summary>
		internal const string Pass = "0001";
		internal const string Horizontal = "001";
		/// <summary>
		/// Index is the vertical offset plus 3, so index 3 is offset 0 and index 0 is offset -3.
		/// </summary>
		internal static readonly string[] Vertical = { "0000010", "000010", "010", "1", "011", "000011", "0000011" };

		/// <summary>
		/// Maps each code's key to its run length. Index 64 maps to 64 and index 65 to 128, by (i -
		/// 63) * 64.
		/// </summary>
		private static Dictionary<int, int> BuildRuns(string[] codes)
		{
			Dictionary<int, int> runs = new Dictionary<int, int>();
			for (int i = 0; i < codes.Length; i++)
				runs[Key(codes[i])] = i < 64 ? i : (i - 63) * 64;
			// The shared extended codes go into both tables: index 0 maps to 1792 and index 12 to
			// 2560.
			for (int i = 0; i < ExtendedCodes.Length; i++)
				runs[Key(ExtendedCodes[i])] = 1792 + (i * 64);
			return runs;
		}

		/// <summary>
		/// The code length is packed above the bits because codes with leading zeros can have the
		/// same value. For example, "0111" gives (4 &lt;&lt; 16) | 7, while "00111" gives (5
		/// &lt;&lt; 16) | 7.
		/// </summary>
		internal static int Key(string code)
		{
			return (code.Length << 16) | System.Convert.ToInt32(code, 2);
		}

		/// <summary>
		/// The codes that write a run: make-up codes while more than 63 remain, then a terminating
		/// code.
		/// </summary>
		internal static IEnumerable<string> RunCodes(int run, bool black)
		{
			string[] codes = black ? BlackCodes : WhiteCodes;
			// Runs longer than 2560 are written as repeated 2560 make-up codes. A run of exactly
			// 2560 does not enter this loop; it takes the extended branch below.
			while (run > 2560)
			{
				yield return ExtendedCodes[ExtendedCodes.Length - 1];
				run -= 2560;
			}
			if (run >= 1792)
			{
				yield return ExtendedCodes[(run - 1792) / 64];
				// Because 1792 is a multiple of 64, the remainder modulo 64 is what the make-up
				// code leaves.
				run %= 64;
			}
			else if (run >= 64)
			{
				// For example, a run of 440 takes codes[69], which is 384, and then leaves 56 for
				// the terminating code.
				yield return codes[63 + (run / 64)];
				run %= 64;
			}
			// Every run ends with a terminating code, including codes[0] when the remainder is
			// zero.
			yield return codes[run];
		}
	}
}
