/*
 * Holds one decoded glyph: its character code, how many source bytes produced it, its text and its
 * four corner points. Width and Height are the Euclidean lengths of the edges from corner 0 to
 * corner 1 and from corner 0 to corner 3, so they stay correct for rotated text; for corners (0,0)
 * and (3,4) the width is 5.
 */
using Mivoza.Pdf.Graphics;
using System;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public sealed class PdfTextGlyph
    {
        int _charCode, _bytesCount;
        string _text;
        PdfPoint[] _quad;

        internal PdfTextGlyph()
        {
            _quad = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
            // A glyph counts as one source byte unless the decoder marks it as two.
            _bytesCount = 1;
        }

        internal int CharCode { get { return _charCode; } set { _charCode = value; } }

        internal int BytesCount { get { return _bytesCount; } set { _bytesCount = value; } }

        public string Text { get { return _text; } internal set { _text = value; } }

        public PdfPoint[] GlyphCorners { get { return _quad; } internal set { _quad = value; } }

        public double Width
        {
            get { return Math.Sqrt((_quad[0].X - _quad[1].X) * (_quad[0].X - _quad[1].X) + (_quad[0].Y - _quad[1].Y) * (_quad[0].Y - _quad[1].Y)); }
        }

        public double Height
        {
            get { return Math.Sqrt((_quad[0].X - _quad[3].X) * (_quad[0].X - _quad[3].X) + (_quad[0].Y - _quad[3].Y) * (_quad[0].Y - _quad[3].Y)); }
        }

        public override string ToString() { return _text; }
    }
}
