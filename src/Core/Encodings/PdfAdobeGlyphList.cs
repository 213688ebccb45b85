using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Core.Encodings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class PdfAdobeGlyphList
	{
        private static System.Collections.Generic.Dictionary<string, char> glyphCodes;
	}
}
