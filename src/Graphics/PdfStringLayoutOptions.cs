namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Provides options for text layout in a PdfRectangle.
    /// </summary>
    public class PdfStringLayoutOptions
    {
        /// <summary>
        /// Defaults are Left and Top alignment, with every number zero and no forced wrapping.
        /// </summary>
        private PdfStringHorizontalAlign _horizontalAlign;
        private PdfStringVerticalAlign _verticalAlign;
        private double _x;
        private double _y;
        private double _width;
        private double _height;
        private double _rotation;
        private double _lineSpacingAdjustment;
        private bool _forceLongWordsWrap;

        /// <summary>
        /// Initializes a new PdfStringLayoutOptions instance.
        /// </summary>
        public PdfStringLayoutOptions()
        {
            _horizontalAlign = PdfStringHorizontalAlign.Left;
            _verticalAlign = PdfStringVerticalAlign.Top;
            // The chained assignment sets all six numeric fields to zero.
            _x = _y = _width = _height = _rotation = _lineSpacingAdjustment = 0;
            _forceLongWordsWrap = false;
        }

        /// <summary>
        /// Initializes a new PdfStringLayoutOptions instance that is a copy of an specified PdfStringLayoutOptions instance.
        /// </summary>
        /// <param name="source">The PdfStringLayoutOptions instance to copy from.</param>
        public PdfStringLayoutOptions(PdfStringLayoutOptions source)
        {
            // This is a field-by-field copy through the properties. Later changes to source do not
            // affect this instance, and a null source throws NullReferenceException.
            _horizontalAlign = source.HorizontalAlign;
            _verticalAlign = source.VerticalAlign;
            _x = source.X;
            _y = source.Y;
            _width = source.Width;
            _height = source.Height;
            _rotation = source.Rotation;
            _lineSpacingAdjustment = source.LineSpacingAdjustment;
            _forceLongWordsWrap = source.ForceLongWordsWrap;
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of a text in the PdfRectangle.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get { return _horizontalAlign; }
            set { _horizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of a text in the PdfRectangle.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get { return _verticalAlign; }
            set { _verticalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal location of the upper-left corner of a text in the PdfRectangle.
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// Gets or sets the vertical location of the upper-left corner of a text in the PdfRectangle.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// Gets or sets the width of a text in the PdfRectangle.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// Gets or sets the height of a text in the PdfRectangle.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Gets or sets angle in degrees to rotate the text.
        /// </summary>
        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        /// <summary>
        /// Gets or sets value of adjustment between line spacing.
        /// </summary>
        public double LineSpacingAdjustment
        {
            get { return _lineSpacingAdjustment; }
            set { _lineSpacingAdjustment = value; }
        }

        /// <summary>
        /// Gets or sets if long words should be wrapped in character by character mode if they not fit in the width limit.
        /// </summary>
        public bool ForceLongWordsWrap
        {
            get { return _forceLongWordsWrap; }
            set { _forceLongWordsWrap = value; }
        }
    }
}
