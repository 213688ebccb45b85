using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents ISSN EAN-13 barcode.
	/// </summary>
	public class PdfIssnBarcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfIssnBarcode class.
		/// </summary>
		public PdfIssnBarcode()
		{
		}
		/// <summary>
		/// Initializes a new instance of the PdfIssnBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfIssnBarcode(string data) : base(data)
		{
		}
		/// <summary>
		/// Initializes shared resources for all instances of the PdfIssnBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// The prefix plus 9 data digits gives 12 digits; the EAN check digit makes 13.
			separateCheckDigit = false;
			splitData = true;
			requiredLength = new int[] { 9 };
			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		/// <summary>
		/// Get the prefix to use before data encoding.
		/// </summary>
		/// <returns>The prefix to use before data encoding.</returns>
		protected override string GetDataPrefix()
		{
			// This is prepended to the 9 digits the user supplies, so users must not include it
			// themselves.
			return "977";
		}
	}
}
