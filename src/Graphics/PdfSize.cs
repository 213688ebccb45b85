using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfSize
	{
		private double width;
		private double height;

		/// <summary>
		///  Initializes a new instance of the PdfSize class.
		/// </summary>
		public PdfSize()
		{
			width = 0;
			height = 0;
		}

		/// <summary>
		///  Initializes a new instance of the PdfSize class.
		/// </summary>
		public PdfSize(double width, double height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Gets/Sets width of object.
		/// </summary>
		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		/// <summary>
		/// Gets/Sets height of object.
		/// </summary>
		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		/// <summary>
		/// Uses the current culture, so the decimal separator may be a comma.
		/// </summary>
		public override string ToString()
		{
			return String.Format("[{0:0.########}, {1:0.########}]", width, height);
		}
	}
}
