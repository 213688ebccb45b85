/*
 * Carries option flags and a byte buffer between image decoding calls as one mutable object. Each
 * member is a plain field behind a read-write property, so a value a caller sets is seen by every
 * later reader of the same instance.
 */
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging
{
    /// <summary>
    /// Special internal class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfImageDecoderContext
    {
        private byte[] buffer;
        /// <summary>
        /// The constructor does not assign this, so it starts false like the other two flags, which
        /// are set to false explicitly.
        /// </summary>
        private bool useBuffer;
        private bool decodeForRendering;
        private bool nativeJpegSupportAvailable;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfImageDecoderContext()
        {
            // Starts as an empty array rather than null, so readers can take Length without a null
            // check until a caller assigns null through Buffer.
            this.buffer = new byte[0];
            this.decodeForRendering = false;
            this.nativeJpegSupportAvailable = false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Buffer
        {
            get
            {
                return this.buffer;
            }
            set
            {
                this.buffer = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseBuffer
        {
            get
            {
                return this.useBuffer;
            }
            set
            {
                this.useBuffer = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool DecodeForRendering
        {
            get
            {
                return this.decodeForRendering;
            }
            set
            {
                this.decodeForRendering = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsNativeJpegSupportAvailable
        {
            get
            {
                return this.nativeJpegSupportAvailable;
            }
            set
            {
                this.nativeJpegSupportAvailable = value;
            }
        }
    }
}
