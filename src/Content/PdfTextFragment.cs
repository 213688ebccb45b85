/*
 * Holds one run of extracted text drawn with a single font setup: its text, font name and sizes,
 * pen and brush, font dictionary, four corner points and per-glyph data. Text is derived from the
 * glyphs whenever Glyphs is assigned, and the corners come from the first and last glyph through
 * UpdateCorners. SubFragment cuts a glyph range out into a new fragment that shares the font, pen
 * and brush references. GetEmbeddedFontData walks the font dictionary down to the embedded font
 * program bytes.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public sealed class PdfTextFragment
    {
        string _text;
        string _postScriptFontName;
        double _fontSize, _transformedFontSize;
        PdfPoint[] _quad;
        PdfTextGlyphCollection _glyphs;
        PdfPen _strokePen;
        PdfBrush _fillBrush;
        PdfCosDictionary _fontDictionary;

        internal PdfTextFragment()
        {
            // Four corner slots are created up front so UpdateCorners can write into them by
            // index.
            _quad = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
        }

        public string Text { get { return _text; } internal set { _text = value; } }

        public string PostScriptFontName { get { return _postScriptFontName; } internal set { _postScriptFontName = value; } }

        /// <summary>
        /// Turns the PostScript name into a family name followed by style tags. Oblique is first
        /// rewritten to Italic, then style suffixes are stripped in a fixed order, then a trailing
        /// MT and PS and the first inner MT- are removed. Example: SampleSansPSMT-Bold loses -Bold,
        /// then MT, then PS, giving SampleSans/Bold.
        /// </summary>
        public string FriendlyFontName
        {
            get
            {
                var friendlyName = _postScriptFontName;
                bool bold = false, italic = false, semibold = false;
                // Both oblique spellings are turned into Italic so the suffix checks below only
                // need the Italic forms.
                if (friendlyName.IndexOf("-BoldOblique") != -1)
                {
                    friendlyName = friendlyName.Replace("-BoldOblique", "-BoldItalic");
                }
                if (friendlyName.IndexOf("-Oblique") != -1)
                {
                    friendlyName = friendlyName.Replace("-Oblique", "-Italic");
                }
                // Each check runs once in this order, so Name-Bold-Italic ends as
                // Name-Bold/Italic: -Italic is removed only after the -Bold check has already been
                // passed.
                if (friendlyName.EndsWith("-BoldItalic"))
                {
                    bold = true; italic = true;
                    friendlyName = friendlyName.Remove(friendlyName.Length - 11, 11);
                }
                if (friendlyName.EndsWith("-Bold"))
                {
                    bold = true;
                    friendlyName = friendlyName.Remove(friendlyName.Length - 5, 5);
                }
                if (friendlyName.EndsWith("-SemiBold"))
                {
                    semibold = true;
                    friendlyName = friendlyName.Remove(friendlyName.Length - 9, 9);
                }
                if (friendlyName.EndsWith("-Italic"))
                {
                    italic = true;
                    friendlyName = friendlyName.Remove(friendlyName.Length - 7, 7);
                }
                if (friendlyName.EndsWith("MT"))
                {
                    friendlyName = friendlyName.Remove(friendlyName.Length - 2, 2);
                }
                if (friendlyName.EndsWith("PS"))
                {
                    friendlyName = friendlyName.Remove(friendlyName.Length - 2, 2);
                }
                // Only the first MT- found inside the name is removed.
                int index = friendlyName.IndexOf("MT-");
                if (index != -1)
                {
                    friendlyName = friendlyName.Remove(index, 3);
                }
                if (bold)
                    friendlyName += "/Bold";
                if (semibold)
                    friendlyName += "/SemiBold";
                if (italic)
                    friendlyName += "/Italic";
                return friendlyName;
            }
        }

        /// <summary>
        /// Setting FontSize also resets TransformedFontSize to the same value, so
        /// TransformedFontSize must be assigned after FontSize, as SubFragment does.
        /// </summary>
        public double FontSize { get { return _fontSize; } internal set { _fontSize = value; _transformedFontSize = _fontSize; } }

        public double TransformedFontSize { get { return _transformedFontSize; } internal set { _transformedFontSize = value; } }

        public PdfPoint[] FragmentCorners { get { return _quad; } internal set { _quad = value; } }

        public PdfTextGlyphCollection Glyphs
        {
            get { return _glyphs; }
            // Text is rebuilt here by joining every glyph's Text in order; later InsertGlyph or
            // RemoveGlyphAt calls on the collection do not refresh it.
            internal set
            {
                _glyphs = value;
                StringBuilder t = new StringBuilder();
                for (int i = 0; i < _glyphs.Count; i++)
                    t = t.Append(_glyphs[i].Text);
                _text = t.ToString();
            }
        }

        public PdfPen Pen { get { return _strokePen; } internal set { _strokePen = value; } }

        public PdfBrush Brush { get { return _fillBrush; } internal set { _fillBrush = value; } }

        internal PdfCosDictionary FontDictionary { get { return _fontDictionary; } set { _fontDictionary = value; } }

        public override string ToString() { return _text; }

        /// <summary>
        /// Returns the raw font data for the embedded font used in the text fragment.
        /// </summary>
        /// <returns>The raw font data of the embedded font used in the text fragment or NULL if the font is not embedded.</returns>
        public byte[] GetEmbeddedFontData()
        {
            // Stays null when no font descriptor or font file stream is found.
            byte[] result = null;

            PdfCosDictionary fontDictionary = _fontDictionary;
            // For a font with a DescendantFonts array, the first descendant's dictionary is the
            // one searched; an empty array leaves the top-level dictionary in use.
            PdfCosArray fonts = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
            if (fonts != null)
            {
                if (fonts.Length > 0)
                    fontDictionary = fonts[0] as PdfCosDictionary;
            }

            if (fontDictionary != null)
            {
                PdfCosDictionary fontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                if (fontDescriptor != null)
                {
                    // The keys are tried in the order FontFile, FontFile2, FontFile3, and the
                    // first stream found wins.
                    PdfCosStream fontData = fontDescriptor[PdfNames.FontFile] as PdfCosStream;
                    if (fontData == null)
                        fontData = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
                    if (fontData == null)
                        fontData = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;
                    if (fontData != null)
                    {
                        PdfStream fontStream = fontData.DecodedStream;
                        result = new byte[fontStream.Length];
                        int rc = fontStream.Read(result, 0, result.Length);
                        // The decoded stream is rewound after reading so a later reader starts at
                        // its beginning.
                        fontStream.Position = 0;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Clamps start to zero and count so the range ends at the last glyph. Example: with 5
        /// glyphs, start 3 and count 4 becomes count 2 and takes glyphs 3 and 4. A range covering
        /// every glyph returns this same instance instead of a new fragment.
        /// </summary>
        internal PdfTextFragment SubFragment(int start, int count)
        {
            if (start < 0)
                start = 0;

            if (start + count > _glyphs.Count)
                count = _glyphs.Count - start;

            if (start == 0)
            {
                if (count == _glyphs.Count)
                {
                    return this;
                }
            }

            var fragment = new PdfTextFragment();
            fragment.PostScriptFontName = _postScriptFontName;
            fragment.FontSize = _fontSize;
            fragment.TransformedFontSize = _transformedFontSize;
            fragment.FontDictionary = _fontDictionary;
            fragment.Pen = _strokePen;
            fragment.Brush = _fillBrush;
            List<PdfTextGlyph> list = new List<PdfTextGlyph>();
            for (int i = start; i < start + count; i++)
            {
                list.Add(_glyphs[i]);
            }
            // Assigning Glyphs also fills the new fragment's Text; the glyph objects themselves
            // are shared with this fragment.
            fragment.Glyphs = new PdfTextGlyphCollection(list);

            // Corners must be refreshed after Glyphs is set, because they are taken from the first
            // and last glyph of the new range.
            fragment.UpdateCorners();

            return fragment;
        }

        /// <summary>
        /// Takes corners 0 and 3 from the first glyph and corners 1 and 2 from the last, so the
        /// quad runs from the start edge of the first glyph to the end edge of the last. With no
        /// glyphs, all four become the origin. It writes into the existing array, so anyone holding
        /// FragmentCorners sees the change.
        /// </summary>
        internal void UpdateCorners()
        {
            if (_glyphs.Count > 0)
            {
                _quad[0] = _glyphs[0].GlyphCorners[0];
                _quad[1] = _glyphs[_glyphs.Count - 1].GlyphCorners[1];
                _quad[2] = _glyphs[_glyphs.Count - 1].GlyphCorners[2];
                _quad[3] = _glyphs[0].GlyphCorners[3];
            }
            else
            {
                _quad[0] = new PdfPoint(0, 0);
                _quad[1] = new PdfPoint(0, 0);
                _quad[2] = new PdfPoint(0, 0);
                _quad[3] = new PdfPoint(0, 0);
            }
        }
    }
}
