using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents barcode exceptions.
	/// </summary>
	public class PdfBarcodeException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the PdfBarcodeException class.
		/// </summary>
		/// <param name="message">
		/// The message that describes the error.
		/// </param>
		public PdfBarcodeException(string message) : base(message)
		{
		}
	}
}
