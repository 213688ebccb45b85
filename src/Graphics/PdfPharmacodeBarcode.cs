/*
 * Encodes an integer from 3 to 131070 as a row of wide and narrow bars, with start and stop
 * symbols set to 0. GetDataToEncode turns the number into a string of '0' and '1'. RenderSymbol
 * then draws '0' as a wide bar and '1' as a narrow one, using WideToNarrowRatio for the wide
 * width.
 */
using System;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPharmacodeBarcode : Pdf1DBarcode
	{
		protected double wideToNarrowRatio;

		public PdfPharmacodeBarcode()
		{
		}

		public PdfPharmacodeBarcode(string data) : base(data)
		{
		}

		public double WideToNarrowRatio
		{
			get
			{
				return wideToNarrowRatio;
			}
			set
			{
				wideToNarrowRatio = value;
			}
		}

		public double IntercharacterSpaceSize
		{
			get
			{
				return intercharacterGapSize;
			}
			set
			{
				intercharacterGapSize = value;
			}
		}

		protected override void Initialize()
		{
			startSymbol = (char) 0;
			stopSymbol = (char) 0;
			xDimension = 1.44f;
			wideToNarrowRatio = 3.0;
			intercharacterGapSize = 2.8f;
			allowedSymbols = "0123456789";

			symbolTable['0'] = new SelectionQueue('0', 0, new byte[] { 3 });
			symbolTable['1'] = new SelectionQueue('1', 1, new byte[] { 1 });
		}

		/// <summary>
		/// Draws the bar of a symbol and returns the horizontal space it takes.
		/// </summary>
		/// <param name="symbol">The symbol to draw.</param>
		/// <param name="x">Horizontal position.</param>
		/// <param name="y">Vertical position.</param>
		/// <param name="height">Bar height.</param>
		/// <param name="barWidth">Narrow bar width.</param>
		internal override double RenderSymbol(char symbol, double x, double y, double height, double barWidth)
		{
			SelectionQueue meta = symbolTable[symbol];
			double initialX = x;
			x = left + x;

			if (meta.BarWidths[0] > 1)
			{
				// The bar is shrunk by barWidthReduction, with half taken from each side, while x
				// still advances by the full width.
				barcodeRenderer.FillBar(x + (barWidthReduction / 2.0), y, barWidth * wideToNarrowRatio - barWidthReduction, height, barColor);
				x = x + (barWidth * wideToNarrowRatio);
			}
			else
			{
				barcodeRenderer.FillBar(x + (barWidthReduction / 2.0), y, barWidth - barWidthReduction, height, barColor);
				x = x + barWidth;
			}

			// Returns only the advance from the caller's x, because left is removed again.
			return x - left - initialX;
		}

		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder output = new StringBuilder();
			int value = Int32.Parse(originalData);

			// Each step takes a digit of 1 or 2 off the low end: odd gives '1', even gives '0'.
			// For 5: odd gives "1" and leaves 2; even gives "01" and leaves 0. So 3 gives "11" and
			// 131070 gives sixteen '0'.
			while (value != 0)
			{
				if ((value % 2) == 0)
				{
					output.Insert(0, "0");
					value = (value - 2) / 2;
				}
				else
				{
					output.Insert(0, "1");
					value = (value - 1) / 2;
				}
			}

			return output.ToString();
		}

		protected internal override bool ValidateData(string rawData)
		{
			bool result = base.ValidateData(rawData);

			if (result)
			{
				int value;
				result = Int32.TryParse(rawData, out value) && value >= 3 && value <= 131070; //NOTE: 17 bits
			}

			return result;
		}
	}
}
