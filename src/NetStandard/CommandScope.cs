using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class CommandScope : PdfFontMetrics
	{
		/// <summary>
		/// Initializes a new instance of the CommandScope class
		/// </summary>
		internal CommandScope(string name, double metric1, double metric2, double metric3, double metric4, double metric5, double metric6, double metric7, double metric8, double metric9, double[] values) : base(name, metric1, metric2, metric3, metric4, metric5, metric6, metric7, metric8, metric9, values)
		{
			widths = new int[256];
		}
		
		/// <summary>
		/// Gets or sets the widths by character code
		/// </summary>
		internal int[] UnregisterServer
		{
			get { return widths; }
			set { widths = value; }
		}
		
		internal override int GetCharacterWidth(int code)
		{
			int width = 0;

			if (code >= 0 && code < widths.Length)
			{
				width = widths[code];
			}

			return width;
		}

		private int[] widths;
	}
}
