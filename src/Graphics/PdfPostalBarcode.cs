/*
 * Draws postal-style 1D barcodes in which every element is a bar of the same width, and its code
 * value picks how tall the bar is and where it sits vertically. Render gets the symbols from
 * GetBarcodeSymbols, works out the bar area from Height, the quiet zones and optional text, then
 * lays symbols left to right through RenderSymbol. Each symbol returns its width so the next one
 * follows after intercharacterGapSize modules. Initialize only turns checksums on.
 */
namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Implements core postal 1D barcode generator.
    /// </summary>
    public abstract class PdfPostalBarcode : Pdf1DBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPostalBarcode"/> class.
        /// </summary>
        public PdfPostalBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPostalBarcode"/> class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfPostalBarcode(string data)
            : base(data)
        {
        }

        #endregion

        /// <summary>
        /// Initializes internal defaults and storage.
        /// </summary>
        protected override void Initialize()
        {
            // With checksums enabled, GetBarcodeText and GetBarcodeSymbols include a check value.
            this.enableCheckSum = true;
        }

        /// <summary>
        /// Render barcode.
        /// </summary>
        protected internal override void Render()
        {
            string symbols = this.GetBarcodeSymbols();

            // Nothing is drawn, not even background or text, when the width is 0.
            if (this.GetBarcodeWidth() == 0)
            {
                return;
            }

            double embeddedTextWidth = 0;

            double embeddedTextHeight = 0;

            double currentBarHeight = this.Height;

            // Bars fill the height left after both quiet zones, which are counted in modules of
            // xDimension.
            double barHeight = currentBarHeight - ((this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension);

            double currentWidth = this.Width;

            double barTop = this.barcodeTop + (this.QuietZoneTop * this.xDimension);

            string barcodeText = this.GetBarcodeText();

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                embeddedTextWidth = this.font.GetTextWidth(barcodeText);

                embeddedTextHeight = this.font.Size;

                // One extra point separates text from bars; 8-point text takes 9 from the bar
                // height.
                barHeight = barHeight - embeddedTextHeight - 1;

                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                {
                    // With text above, bars start below it; this also replaces the top quiet zone
                    // offset.
                    barTop = this.barcodeTop + embeddedTextHeight + 1;
                }
            }

            if (this.backgroundColor != null)
            {
                this.barcodeRenderer.FillBar(this.left, this.barcodeTop, currentWidth, currentBarHeight, this.backgroundColor);
            }

            // Initialization of the first bars.
            double startPosition = this.QuietZoneLeft * this.xDimension;

            double vstart = 0;

            for (int k = 0; k < symbols.Length; k++)
            {
                // Each symbol is followed by intercharacterGapSize modules.
                vstart = this.RenderSymbol(symbols[k], startPosition, barTop, barHeight, this.xDimension) + 
                         this.intercharacterGapSize * this.xDimension;

                startPosition += vstart;
            }

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign embeddedTextVerticalAlign = (this.barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                                                              this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                                                              ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

                // The label box spans the full width and the height between the quiet zones; the
                // vertical alignment puts the text above or below.
                this.barcodeRenderer.DrawLabel(
                    barcodeText,
                    this.font,
                    this.left,
                    this.barcodeTop + (this.QuietZoneTop  * this.xDimension),
                    this.Width,
                    currentBarHeight - ((this.QuietZoneTop  * this.xDimension) + (this.QuietZoneBottom * this.xDimension)),
                    embeddedTextWidth,
                    embeddedTextVerticalAlign,
                    this.textColor,
                    this.backgroundColor);
            }
        }

        /// <summary>
        /// Renders the bars of a symbol.
        /// </summary>
        /// <param name="symbol">The symbol to convert to barcode.</param>
        /// <param name="left">The distance between bars.</param>
        /// <param name="top">The position of the bar.</param>
        /// <param name="height">The Height of the bar.</param>
        /// <param name="barDimension">The Width of the bar.</param>
        /// <returns>Returns the total width of the rendered symbol.</returns>
        internal override double RenderSymbol(char symbol, double left, double top, double height, double barDimension)
        {
            // The actual 1D barcode symbols are actually drawn.  
            SelectionQueue subelement = this.symbolTable[symbol];

            double original = left;

            left = this.left + left;

            if (subelement != null)
            {
                for (int k = 0; k < subelement.BarWidths.Length; k++)
                {
                    // Code 1 draws the half of the bar starting halfway down from top; code 2
                    // draws the full height; with height 20 that is 10 and 20.
                    if (subelement.BarWidths[k] == 1)
                    {
                        this.barcodeRenderer.FillBar(left + (this.barWidthReduction / 2), top + (height / 2), barDimension - this.barWidthReduction, height / 2, this.barColor);
                    }

                    if (subelement.BarWidths[k] == 2)
                    {
                        this.barcodeRenderer.FillBar(left + (this.barWidthReduction / 2), top, barDimension - this.barWidthReduction, height, this.barColor);
                    }

                    if (subelement.BarWidths[k] == 3)
                    {
                        // Code 3 covers 0.625 of the height from top; code 0 a 0.25 band starting
                        // 0.375 down; code 6 the 0.625 starting 0.375 down. Other codes draw
                        // nothing but still take space.
                        this.barcodeRenderer.FillBar(left + (this.barWidthReduction / 2), top, barDimension - this.barWidthReduction, 0.625 * height, this.barColor);
                    }

                    if (subelement.BarWidths[k] == 0)
                    {
                        this.barcodeRenderer.FillBar(left + (this.barWidthReduction / 2), top + (0.375 * height), barDimension - this.barWidthReduction, 0.25 * height, this.barColor);
                    }

                    if (subelement.BarWidths[k] == 6)
                    {
                        this.barcodeRenderer.FillBar(left + (this.barWidthReduction / 2), top + (0.375 * height), barDimension - this.barWidthReduction, 0.625 * height, this.barColor);
                    }

                    // Add Module width.
                    left += barDimension;

                    // Add the gap between bars.
                    if (k != subelement.BarWidths.Length - 1)
                    {
                        // Every element takes one barDimension plus one barDimension gap, except
                        // after the last, so a 5-element symbol is 9 widths wide.
                        left += barDimension;
                    }
                }
            }

            // Returns the width relative to the start offset, which Render adds to startPosition.
            return left - this.left - original;
        }
    }
}
