namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Stores quiet-zone sizes; the barcode classes multiply them by the X dimension, so they count
	/// modules rather than points.
	/// </summary>
	public class PdfBarcodeQuietZones
	{
		private double left;

		protected double right;

		protected double top;

		protected double bottom;

		///<summary>
		/// Initializes a new instance of the PdfBarcodeQuietZones class.
		///</summary>
		public PdfBarcodeQuietZones()
		{
		}

		///<summary>
		/// Gets or sets the left quiet zone.
		///</summary>
		public double Left
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
			}
		}

		///<summary>
		/// Gets or sets the right quiet zone.
		///</summary>
		public double Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
			}
		}

		///<summary>
		/// Gets or sets the top quiet zone.
		///</summary>
		public double Top
		{
			get
			{
				return top;
			}
			set
			{
				top = value;
			}
		}

		///<summary>
		/// Gets or sets the bottom quiet zone.
		///</summary>
		public double Bottom
		{
			get
			{
				return bottom;
			}
			set
			{
				bottom = value;
			}
		}
	}
}
