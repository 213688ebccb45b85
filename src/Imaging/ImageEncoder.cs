/*
 * Holds the size, bit depth and source PdfStream that an image encoder works from, and exposes
 * each as a read-write property. Encode is the virtual hook that subclasses override to write
 * encoded data to a stream; the base version writes nothing.
 */
using Mivoza.Pdf.Core;
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging
{
    using System.IO;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ImageEncoder
    {
        protected int width;
        protected int height;
        /// <summary>
        /// The constructor does not set this, so it stays 0 until BitsPerComponent is assigned. Set
        /// it before calling Encode on a subclass that reads it.
        /// </summary>
        protected int bitsPerComponent;
        protected PdfStream input;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageEncoder(int width, int height, PdfStream input)
        {
            this.width = width;
            this.height = height;
            this.input = input;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BitsPerComponent
        {
            get
            {
                return this.bitsPerComponent;
            }
            set
            {
                this.bitsPerComponent = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream Input
        {
            get
            {
                return this.input;
            }
            set
            {
                this.input = value;
            }
        }

        /// <summary>
        /// The base implementation leaves outputStream untouched, so callers get output only from
        /// an override.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Encode(Stream outputStream)
        {
        }
    }
}
