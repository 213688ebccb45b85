/*
 * Read-only view over search results, wrapping the list that internal code passes in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public sealed class PdfTextSearchResultCollection : ReadOnlyCollection<PdfTextSearchResult>
    {
        internal PdfTextSearchResultCollection(IList<PdfTextSearchResult> list) : base(list) { }
    }
}
