/*
 * Holds the parsing context shared by a StoreResolver and every nested form parser it creates: the
 * resource dictionary in force, caches of text decoders and font metrics keyed by font dictionary,
 * the encodings given to new decoders, and the extraction options.
 */
using System.Collections.Generic;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    internal class ResourceProvider
    {

        internal ResourceProvider(PdfCosDictionary resources)
        {
            resourcesDictionary = resources;


            fontDecoders = new Dictionary<PdfCosDictionary, PdfFontTextDecoder>();
            fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
        }

        /// <summary>
        /// Set to a form XObject while that form is parsed and restored afterwards, so name lookups
        /// use the form's resources.
        /// </summary>
        internal PdfCosDictionary CurrentResources
        {
            get { return resourcesDictionary; }
            set { resourcesDictionary = value; }
        }

        internal Dictionary<PdfCosDictionary, PdfFontTextDecoder> FontDecoders
        {
            get { return fontDecoders; }
        }

        internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetricsByFont
        {
            get { return fontMetrics; }
        }

        internal PdfEncodingCollection FontEncodings
        {
            get { return encodings; }
            set { encodings = value; }
        }

        internal PdfTextExtractionOptions ExtractionOptions
        {
            get { return extractionOptions; }
            set { extractionOptions = value; }
        }

        private PdfCosDictionary resourcesDictionary;
        private Dictionary<PdfCosDictionary, PdfFontTextDecoder> fontDecoders;
        private Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;
        private PdfEncodingCollection encodings;
        private PdfTextExtractionOptions extractionOptions;
    }
}
