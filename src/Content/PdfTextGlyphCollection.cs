/*
 * Read-only view over glyphs that still lets internal code insert or remove entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public sealed class PdfTextGlyphCollection : ReadOnlyCollection<PdfTextGlyph>
    {
        internal PdfTextGlyphCollection(IList<PdfTextGlyph> list) : base(list) { }

        /// <summary>
        /// Edits go through Items, the wrapped list, so the list given to the constructor must
        /// allow insertion and removal, and anyone holding that list sees the change.
        /// </summary>
        internal void InsertGlyph(int index, PdfTextGlyph item)
        {
            Items.Insert(index, item);
        }

        internal void RemoveGlyphAt(int index)
        {
            Items.RemoveAt(index);
        }
    }
}
