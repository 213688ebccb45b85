/*
 * Describes the re operator, which appends a closed rectangle subpath with its corner at (X, Y)
 * and the given width and height. Values are not checked, so a negative width or height passes
 * through to the output unchanged.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfRectangleOperator : PdfContentStreamOperator
	{
		private double x;

		private double y;

		private double width;

		private double height;

		public PdfRectangleOperator()
			: base(PdfContentStreamOperatorType.Rectangle)
		{
		}

		public PdfRectangleOperator(double x, double y, double width, double height)
			: base(PdfContentStreamOperatorType.Rectangle)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
			}
		}

		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
			}
		}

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
		/// Operand order is x y width height, then re; for example, 10 10 100 50 re.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[4]
			{
				x,
				y,
				width,
				height
			});
			base.WriteOperatorTo(stream);
		}
	}
}
