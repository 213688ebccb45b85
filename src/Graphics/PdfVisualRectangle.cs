using System;


namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a rectangle.
    /// </summary>
    public class PdfVisualRectangle
    {
        private double _left;
        private double _top;
        private double _width;
        private double _height;

        /// <summary>
        /// Initializes a new PdfVisualRectangle instance.
        /// </summary>
        public PdfVisualRectangle()
        {

        }

        /// <summary>
        /// Initializes a new PdfVisualRectangle instance with left, top, width and height specified.
        /// </summary>
        /// <param name="left">Left of rectangle.</param>
        /// <param name="top">Top of rectangle.</param>
        /// <param name="width">Width of rectangle.</param>
        /// <param name="height">Height of rectangle.</param>
        public PdfVisualRectangle(double left, double top, double width, double height)
        {
            _left = left;
            _top = top;
            // Width and Height go through their setters, so negative sizes are rejected here too.
            // Left and top accept any value.
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Initializes a new PdfVisualRectangle instance as copy on another.
        /// </summary>
        /// <param name="source">The PdfVisualRectangle instance to copy from.</param>
        public PdfVisualRectangle(PdfVisualRectangle source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // This copies fields directly. The source's sizes already passed the setter checks.
            _left = source._left;
			_top = source._top;
			_width = source._width;
			_height = source._height;
        }

		/// <summary>
        /// Gets or sets left of rectangle.
        /// </summary>
        public double Left
        {
			get { return _left; }
			set { _left = value; }
        } 

        /// <summary>
        /// Gets or sets top of rectangle.
        /// </summary>
        public double Top
        {
			get { return _top; }
			set { _top = value; }
        } 

        /// <summary>
        /// Gets or sets width of rectangle.
        /// </summary>
        public double Width
        {
			get { return _width; }
			set 
			{
				// Zero is allowed. A zero-width rectangle still matches points and rectangles on
				// its edge.
				if (value < 0)
					throw new System.ArgumentOutOfRangeException("Width cannot be less than zero.");

				_width = value;

			}
        } 

        /// <summary>
        /// Gets or sets height of rectangle.
        /// </summary>
        public double Height
        {
			get { return _height; }
			set 
			{
				if (value < 0)
					throw new System.ArgumentOutOfRangeException("Height cannot be less than zero.");

				_height = value;

			}
        } 

        /// <summary>
        /// Determines if rectangle intersects with another rectangle.
        /// </summary>
        /// <param name="visualRectangle">Rectangle to test with.</param>
        /// <returns>Returns true if rectangle intersects with another rectangle. Otherwise returns false.</returns>
        public bool IntersectsWith(PdfVisualRectangle visualRectangle)
        {
            bool result = false;

            if (visualRectangle != null)
            {
                // Edges are inclusive, so rectangles that only touch, such as left 0 width 10 and
                // left 10, count as intersecting. A null argument gives false instead of throwing.
                if ((visualRectangle.Left <= (this.Left + this.Width)) && ((visualRectangle.Left + visualRectangle.Width) >= this.Left) &&
                    (visualRectangle.Top <= (this.Top + this.Height)) && ((visualRectangle.Top + visualRectangle.Height) >= this.Top))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines if specified point is contained in the rectangle structure.
        /// </summary>
        /// <param name="point">The given point.</param>
        /// <returns>Returns true if specified point is contained in the rectangle structure. Otherwise false.</returns>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
                throw new System.ArgumentNullException("point");

            return IsPointInRectangle(point.X, point.Y);
        }

        /// <summary>
        /// Determines if specified point is contained in the rectangle structure.
        /// </summary>
        /// <param name="x"> The x-coordinate of the given point.</param>
        /// <param name="y">The y-coordinate of the given point.</param>
        /// <returns>Returns true if specified point is contained in the rectangle structure. Otherwise false.</returns>
        public bool IsPointInRectangle(double x, double y)
        {
            // Bounds are inclusive and Top is the smaller y bound. With left 0 and width 10, x
            // values 0 and 10 are both inside.
            return (x >= _left) && (x <= _left + _width) && (y >= _top) && (y <= _top + _height);
        }

        /// <summary>
        /// Returns PdfVisualRectangle in string presentation.
        /// </summary>
        /// <returns>Returns PdfVisualRectangle in string presentation.</returns>
		public override string ToString()
		{
			// The invariant culture keeps a dot as the decimal separator in every locale. Up to
			// six decimals are shown with trailing zeros dropped, so 2.50 prints as 2.5.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", this._left, this._top, this._width, this._height);
		}
	}
}
