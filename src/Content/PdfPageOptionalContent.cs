/*
 * Declares a PdfPageContent subtype that adds no members; its internal constructor hands the given
 * dictionary straight to the base class.
 */
using System.Runtime.CompilerServices;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
    public class PdfPageOptionalContent : PdfPageContent
    {
        internal PdfPageOptionalContent(PdfCosDictionary currentUrl)
            : base(currentUrl)
        {
        }
    }
}
