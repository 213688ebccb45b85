using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents KIX barcode.
	/// </summary>
	public class PdfKixBarcode : PdfRm4sccBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfKixBarcode class.
		/// </summary>
		public PdfKixBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfKixBarcode class with the specified data for encoding.
		/// </summary>
		/// <param name="data">The string representation of barcode encoded data.</param>
		public PdfKixBarcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes shared resources for all instances of the PdfKixBarcode class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Zero clears the '(' and ')' start and stop symbols inherited from RM4SCC. Only the
			// bar table and allowed symbols are kept.
			startSymbol = (char) 0;
			stopSymbol = (char) 0;
		}

		/// <summary>
		/// Get the symbols, which represent checksum for the barcode.
		/// </summary>
		/// <returns>An array of characters containing barcode checksum representation.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			// Returning null drops the RM4SCC check symbol, even though enableCheckSum stays true
			// from the base class.
			return null;
		}
	}
}
