using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Thrown when a page content stream cannot be parsed.
	/// </summary>
	public class PdfInvalidPageContentException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the PdfInvalidPageContentException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfInvalidPageContentException(string message) : base(message)
		{
		}
	}
}
