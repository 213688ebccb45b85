using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging.Tiff
{
    /// <summary>
    /// The exception that is thrown when there is an error during decoding of TIFF image.
    /// </summary>
    public class TiffDecodeException : PdfException
    {
        public TiffDecodeException(string message)
            : base(message)
        {
        }
    }
}
