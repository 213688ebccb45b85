/*
 * Pairs the matched text with the fragments it spans and derives one bounding box for the whole
 * match.
 */
using Mivoza.Pdf.Graphics;
using System;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public class PdfTextSearchResult
    {
        string _text;
        PdfTextFragmentCollection _fragments;

        internal PdfTextSearchResult(string text)
        {
            _text = text;
        }

        public string Text { get { return _text; } }

        public PdfTextFragmentCollection TextFragments { get { return _fragments; } internal set { _fragments = value; } }

        /// <summary>
        /// Builds an axis-aligned box from the start corners of the first fragment and the end
        /// corners of the last, taking the smallest X and Y as left and top. Example: a=(10,20),
        /// b=(10,32), c=(50,20), d=(50,32) give left 10, top 20, width 40, height 12. At least one
        /// fragment must be present.
        /// </summary>
        public PdfVisualRectangle VisualBounds
        {
            get
            {
                var a = _fragments[0].FragmentCorners[0];
                var b = _fragments[0].FragmentCorners[3];
                var c = _fragments[_fragments.Count - 1].FragmentCorners[1];
                var d = _fragments[_fragments.Count - 1].FragmentCorners[2];
                double left = Math.Min(Math.Min(a.X, c.X), Math.Min(d.X, b.X));
                double top = Math.Min(Math.Min(a.Y, c.Y), Math.Min(d.Y, b.Y));
                double right = Math.Max(Math.Max(a.X, c.X), Math.Max(d.X, b.X));
                double bottom = Math.Max(Math.Max(a.Y, c.Y), Math.Max(d.Y, b.Y));
                return new PdfVisualRectangle(left, top, right - left, bottom - top);
            }
        }

        public override string ToString() { return _text; }
    }
}
