namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the barcode that is used to indicate
    /// that the imprint is a prepaid advertising mailing produced
    /// using a hybrid method using traditional printing.
    /// </summary>
    public class PdfUspsHorizontalBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode"/> class.
        /// </summary>
        public PdfUspsHorizontalBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to hide in barcode.</param>
        public PdfUspsHorizontalBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes object internal data.
        /// </summary>
        protected override void Initialize()
        {
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1;

            stopSymbol = 'E';

            barcodeTextPosition = PdfBarcodeTextPosition.None;

            allowedSymbols = "1";

            // The xDimension and yDimension values set the bar pitch and the bar length of the
            // mark.
            xDimension = 9;

            yDimension = 72;

            intercharacterGapSize = 0;

            symbolTable['1'] = new Mivoza.Pdf.NetStandard.SelectionQueue('1', 1, new byte[] { 1, 1 });

            symbolTable['E'] = new Mivoza.Pdf.NetStandard.SelectionQueue('E', 1, new byte[] { 1 });
        }

        /// <summary>
        /// Returns width of full barcode.
        /// </summary>
        /// <returns>Width of full barcode.</returns>
        protected override double GetActualWidth()
        {
            // The bars lie horizontally, so width is bar length plus the vertical quiet zones, and
            // height comes from the symbol count.
            double width = yDimension + ((QuietZoneTop) + (QuietZoneBottom)) * xDimension;

            if ((barcodeTextPosition == PdfBarcodeTextPosition.Top) || (barcodeTextPosition == PdfBarcodeTextPosition.Bottom))
            {
                if (font != null)
                {
                    width += font.Size;
                }
            }

            return width;
        }

        /// <summary>
        /// Returns heigth of full barcode.
        /// </summary>
        /// <returns>Heigth of full barcode.</returns>
        protected override double GetActualHeight()
        {
            return GetBarcodeWidth() * xDimension;
        }

        /// <summary>
        /// Renders barcode to be printed.
        /// </summary>
        protected internal override void Render()
        {
            string symbols = GetBarcodeSymbols();

            double barcodeActualWidth = GetActualWidth();

            if (barcodeActualWidth == 0)
            {
                return;
            }

            double textWidth = 0;

            double textHeigth = 0;

            double effectiveHeight = Height;

            double effectiveWidth = Width;

            // The first bar starts below the top quiet zone.
            double barCodeBoundY = barcodeTop + QuietZoneTop * xDimension;

            string text = GetBarcodeText();

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textWidth = font.GetTextWidth(text);

                textHeigth = font.Size;
            }

            if (backgroundColor != null)
            {
                barcodeRenderer.FillBar(left, barcodeTop, effectiveWidth, effectiveHeight, backgroundColor);
            }

            // Quiet-zone height is taken out before the text is placed.
            effectiveHeight -= ((QuietZoneTop) + (QuietZoneBottom)) * xDimension;

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
                    {
                        barCodeBoundY += textHeigth + 1;
                    }
                }
            }

            double dl = left + QuietZoneLeft * xDimension;

            for (int i = 0; i < symbols.Length; i++)
            {
                // Each symbol is drawn as a horizontal bar yDimension long and xDimension thick.
                barcodeRenderer.FillBar(dl, barCodeBoundY, yDimension, xDimension, barColor);

                // Step of two x-dimensions means a bar and then an equal gap.
                barCodeBoundY += 2 * xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign align;

                switch (barcodeTextPosition)
                {
                    case PdfBarcodeTextPosition.Top:
                    case PdfBarcodeTextPosition.TopEmbedded:
                        {
                            align = PdfStringVerticalAlign.Top;
                            break;
                        }
                    default:
                        {
                            align = PdfStringVerticalAlign.Bottom;
                            break;
                        }
                }

                barcodeRenderer.DrawLabel(text, font, left, barcodeTop + QuietZoneTop * xDimension, barcodeActualWidth,
                    effectiveHeight, textWidth, align, textColor, backgroundColor);
            }
        }

        /// <summary>
        /// Returns data to be encoded based on the barcode data.
        /// </summary>
        /// <param name="originalData">The barcode data.</param>
        /// <returns>Data to be encoded based on the barcode data.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // One '1' per data character, less one, because the stop symbol 'E' draws the last
            // bar.
            return "".PadLeft(originalData.Length - 1, '1');
        }
    }
}
