/*
 * Sets up the k operator, which sets the nonstroking color to a CMYK value. Each component is
 * clamped to the range 0 to 1 when it is set, and the components are written in C M Y K order
 * ahead of the operator name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetCmykFillOperator : PdfContentStreamOperator
	{
		private double cyan;

		private double magenta;

		private double yellow;

		private double black;

		public PdfSetCmykFillOperator()
			: base(PdfContentStreamOperatorType.SetCmykFill)
		{
		}

		public PdfSetCmykFillOperator(double c, double m, double y, double k)
			: base(PdfContentStreamOperatorType.SetCmykFill)
		{
			// Assigning through the properties applies the clamping here too, so new
			// PdfSetCmykFillOperator(1.5, -0.2, 0.3, 0) stores 1, 0, 0.3 and 0.
			C = c;
			M = m;
			Y = y;
			K = k;
		}

		public double C
		{
			get
			{
				return cyan;
			}
			set
			{
				// NaN fails both comparisons and is stored unchanged.
				cyan = ((value < 0.0) ? 0.0 : ((value > 1.0) ? 1.0 : value));
			}
		}

		public double M
		{
			get
			{
				return magenta;
			}
			set
			{
				magenta = ((value < 0.0) ? 0.0 : ((!(value > 1.0)) ? value : 1.0));
			}
		}

		public double Y
		{
			get
			{
				return yellow;
			}
			set
			{
				yellow = ((value < 0.0) ? 0.0 : ((!(value > 1.0)) ? value : 1.0));
			}
		}

		public double K
		{
			get
			{
				return black;
			}
			set
			{
				black = ((value < 0.0) ? 0.0 : ((value > 1.0) ? 1.0 : value));
			}
		}

		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[4]
			{
				cyan,
				magenta,
				yellow,
				black
			});
			base.WriteOperatorTo(stream);
		}
	}
}
