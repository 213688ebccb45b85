namespace Mivoza.Pdf.Graphics
{
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Implements Ean - 8 Barcode generator.
    /// </summary>
    public class PdfEan8Barcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfEan8Barcode"/> class.
        /// </summary>
        public PdfEan8Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfEan8Barcode"/> class.
        /// </summary>
        /// <param name="data">Data to encode in the barcode.</param>
        public PdfEan8Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes internal storage and defaults.
        /// </summary>
        protected override void Initialize()
        {
            // The base sets the shared pattern table and symbols first; the values below then
            // override its EAN-13 layout for the 8-digit form.
            base.Initialize();
            this.separateCheckDigit = false;
            this.splitData = true;
            // Seven data digits are required; the eighth is the computed check digit appended by
            // GetBarcodeText.
            this.requiredLength = new int[] { 7 };
            this.groupEncodeCount = 4;
            this.groupDisplayCount = 4;
        }

        /// <summary>
        /// Gets the first digit of the barcode.
        /// </summary>
        /// <returns>Returns the first digit of the barcode.</returns>
        protected override string GetFirstDigit()
        {
            // EAN-8 has no leading digit outside the bars, so the width and render code add no
            // space for it.
            return "";
        }

        /// <summary>
        /// Gets encoded data.
        /// </summary>
        /// <param name="originalData">The original data to encode.</param>
        /// <returns>Returns the encoded data.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder result = new StringBuilder();
            
            // The first four digits use the left-hand patterns, mapped to codes 0-9 by subtracting
            // the code of '0'; no parity table applies here.
            for (int i = 0; i < 4; i++)
            {
                int code = originalData[i] - 48;

                result = result.Append((char)code);
            }

            // Insert middle pattern after the first 4 digits.
            result.Append(this.middleSymbol);

            // Add last 4 digits.
            result = result.Append(originalData.Substring(4));

            // The right four digits stay as ASCII '0'-'9', which select the right-hand patterns at
            // codes 48-57.
            return result.ToString();
        }
    }
}
