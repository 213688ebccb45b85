using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// A brush whose Color must always be a non-null PdfPatternColor; the setter enforces this.
	/// </summary>
	public class PdfPatternBrush : PdfBrush
	{
		private PdfColor m_uncoloredPaintColor;

		/// <summary>
		/// Initializes a new instance of the PdfPatternBrush class.
		/// </summary>
		/// <param name="color">The pattern color.</param>
		public PdfPatternBrush(PdfPatternColor color)
			: base(color)
		{
		}

		/// <summary>
		/// Gets/Sets the color of this brush.
		/// </summary>
		public override PdfColor Color
		{
			get
			{
				return this.color;
			}

			set
			{
				// The base PdfPen/PdfBrush setter rejects pattern colors, so this override swaps
				// the rule: only pattern colors are allowed.
				if (value == null)
				{
					throw new ArgumentNullException("Color", "Pattern color cannot be null.");
				}
				else if (!(value is PdfPatternColor))
				{
					throw new ArgumentException("Only a pattern color can be used with a pattern brush.");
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
				// Null is allowed and clears the paint color. Nesting a pattern is rejected.
				if (value is PdfPatternColor)
				{
					throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
				}

				this.m_uncoloredPaintColor = value;
			}
		}
	}
}
