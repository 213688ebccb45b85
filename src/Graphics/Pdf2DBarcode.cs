using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Provides base functionality for data matrix barcode.
    /// </summary>
    public abstract class Pdf2DBarcode : PdfBarcode
    {
        /// <summary>
        /// Initializes a new instance of Pdf2DBarcode class.
        /// </summary>
        public Pdf2DBarcode()
        {
            // With no text set, GetData falls back to BinaryData and returns null if that is also
            // unset.
            data = null;
            xDimension = 0.864f;
            yDimension = 9;
        }

        /// <summary>
        /// When non-null, this takes precedence over the text data in GetData.
        /// </summary>
        protected byte[] binaryData;

        /// <summary>
        /// Gets or sets binary (byte[]) data to encode.
        /// </summary>
        public byte[] BinaryData
        {
            get
            {
                return binaryData;
            }
            set
            {
                binaryData = value;
            }
        }

        // retrieve data
        protected byte[] GetData()
        {
            // Binary data wins over text, so setting BinaryData hides any text that was assigned.
            if (binaryData != null)
                return binaryData;
            if (data != null)
            {
                return PcitureSettings.ReduceAction.EncodeText(data);
            }
            // Null when neither source is set. The shown encoders pass null straight through.
            return null;
        }

        // data matrix could be any string and any binary data
        protected internal override bool ValidateData(string rawData)
        {
            // Always true: every string is accepted here, so any rejection must come from the
            // encoder that runs later.
            return true;
        }
    }
}
