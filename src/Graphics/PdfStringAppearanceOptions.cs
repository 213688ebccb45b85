namespace Mivoza.Pdf.Graphics
{
	public class PdfStringAppearanceOptions
	{
		private PdfFont m_font;
		private PdfPen m_pen;
		private PdfBrush m_brush;

		public PdfStringAppearanceOptions()
		{
			this.m_font = null;
			this.m_pen = null;
			// Black fill, no outline and no font by default. The three-argument constructor
			// accepts nulls.
			this.m_brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
		}

		public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
		{
			this.m_font = font;
			this.m_pen = pen;
			this.m_brush = brush;
		}

		/// <summary>
		/// Gets or sets an object that defines the text font/typeface of an annotation.
		/// </summary>
		public PdfFont Font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		/// <summary>
		/// Gets or sets an object that determines how an annotation is outlined.
		/// </summary>
		public PdfPen Pen
		{
			get { return m_pen; }
			set { m_pen = value; }
		}

		/// <summary>
		/// Gets or sets an object that determines how the inside of an annotation is filled.
		/// </summary>
		public PdfBrush Brush
		{
			get { return m_brush; }
			set { m_brush = value; }
		}
	}
}
