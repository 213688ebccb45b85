using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents JAN-13 barcode.
	/// </summary>
	public class PdfJan13Barcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfJan13Barcode class.
		/// </summary>
		public PdfJan13Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfJan13Barcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfJan13Barcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfJan13Barcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// The two-digit prefix plus 10 data digits gives 12 digits; the EAN check digit makes
			// 13.
			separateCheckDigit = false;
			splitData = true;
			requiredLength = new int[] { 10 };
			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		/// <summary>
		/// Get the prefix to use before data encoding.
		/// </summary>
		/// <returns>The prefix to use before data encoding.</returns>
		protected override string GetDataPrefix()
		{
			// This is prepended to the 10 digits the user supplies, so users must not include it
			// themselves.
			return "49";
		}
	}
}
