using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines the color used to fill the interiors of shapes and text.
	/// </summary>
	public class PdfBrush
	{
		protected PdfColor color;

		/// <summary>
		/// Initializes a new instance of the PdfBrush class with black color.
		/// </summary>
		public PdfBrush()
			: this(new PdfRgbColor())
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfBrush class with the specified color.
		/// </summary>
		/// <param name="color">The color of this brush.</param>
		public PdfBrush(PdfColor color)
		{
			// The virtual setter lets subclasses validate the color during construction.
			Color = color;
		}

		/// <summary>
		///  Gets or sets the color of this brush.
		/// </summary>
		public virtual PdfColor Color
		{
			get { return color; }
			set
			{
				if (value is PdfPatternColor)
				{
					throw new ArgumentException("A pattern color can be used only with a pattern brush.");
				}

				color = value;
			}
		}
	}
}
