/*
 * Draws a QR symbol into a PDF content stream by passing the barcode's text or raw bytes to the
 * ProcessInfo encoder and painting the module matrix it returns. GetActualHeight, GetActualWidth
 * and Render each re-encode from the current state and overwrite qrCode, so nothing is cached. A
 * change to Data, binaryData, ErrorCorrectionLevel, CharacterSet or the quiet zones therefore
 * takes effect on the next call. Sizes are the encoded matrix's module counts times xDimension.
 * The quiet zones are passed to the encoder, so both measurements and the background fill include
 * them.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents QR code.
    /// </summary>
    public class PdfQrBarcode : Pdf2DBarcode
    {
        #region Fields.

        /// <summary>
        /// Created once in the constructor and reused for every encode.
        /// </summary>
        private Mivoza.Pdf.NetStandard.ProcessInfo qrEncoder;
        /// <summary>
        /// Holds the result of the most recent encode; each measuring or rendering call replaces it
        /// before reading it.
        /// </summary>
        private Mivoza.Pdf.NetStandard.MenuItemConverter qrCode;

        private PdfQrBarcodeErrorCorrectionLevel errorCorrectionLevel;
        private PdfQrBarcodeCharacterSet qrCharacterSet;

        #endregion

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of QR code.
        /// </summary>
        public PdfQrBarcode()
        {
            errorCorrectionLevel = PdfQrBarcodeErrorCorrectionLevel.L;
            qrCharacterSet = PdfQrBarcodeCharacterSet.ISO88591;

            // A single space, so a new barcode encodes one space character until Data or binary
            // data is set.
            data = " ";

            qrEncoder = new Mivoza.Pdf.NetStandard.ProcessInfo();

            // A four-module margin on every side; these values go to the encoder and add to the
            // matrix size.
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 4;
        }

        #endregion

        #region Properties.

        /// <summary>
        /// Gets or sets error correction level.
        /// </summary>
        public PdfQrBarcodeErrorCorrectionLevel ErrorCorrectionLevel
        {
            get
            {
                return errorCorrectionLevel;
            }
            set
            {
                errorCorrectionLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets character set.
        /// </summary>
        public PdfQrBarcodeCharacterSet CharacterSet
        {
            get
            {
                return qrCharacterSet;
            }
            set
            {
                qrCharacterSet = value;
            }
        }

        #endregion

        #region Methods.

        /// <summary>
        /// Calculates actual barcode height.
        /// </summary>
        /// <returns>Returns actual barcode height.</returns>
        protected override double GetActualHeight()
        {
            // Raw bytes take precedence over Data and CharacterSet. GetActualWidth and Render
            // repeat this three-way choice, and all three must pick the same input or the measured
            // size will not match the drawn symbol.
            if (binaryData != null)
            {
                // The (int) casts truncate fractional quiet zones, so 4.7 becomes 4 modules.
                qrCode = qrEncoder.EncodeSymbol(binaryData, errorCorrectionLevel, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            else if (qrCharacterSet == PdfQrBarcodeCharacterSet.UTF8)
            {
                // UTF-8 text is sent as bytes with the encoding's preamble in front. For example,
                // "é" gives 2 bytes plus the 3-byte preamble, a 5-byte buffer.
                var agentSettings = System.Text.Encoding.UTF8.GetBytes(Data);
                var symbol = System.Text.Encoding.UTF8.GetPreamble();
                var targetInfo = new byte[symbol.Length + agentSettings.Length];

                Array.Copy(symbol, targetInfo, symbol.Length);
                Array.Copy(agentSettings, 0, targetInfo, symbol.Length, agentSettings.Length);

                qrCode = qrEncoder.EncodeSymbol(targetInfo, errorCorrectionLevel, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            else
            {
                // Other character sets pass the string itself to the encoder overload that takes
                // qrCharacterSet.
                qrCode = qrEncoder.EncodeSymbol(Data, errorCorrectionLevel, qrCharacterSet, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            // DeployIcon gives the matrix row count, quiet zones included; 29 rows at xDimension
            // 1.5 give a height of 43.5.
            return xDimension * qrCode.DeployIcon();
        }

        /// <summary>
        /// Calculates actual barcode width.
        /// </summary>
        /// <returns>Returns actual barcode width.</returns>
        protected override double GetActualWidth()
        {
            if (binaryData != null)
            {
                qrCode = qrEncoder.EncodeSymbol(binaryData, errorCorrectionLevel, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            else if (qrCharacterSet == PdfQrBarcodeCharacterSet.UTF8)
            {
                var agentSettings = System.Text.Encoding.UTF8.GetBytes(Data);
                var symbol = System.Text.Encoding.UTF8.GetPreamble();
                var targetInfo = new byte[symbol.Length + agentSettings.Length];

                Array.Copy(symbol, targetInfo, symbol.Length);
                Array.Copy(agentSettings, 0, targetInfo, symbol.Length, agentSettings.Length);

                qrCode = qrEncoder.EncodeSymbol(targetInfo, errorCorrectionLevel, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            else
            {
                qrCode = qrEncoder.EncodeSymbol(Data, errorCorrectionLevel, qrCharacterSet, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            // SaveIcon gives the column count, so width is columns times xDimension.
            return xDimension * qrCode.SaveIcon();
        }

        /// <summary>
        /// Renders the barcode to PDF working space.
        /// </summary>
        protected internal override void Render()
        {
            if (binaryData != null)
            {
                qrCode = qrEncoder.EncodeSymbol(binaryData, errorCorrectionLevel, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            else if (qrCharacterSet == PdfQrBarcodeCharacterSet.UTF8)
            {
                var agentSettings = System.Text.Encoding.UTF8.GetBytes(Data);
                var symbol = System.Text.Encoding.UTF8.GetPreamble();
                var targetInfo = new byte[symbol.Length + agentSettings.Length];

                Array.Copy(symbol, targetInfo, symbol.Length);
                Array.Copy(agentSettings, 0, targetInfo, symbol.Length, agentSettings.Length);

                qrCode = qrEncoder.EncodeSymbol(targetInfo, errorCorrectionLevel, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            else
            {
                qrCode = qrEncoder.EncodeSymbol(Data, errorCorrectionLevel, qrCharacterSet, (int)QuietZones.Left, (int)QuietZones.Right, (int)QuietZones.Top, (int)QuietZones.Bottom);
            }
            sbyte[][] tempText = qrCode.UpdateDockingPane();

            // The background spans the whole matrix including quiet zones, and it is drawn first
            // so the modules paint over it.
            if (backgroundColor != null)
            {
                barcodeRenderer.FillBar(left, barcodeTop, qrCode.SaveIcon() * xDimension, qrCode.DeployIcon() * xDimension, backgroundColor);
            }

            // Without a bar color, only the optional background is drawn.
            if (barColor != null)
            {
                var contentStream = new PdfContentStream(barcodeRenderer.TargetGraphics);

                contentStream.SetFillColorSpace(barColor.ColorSpace);
                contentStream.SetFillColor(barColor.ComponentArray);

                for (int y = 0; y < tempText.Length; y++)
                {
                    for (int x = 0; x < tempText[y].Length; x++)
                    {
                        // Only cells equal to 0 are painted. Each becomes a square xDimension
                        // wide, placed at column x and row y relative to left and barcodeTop.
                        if (tempText[y][x] == 0)
                        {
                            contentStream.Rectangle(left + (x * xDimension), barcodeTop + (y * xDimension), xDimension, xDimension);
                        }
                    }
                }
                // All the squares form one path that is filled once with the nonzero rule.
                contentStream.FillPath(PdfFillMode.NonZeroWinding);
            }
        }

        #endregion
    }
}
