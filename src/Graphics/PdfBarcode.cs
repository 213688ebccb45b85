/*
 * Holds the state shared by every barcode: its colors, data, bar module sizes and quiet zones,
 * plus the renderer that draws onto the target graphics. It also defines the virtual hooks that
 * subclasses fill in. Width and Height are recomputed on each read through GetActualWidth and
 * GetActualHeight. Data passes through ValidateData before it is stored, so a subclass must have
 * its validation state ready before Data is set. RenderBars and GetBarsArray help subclasses that
 * build bars from bit patterns instead of a symbol table.
 */
namespace Mivoza.Pdf.Graphics
{
	public abstract class PdfBarcode
	{
		protected double left;

		internal double barcodeTop;

		protected PdfColor backgroundColor;

		protected PdfColor barColor;

		protected PdfColor textColor;

		protected string data;

		internal Mivoza.Pdf.NetStandard.PcitureManager barcodeRenderer;

		private PdfBarcodeQuietZones quietZones;

		protected double xDimension;

		protected double yDimension;

		/// <summary>
		/// These defaults are set before any subclass constructor body runs, so subclasses can
		/// overwrite them; Pdf1DBarcode, for example, resets the left and right quiet zones to 2.
		/// </summary>
		public PdfBarcode()
		{
			backgroundColor = new PdfRgbColor(255, 255, 255);
			barColor = new PdfRgbColor(0, 0, 0);
			textColor = new PdfRgbColor(0, 0, 0);
			barcodeRenderer = new Mivoza.Pdf.NetStandard.PcitureManager();
			xDimension = 0.864;
			yDimension = 50;
			quietZones = new PdfBarcodeQuietZones();
			quietZones.Left = quietZones.Right = quietZones.Top = quietZones.Bottom = 3;
		}

		internal PdfGraphics TargetGraphics
		{
			get
			{
				return barcodeRenderer.TargetGraphics;
			}
			set
			{
				barcodeRenderer.TargetGraphics = value;
			}
		}

		internal double QuietZoneLeft
		{
			get
			{
				return quietZones.Left;
			}
		}

		internal double QuietZoneRight
		{
			get
			{
				return quietZones.Right;
			}
		}

		internal double QuietZoneTop
		{
			get
			{
				return quietZones.Top;
			}
		}

		internal double QuietZoneBottom
		{
			get
			{
				return quietZones.Bottom;
			}
		}

		internal double BarcodeLeft
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
			}
		}

		internal double BarcodeTop
		{
			get
			{
				return barcodeTop;
			}
			set
			{
				barcodeTop = value;
			}
		}

		public double Width
		{
			get
			{
				return GetActualWidth();
			}
		}

		public double Height
		{
			get
			{
				return GetActualHeight();
			}
		}

		public PdfColor BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
			}
		}

		public PdfColor BarColor
		{
			get
			{
				return barColor;
			}
			set
			{
				barColor = value;
			}
		}

		public PdfColor TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
			}
		}

		public string Data
		{
			get
			{
				return data;
			}
			set
			{
				// An invalid value throws and leaves the previous data unchanged.
				if (!(ValidateData(value)))
				{
					throw new System.ArgumentOutOfRangeException("Data", "Unsupported characters in barcode data or invalid data length.");
				}
				data = value;
			}
		}

		public PdfBarcodeQuietZones QuietZones
		{
			get
			{
				return quietZones;
			}
		}

		public double XDimension
		{
			get
			{
				return xDimension;
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException("XDimension", "XDimension cannot be less than or equal to zero.");
				}
				xDimension = value;
			}
		}

		public virtual double YDimension
		{
			get
			{
				return yDimension;
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException("YDimension", "YDimension cannot be less than or equal to zero.");
				}
				yDimension = value;
			}
		}

		protected virtual void Initialize()
		{
		}

		protected virtual double GetActualWidth()
		{
			return 0;
		}

		protected virtual double GetActualHeight()
		{
			return 0;
		}

		protected internal virtual bool ValidateData(string rawData)
		{
			return true;
		}

		protected internal virtual void Render()
		{
		}

		internal virtual double RenderSymbol(char symbol, double currentPosX, double currentPosY, double moduleHeight, double moduleWidth)
		{
			return 0;
		}

		/// <summary>
		/// Entries alternate bar and space, starting with a bar when evenIsBar is true; only bars
		/// are filled, but every entry advances the position. For bars {2, 1, 3}, barWidth 0.5 and
		/// evenIsBar true, it fills 1.0 at left, skips 0.5, fills 1.5 at left + 1.5, and returns
		/// 3.0.
		/// </summary>
		protected internal double RenderBars(byte[] bars, double left, double top, double barWidth, double barHeight, bool evenIsBar)
		{
			double startPos = left;
			bool isBar = evenIsBar;
			for (int i = 0; i < bars.Length; i++)
			{
				if (isBar)
				{
					barcodeRenderer.FillBar(left, top, bars[i] * barWidth, barHeight, barColor);
				}
				left += bars[i] * barWidth;
				isBar = !(isBar);
			}
			return left - startPos;
		}

		/// <summary>
		/// Run-length encodes the low bitCount bits of bitCode, reading from the least significant
		/// bit and filling the array from its end, so the first entry holds the run at the highest
		/// bit; a nonzero stopBarWidth becomes an extra last entry. For bitCode 13 (1101), bitCount
		/// 4, barCount 3 and no stop bar, the result is {2, 1, 1}. barCount must equal the number
		/// of runs: fewer throws IndexOutOfRangeException, and more leaves zero entries at the
		/// start.
		/// </summary>
		protected internal byte[] GetBarsArray(int bitCode, byte bitCount, int barCount, byte stopBarWidth)
		{
			byte[] bars = new byte[stopBarWidth > 0 ? barCount + 1 : barCount];
			int barNumber = bars.Length - 1;
			if (stopBarWidth > 0)
			{
				bars[barNumber] = stopBarWidth;
				barNumber--;
			}
			byte currentBarWidth = 0;
			int oldBit = bitCode & 1;
			int i;
			for (i = 0; i < bitCount; i++)
			{
				int currentBit = bitCode >> i & 1;
				if (currentBit == oldBit)
				{
					currentBarWidth++;
				}
				else
				{
					bars[barNumber] = currentBarWidth;
					barNumber--;
					currentBarWidth = 1;
				}
				oldBit = currentBit;
			}
			bars[barNumber] = currentBarWidth;
			return bars;
		}

	}
}
