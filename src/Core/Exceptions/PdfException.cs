using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Base class of the exceptions thrown by the library.
	/// </summary>
	public class PdfException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the PdfException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfException(string message) : base(message)
		{
		}
	}
}
