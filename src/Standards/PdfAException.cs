using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Represents an error during validation, restriction check or check after correction.
	/// </summary>
	public class PdfAException : PdfException
	{
		/// <summary>
		/// Set once in the constructor and read-only afterwards.
		/// </summary>
		private PdfAError errorCodeField;

		/// <summary>
		/// Initializes new instance of the PdfAException class.
		/// </summary>
		/// <param name="errorCode">
		/// Exception error code.
		/// </param>
		/// <param name="message">
		/// Exception message text.
		/// </param>
		public PdfAException(PdfAError errorCode, string message)
			: base(message)
		{
			// The code identifies the kind of failure; the message text is passed to the base
			// exception.
			errorCodeField = errorCode;
		}

		/// <summary>
		/// Gets exception error code.
		/// </summary>
		public PdfAError ErrorCode
		{
			get
			{
				return errorCodeField;
			}
		}
	}
}
