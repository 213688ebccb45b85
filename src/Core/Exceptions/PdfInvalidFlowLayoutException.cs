using System;

namespace Mivoza.Pdf.Core.Exceptions
{
	/// <summary>
	/// Thrown when flow content cannot be laid out.
	/// </summary>
	public class PdfInvalidFlowLayoutException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the PdfInvalidFlowLayoutException class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PdfInvalidFlowLayoutException(string message) : base(message)
		{
		}
	}
}
