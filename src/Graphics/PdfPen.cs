using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPen
	{
		protected PdfColor color;
		private double m_width;
		private PdfLineJoin m_lineJoin;
		private PdfLineCap m_lineCap;
		private double m_dashPhase;
		private double[] m_dashPattern;

		/// <summary>
		/// Initializes a new instance of the PdfPen class with the specified color and width.
		/// </summary>
		/// <param name="color">The color of this pen.</param>
		/// <param name="width">The width of this pen.</param>
		public PdfPen(PdfColor color, double width)
		{
			// Assigning through the virtual setter lets subclasses validate the color during
			// construction.
			Color = color;
			Width = width;

			LineJoin = PdfLineJoin.Miter;
			LineCap = PdfLineCap.Flat;

			DashOffset = 0;
			// A null pattern means a solid line and also resets the offset to 0.
			DashPattern = null;
		}

		/// <summary>
		///  Initializes a new instance of the pen class.
		/// </summary>
		public PdfPen()
			: this(new PdfRgbColor(), 1.0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the pen class from another one.
		/// </summary>
		/// <param name="pen">The pen from which to create a new instance.</param>
		public PdfPen(PdfPen pen)
		{
			if (pen == null)
			{
				throw new ArgumentNullException("pen");
			}

			// Copying a pattern pen into a plain pen would give it a pattern color that PdfPen
			// forbids.
			if (pen is PdfPatternPen && !(this is PdfPatternPen))
			{
				throw new ArgumentException("A pen cannot created from a pattern pen.");
			}

			if (pen.Color != null)
			{
				// Color and dash array are deep-copied so changing the copy does not change the
				// source pen.
				this.color = pen.Color.Copy();
			}
			this.m_width = pen.Width;
			this.m_lineJoin = pen.LineJoin;
			this.m_lineCap = pen.LineCap;

			if (pen.DashPattern != null)
			{
				this.m_dashPattern = (double[])pen.DashPattern.Clone();
			}

			this.m_dashPhase = pen.DashOffset;
		}

		/// <summary>
		///  Gets or sets the color of this pen.
		/// </summary>
		public virtual PdfColor Color
		{
			get { return color; }
			set
			{
				if (value is PdfPatternColor)
				{
					throw new ArgumentException("A pattern color can be used only with a pattern pen.");
				}

				color = value;
			}
		}

		/// <summary>
		///  Gets or sets the width of this pen.
		/// </summary>
		public double Width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		/// <summary>
		///  Gets or sets the join style of this pen.
		/// </summary>
		public PdfLineJoin LineJoin
		{
			get { return m_lineJoin; }
			set { m_lineJoin = value; }
		}

		/// <summary>
		///  Gets or sets the cap style of this pen.
		/// </summary>
		public PdfLineCap LineCap
		{
			get { return m_lineCap; }
			set { m_lineCap = value; }
		}

		/// <summary>
		///  Gets or sets the dash offset of this pen.
		/// </summary>
		public double DashOffset
		{
			get { return m_dashPhase; }
			set { m_dashPhase = value; }
		}

		/// <summary>
		///  Gets or sets the dashPattern of this pen.
		/// </summary>
		public double[] DashPattern
		{
			get { return m_dashPattern; }
			set
			{
				m_dashPattern = value;
				// Clearing the pattern also resets the phase; setting an offset alone has no
				// effect on a solid line.
				if (m_dashPattern == null)
				{
					m_dashPhase = 0.0;
				}
			}
		}
	}


}
