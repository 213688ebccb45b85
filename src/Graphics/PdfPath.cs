using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Encapsulates a PDF path.
	/// </summary>
	public class PdfPath
	{
		/// <summary>
		/// Initializes a new instance of PdfPath class.
		/// </summary>
		public PdfPath()
		{
			this.streamBuffer = new PdfBlockStream();
			this.subPathEndPoint = new PdfPoint();
			this.subPathStartPoint = new PdfPoint();
			this.nextToLastControlPoint = null;

			// The bounds start inverted so the first point sets all four edges. Until any point is
			// added, PrintBitmap gives a meaningless box.
			this.left = this.bottom = Double.MaxValue;
			this.right = this.top = Double.MinValue;
		}



		internal PdfBlockStream StreamBuffer
		{
			get
			{
				return this.streamBuffer;
			}
		}

		internal PdfPoint LastPoint
		{
			get
			{
				return this.subPathEndPoint;
			}
		}

		internal PdfVisualRectangle PathBounds
		{
			get
			{
				// The box spans the minimum and maximum of every point passed to UpdateBounds.
				return new PdfVisualRectangle(this.left, this.bottom, this.right - this.left, this.top - this.bottom);
			}
		}



		private void UpdateBounds(double x, double y)
		{
			if (x < this.left)
			{
				this.left = x;
			}

			if (y < this.bottom)
			{
				this.bottom = y;
			}

			if (x > this.right)
			{
				this.right = x;
			}

			if (y > this.top)
			{
				this.top = y;
			}
		}


		/// <summary>
		/// Begins a new subpath by moving the current point to coordinates (x, y), omitting any connecting line segment.
		/// </summary>
		/// <param name="x">X coordinate in default coordinate space.</param>
		/// <param name="y">Y coordinate in default coordinate space.</param>
		public void StartSubpath(double x, double y)
		{
			this.subPathEndPoint.X = x;
			this.subPathEndPoint.Y = y;

			this.subPathStartPoint.X = x;
			this.subPathStartPoint.Y = y;

			WindowScope.WriteMoveTo(this.streamBuffer, x, y);
			// A new subpath ends any smooth-curve chain.
			this.nextToLastControlPoint = null;

			this.UpdateBounds(x, y);
		}



		internal void StartRelativeSubpath(double mediaBoxOffsetLeft, double mediaBoxOffsetBottom)
		{
			// The current point is moved by the offset and starts a new subpath there.
			this.subPathEndPoint.X = this.subPathEndPoint.X + mediaBoxOffsetLeft;
			this.subPathEndPoint.Y = this.subPathEndPoint.Y + mediaBoxOffsetBottom;

			this.subPathStartPoint.X = this.subPathEndPoint.X;
			this.subPathStartPoint.Y = this.subPathEndPoint.Y;

			WindowScope.WriteMoveTo(this.streamBuffer, this.subPathEndPoint.X, this.subPathEndPoint.Y);
			this.nextToLastControlPoint = null;

			this.UpdateBounds(this.subPathEndPoint.X, this.subPathEndPoint.Y);
		}






		/// <summary>
		/// Appends a straight line segment from the current point to the point (x, y).
		/// </summary>
		/// <param name="x">X coordinate in default coordinate space.</param>
		/// <param name="y">Y coordinate in default coordinate space.</param>
		public void AddLineTo(double x, double y)
		{
			this.subPathEndPoint.X = x;
			this.subPathEndPoint.Y = y;

			WindowScope.WriteLineTo(this.streamBuffer, x, y);
			this.nextToLastControlPoint = null;

			this.UpdateBounds(subPathEndPoint.X, this.subPathEndPoint.Y);
		}


        // Appends a straight line segment from the current point to a point given by an offset from the current point.
        internal void AddRelativeLineTo(double addrPositionOffsetX, double addrPositionOffsetY)
		{
			this.subPathEndPoint.X = this.subPathEndPoint.X + addrPositionOffsetX;
			this.subPathEndPoint.Y = this.subPathEndPoint.Y + addrPositionOffsetY;

			WindowScope.WriteLineTo(this.streamBuffer, this.subPathEndPoint.X, this.subPathEndPoint.Y);
			this.nextToLastControlPoint = null;

			this.UpdateBounds(subPathEndPoint.X, this.subPathEndPoint.Y);
		}



		/// <summary>
		/// Appends a polyline to current subpath.
		/// </summary>
		/// <param name="points">An array of 2-dimensional points.</param>
		public void AddPolyLineTo(PdfPoint[] points)
		{
			if (points == null)
			{
				throw new ArgumentNullException("points", "points cannot be null.");
			}

			for (int j = 0; j < points.Length; j++)
			{
				WindowScope.WriteLineTo(this.streamBuffer, points[j].X, points[j].Y);

				this.UpdateBounds(points[j].X, points[j].Y);
			}

			subPathEndPoint.X = points[points.Length - 1].X;
			subPathEndPoint.Y = points[points.Length - 1].Y;

			this.nextToLastControlPoint = null;
		}





		/// <summary>
		/// Appends a closed polyline (polygon) to current subpath.
		/// </summary>
		/// <param name="points">An array of 2-dimensional points.</param>
		public void AddPolygon(PdfPoint[] points)
		{
			if (points == null || points.Length == 0)
			{
				throw new ArgumentNullException("points", "points cannot be null or empty.");
			}

			WindowScope.WriteMoveTo(this.streamBuffer, points[0].X, points[0].Y);
			this.UpdateBounds(points[0].X, points[0].Y);

			for (int j = 1; j < points.Length; j++)
			{
				WindowScope.WriteLineTo(this.streamBuffer, points[j].X, points[j].Y);

				this.UpdateBounds(points[j].X, points[j].Y);
			}

			// The polygon is closed, yet the current point stays at the last vertex rather than
			// the first.
			WindowScope.WriteClosePath(this.streamBuffer);

			subPathEndPoint.X = points[points.Length - 1].X;
			subPathEndPoint.Y = points[points.Length - 1].Y;
			this.nextToLastControlPoint = null;
		}




		/// <summary>
		/// Appends a rectangle to current subpath.
		/// </summary>
		/// <param name="left">Left coordinate of a rectangle in default coordinate space.</param>
        /// <param name="top">Top coordinate of a rectangle in default coordinate space.</param>
        /// <param name="width">Width of a specified rectangle.</param>
		/// <param name="height">Height of a specified rectangle.</param>
		public void AddRectangle(double left, double top, double width, double height)
		{
			// The current point is not changed by adding a rectangle, ellipse or rounded
			// rectangle.
			WindowScope.WriteRotatedRectangle(this.streamBuffer, left, top, width, height, 0.0D);

			this.UpdateBounds(left, top);
			// Only two corners are recorded; with a negative width or height they still span the
			// whole rectangle.
			this.UpdateBounds(left + width, top + height);
		}




		/// <summary>
		/// Appends a rounded rectangle to current subpath.
		/// </summary>
		/// <param name="left">Left coordinate of a rectangle in default coordinate space.</param>
		/// <param name="top">Top coordinate of a rectangle in default coordinate space.</param>
		/// <param name="width">Width of a specified rectangle.</param>
		/// <param name="height">Height of a specified rectangle.</param>
		/// <param name="ellipseWidth">Width of a specified ellipse.</param>
		/// <param name="ellipseHeight">Height of a specified ellipse.</param>
		public void AddRoundRectangle(double left, double top, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			WindowScope.WriteCurvedCornerRectangle(this.streamBuffer, left, top, width, height, ellipseWidth, ellipseHeight, 0.0D);

			this.UpdateBounds(left, top);
			this.UpdateBounds(left + width, top + height);
		}





		/// <summary>
		/// Appends a bezier curve that extends from the current point to point (x3, y3), using (x1, y1) and (x2, y2) as the curve control points.
		/// The new current point is (x3, y3).
		/// </summary>
		/// <param name="x1">X coordinate of the first control point in default coordinate space.</param>
		/// <param name="y1">Y coordinate of the first control point in default coordinate space.</param>
		/// <param name="x2">X coordinate of the second control point in default coordinate space.</param>
		/// <param name="y2">Y coordinate of the second control point in default coordinate space.</param>
		/// <param name="x3">X coordinate of the ending point in default coordinate space.</param>
		/// <param name="y3">Y coordinate of the ending point in default coordinate space.</param>
		public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			WindowScope.WriteCurveTo(this.streamBuffer, x1, y1, x2, y2, x3, y3);


			this.subPathEndPoint.X = x3;
			this.subPathEndPoint.Y = y3;

			// This is the first control point reflected through the end point, for the next smooth
			// curve. For x2 = 8 and x3 = 10 it gives 12.
			this.nextToLastControlPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));


			// The control points are included, so the box may be larger than the visible curve.
			this.UpdateBounds(x1, y1);
			this.UpdateBounds(x2, y2);
			this.UpdateBounds(x3, y3);
		}





		internal void AddRelativeBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			this.AddBezierTo(subPathEndPoint.X + x1, subPathEndPoint.Y + y1, subPathEndPoint.X + x2, subPathEndPoint.Y + y2, subPathEndPoint.X + x3, subPathEndPoint.Y + y3);
		}



		internal void AddShortHandBezierTo(double x2, double y2, double x3, double y3)
		{
			// A smooth curve uses the reflected control point of the previous curve; otherwise it
			// uses the current point.
			if (this.nextToLastControlPoint != null)
			{
				WindowScope.WriteCurveTo(this.streamBuffer, this.nextToLastControlPoint.X, this.nextToLastControlPoint.Y, x2, y2, x3, y3);
				this.UpdateBounds(this.nextToLastControlPoint.X, this.nextToLastControlPoint.Y);
			}
			else
			{
				WindowScope.WriteCurveTo(this.streamBuffer, this.subPathEndPoint.X, this.subPathEndPoint.Y, x2, y2, x3, y3);
				this.UpdateBounds(this.subPathEndPoint.X, this.subPathEndPoint.Y);
			}

			this.UpdateBounds(x2, y2);
			this.UpdateBounds(x3, y3);

			this.subPathEndPoint.X = x3;
			this.subPathEndPoint.Y = y3;
			this.nextToLastControlPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));
		}


		internal void AddRelativeShortHandBezierTo(double addrPositionOffsetX, double addrPositionOffsetY, double controlPoint2OffsetX, double controlPoint2OffsetY)
		{
			this.AddShortHandBezierTo(subPathEndPoint.X + addrPositionOffsetX, subPathEndPoint.Y + addrPositionOffsetY, subPathEndPoint.X + controlPoint2OffsetX, subPathEndPoint.Y + controlPoint2OffsetY);
		}






		/// <summary>
		/// The quadratic curve with control point (x2, y2) is written as a cubic. Each cubic
		/// control point lies two thirds of the way from an end point toward (x2, y2).
		/// </summary>
		internal void AddQuadraticBezierTo(double x2, double y2, double x3, double y3)
		{
			double cp1x = (x2 * 2.0D / 3.0D) + (this.subPathEndPoint.X * 1.0D / 3.0D);
			double cp1y = (y2 * 2.0D / 3.0D) + (this.subPathEndPoint.Y * 1.0D / 3.0D);

			double cp2x = (x2 * 2.0D / 3.0D) + (x3 * 1.0D / 3.0D);
			double cp2y = (y2 * 2.0D / 3.0D) + (y3 * 1.0D / 3.0D);

			WindowScope.WriteCurveTo(this.streamBuffer, cp1x, cp1y, cp2x, cp2y, x3, y3);


			this.subPathEndPoint.X = x3;
			this.subPathEndPoint.Y = y3;


			this.UpdateBounds(cp1x, cp1y);
			this.UpdateBounds(cp2x, cp2y);
			this.UpdateBounds(x3, y3);


			// The reflection is of the quadratic control point, for a later smooth quadratic
			// curve.
			this.nextToLastControlPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));
		}



		internal void AddRelativeQuadraticBezierTo(double x1, double y1, double x2, double y2)
		{
			this.AddQuadraticBezierTo(this.subPathEndPoint.X + x1, this.subPathEndPoint.Y + y1, this.subPathEndPoint.X + x2, this.subPathEndPoint.Y + y2);
		}



		internal void AddQuadraticTBezierTo(double x2, double y2)
		{
			if (this.nextToLastControlPoint != null)
			{
				this.AddQuadraticBezierTo(this.nextToLastControlPoint.X, this.nextToLastControlPoint.Y, x2, y2);
			}
			else
			{
				this.AddQuadraticBezierTo(this.subPathEndPoint.X, this.subPathEndPoint.Y, x2, y2);
			}
		}


		internal void AddRelativeQuadraticTBezierTo(double x2, double y2)
		{
			this.AddQuadraticTBezierTo(this.subPathEndPoint.X + x2, this.subPathEndPoint.Y + y2);
		}





		/// <summary>
		/// Appends one or more bezier curves, using an array of 2-dimensional points as the curves control points.
		/// The current point is moved to the end point of the last bezier curve.
		/// </summary>
		/// <param name="points">An array of 2-dimensional points. The array must have at least 3 elements. The array length must be a multiple of three.</param>
		public void AddPolyBezierTo(PdfPoint[] points)
		{
			if (points == null)
			{
				throw new ArgumentNullException("points", "points cannot be null.");
			}

			if (points.Length < 3)
			{
				throw new ArgumentException("points array must have at least 3 elements.", "points");
			}

			// Points are taken three at a time; a length that is not a multiple of three runs past
			// the end of the array.
			for (int i = 0; i < points.Length; i += 3)
			{
				this.AddBezierTo(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y, points[i + 2].X, points[i + 2].Y);
			}
		}





		/// <summary>
		/// Appends an ellipse to the current subpath.
		/// </summary>
		/// <param name="left">Left coordinate of the bounding rectangle of ellipse in default coordinate space.</param>
		/// <param name="top">Top coordinate of the bounding rectangle of ellipse in default coordinate space.</param>
		/// <param name="width">Width of a specified ellipse.</param>
		/// <param name="height">Height of a specified ellipse.</param>
		public void AddEllipse(double left, double top, double width, double height)
		{
			WindowScope.WriteEllipse(this.streamBuffer, left, top, width, height, 0.0D);

			this.UpdateBounds(left, top);
			this.UpdateBounds(left + width, top + height);
		}





		/// <summary>
		/// Closes a subpath by drawing a line from the current point to the last point at which a subpath was started. 
		/// The new current point is that same point at which the last subpath was started.
		/// </summary>
		public void CloseSubpath()
		{
			// The closing line returns to where the last StartSubpath began. The curve chain is
			// not reset here.
			this.subPathEndPoint.X = this.subPathStartPoint.X;
			this.subPathEndPoint.Y = this.subPathStartPoint.Y;

			WindowScope.WriteClosePath(this.streamBuffer);
		}




		private double left;
		private double right;

		private double bottom;
		private double top;




		private PdfBlockStream streamBuffer;

		// Start point of the current subpath.
		private PdfPoint subPathStartPoint;

		// Current point.
		private PdfPoint subPathEndPoint;

		private PdfPoint nextToLastControlPoint;
	}
}
