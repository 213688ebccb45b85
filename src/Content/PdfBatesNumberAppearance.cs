namespace Mivoza.Pdf.Content
{
    using Mivoza.Pdf.Graphics;

    /// <summary>
    /// Contains appearance options for generating Bates numbers.
    /// </summary>
    public class PdfBatesNumberAppearance
    {
        /// <summary>
        /// Defaults: 8 pt Helvetica, a brush with a default RGB color, drawn at the origin (0, 0)
        /// of PDF space.
        /// </summary>
        private PdfFont font;
        private PdfBrush brush;
        private PdfPoint location;
        private PdfStringHorizontalAlign horizontalAlign;
        private PdfStringVerticalAlign verticalAlign;

        /// <summary>
        /// Initializes a new instance of the PdfBatesNumberAppearance class.
        /// </summary>
        public PdfBatesNumberAppearance()
        {
            this.font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            this.brush = new PdfBrush(new PdfRgbColor());
            this.location = new PdfPoint(0, 0);
        }

        /// <summary>
        /// Gets or sets a font that is used to draw Bates number.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return this.font;
            }

            set
            {
                // Font, Brush and Location reject null, so WriteBatesNumber can use them without
                // checks.
                if (value == null)
                {
                    throw new System.ArgumentNullException("Font");
                }

                this.font = value;
            }
        }

        /// <summary>
        /// Gets or sets a brush that is used to draw Bates number.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return this.brush;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Brush");
                }

                this.brush = value;
            }
        }

        /// <summary>
        /// Gets or sets a point in PDF space that is used to draw Bates number.
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                return this.location;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Location");
                }

                this.location = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how to align text horizontally.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            // Alignment has no null check; until set it holds the enum's default value.
            get
            {
                return this.horizontalAlign;
            }

            set
            {
                this.horizontalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how to align text vertically.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get
            {
                return this.verticalAlign;
            }

            set
            {
                this.verticalAlign = value;
            }
        }
    }
}
