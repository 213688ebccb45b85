using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Abstraction for creating masks.
    /// </summary>
    public abstract class PdfImageMask
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfImageMask"/> class.
        /// </summary>
        public PdfImageMask()
        {
        }

        /// <summary>
        /// Gets cos representation of the mask.
        /// </summary>
        internal virtual PdfCosObject GetMaskCosObject()
        {
            // Null by default, so Mask leaves the image without a mask entry.
            return null;
        }
    }
}
