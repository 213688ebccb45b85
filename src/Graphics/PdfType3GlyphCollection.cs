/*
 * Keeps a list of Type 3 glyphs in step with the owning font's CharProcs dictionary. Each insert,
 * replace, remove or clear on the list makes the matching change to that dictionary, keyed by a
 * name built from the glyph's code.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a collection of type3 glyphs.
	/// </summary>
	public class PdfType3GlyphCollection : System.Collections.ObjectModel.Collection<PdfType3Glyph>
	{
		private PdfType3Font font;
        private PdfCosDictionary charProcs;

		internal PdfType3GlyphCollection(PdfType3Font font)
		{
			this.font = font;
            // Relies on the font having put a CharProcs dictionary in place before it creates this
            // collection, as the font's constructor does.
            this.charProcs = this.font.FontCosDictionary[PdfNames.CharProcs] as PdfCosDictionary;
		}

        protected override void InsertItem(int index, PdfType3Glyph newItem)
        {
            base.InsertItem(index, newItem);

            // The name is a slash plus the code as two lowercase hex digits, so code 10 becomes
            // /0a, matching the names the font's Differences encoding gives each code.
            string glyphName = String.Format("/{0:x02}", newItem.GlyphCode);
            charProcs[glyphName] = newItem.ContentStreamContainer;
        }

        protected override void SetItem(int index, PdfType3Glyph newItem)
        {  
            base.SetItem(index, newItem);

            string glyphName = String.Format("/{0:x02}", newItem.GlyphCode);
            charProcs[glyphName] = newItem.ContentStreamContainer;
        }

        protected override void RemoveItem(int index)
        {
            PdfType3Glyph glyph = this[index];

            base.RemoveItem(index);

            string glyphName = String.Format("/{0:x02}", glyph.GlyphCode);
            charProcs.RemoveKey(glyphName);
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            charProcs.BackingDictionary.Clear();
        }
	}
}
