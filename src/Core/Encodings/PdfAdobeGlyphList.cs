using System.Collections.Generic;
using System.ComponentModel;
#if NETSTANDARD || NETCOREAPP || NETUAP || CLR4 || PORTABLE || __IOS__ || __ANDROID__ || __MOBILE__
using Mivoza.Pdf.Portable.Compatibility;
#endif

namespace Mivoza.Pdf.Core.Encodings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class PdfAdobeGlyphList
	{
        private static System.Collections.Generic.Dictionary<string, char> currentUrl;
	}
}
