using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Thrown when a PDF file holds invalid data.
	/// </summary>
	public class PdfInvalidDataException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the PdfInvalidDataException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfInvalidDataException(string message) : base(message)
		{
		}
	}
}
