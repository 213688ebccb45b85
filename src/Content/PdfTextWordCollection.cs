/*
 * Read-only view over a list of words, created only by internal code.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public sealed class PdfTextWordCollection : ReadOnlyCollection<PdfTextWord>
    {
        internal PdfTextWordCollection(IList<PdfTextWord> list) : base(list) { }
    }
}
