using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Thrown when a document's encryption cannot be handled.
	/// </summary>
	public class PdfEncryptionException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the PdfEncryptionException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfEncryptionException(string message) : base(message)
		{
		}
	}
}
