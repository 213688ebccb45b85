using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Represents collection of exceptions raised during validation, restriction check or check after correction.
	/// </summary>
	public class PdfAExceptionCollection : ReadOnlyCollection<PdfAException>
	{
		/// <summary>
		/// Initializes new instance of the PdfAExceptionCollection class.
		/// </summary>
		/// <param name="innerExceptions">
		/// Collection of exceptions, inner exceptions reference.
		/// </param>
		internal PdfAExceptionCollection(List<PdfAException> innerExceptions)
			: base(innerExceptions)
		{
		}
	}
}
