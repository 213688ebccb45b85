/*
 * Holds a word's text, the fragments that make it up, and four corners spanning the whole word.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public class PdfTextWord
    {
        string _text;
        PdfTextFragmentCollection _fragments;
        PdfPoint[] _corners;

        internal PdfTextWord(string text)
        {
            _text = text;
            // The corner slots stay unset until TextFragments is assigned.
            _corners = new PdfPoint[4];
        }

        public string Text { get { return _text; } }

        /// <summary>
        /// Assigning fragments also sets the word corners as new PdfPoint instances: corners 0 and
        /// 3 from the first fragment, and 1 and 2 from the last. The list must hold at least one
        /// fragment.
        /// </summary>
        public PdfTextFragmentCollection TextFragments { get { return _fragments; } internal set { _fragments = value;
                _corners[0] = new PdfPoint(_fragments[0].FragmentCorners[0]);
                _corners[3] = new PdfPoint(_fragments[0].FragmentCorners[3]);
                _corners[1] = new PdfPoint(_fragments[_fragments.Count - 1].FragmentCorners[1]);
                _corners[2] = new PdfPoint(_fragments[_fragments.Count - 1].FragmentCorners[2]);
            } }

        public PdfPoint[] WordCorners { get { return _corners; } }

        public override string ToString() { return _text; }
    }
}
