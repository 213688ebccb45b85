/*
 * Turns a glyph name into a character code. The name is cut at its first '.' or '_' and looked up
 * in the shared glyphCodes table; if it is not there, the code is parsed from a "uni" or "u" hex
 * form or from an "a" decimal form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Core.Encodings
{
	public partial class PdfAdobeGlyphList
	{
		#region Constructors and Destructors

		public PdfAdobeGlyphList()
		{
		}

		#endregion Constructors and Destructors

		#region Properties

		internal static Dictionary<string, char> GlyphCodes
		{
			get
			{
				return glyphCodes;
			}
		}

		#endregion Properties

		#region Methods

		public static int LookupGlyphCode(string charName)
		{
			// charName must not be null. For example, "A.sc" becomes "A". If "uni0041" is not in
			// the table, hex 0041 parses to 65. "a7" is shorter than three characters and gives 0,
			// and so does any failed parse.
			int num = charName.IndexOfAny(new char[] { '.', '_' });
			if (num != -1)
			{
				charName = charName.Substring(0, num);
			}
			char index = '\0';
			if (glyphCodes.TryGetValue(charName, out index))
			{
				return index;
			}
			int num2 = 0;
			if (charName.StartsWith("uni"))
			{
				bool success = int.TryParse(charName.Substring(3), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num2);
			}
			else if (charName.StartsWith("u"))
			{
				bool success = int.TryParse(charName.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num2);
			}
			else if (charName.StartsWith("a"))
			{
				if (charName.Length >= 3)
				{
					bool success = int.TryParse(charName.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out num2);
				}
			}
			return num2;
		}

		#endregion Methods
	}
}
