using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging.Png
{
    /// <summary>
    /// The exception that is thrown when there is an error during decoding of PNG image.
    /// </summary>
    public class PngDecodeException : PdfException
    {
        /// <summary>
        /// The message says which part of the PNG was invalid.
        /// </summary>
        public PngDecodeException(string message)
            : base(message)
        {
        }
    }
}
