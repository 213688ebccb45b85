/*
 * Carries the settings for one text extraction: an optional visual bounding rectangle, an internal
 * rectangle in standard coordinates, and whether partial matches are included.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public class PdfTextExtractionOptions
    {
        private PdfVisualRectangle _visualExtractionBounds;
        private PdfStandardRectangle _extractionBounds;
        private bool _includePartialMatches;

        public PdfTextExtractionOptions()
        {
            // Partial matches are on by default, and the rectangle constructor chains to this one
            // so it keeps that default.
            _includePartialMatches = true;
        }

        public PdfTextExtractionOptions(PdfVisualRectangle visualExtractionBounds) : this()
        {
            _visualExtractionBounds = visualExtractionBounds;
        }

        public PdfVisualRectangle VisualExtractionBounds { get { return _visualExtractionBounds; } set { _visualExtractionBounds = value; } }

        internal PdfStandardRectangle ExtractionBounds { get { return _extractionBounds; } set { _extractionBounds = value; } }

        public bool IncludePartialMatches { get { return _includePartialMatches; } set { _includePartialMatches = value; } }
    }
}
