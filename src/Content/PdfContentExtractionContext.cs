/*
 * Holds two per-extraction helpers, a ResourceProvider and a DatabaseScope, both created with a
 * null argument when the context is built and exposed only internally. The public
 * TextExtractionOptions property has no field of its own: it reads and writes the options held on
 * the ResourceProvider.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
    public class PdfContentExtractionContext
    {
        private readonly ResourceProvider textContext;
        private readonly DatabaseScope visualObjectContext;

        public PdfContentExtractionContext()
        {
            textContext = new ResourceProvider(null);
            visualObjectContext = new DatabaseScope(null);
        }

        internal ResourceProvider TextContext
        {
            get => textContext;
        }

        public PdfTextExtractionOptions TextExtractionOptions
        {
            set => textContext.ExtractionOptions = value;
            get => textContext.ExtractionOptions;
        }

        internal DatabaseScope VisualObjectContext
        {
            get => visualObjectContext;
        }
    }
}
