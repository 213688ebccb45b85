using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Thrown when the password given for an encrypted document is wrong.
	/// </summary>
	public class PdfInvalidPasswordException : PdfEncryptionException
	{
		/// <summary>
		/// Initializes a new instance of the PdfInvalidPasswordException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfInvalidPasswordException(string message) : base(message)
		{
		}
	}
}
