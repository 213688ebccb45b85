/*
 * Encodes text for a Code 39 Extended barcode, which covers all 128 ASCII characters by spelling
 * most of them as one or two ordinary Code 39 characters. Initialize first runs the base set-up,
 * then widens the allowed character set and fills the translation table. GetDataToEncode walks the
 * input and joins each character's translation into the string that the base class draws.
 * Initialize has to run before GetDataToEncode, because that table exists only once Initialize has
 * built it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Implements barcode with Code 39 Extended symbology.
	/// </summary>
	public class PdfCode39ExtendedBarcode
		:
		PdfCode39Barcode
	{
		/// <summary>
		/// Maps each ASCII code 0–127 to the one or two base Code 39 characters that stand for it.
		/// It is created in Initialize and only read after that.
		/// </summary>
		private Dictionary<char, char[]> extendedEncoding;

		#region Constructors
		/// <summary>
		/// Any set-up here comes from the base constructor, so extendedEncoding is filled only when
		/// Initialize runs.
		/// </summary>
		public PdfCode39ExtendedBarcode()
			: base()
		{
		}

		/// <summary>
		/// The data goes straight to the base constructor. Nothing in this class checks it until
		/// GetDataToEncode looks up each character.
		/// </summary>
		public PdfCode39ExtendedBarcode(string data)
			: base(data)
		{
		}
		#endregion

			/// <summary>
		/// Initializes Code 39 Extended barcode symbology.
		/// </summary>
		protected override void Initialize()
		{
			//Encoding.
			base.Initialize();
			// This replaces the set the base Initialize assigned, widening it to every code from
			// U+0000 to U+007F in order. The table below needs a key for each one of them.
			this.allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\b\t\n\u000b\f\r\u000e\u000f\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007f";

			// A new dictionary is built on each call. Within this list each key may appear only
			// once, because Dictionary.Add throws ArgumentException on a duplicate key.
			this.extendedEncoding = new Dictionary<char, char[]>();
			// NUL is spelled %U. Codes U+0001 to U+001A become $ followed by A to Z in order, so
			// U+0003 becomes "$C".
			this.extendedEncoding.Add('\0', new char[] { '%', 'U' });
			this.extendedEncoding.Add('\u0001', new char[] { '$', 'A' });
			this.extendedEncoding.Add('\u0002', new char[] { '$', 'B' });
			this.extendedEncoding.Add('\u0003', new char[] { '$', 'C' });
			this.extendedEncoding.Add('\u0004', new char[] { '$', 'D' });
			this.extendedEncoding.Add('\u0005', new char[] { '$', 'E' });
			this.extendedEncoding.Add('\u0006', new char[] { '$', 'F' });
			this.extendedEncoding.Add('\a', new char[] { '$', 'G' });
			this.extendedEncoding.Add('\b', new char[] { '$', 'H' });
			this.extendedEncoding.Add('\t', new char[] { '$', 'I' });
			this.extendedEncoding.Add('\n', new char[] { '$', 'J' });
			this.extendedEncoding.Add('\v', new char[] { '$', 'K' });
			this.extendedEncoding.Add('\f', new char[] { '$', 'L' });
			this.extendedEncoding.Add('\r', new char[] { '$', 'M' });
			this.extendedEncoding.Add('\u000e', new char[] { '$', 'N' });
			this.extendedEncoding.Add('\u000f', new char[] { '$', 'O' });
			this.extendedEncoding.Add('\u0010', new char[] { '$', 'P' });
			this.extendedEncoding.Add('\u0011', new char[] { '$', 'Q' });
			this.extendedEncoding.Add('\u0012', new char[] { '$', 'R' });
			this.extendedEncoding.Add('\u0013', new char[] { '$', 'S' });
			this.extendedEncoding.Add('\u0014', new char[] { '$', 'T' });
			this.extendedEncoding.Add('\u0015', new char[] { '$', 'U' });
			this.extendedEncoding.Add('\u0016', new char[] { '$', 'V' });
			this.extendedEncoding.Add('\u0017', new char[] { '$', 'W' });
			this.extendedEncoding.Add('\u0018', new char[] { '$', 'X' });
			this.extendedEncoding.Add('\u0019', new char[] { '$', 'Y' });
			this.extendedEncoding.Add('\u001a', new char[] { '$', 'Z' });
			// Codes U+001B to U+001F take the % prefix with A to E.
			this.extendedEncoding.Add('\u001b', new char[] { '%', 'A' });
			this.extendedEncoding.Add('\u001c', new char[] { '%', 'B' });
			this.extendedEncoding.Add('\u001d', new char[] { '%', 'C' });
			this.extendedEncoding.Add('\u001e', new char[] { '%', 'D' });
			this.extendedEncoding.Add('\u001f', new char[] { '%', 'E' });
			// Space, the digits and the capitals A–Z map to themselves, so data made only of these
			// is passed on unchanged.
			this.extendedEncoding.Add(' ', new char[] { ' ' });
			// Most punctuation from '!' to '/' uses the '/' prefix with A to O, so '-' becomes
			// "/M". The colon uses "/Z".
			this.extendedEncoding.Add('!', new char[] { '/', 'A' });
			this.extendedEncoding.Add('"', new char[] { '/', 'B' });
			this.extendedEncoding.Add('#', new char[] { '/', 'C' });
			this.extendedEncoding.Add('$', new char[] { '/', 'D' });
			this.extendedEncoding.Add('%', new char[] { '/', 'E' });
			this.extendedEncoding.Add('&', new char[] { '/', 'F' });
			this.extendedEncoding.Add('\'', new char[] { '/', 'G' });
			this.extendedEncoding.Add('(', new char[] { '/', 'H' });
			this.extendedEncoding.Add(')', new char[] { '/', 'I' });
			this.extendedEncoding.Add('*', new char[] { '/', 'J' });
			this.extendedEncoding.Add('+', new char[] { '/', 'K' });
			this.extendedEncoding.Add(',', new char[] { '/', 'L' });
			this.extendedEncoding.Add('-', new char[] { '/', 'M' });
			this.extendedEncoding.Add('.', new char[] { '/', 'N' });
			this.extendedEncoding.Add('/', new char[] { '/', 'O' });
			this.extendedEncoding.Add('0', new char[] { '0' });
			this.extendedEncoding.Add('1', new char[] { '1' });
			this.extendedEncoding.Add('2', new char[] { '2' });
			this.extendedEncoding.Add('3', new char[] { '3' });
			this.extendedEncoding.Add('4', new char[] { '4' });
			this.extendedEncoding.Add('5', new char[] { '5' });
			this.extendedEncoding.Add('6', new char[] { '6' });
			this.extendedEncoding.Add('7', new char[] { '7' });
			this.extendedEncoding.Add('8', new char[] { '8' });
			this.extendedEncoding.Add('9', new char[] { '9' });
			this.extendedEncoding.Add(':', new char[] { '/', 'Z' });
			// The characters ';' to '?', '[' to '_', '{' to U+007F, '@' and '`' all use the '%'
			// prefix. Its letters do not follow ASCII order across those groups, so check each
			// entry on its own.
			this.extendedEncoding.Add(';', new char[] { '%', 'F' });
			this.extendedEncoding.Add('<', new char[] { '%', 'G' });
			this.extendedEncoding.Add('=', new char[] { '%', 'H' });
			this.extendedEncoding.Add('>', new char[] { '%', 'I' });
			this.extendedEncoding.Add('?', new char[] { '%', 'J' });
			this.extendedEncoding.Add('@', new char[] { '%', 'V' });
			this.extendedEncoding.Add('A', new char[] { 'A' });
			this.extendedEncoding.Add('B', new char[] { 'B' });
			this.extendedEncoding.Add('C', new char[] { 'C' });
			this.extendedEncoding.Add('D', new char[] { 'D' });
			this.extendedEncoding.Add('E', new char[] { 'E' });
			this.extendedEncoding.Add('F', new char[] { 'F' });
			this.extendedEncoding.Add('G', new char[] { 'G' });
			this.extendedEncoding.Add('H', new char[] { 'H' });
			this.extendedEncoding.Add('I', new char[] { 'I' });
			this.extendedEncoding.Add('J', new char[] { 'J' });
			this.extendedEncoding.Add('K', new char[] { 'K' });
			this.extendedEncoding.Add('L', new char[] { 'L' });
			this.extendedEncoding.Add('M', new char[] { 'M' });
			this.extendedEncoding.Add('N', new char[] { 'N' });
			this.extendedEncoding.Add('O', new char[] { 'O' });
			this.extendedEncoding.Add('P', new char[] { 'P' });
			this.extendedEncoding.Add('Q', new char[] { 'Q' });
			this.extendedEncoding.Add('R', new char[] { 'R' });
			this.extendedEncoding.Add('S', new char[] { 'S' });
			this.extendedEncoding.Add('T', new char[] { 'T' });
			this.extendedEncoding.Add('U', new char[] { 'U' });
			this.extendedEncoding.Add('V', new char[] { 'V' });
			this.extendedEncoding.Add('W', new char[] { 'W' });
			this.extendedEncoding.Add('X', new char[] { 'X' });
			this.extendedEncoding.Add('Y', new char[] { 'Y' });
			this.extendedEncoding.Add('Z', new char[] { 'Z' });
			this.extendedEncoding.Add('[', new char[] { '%', 'K' });
			this.extendedEncoding.Add('\\', new char[] { '%', 'L' });
			this.extendedEncoding.Add(']', new char[] { '%', 'M' });
			this.extendedEncoding.Add('^', new char[] { '%', 'N' });
			this.extendedEncoding.Add('_', new char[] { '%', 'O' });
			this.extendedEncoding.Add('`', new char[] { '%', 'W' });
			// Each lowercase letter becomes '+' followed by its capital, so 'q' becomes "+Q".
			this.extendedEncoding.Add('a', new char[] { '+', 'A' });
			this.extendedEncoding.Add('b', new char[] { '+', 'B' });
			this.extendedEncoding.Add('c', new char[] { '+', 'C' });
			this.extendedEncoding.Add('d', new char[] { '+', 'D' });
			this.extendedEncoding.Add('e', new char[] { '+', 'E' });
			this.extendedEncoding.Add('f', new char[] { '+', 'F' });
			this.extendedEncoding.Add('g', new char[] { '+', 'G' });
			this.extendedEncoding.Add('h', new char[] { '+', 'H' });
			this.extendedEncoding.Add('i', new char[] { '+', 'I' });
			this.extendedEncoding.Add('j', new char[] { '+', 'J' });
			this.extendedEncoding.Add('k', new char[] { '+', 'K' });
			this.extendedEncoding.Add('l', new char[] { '+', 'L' });
			this.extendedEncoding.Add('m', new char[] { '+', 'M' });
			this.extendedEncoding.Add('n', new char[] { '+', 'N' });
			this.extendedEncoding.Add('o', new char[] { '+', 'O' });
			this.extendedEncoding.Add('p', new char[] { '+', 'P' });
			this.extendedEncoding.Add('q', new char[] { '+', 'Q' });
			this.extendedEncoding.Add('r', new char[] { '+', 'R' });
			this.extendedEncoding.Add('s', new char[] { '+', 'S' });
			this.extendedEncoding.Add('t', new char[] { '+', 'T' });
			this.extendedEncoding.Add('u', new char[] { '+', 'U' });
			this.extendedEncoding.Add('v', new char[] { '+', 'V' });
			this.extendedEncoding.Add('w', new char[] { '+', 'W' });
			this.extendedEncoding.Add('x', new char[] { '+', 'X' });
			this.extendedEncoding.Add('y', new char[] { '+', 'Y' });
			this.extendedEncoding.Add('z', new char[] { '+', 'Z' });
			this.extendedEncoding.Add('{', new char[] { '%', 'P' });
			this.extendedEncoding.Add('|', new char[] { '%', 'Q' });
			this.extendedEncoding.Add('}', new char[] { '%', 'R' });
			this.extendedEncoding.Add('~', new char[] { '%', 'S' });
			this.extendedEncoding.Add('\u007f', new char[] { '%', 'T' });
		}

		/// <summary>
		/// Turns the raw data into base Code 39 characters, one or two per input character. For
		/// example, "a1" becomes "+A1" and "Hi!" becomes "H+I/A". The output can be up to twice as
		/// long as the input. An empty input gives an empty string.
		/// </summary>
		protected override string GetDataToEncode(string originalData)
		{
			string result = String.Empty;
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < originalData.Length; i++)
			{
				// The Dictionary indexer throws KeyNotFoundException for a character outside
				// U+0000–U+007F, so this loop cannot quietly drop characters it does not know.
				char[] characters = this.extendedEncoding[originalData[i]];

				if (characters != null)
				{
					// The pieces are appended in table order, prefix first, so each one- or
					// two-character spelling stays together in the output.
					for (int j = 0; j < characters.Length; j++)
					{
						builder.Append(characters[j]);
					}
				}
			}

			// The joined text is what gets drawn. Here it is returned without adding start, stop
			// or check characters.
			result = builder.ToString();

			return result;
		}

	}
}
