using System.Collections.Generic;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base class for 1D barcodes: contains generic barcode drawing logic.
	/// </summary>
	public abstract class Pdf1DBarcode : PdfBarcode
	{
		/// <summary>
		/// The optional width reduction property.
		/// Reduces the width of each bar when generating linear barcode.
		/// The default value is 0.
		/// </summary>
		protected double barWidthReduction;

		/// <summary>
		/// Specifies whether to generate checksum character.
		/// The default value is false.
		/// </summary>
		protected bool enableCheckSum;

		/// <summary>
		/// The font of barcode text.
		/// </summary>
		protected PdfFont font;

		/// <summary>
		/// Specifies the text position: top, bottom or embedded.
		/// The default value is Bottom.
		/// </summary>
		protected PdfBarcodeTextPosition barcodeTextPosition;

		/// <summary>
		/// Indicates whether to display the generated checksum character in the barcode text (if checksum calculation is enabled).
		/// Default value is false.
		/// </summary>
		protected bool showCheckSum;

		/// <summary>
		/// Indicates whether to display the start and stop characters.
		/// Default value is true.
		/// </summary>
		protected bool showStartStopCharacters;

		/// <summary>
		/// The barcode allowed length.
		/// </summary>
		protected int[] requiredLength;

		/// <summary>
		/// Stores the start symbol.
		/// </summary>
		protected char startSymbol;

		/// <summary>
		/// Stores the stop symbol.
		/// </summary>
		protected char stopSymbol;

		/// <summary>
		/// Represents a standard intercharacter gap width in X dimensions.
		/// </summary>
		protected double intercharacterGapSize;

		/// <summary>
		/// Allowed barcode symbols.
		/// </summary>
		protected string allowedSymbols;

		/// <summary>
		/// Holds the data about barcode symbols and widths sets.
		/// </summary>
		internal System.Collections.Generic.Dictionary<char, Mivoza.Pdf.NetStandard.SelectionQueue> symbolTable;

		/// <summary>
		/// Initializes a new instance of Pdf1DBarcode class.
		/// </summary>
		public Pdf1DBarcode()
		{
#pragma warning disable 0618

			//set default values
			enableCheckSum = false;

			// Overrides the base default with the same value stored as a float widened to double.
			xDimension = 0.8640000224113464;

			font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10.0);
			barcodeTextPosition = PdfBarcodeTextPosition.Bottom;
			showCheckSum = false;
			showStartStopCharacters = true;
			intercharacterGapSize = 1.0;
			// Narrows left and right quiet zones to two modules; top and bottom keep the base
			// value of 3.
			QuietZones.Left = QuietZones.Right = 2;
			requiredLength = null;
			startSymbol = '\0';
			stopSymbol = '\0';
			allowedSymbols = "";
			symbolTable = new System.Collections.Generic.Dictionary<char, Mivoza.Pdf.NetStandard.SelectionQueue>();
			//empty bar width reduction
			barWidthReduction = 0.0;

#pragma warning restore 0618
			// Initialize runs last so a subclass's symbol tables and settings overwrite the
			// defaults set above.
			Initialize();
		}

		public Pdf1DBarcode(string data) : this()
		{
			Data = data;
		}

		/// <summary>
		/// Indicates whether to generate checksum character.
		/// </summary>
		public bool EnableCheckSum
		{
			get
			{
				return enableCheckSum;
			}
			set
			{
				enableCheckSum = value;
			}
		}

		/// <summary>
		/// Gets or sets the font of the barcode text.
		/// </summary>
		public PdfFont Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
			}
		}

		/// <summary>
		/// Gets or sets the position for the barcode text: top, bottom or embedded above/below barcode.
		/// </summary>
		public PdfBarcodeTextPosition BarcodeTextPosition
		{
			get
			{
				return barcodeTextPosition;
			}
			set
			{
				barcodeTextPosition = value;
			}
		}

		/// <summary>
		/// Indicates whether to display the generated checksum character in the barcode text (if checksum calculation is enabled).
		/// Default value is false.
		/// </summary>
		public bool ShowCheckSum
		{
			get
			{
				return showCheckSum;
			}
			set
			{
				showCheckSum = value;
			}
		}

		internal int[] RequiredLength
		{
			get
			{
				return requiredLength;
			}
			set
			{
				requiredLength = value;
			}
		}

		internal char StartSymbol
		{
			get
			{
				return startSymbol;
			}
			set
			{
				startSymbol = value;
			}
		}

		internal char StopSymbol
		{
			get
			{
				return stopSymbol;
			}
			set
			{
				stopSymbol = value;
			}
		}

		internal double IntercharacterGapSize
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

		internal string AllowedSymbols
		{
			get
			{
				return allowedSymbols;
			}
			set
			{
				allowedSymbols = value;
			}
		}

		internal System.Collections.Generic.Dictionary<char, Mivoza.Pdf.NetStandard.SelectionQueue> SymbolTable
		{
			get
			{
				return symbolTable;
			}
			set
			{
				symbolTable = value;
			}
		}

		/// <summary>
		/// Initializes barcode symbols library.
		/// </summary>
		protected override void Initialize()
		{
		}

		protected override double GetActualWidth()
		{
			// Width in modules, including quiet zones and gaps, times the module size.
			return GetBarcodeWidth() * xDimension;
		}

		/// <summary>
		/// Returns actual height of this barcode.
		/// </summary>
		protected override double GetActualHeight()
		{
			// Bars plus top and bottom quiet zones; text placed above or below adds one font size,
			// embedded text adds nothing.
			double height = yDimension + (QuietZoneTop + QuietZoneBottom) * xDimension;
			if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
			{
				if (font != null)
				{
					height = height + font.Size;
				}
			}
			return height;
		}

		/// <summary>
		/// Returns true if rawData doesn't contain unsupported symbols.
		/// </summary>
		/// <param name="rawData">
		/// The data to validate.
		/// </param>
		protected internal override bool ValidateData(string rawData)
		{
			// Empty or null data counts as valid, so Data can be cleared.
			if (rawData == null || rawData.Length == 0)
			{
				return true;
			}
			for (int i = 0; i < rawData.Length; i++)
			{
				if (allowedSymbols.IndexOf(rawData[i]) == -1)
				{
					return false;
				}
			}
			// When set, requiredLength lists every accepted length; any other length fails.
			if (requiredLength != null)
			{
				for (int i = 0; i < requiredLength.Length; i++)
				{
					if (rawData.Length == requiredLength[i])
					{
						return true;
					}
				}
				//inappropriate length
				return false;
			}
			return true;
		}

		/// <summary>
		/// Renders 1D barcode.
		/// </summary>
		protected internal override void Render()
		{
			//get barcode symbols to encode
			string barcodeSymbols = GetBarcodeSymbols();
			double barcodeWidth = GetBarcodeWidth() * xDimension;
			// Nothing at all is drawn, not even the background, when the symbol string has no
			// width.
			if (barcodeWidth == 0)
			{
				return;
			}

			//get render width of barcode text
			double barcodeTextTextWidth = 0;

			//get render height of barcode text
			double barcodeTextTextHeight = 0;

			//barcode height
			double barcodePosY = Height;

			double barcodePosX = Width;

			//top of the bars
			double barcodePosX1 = BarcodeTop + QuietZoneTop * xDimension;

			//get barcode text
			string barcodeText = GetBarcodeText();

			if (barcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				// Font must be non-null when a text position is set, otherwise this call throws.
				barcodeTextTextWidth = font.GetTextWidth(barcodeText);
				barcodeTextTextHeight = font.Size;
			}

			//render background
			if (backgroundColor != null)
			{
				// The background covers the full computed width and height, quiet zones and text
				// included.
				barcodeRenderer.FillBar(left, BarcodeTop, barcodePosX, barcodePosY, backgroundColor);
			}

			//update barcode Y with margin restriction
			barcodePosY -= (QuietZoneTop + QuietZoneBottom) * xDimension;

			//barcode text position
			double calcY = barcodePosY;

			//adjust text position
			if (barcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
				{
					calcY = barcodePosY - barcodeTextTextHeight - 1;
					if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
					{
						// Text on top pushes the bars down by the text height plus one point;
						// bottom text instead shortens the bars.
						barcodePosX1 = barcodePosX1 + barcodeTextTextHeight + 1;
					}
				}
			}

			//barcode X
			double barcodePosX2 = QuietZoneLeft * xDimension;

			//render symbols
			int i;
			for (i = 0; i < barcodeSymbols.Length; i++)
			{
				//get rendered width
				double currentSymbolWidth = RenderSymbol(barcodeSymbols[i], barcodePosX2, barcodePosX1, calcY, xDimension);

				//update barcode X
				barcodePosX2 = barcodePosX2  + currentSymbolWidth + intercharacterGapSize * xDimension;
			}

			//render text
			if (barcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				PdfStringVerticalAlign textAlign = (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
				barcodeRenderer.DrawLabel(barcodeText, font, left, BarcodeTop + QuietZoneTop * xDimension, barcodeWidth, barcodePosY, barcodeTextTextWidth, textAlign, textColor, backgroundColor);
			}
		}

		/// <summary>
		/// Renders a single barcode symbol with it's bars, width and color.
		/// </summary>
		/// <param name="symbol">The symbol to render.</param>
		/// <param name="currentPosX">Current X position.</param>
		/// <param name="currentPosY">Current Y position.</param>
		/// <param name="moduleHeight">Module height.</param>
		/// <param name="moduleWidth">Module width.</param>
		internal override double RenderSymbol(char symbol, double currentPosX, double currentPosY, double moduleHeight, double moduleWidth)
		{
			//get data for this symbol
			Mivoza.Pdf.NetStandard.SelectionQueue currentSymbol = symbolTable[symbol];

			double prevPosX = currentPosX;

			//adjust X
			currentPosX = left + currentPosX;
			if (currentSymbol != null)
			{
				for (int i = 0; i < currentSymbol.BarWidths.Length; i++)
				{
					// Even entries are bars; each is narrowed by barWidthReduction, centred by
					// shifting half of it, and skipped if nothing would remain.
					if ((i % 2 == 0) && (currentSymbol.BarWidths[i] * moduleWidth - barWidthReduction > 0))
					{
						barcodeRenderer.FillBar(currentPosX + barWidthReduction / 2, currentPosY, currentSymbol.BarWidths[i] * moduleWidth - barWidthReduction, moduleHeight, barColor);
					}
					currentPosX = currentPosX + currentSymbol.BarWidths[i] * moduleWidth;
				}
			}
			return currentPosX - left - prevPosX;
		}

		/// <summary>
		/// Returns current symbol width.
		/// </summary>
		/// <param name="symbol">
		/// The data to get width for.
		/// </param>
		/// <remarks>
		/// Symbol must be valid.
		/// </remarks>
		internal virtual double GetSymbolWidth(char symbol)
		{
			Mivoza.Pdf.NetStandard.SelectionQueue currentSymbol = symbolTable[symbol];
			if (currentSymbol == null)
			{
				return 0;
			}
			return currentSymbol.GetModuleWidth(1);
		}

		/// <summary>
		/// Gets a barcode width in X dimensions.
		/// </summary>
		protected internal virtual double GetBarcodeWidth()
		{
			// Width in modules: left quiet zone, symbols with gaps between them, right quiet zone.
			double width = QuietZoneLeft;
			string barcodeSymbols = GetBarcodeSymbols();
			for (int i = 0; i < barcodeSymbols.Length; i++)
			{
				width = width + GetSymbolWidth(barcodeSymbols[i]);
				if (i != barcodeSymbols.Length - 1)
				{
					width = width + intercharacterGapSize;
				}
			}
			width = width + QuietZoneRight;
			return width;
		}

		/// <summary>
		/// Gets a barcode symbol that corresponds to check char.
		/// </summary>
		/// <param name="checkValue">The int value of a check byte/char.</param>
		protected char GetSymbolByValue(int checkValue)
		{
			// Returns the first entry with a matching value; several symbols may share a value, so
			// table order decides which wins. Returns '\0' when none matches.
			foreach (KeyValuePair<char, Mivoza.Pdf.NetStandard.SelectionQueue> pair in symbolTable)
			{
				if (pair.Value.SymbolValue == checkValue)
				{
					return pair.Value.BarcodeCharacter;
				}
			}
			return '\0';
		}

		/// <summary>
		/// Gets the checksum symbols for the current data.
		/// </summary>
		protected internal virtual char[] GetCheckSumSymbols()
		{
			return null;
		}

		/// <summary>
		/// Gets a barcode symbols string with all modifications.
		/// </summary>
		protected virtual string GetBarcodeSymbols()
		{
			char[] checkSymbols = null;
			string checkSymbolsStr = "";
			checkSymbols = GetCheckSumSymbols();
			if (checkSymbols != null)
			{
				for (int i = 0; i < checkSymbols.Length; i++)
				{
					checkSymbolsStr = checkSymbolsStr + checkSymbols[i];
				}
			}
			string startSymbolStr = "";
			// Start and stop symbols are wrapped around the data only when showStartStopCharacters
			// is on.
			if (startSymbol != '\0' && showStartStopCharacters)
			{
				startSymbolStr = new string(startSymbol, 1);
			}
			string stopSymbolStr = "";
			if (stopSymbol != '\0' && showStartStopCharacters)
			{
				stopSymbolStr = new string(stopSymbol, 1);
			}
			return startSymbolStr + GetDataToEncode(data) + checkSymbolsStr + stopSymbolStr;
		}

		/// <summary>
		/// Gets a barcode text to show.
		/// </summary>
		protected virtual string GetBarcodeText()
		{
			// The caption holds only the data and optionally the check symbols, never the start
			// and stop symbols.
			string barcodeText = data;
			char[] checkSymbols = GetCheckSumSymbols();
			if (showCheckSum && checkSymbols != null)
			{
				for (int i = 0; i < checkSymbols.Length; i++)
				{
					barcodeText = barcodeText + checkSymbols[i];
				}
			}
			return barcodeText;
		}

		/// <summary>
		/// Gets a data that is used to encode a barcode.
		/// </summary>
		/// <param name="originalData">The original data.</param>
		protected virtual string GetDataToEncode(string originalData)
		{
			return originalData;
		}
	}
}
