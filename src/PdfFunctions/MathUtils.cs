namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Numeric helpers of the PDF functions.
	/// </summary>
	internal static class MathUtils
	{
		/// <summary>
		/// Maps x linearly from [xmin, xmax] to [ymin, ymax] (the Interpolate of the PDF function
		/// definitions). An empty source interval maps to ymin.
		/// </summary>
		internal static double Interpolate(double x, double xmin, double xmax, double ymin, double ymax)
		{
			if (xmax == xmin)
			{
				return ymin;
			}

			return ymin + (x - xmin) * (ymax - ymin) / (xmax - xmin);
		}
	}
}
