/*
 * A list of PdfEncoding objects that only code in this assembly can create.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Core.Encodings
{
	public class PdfEncodingCollection : Collection<PdfEncoding>
	{
		#region Constructors and Destructors

		internal PdfEncodingCollection()
		{
		}

		#endregion Constructors and Destructors
	}
}
