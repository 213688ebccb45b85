using System.Collections.Generic;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class TextFileContext : PdfFontMetrics
	{
		/// <summary>
		/// Initializes a new instance of the TextFileContext class
		/// </summary>
		internal TextFileContext(string name, double metric1, double metric2, double metric3, double metric4, double metric5, double metric6, double metric7, double metric8, double metric9, double[] values) : base(name, metric1, metric2, metric3, metric4, metric5, metric6, metric7, metric8, metric9, values)
		{
			widths = new Dictionary<int, double>();
		}
		
		/// <summary>
		/// Gets or sets the widths by character code
		/// </summary>
		internal Dictionary<int, double> CodeWidths
		{
			get { return widths; }
			set { widths = value; }
		}
		
		/// <summary>
		/// Gets or sets the default width
		/// </summary>
		internal double DefaultCodeWidth
		{
			get { return defaultWidth; }
			set { defaultWidth = value; }
		}
		
		internal override int GetCharacterWidth(int code)
		{
			double width = 0;

			if (!widths.TryGetValue(code, out width))
			{
				width = defaultWidth;
			}

			return (int)width;
		}

		private Dictionary<int, double> widths;
		private double                  defaultWidth;
	}
}
