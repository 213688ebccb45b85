using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Encapsulates a PDF transparency group (a group XObject with subtype /Transparency).
	/// </summary>
	public class PdfTransparencyGroup : PdfGroupXObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfTransparencyGroup"/> class.
		/// </summary>
		public PdfTransparencyGroup()
		{
			this.cosGroup[PdfNames.S] = new PdfCosName("/Transparency");
		}

		internal PdfTransparencyGroup(PdfCosDictionary cosGroup)
			: base(cosGroup)
		{
		}
	}
}
