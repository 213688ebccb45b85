using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A pen whose Color must always be a non-null PdfPatternColor.
	/// </summary>
	public class PdfPatternPen : PdfPen
	{
		private PdfColor m_uncoloredPaintColor;

		/// <summary>
		/// Initializes a new instance of the PdfPatternPen class.
		/// </summary>
		/// <param name="color">The pattern color of the pen.</param>
		/// <param name="width">The width of the pen.</param>
		public PdfPatternPen(PdfPatternColor color, double width)
			: base(color, width)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfPatternPen class from another pattern pen.
		/// </summary>
		/// <param name="pen">The pattern pen from which to create a new instance.</param>
		public PdfPatternPen(PdfPatternPen pen)
			: base(pen)
		{
			this.m_uncoloredPaintColor = pen.m_uncoloredPaintColor;
		}

		/// <summary>
		/// Gets/Sets the color of this pen.
		/// </summary>
		public override PdfColor Color
		{
			get
			{
				return this.color;
			}

			set
			{
				if (value == null)
				{
					// Unlike the base pen, null is rejected here, so a pattern pen always has a
					// pattern.
					throw new ArgumentNullException("Color", "Pattern color cannot be null.");
				}
				else if (!(value is PdfPatternColor))
				{
					throw new ArgumentException("Only a pattern color can be used with a pattern pen.");
				}

				this.color = value;
			}
		}

		/// <summary>
		/// Gets/Sets uncolored pattern paint color.
		/// </summary>
		public PdfColor UncoloredPatternPaintColor
		{
			get
			{
				return m_uncoloredPaintColor;
			}
			set
			{
				// Null is allowed and clears the paint color; a pattern inside a pattern is
				// rejected.
				if (value is PdfPatternColor)
				{
					throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
				}

				this.m_uncoloredPaintColor = value;
			}
		}
	}
}
