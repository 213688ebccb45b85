/*
 * Adjusts PdfEanBarcode after base.Initialize: the data is split, the check digit is not kept
 * separate, the one required length is 12, and six characters are grouped for both encoding and
 * display.
 */
namespace Mivoza.Pdf.Graphics
{
    public class PdfEan13Barcode : PdfEanBarcode
    {
        public PdfEan13Barcode()
        {
        }

        public PdfEan13Barcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            separateCheckDigit = false;
            splitData = true;
            requiredLength = new int[1]
            {
            12
            };
            groupEncodeCount = 6;
            groupDisplayCount = 6;
        }
    }
}
