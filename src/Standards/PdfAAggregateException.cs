using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Represents collection of exceptions raised during validation, restriction check or check after correction.
	/// </summary>
	public class PdfAAggregateException : PdfAException
	{
		/// <summary>
		/// Never null once constructed; holds the grouped errors that this exception reports as
		/// one.
		/// </summary>
		private PdfAExceptionCollection innerExceptionsField;

		/// <summary>
		/// Initializes new instance of the PdfAAggregateException class.
		/// </summary>
		/// <param name="errorCode">
		/// Base exception error code.
		/// </param>
		/// <param name="message">
		/// Base exception message text.
		/// </param>
		/// <param name="innerExceptions">
		/// Collection of exceptions.
		/// </param>
		internal PdfAAggregateException(PdfAError errorCode, string message, List<PdfAException> innerExceptions)
			: base(errorCode, message)
		{
			// Wraps the caller's list without copying, so later changes to that list show through
			// InnerExceptions.
			innerExceptionsField = new PdfAExceptionCollection(innerExceptions);
		}

		/// <summary>
		/// Returns collection of exceptions raised during validation, restriction check or check after correction.
		/// </summary>
		public PdfAExceptionCollection InnerExceptions
		{
			get
			{
				return innerExceptionsField;
			}
		}
	}
}
