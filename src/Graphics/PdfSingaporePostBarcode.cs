using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Singapore Post barcode.
	/// </summary>
	public class PdfSingaporePostBarcode : PdfRm4sccBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfSingaporePostBarcode class.
		/// </summary>
		public PdfSingaporePostBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSingaporePostBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfSingaporePostBarcode(string data) : base(data)
		{
		}
	}
}
