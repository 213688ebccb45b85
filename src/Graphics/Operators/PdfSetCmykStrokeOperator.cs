/*
 * Builds the K operator, which sets the stroking color to a CMYK value. It matches the fill
 * version, with each component clamped when set and the four written in C M Y K order ahead of the
 * name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetCmykStrokeOperator : PdfContentStreamOperator
	{
		private double cyan;
		private double magenta;
		private double yellow;
		private double black;

		public PdfSetCmykStrokeOperator()
			: base(PdfContentStreamOperatorType.SetCmykStroke)
		{
		}

		public PdfSetCmykStrokeOperator(double c, double m, double y, double k)
			: base(PdfContentStreamOperatorType.SetCmykStroke)
		{
			// Assigning through the properties clamps the constructor arguments as well; for
			// example, 2 becomes 1.
			this.C = c;
			this.M = m;
			this.Y = y;
			this.K = k;
		}

		public double C
		{
			get
			{
				return cyan;
			}
			set
			{
				// Values below 0 become 0 and values above 1 become 1; NaN fails both tests and is
				// stored unchanged.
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
				magenta = ((value < 0.0) ? 0.0 : ((value > 1.0) ? 1.0 : value));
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
				yellow = ((value < 0.0) ? 0.0 : ((value > 1.0) ? 1.0 : value));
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

		/// <summary>
		/// Writes the four clamped components, then K.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[4]
			{
				this.cyan,
				this.magenta,
				this.yellow,
				this.black
			});
			base.WriteOperatorTo(stream);
		}
	}
}
