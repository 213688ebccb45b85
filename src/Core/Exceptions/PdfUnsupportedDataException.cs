using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Thrown when data in a form the library does not support is met.
	/// </summary>
	public class PdfUnsupportedDataException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the PdfUnsupportedDataException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfUnsupportedDataException(string message) : base(message)
		{
		}
	}
}
