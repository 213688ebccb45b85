using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represent a Type 3 glyph, whose glyphs are described using PDF operators.
	/// </summary>
	public class PdfType3Glyph : PdfContentStreamContainer
	{
		private byte code;
        private PdfGraphics graphics;
        private PdfSize size;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfType3Glyph"/> class.
		/// </summary>
		/// <param name="code">Character code of the type3 glyph.</param>
		public PdfType3Glyph(byte code) : this(code, null)
		{ }

		/// <summary>
        /// Initializes a new instance of the <see cref="PdfType3Glyph"/> class.
		/// </summary>
        /// <param name="code">Character code of the type3 glyph.</param>
		/// <param name="size">Size of the type3 glyph.</param>
		public PdfType3Glyph(byte code, PdfSize size) : this(code, size, null)
		{ }

        /// <summary>
		/// Initializes a new instance of the <see cref="PdfType3Glyph"/> class.
        /// </summary>
        /// <param name="code">Character code of the type3 glyph.</param>
        /// <param name="size">Size of the type3 glyph.</param>
        /// <param name="bbox">Valid bounding rectangle of the type3 glyph.</param>
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox) : this(code, size, bbox, false)
        { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfType3Glyph"/> class.
		/// </summary>
		/// <param name="code">Character code of the type3 glyph.</param>
		/// <param name="size">Size of the type3 glyph.</param>
		/// <param name="bbox">Valid bounding rectangle of the type3 glyph.</param>
		/// <param name="coloredGlyph"><b>True</b> if glyph is colored , else <b>false</b>.</param>
		public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox, bool coloredGlyph)
            : base(new PdfCosStream())
        {
            // The code also names the glyph's CharProcs entry in the font.
            this.code = code;

            // Null size and bbox fall back to empty values, so the d0 or d1 operands are always
            // written.
            if (size == null)
                size = new PdfSize(0, 0);

            this.size = size;

            if (bbox == null)
                bbox = new PdfStandardRectangle();

            graphics = new PdfGraphics(this);

            graphics.CurrentStream = contentStreamContainer as PdfCosStream;
            // The glyph content starts in a fresh block stream, so the d0 or d1 operator comes
            // first, as a Type 3 glyph description needs.
            graphics.CurrentStream.InternalStream = new PdfBlockStream();

            if (coloredGlyph)
            {
				// for colored glyph we specify (d0) operator instead of (d1) operator
				// ref: PDF 32000 specs section: 9.2.2.2.2)
                FileHelper.WriteDoubles(graphics.CurrentStream.InternalStream, new double[] { size.Width });
                FileHelper.BatchBuildStream(graphics.CurrentStream.InternalStream, " 0 d0\n");
            }
            else
            {
                // Uncolored glyphs write the width, a zero vertical advance and the bounding box
                // before d1.
                FileHelper.WriteDoubles(graphics.CurrentStream.InternalStream, new double[] { size.Width, 0, bbox.LLX, bbox.LLY, bbox.URX, bbox.URY });
                FileHelper.BatchBuildStream(graphics.CurrentStream.InternalStream, " d1\n");
            }

            // Called with the glyph's width and height and no rotation, after the d0 or d1
            // operator has been written.
            WindowScope.WritePageRotationTransform(graphics.CurrentStream.InternalStream, 0, 0, size.Width, size.Height, 0);
        }

		/// <summary>
		/// Gets character code of the glyph.
		/// </summary>
        internal byte GlyphCode
        {
            get { return code; }
        }

        /// <summary>
        /// Gets the type3 glyph graphics.
        /// </summary>
        public PdfGraphics Graphics
        {
            get { return graphics; }
        }

        /// <summary>
        /// Gets size of the glyph.
        /// </summary>
        public PdfSize Size
        {
            get { return size; }
        }
	}
}
