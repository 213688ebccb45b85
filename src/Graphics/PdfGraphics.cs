using System;
using System.IO;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;


namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines a drawing surface for graphics object. 
	/// Provides methods for drawing lines, geometric shapes, text and images.
	/// </summary>
	public class PdfGraphics
	{		
		/// <summary>
		/// Internal marked content sequence number.
		/// Used to create unique marked content sequence numbers
		/// in case structureElement object is passed that is already
		/// present in the document structure tree.
		/// </summary>
		protected int mcidCount;

		/// <summary>
		/// Content stream container this graphics object draws into.
		/// </summary>
		protected PdfContentStreamContainer graphicsContainer;

		private PdfCosStream currentStream;

		/// <summary>
		/// Stack of saved graphics states.
		/// </summary>
		protected Stack<PdfGraphicsState> graphicsState;

		/***************************************************************************************************************/
		internal PdfGraphics(PdfContentStreamContainer contentStreamContainer)
		{
			// store reference to the content stream container that will be used as generator for new PdfGraphics instance
			graphicsContainer = contentStreamContainer;

			// initialize graphics state management
			graphicsState = new Stack<PdfGraphicsState>();

			// initialize and set intial state
			PdfGraphicsState s = new PdfGraphicsState();
			// These out-of-range values mark a state whose property has never been set. Because of
			// them, the first pen applied writes its dash, cap and join instead of treating them
			// as already current.
			s.DashPhase = 99999999;	// sentinel value of 99999999 means dash phase hasn't been set yet
			// An empty dash pattern is the "unset" marker for this state only. Replacing it with a
			// real pattern would change which values the first pen writes.
			s.DashPattern = new double[0];	// sentinel value of empty double array means dash pattern hasn't been set yet    
			s.LineCap = (PdfLineCap)99999;	// sentinel value of 99999 means line cap hasn't been set yet   
			s.LineJoin = (PdfLineJoin)99999; // sentinel value of 99999 means line join hasn't been set yet  

			// initialize marked content sequence number
			mcidCount = 0;

			// The constructor always leaves exactly one state on the stack. RestoreGraphicsState
			// relies on this by refusing to pop when the count is 1.
			graphicsState.Push(s);

			// create a PdfCosStream that will wrap the actual graphics operators code
			currentStream = new PdfCosStream();

			// the stream uses PdfBlockStream as underlying stream
			PdfBlockStream graphicsStream = new PdfBlockStream();
			currentStream.InternalStream = graphicsStream;
			// IsGraphicsStream is set on the wrapping stream right after creation, before any drawing
			// writes operators into it.
			currentStream.IsGraphicsStream = true;
		}
		/***************************************************************************************************************/

		internal int McidCount
		{
			get { return this.mcidCount; }

			set { this.mcidCount = value; }
		}

		internal PdfContentStreamContainer GraphicsContainer
		{
			get { return this.graphicsContainer; }
		}

		internal PdfCosStream CurrentStream
		{
			get { return this.currentStream; }

			set { this.currentStream = value; }
		}

		internal PdfGraphicsState CurrentGraphicsState
		{
			get
			{
				return this.graphicsState.Peek();
			}
		}

		/// <summary>
		/// Resets the graphics to an empty, uncompressed stream. The filter entry is cleared
		/// because the old content is dropped, and the existing buffer is reused when one is
		/// present.
		/// </summary>
		internal virtual void ResetContent()
		{
			currentStream[PdfNames.Filter] = null;

			if (currentStream.InternalStream != null)
			{
				currentStream.InternalStream.SetLength(0);
			}
			else
			{
				currentStream.InternalStream = new PdfBlockStream();
			}
			// clear graphics state
			this.graphicsState.Clear();
			this.graphicsState.Push(new PdfGraphicsState());
		}

		/// <summary>
		/// Draws a line connecting two points.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the line.</param>
		/// <param name="x1">The x-coordinate of the first point.</param>
		/// <param name="y1">The y-coordinate of the first point.</param>
		/// <param name="x2">The x-coordinate of the second point.</param>
		/// <param name="y2">The y-coordinate of the second point.</param>
		public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
		{
			// A null pen draws nothing and raises no error.
			if (pen != null)
			{
				// make sure pen resource is initialized
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);

				// write draw line code
				WindowScope.WriteLineSegment(currentStream.InternalStream, x1, y1, x2, y2);
				WindowScope.WriteStroke(currentStream.InternalStream);
			}
		}

		/// <summary>
		/// Draws a line connecting two points.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the line.</param>
		/// <param name="pt1">PdfPoint that represents the first point.</param>
		/// <param name="pt2">PdfPoint that represents the second point.</param>
		public void DrawLine(PdfPen pen, PdfPoint pt1, PdfPoint pt2)
		{
			DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
		}

		/// <summary>
		/// Draws a rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		public void DrawRectangle(PdfPen pen, double x, double y, double width, double height)
		{
			DrawRectangle(pen, null, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws a rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawRectangle(PdfPen pen, double x, double y, double width, double height, double rotation)
		{
			DrawRectangle(pen, null, x, y, width, height, rotation);
		}

		/// <summary>
		/// Draws a rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
		{
			DrawRectangle(null, brush, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws a rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
			DrawRectangle(null, brush, x, y, width, height, rotation);
		}

		/// <summary>
		/// Draws a rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the rectangle's border.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
		{
			DrawRectangle(pen, brush, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws a rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the rectangle's border.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the rectangle.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
			// When both pen and brush are null, nothing is written at all.
			if (pen != null || brush != null)
			{
				// make sure pen resource is initialized (if pen is not specified then default is used)
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

				// write draw rectangle code
				WindowScope.WriteRotatedRectangle(currentStream.InternalStream, x, y, width, height, rotation);

				// Pen and brush together stroke and fill. A pen alone only strokes, and a brush
				// alone only fills.
				if (pen != null && brush != null)
					WindowScope.WriteFillStroke(currentStream.InternalStream);
				else if (pen != null)
					WindowScope.WriteStroke(currentStream.InternalStream);
				else
					WindowScope.WriteFill(currentStream.InternalStream);
			}
		}

		/// <summary>
		/// Draws a round rectangle specified by x, y, width, height, ellipseWidth and ellipseHeight values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the round rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle to draw.</param>
		/// <param name="height">The height of the round rectangle to draw.</param>
		/// <param name="ellipseWidth">The ellipse width of the round rectangle to draw.</param>
		/// <param name="ellipseHeight">The ellipse height of the round rectangle to draw.</param>
		public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			DrawRoundRectangle(pen, null, x, y, width, height, ellipseWidth, ellipseHeight, 0);
		}

		/// <summary>
		/// Draws a round rectangle specified by x, y, width, height, ellipseWidth and ellipseHeight values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the round rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle to draw.</param>
		/// <param name="height">The height of the round rectangle to draw.</param>
		/// <param name="ellipseWidth">The ellipse width of the round rectangle to draw.</param>
		/// <param name="ellipseHeight">The ellipse height of the round rectangle to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
		{
			DrawRoundRectangle(pen, null, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
		}

		/// <summary>
		/// Draws a round rectangle specified by x, y, width, height, ellipseWidth and ellipseHeight values.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the round rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle to draw.</param>
		/// <param name="height">The height of the round rectangle to draw.</param>
		/// <param name="ellipseWidth">The ellipse width of the round rectangle to draw.</param>
		/// <param name="ellipseHeight">The ellipse height of the round rectangle to draw.</param>
		public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
		}

		/// <summary>
		/// Draws a round rectangle specified by x, y, width and height values.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the round rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle to draw.</param>
		/// <param name="height">The height of the round rectangle to draw.</param>
		/// <param name="ellipseWidth">The ellipse width of the round rectangle to draw.</param>
		/// <param name="ellipseHeight">The ellipse height of the round rectangle to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
		{
			DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
		}

		/// <summary>
		/// Draws a round rectangle specified by x, y, width, height, ellipseWidth and ellipseHeight values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the round rectangle's border.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the round rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle to draw.</param>
		/// <param name="height">The height of the round rectangle to draw.</param>
		/// <param name="ellipseWidth">The ellipse width of the round rectangle to draw.</param>
		/// <param name="ellipseHeight">The ellipse height of the round rectangle to draw.</param>
		public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			DrawRoundRectangle(pen, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
		}

		/// <summary>
		/// Draws a round rectangle specified by x, y, width, height, ellipseWidth and ellipseHeight values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the round rectangle's border.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the round rectangle.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle to draw.</param>
		/// <param name="height">The height of the round rectangle to draw.</param>
		/// <param name="ellipseWidth">The ellipse width of the round rectangle to draw.</param>
		/// <param name="ellipseHeight">The ellipse height of the round rectangle to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
		{
			if (pen != null || brush != null)
			{
				// make sure pen resource is initialized (if pen is not specified then default is used)
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

				// write draw round rectangle code
				WindowScope.WriteRoundedRectangle(currentStream.InternalStream, x, y, width, height, ellipseWidth, ellipseHeight, rotation);

				if (pen != null && brush != null)
					WindowScope.WriteFillStroke(currentStream.InternalStream);
				else if (pen != null)
					WindowScope.WriteStroke(currentStream.InternalStream);
				else
					WindowScope.WriteFill(currentStream.InternalStream);
			}
		}

		/// <summary>
		/// Draws a PdfPath object.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the path.</param>
		/// <param name="path">PdfPath to draw.</param>
		public void DrawPath(PdfPen pen, PdfPath path)
		{
			DrawPath(pen, null, path);
		}

		/// <summary>
		/// Draws a PdfPath object.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of shapes in the path.</param>
		/// <param name="path">PdfPath to draw.</param>
		public void DrawPath(PdfBrush brush, PdfPath path)
		{
			DrawPath(null, brush, path);
		}

		/// <summary>
		/// Draws a PdfPath object.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of shapes in the path.</param>
		/// <param name="path">PdfPath to draw.</param>
		/// <param name="fillMode">PdfFillMode enumerated value.</param>
		public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode)
		{
			DrawPath(null, brush, path, fillMode);
		}

		/// <summary>
		/// Draws a PdfPath object.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the path and path's shapes outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of shapes in the path.</param>
		/// <param name="path">PdfPath to draw.</param>
		public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path)
		{
			DrawPath(pen, brush, path, PdfFillMode.NonZeroWinding);
		}

		/// <summary>
		/// Draws a PdfPath object.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the path and path's shapes outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of shapes in the path.</param>
		/// <param name="path">PdfPath to draw.</param>
		/// <param name="fillMode">PdfFillMode enumerated value.</param>
		public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path, PdfFillMode fillMode)
		{
			// The path is checked even when no pen or brush would draw it.
			if (path == null)
				throw new ArgumentNullException("path", "path cannot be null.");

			if (pen != null || brush != null)
			{
				// make sure pen resource is initialized (if pen is not specified then default is used)
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

				// write path code
				path.StreamBuffer.WriteTo(currentStream.InternalStream);

				// write path draw code
				if (pen != null && brush != null)
				{
					// Each non-zero-winding branch uses its own operator, and every other mode
					// uses the even-odd variant. With a pen alone, the fill mode has no effect.
					if (fillMode == PdfFillMode.NonZeroWinding)
						WindowScope.WriteFillStroke(currentStream.InternalStream);
					else
						WindowScope.WriteEvenOddFillStroke(currentStream.InternalStream);
				}
				else if (pen != null)
				{
					WindowScope.WriteStroke(currentStream.InternalStream);
				}
				else
				{
					if (fillMode == PdfFillMode.NonZeroWinding)
						WindowScope.WriteFill(currentStream.InternalStream);
					else
						WindowScope.WriteEvenOddFill(currentStream.InternalStream);
				}
			}
		}

		/// <summary>
		/// Draws an ellipse specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the ellipse.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		public void DrawEllipse(PdfPen pen, double x, double y, double width, double height)
		{
			DrawEllipse(pen, null, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws an ellipse specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the ellipse.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawEllipse(PdfPen pen, double x, double y, double width, double height, double rotation)
		{
			DrawEllipse(pen, null, x, y, width, height, rotation);
		}

		/// <summary>
		/// Draws an ellipse specified by x, y, width and height values.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the ellipse.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height)
		{
			DrawEllipse(null, brush, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws an ellipse specified by x, y, width and height values.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the ellipse.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
			DrawEllipse(null, brush, x, y, width, height, rotation);
		}

		/// <summary>
		/// Draws an ellipse specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the ellipse's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the ellipse.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
		{
			DrawEllipse(pen, brush, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws an ellipse specified by x, y, width and height values.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the ellipse's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the ellipse.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
            if (pen != null || brush != null)
            {
                // make sure pen resource is initialized (if pen is not specified then default is used)
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

                // write draw ellipse code
                WindowScope.WriteEllipse(currentStream.InternalStream, x, y, width, height, rotation);

                if (pen != null && brush != null)
                    WindowScope.WriteFillStroke(currentStream.InternalStream);
                else if (pen != null)
                    WindowScope.WriteStroke(currentStream.InternalStream);
                else
                    WindowScope.WriteFill(currentStream.InternalStream);
            }
		}

		/// <summary>
		/// Draws an arc representing a portion of an ellipse specified by x, y, width and height values .
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the arc.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the arc to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the arc to draw.</param>
		public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws an arc representing a portion of an ellipse specified by x, y, width and height values .
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the arc.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the arc to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the arc to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
			DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
		}

		/// <summary>
		/// Draws an arc representing a portion of an ellipse specified by x, y, width and height values .
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the arc.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the arc to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the arc to draw.</param>
		public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawArc(null, brush, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws an arc representing a portion of an ellipse specified by x, y, width and height values .
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the arc.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the arc to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the arc to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
			DrawArc(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
		}

		/// <summary>
		/// Draws an arc representing a portion of an ellipse specified by x, y, width and height values .
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the arc's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the arc.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the arc to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the arc to draw.</param>
		public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawArc(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws an arc representing a portion of an ellipse specified by x, y, width and height values .
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the arc's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the arc.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the arc to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the arc to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
            if (pen != null || brush != null)
            {
                // make sure pen resource is initialized (if pen is not specified then default is used)
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

                // write arc drawing code
                WindowScope.WriteArc(currentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 0);

                if (pen != null && brush != null)
                    WindowScope.WriteFillStroke(currentStream.InternalStream);
                else if (pen != null)
                    WindowScope.WriteStroke(currentStream.InternalStream);
                else
                    WindowScope.WriteFill(currentStream.InternalStream);
            }
		}

		/// <summary>
		/// Draws a pie representing a portion of an ellipse specified by x, y, width and height values.
		/// The pie is actually an arc connected with two lines to ellipse center.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the pie.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the pie to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the pie to draw.</param>
		public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawPie(pen, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws a pie representing a portion of an ellipse specified by x, y, width and height values.
		/// The pie is actually an arc connected with two lines to ellipse center.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the pie.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the pie to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the pie to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
			DrawPie(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
		}

		/// <summary>
		/// Draws a pie representing a portion of an ellipse specified by x, y, width and height values.
		/// The pie is actually an arc connected with two lines to ellipse center.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the pie.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the pie to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the pie to draw.</param>
		public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawPie(brush, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws a pie representing a portion of an ellipse specified by x, y, width and height values.
		/// The pie is actually an arc connected with two lines to ellipse center.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the pie.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the pie to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the pie to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
			DrawPie(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
		}

		/// <summary>
		/// Draws a pie representing a portion of an ellipse specified by x, y, width and height values.
		/// The pie is actually an arc connected with two lines to ellipse center.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the pie's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the pie.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the pie to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the pie to draw.</param>
		public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawPie(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws a pie representing a portion of an ellipse specified by x, y, width and height values.
		/// The pie is actually an arc connected with two lines to ellipse center.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the pie's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the pie.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the pie to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the pie to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
            if (pen != null || brush != null)
            {
                // make sure pen resource is initialized (if pen is not specified then default is used)
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

                // write pie drawing code
                WindowScope.WriteArc(currentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 1);

                if (pen != null && brush != null)
                    WindowScope.WriteFillStroke(currentStream.InternalStream);
                else if (pen != null)
                    WindowScope.WriteStroke(currentStream.InternalStream);
                else
                    WindowScope.WriteFill(currentStream.InternalStream);
            }
		}

		/// <summary>
		/// Draws a chord representing a portion of an ellipse specified by x, y, width and height values.
		/// The chord is actually an arc connected with a line by its ends.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the chord.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the chord to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the chord to draw.</param>
		public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawChord(pen, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws a chord representing a portion of an ellipse specified by x, y, width and height values.
		/// The chord is actually an arc connected with a line by its ends.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the chord.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the chord to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the chord to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
			DrawChord(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
		}

		/// <summary>
		/// Draws a chord representing a portion of an ellipse specified by x, y, width and height values.
		/// The chord is actually an arc connected with a line by its ends.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the chord.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the chord to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the chord to draw.</param>
		public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawChord(brush, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws a chord representing a portion of an ellipse specified by x, y, width and height values.
		/// The chord is actually an arc connected with a line by its ends.
		/// </summary>
		/// <param name="brush">PdfBrush that determines the fill properties of the chord.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the chord to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the chord to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
			DrawChord(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
		}

		/// <summary>
		/// Draws a chord representing a portion of an ellipse specified by x, y, width and height values.
		/// The chord is actually an arc connected with a line by its ends.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the chord's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the chord.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the chord to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the chord to draw.</param>
		public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			DrawChord(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
		}

		/// <summary>
		/// Draws a chord representing a portion of an ellipse specified by x, y, width and height values.
		/// The chord is actually an arc connected with a line by its ends.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the chord's outline.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the chord.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the ellipse to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		/// <param name="startAngle">The starting angle of the chord to draw.</param>
		/// <param name="sweepAngle">The angle between startAngle and the end of the chord to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
		{
            if (pen != null || brush != null)
            {
                // make sure pen resource is initialized (if pen is not specified then default is used)
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
                graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);

                // write chord drawing code
                WindowScope.WriteArc(currentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 2);

                if (pen != null && brush != null)
                    WindowScope.WriteFillStroke(currentStream.InternalStream);
                else if (pen != null)
                    WindowScope.WriteStroke(currentStream.InternalStream);
                else
                    WindowScope.WriteFill(currentStream.InternalStream);
            }
		}
		
		/// <summary>
		/// Draws a Bézier curve given its 4 control points.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the bezier curve.</param> 
		/// <param name="pt1">PdfPoint that represents the starting point of the bezier curve.</param>
		/// <param name="pt2">PdfPoint that represents the first control point.</param>
		/// <param name="pt3">PdfPoint that represents the second control point.</param>
		/// <param name="pt4">PdfPoint that represents the ending point of the bezier curve.</param>
		public void DrawBezier(PdfPen pen, PdfPoint pt1, PdfPoint pt2, PdfPoint pt3, PdfPoint pt4)
		{
			DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
		}

		/// <summary>
		/// Draws a Bézier curve given its 4 control points.
		/// </summary>
		/// <param name="pen">PdfPen that determines the color, width and style of the bezier curve.</param> 
		/// <param name="x1">The x-coordinate of the starting point of the bezier curve.</param>
		/// <param name="y1">The y-coordinate of the starting point of the bezier curve.</param>
		/// <param name="x2">The x-coordinate of the first control point.</param>
		/// <param name="y2">The y-coordinate of the first control point.</param>
		/// <param name="x3">The x-coordinate of the second control point.</param>
		/// <param name="y3">The y-coordinate of the second control point.</param>
		/// <param name="x4">The x-coordinate of the ending point of the bezier curve.</param>
		/// <param name="y4">The y-coordinate of the ending point of the bezier curve.</param>
		public void DrawBezier(PdfPen pen, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			if (pen != null)
			{
				// make sure pen resource is initialized
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);

				// write bezier curve code
				WindowScope.WriteBezier(currentStream.InternalStream, x1, y1, x2, y2, x3, y3, x4, y4);
				WindowScope.WriteStroke(currentStream.InternalStream);
			}
		}

		/// <summary>
		/// Draws a specified image at a specified location.
		/// </summary>
		/// <param name="image">PdfImage represents an image. Only PNG and JPEG images are supported.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the image to draw.</param>
		/// <param name="height">The height of the image to draw.</param>
		/// <returns>Image actual size - useful when original witdth or height was a negative value at input</returns>
		public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height)
		{
			return DrawImage(image, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws a specified image at a specified location with rotation.
		/// </summary>
		/// <param name="image">PdfImage represents an image. Only PNG and JPEG images are supported.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the image to draw.</param>
		/// <param name="height">The height of the image to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		/// <returns>Image actual size - useful when original witdth or height was a negative value at input</returns>
		public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
		{
			return DrawImage(image, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
		}

		/// <summary>
		/// Draws a specified image at a specified location with rotation and flip operation.
		/// </summary>
		/// <param name="image">PdfImage represents an image. Only PNG and JPEG images are supported.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the image to draw.</param>
		/// <param name="height">The height of the image to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		/// <param name="flipDirection">Direction of image flip.</param>
		/// <returns>Image actual size - useful when original witdth or height was a negative value at input</returns>
		public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
		{
			if (image == null)
				throw new ArgumentNullException("image", "image cannot be null");

			if (width == 0.0 && height == 0.0)
				throw new ArgumentOutOfRangeException("Image width and image height cannot be both zero");
			
			// The returned size starts as the requested values and is overwritten only on the
			// sides that get derived. Callers can then read back the size that was really used
			// after passing a negative or zero side.
			PdfSize actualSize = new PdfSize(width, height);

			// The aspect ratio is logical width over logical height, so a 400 x 200 image gives
			// 2.0. A zero logical height makes the ratio infinite, and the fitted size then comes
			// out as zero or infinite.
			double logicalSizeRatio = (double)image.LogicalWidth / (double)image.LogicalHeight;
			double ratioHeight;
			// Two negative sizes mean "fit inside this box". The box magnitudes are used, and one
			// side shrinks so the image keeps its ratio. Example: ratio 2.0 and box -100 x -80
			// give ratioHeight 50. That is not above 80, so the result is 100 x 50.
			if (width < 0.0 && height < 0.0)
			{
				// both negative: fit the image inside the given box keeping its aspect ratio
				width = -width;
				height = -height;

				actualSize.Width = width;
				actualSize.Height = height;

				ratioHeight = width / logicalSizeRatio;
				// When the height taken from the width would overflow the box, the height stays
				// fixed and the width is derived instead. Example: ratio 0.5 and box 100 x 80 give
				// ratioHeight 200, which is above 80, so the width becomes 80 * 0.5 = 40.
				if (ratioHeight > height)
				{
					width = height * logicalSizeRatio;
					actualSize.Width = width;
				}
				else
				{
					height = ratioHeight;
					actualSize.Height = height;
				}
			}
			else if (height <= 0)
			{
				// calculate height from width keeping the aspect ratio
				height = width / logicalSizeRatio;
				actualSize.Height = height;
			}
			else if (width <= 0)
			{
				// calculate width from height keeping the aspect ratio
				width = height * logicalSizeRatio;

				actualSize.Width = width;
			}

			// Records whether this call opened the marked content, so that it is closed only by
			// the same call. If that call is not made, the marked content sequence stays open in
			// the stream.
			bool structureElementArtifacted = false;
			// if we're putting image inside structure element that is not already composed then wrap it
			// otherwise it's supposed to be done in the calling code
			if (image.StructureElement != null)
			{
				// we just need to check the Children property, 
				// if structure element has children then we don't know if all marked content
				// sequence numbers the element is responsible for (if any) were wrapped
				// - in this case PDF structure tree won't be valid
				if (image.StructureElement.Children == null)
				{
					BeginStructureElement(image.StructureElement);
					structureElementArtifacted = true;
				}
			}

			// Check image orientation
			if (image.Orientation == PdfImageOrientation.TopLeft)
			{
				string content = graphicsContainer.AddXObjectResource(image.ImageCosStream);
				// A flag is -1 when its flip bit is set in the flags value and 1 otherwise. Both
				// bits may be set together, which flips the image in both directions.
				int reverseFlipFlagVertical = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
				int reverseFlipFlagHorizontal = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

                // Width and height are passed twice here. For an image the scale equals the drawn
                // size, whereas DrawFormXObject passes the size divided by the form's own size.
                WindowScope.WriteImageXObject(currentStream.InternalStream, content, x, y, width, height, rotation, width, height,
                    reverseFlipFlagVertical, reverseFlipFlagHorizontal);

			}
			else // other orientations are drawn through a form XObject
			{
				// create an instance of PdfFormXObject using the image
				PdfFormXObject formXObject = new PdfFormXObject(image);
				DrawFormXObject(formXObject, x, y, width, height, rotation, flipDirection);
			}

			// Closes only the marked content opened above. Content drawn through DrawFormXObject
			// is wrapped there as well, based on that XObject's own StructureElement.
			if (structureElementArtifacted)
				EndStructureElement();

			return actualSize;
		}

		/// <summary>
		/// Draws a specified stencil mask with specified brush at a specified location.
		/// </summary>
		/// <param name="stencilMask">PdfStencilMask represents soft mask image. Only soft mask 
		/// PNG and JPEG images are supported.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the image.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the image to draw.</param>
		/// <param name="height">The height of the image to draw.</param>
		/// <returns>Image actual size - useful when original witdth or height was a negative value at input</returns>
		public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height)
		{
			return DrawStencilMask(stencilMask, brush, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws a specified stencil mask with specified brush at a specified location with rotation.
		/// </summary>
		/// <param name="stencilMask">PdfStencilMask represents soft mask image. Only soft mask 
		/// PNG and JPEG images are supported.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the image.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the image to draw.</param>
		/// <param name="height">The height of the image to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		/// <returns>Image actual size - useful when original witdth or height was a negative value at input</returns>
		public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
			return DrawStencilMask(stencilMask, brush, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
		}


		/// <summary>
		/// Draws a specified stencil mask with specified brush at a specified location with rotation and flip operation.
		/// </summary>
		/// <param name="stencilMask">PdfStencilMask represents soft mask image. Only soft mask 
		/// PNG and JPEG images are supported.</param>
		/// <param name="brush">PdfBrush that determines the fill properties of the image.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the image to draw.</param>
		/// <param name="height">The height of the image to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		/// <param name="flipDirection">Direction of image flip.</param>
		/// <returns>Image actual size - useful when original witdth or height was a negative value at input</returns>
		public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
		{
			if (stencilMask == null)
				throw new ArgumentNullException("stencilMask", "stencilMask cannot be null");
			// A brush with a null Color is rejected just like a null brush, because the mask is
			// painted only with the brush color.
			if (brush == null || brush.Color == null)
				throw new ArgumentNullException("brush", "brush cannot be null");

			if (width == 0.0 && height == 0.0)
				throw new ArgumentOutOfRangeException("Stencil mask width and stencil mask heigt cannot be both zero");

			// The cast result is used without a null check. The mask stream must therefore be a
			// PdfCosStream, or the next line fails.
			PdfCosStream maskStream = stencilMask.GetMaskCosObject() as PdfCosStream;
			string content = graphicsContainer.AddXObjectResource(maskStream);
			// The source width and height are read from the mask dictionary, with 0 when an entry
			// is absent. A missing /Height makes the ratio infinite, and a missing /Width makes it
			// zero.
			double sourceWidth = maskStream.GetKeyValueAsNumber("/Width", 0);
			double sourceHeight = maskStream.GetKeyValueAsNumber("/Height", 0);

			PdfSize actualSize = new PdfSize(width, height);

			// The ratio comes from the mask's pixel dimensions, unlike DrawImage, which uses the
			// logical size. For example, a 640 x 480 mask gives a ratio of 1.333.
			double logicalSizeRatio = sourceWidth / sourceHeight;
			double ratioHeight;
			// The sizing rules are the same as in DrawImage. Two negatives fit the mask inside a
			// box, and a single non-positive side is derived from the other side using the ratio.
			if (width < 0.0 && height < 0.0)
			{
				// both negative: fit the mask inside the given box keeping its aspect ratio
				width = -width;
				height = -height;

				actualSize.Width = width;
				actualSize.Height = height;

				ratioHeight = width / logicalSizeRatio;
				if (ratioHeight > height)
				{
					width = height * logicalSizeRatio;
					actualSize.Width = width;
				}
				else
				{
					height = ratioHeight;
					actualSize.Height = height;
				}
			}
			else if (height <= 0)
			{
				// calculate height from width keeping the aspect ratio
				height = width / logicalSizeRatio;
				actualSize.Height = height;
			}
			else if (width <= 0)
			{
				// calculate width from height keeping the aspect ratio
				width = height * logicalSizeRatio;

				actualSize.Width = width;
			}

			int reverseFlipFlagVertical = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
			int reverseFlipFlagHorizontal = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

			// The brush is applied before the mask operators are written, because a stencil mask
			// takes its paint from the current fill color.
			graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);
            // Unlike DrawImage, this method adds no structure element wrapping. Any tagging has to
            // be done around the call.
            WindowScope.WriteImageXObject(currentStream.InternalStream, content, x, y, width, height, rotation, width, height,
                reverseFlipFlagVertical, reverseFlipFlagHorizontal);

			return actualSize;
		}

		/// <summary>
		/// Draws a specified text using specified font and brush at a specified location.
		/// </summary>
		/// <param name="s">String to draw.</param>
		/// <param name="font">PdfFont that determines the font details used to draw the string.</param>
		/// <param name="brush">PdfBrush that determines the text fill properties.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn text.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn text.</param>
		public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y)
		{
			DrawString(s, font, brush, x, y, null);
		}

		/// <summary>
		/// Draws a specified text using specified font and brush at a specified location.
		/// </summary>
		/// <param name="s">String to draw.</param>
		/// <param name="font">PdfFont that determines the font details used to draw the string.</param>
		/// <param name="brush">PdfBrush that determines the text fill properties.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn text.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn text.</param>
		/// <param name="structureElement">PdfStructureElement to associate the string with logical structure element.</param>
		public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y, PdfStructureElement structureElement)
		{
			PdfStringAppearanceOptions options = new PdfStringAppearanceOptions(font, null, brush);
			PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
			layoutOptions.X = x;
			layoutOptions.Y = y;
			DrawString(s, options, layoutOptions, structureElement);
		}

		/// <summary>
		/// Draws a specified text using specified font and brush at a specified location.
		/// </summary>
		/// <param name="s">String to draw.</param>
		/// <param name="font">PdfFont that determines the font details used to draw the string.</param>
		/// <param name="brush">PdfBrush that determines the text fill properties.</param>
		/// <param name="rectangle">Location where text will be drawn.</param>
		public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle)
		{
			DrawString(s, font, brush, rectangle, null);
		}

		/// <summary>
		/// Draws a specified text using specified font and brush at a specified location.
		/// </summary>
		/// <param name="s">String to draw.</param>
		/// <param name="font">PdfFont that determines the font details used to draw the string.</param>
		/// <param name="brush">PdfBrush that determines the text fill properties.</param>
		/// <param name="rectangle">Location where text will be drawn.</param>
		/// <param name="structureElement">PdfStructureElement to associate the string with logical structure element.</param>
		public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle, PdfStructureElement structureElement)
		{
			if (rectangle == null)
				throw new ArgumentNullException("rectangle");

			PdfStringAppearanceOptions options = new PdfStringAppearanceOptions(font, null, brush);
			PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
			layoutOptions.X = rectangle.Left;
			layoutOptions.Y = rectangle.Top;
			layoutOptions.Width = rectangle.Width;
			layoutOptions.Height = rectangle.Height;
			DrawString(s, options, layoutOptions, structureElement);
		}

		/// <summary>
		/// Draws a specified text using specified appearance options and layout options.
		/// </summary>
		/// <param name="s">String to draw.</param>
		/// <param name="stringAppearanceOptions">Text appearance options.</param>
		/// <param name="stringLayoutOptions">Text layout options.</param>
		public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions)
		{
			DrawString(s, stringAppearanceOptions, stringLayoutOptions, null);
		}

		/// <summary>
		/// Draws a specified text using specified appearance options and layout options.
		/// </summary>
		/// <param name="s">String to draw.</param>
		/// <param name="stringAppearanceOptions">Text appearance options.</param>
		/// <param name="stringLayoutOptions">Text layout options.</param>
		/// <param name="structureElement">PdfStructureElement to associate the string with logical structure element.</param>
		public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions, PdfStructureElement structureElement)
		{
			if (s == null)
				throw new ArgumentNullException("s");
			if (stringAppearanceOptions == null)
				throw new ArgumentNullException("stringAppearanceOptions");
			if (stringLayoutOptions == null)
				throw new ArgumentNullException("stringlayoutOptions");

			// A zero or negative width selects single-line output at x, y with alignment. A
			// positive width selects the multi-line path with wrapping and line spacing.
			if (stringLayoutOptions.Width <= 0)
			{
				InlineDrawString(s, stringAppearanceOptions.Font, stringAppearanceOptions.Pen, stringAppearanceOptions.Brush, stringLayoutOptions.X, stringLayoutOptions.Y, stringLayoutOptions.Rotation, stringLayoutOptions.HorizontalAlign, stringLayoutOptions.VerticalAlign, structureElement);
			}
			else
			{
				BitmapDrawString(s, stringAppearanceOptions, stringLayoutOptions, structureElement);
			}
		}

		private void InlineDrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, double x, double y, double rotation, PdfStringHorizontalAlign align, PdfStringVerticalAlign verticalAlign, PdfStructureElement structureElement)
		{
			// An empty string, a null string or a null font draws nothing and returns without
			// error.
			if (font == null || s == null || s == "")
				return;

			// make sure color resource is initialized 
			if (pen != null || brush != null)
			{
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, pen, graphicsContainer);
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, brush, graphicsContainer);
			}

			// select the specified font
			string resourceName = graphicsContainer.AddFontResource(font);

			// Update font with the characters used
			PdfTrueTypeFont ttf = font as PdfTrueTypeFont;
			if (ttf != null)
			{
				// The font dictionary entry, when present, is given to the TrueType font before
				// the used characters are recorded.
				OutlineAttribute fd = font.FontCosDictionary[PdfCustomNames.trueTypeParserName] as OutlineAttribute;

				if (fd != null) 
					ttf.FontParser = fd.WrappedValue as OpenTypeFontParser;
				
				// Records the characters in use on the TrueType font. Every text path does this
				// before writing the encoded bytes.
				ttf.RegisterUsedGlyphs(s);
			}

			int textRenderingMode = (int)font.TextRenderingMode;
			if (textRenderingMode == -1)
			{
				textRenderingMode = SolutionEventArgs.BatchBuildStream(pen, brush);
			}

			// Encoding text
			byte[] encodedText = font.EncodeStringOperand(s, font.UseKerning);

			// calculate displacement if required
			SolutionEventArgs.ReduceStream(s, font, align, verticalAlign, ref x, ref y, rotation);

			// Marked content wrapping
			if (structureElement != null)
			{
				BeginStructureElement(structureElement);
			}

			//Set up text location and write bytes of encoded text
            WindowScope.WriteTextObject(currentStream.InternalStream, encodedText, resourceName, font.Size, textRenderingMode, x, y, rotation);

			if (structureElement != null)
			{
				EndStructureElement();
			}

			// Underline and Strikethrough

			if (font.Underline || font.Strikethrough)
			{
				// wrapping
				if (structureElement != null)
				{
					// The decorations are artifacts and do not belong to the element that tags the
					// text.
					BeginArtifactMarkedContent();
				}

				double emSize = font.GetTextWidth("i");
				double mSize = font.GetTextWidth("m");
				// Thickness: a tenth of the width of "i" when "i" and "m" measure the same,
				// otherwise a third. Example: an "i" width of 2.4 in a proportional font gives
				// 0.8, drawn with a 0.6 pen.
				double thicknkess = emSize == mSize ? emSize / 10 : emSize / 3;
				// The color comes from the brush, or from the pen when no brush was given.
				PdfPen linePen = new PdfPen(brush != null ? brush.Color : pen.Color, thicknkess * 0.75);

				if (font.Underline)
				{
					double x1 = x;
					// These four values are two points: x1, x2 is the start and x3, x4 is the end.
					// The underline sits one thickness below y, before rotation.
					double x2 = y + thicknkess;
					double x3 = x1 + font.GetTextWidth(s);
					double x4 = y + thicknkess;
					// The end points are rotated around the text origin x, y by the same angle as
					// the text, so the line follows rotated text.
					WindowScope.RotatePoint(x, y, x1, x2, rotation, out x1, out x2);
					WindowScope.RotatePoint(x, y, x3, x4, rotation, out x3, out x4);
					DrawLine(linePen, x1, x2, x3, x4);
				}
				if (font.Strikethrough)
				{
					double x1 = x;
					double x3 = x1 + font.GetTextWidth(s);

					double thisStrikethroughOffset = font.StrikethroughOffset;
					double x2 = y;
					double x4 = y;

					// With no offset set, the line is placed half of ScaledAscent up from the
					// baseline, less one thickness. Otherwise the font's offset is subtracted
					// directly.
					if (thisStrikethroughOffset == 0)
					{
						x2 = x2 - font.ScaledAscent / 2 + thicknkess;
						x4 = x4 - font.ScaledAscent / 2 + thicknkess;
					}
					else 
					{
						x2 -= thisStrikethroughOffset;
						x4 -= thisStrikethroughOffset;
					}
					
					WindowScope.RotatePoint(x, y, x1, x2, rotation, out x1, out x2);
					WindowScope.RotatePoint(x, y, x3, x4, rotation, out x3, out x4);
					DrawLine(linePen, x1, x2, x3, x4);
				}

				//wrapping
				if (structureElement != null)
				{
					EndMarkedContent();
				}
			}
		}

		private void BitmapDrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions, PdfStructureElement structureElement)
		{
			// The && binds more tightly than ||. The colors are applied when the pen has a color
			// or the brush has a color.
			if (stringAppearanceOptions.Pen != null && 
				stringAppearanceOptions.Pen.Color != null || stringAppearanceOptions.Brush != null && stringAppearanceOptions.Brush.Color != null)
			{
				// make sure color resource is initialized 
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, stringAppearanceOptions.Pen, graphicsContainer);
				graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, stringAppearanceOptions.Brush, graphicsContainer);
			}

			// select the specified font
			string resourceName = graphicsContainer.AddFontResource(stringAppearanceOptions.Font);

			// Update font with the characters used
			PdfTrueTypeFont ttf = stringAppearanceOptions.Font as PdfTrueTypeFont;
			if (ttf != null)
			{
				OutlineAttribute fd = stringAppearanceOptions.Font.FontCosDictionary[PdfCustomNames.trueTypeParserName] as OutlineAttribute;

				if (fd != null) 
					ttf.FontParser = fd.WrappedValue as OpenTypeFontParser;

				ttf.RegisterUsedGlyphs(s);
			}

			int textRenderingMode = (int)stringAppearanceOptions.Font.TextRenderingMode;
			if (textRenderingMode == -1)
			{
				textRenderingMode = SolutionEventArgs.BatchBuildStream(stringAppearanceOptions.Pen, stringAppearanceOptions.Brush);
			}

			// Lines are split to the layout options first and then passed through a second step
			// that also gives back the vertical alignment offset.
			List<string> Lines = SolutionEventArgs.DeployIcon(s, stringAppearanceOptions.Font, stringLayoutOptions);

			double verticalAlign = 0;
			Lines = SolutionEventArgs.SaveIcon(Lines, stringAppearanceOptions, stringLayoutOptions, out verticalAlign);

            if (Lines.Count > 0)
            {
                double x = stringLayoutOptions.X;
                double y = stringLayoutOptions.Y;

                List<double> underlineStrikethroughParameters = new List<double>();

                double tempx = stringLayoutOptions.X;
                double tempy = stringLayoutOptions.Y;
                // The start point is shifted by the vertical alignment, with rotation taken into
                // account, before the text object is opened.
                SolutionEventArgs.ProcessQueue(ref tempx, ref tempy, 0, verticalAlign, stringLayoutOptions.Rotation);

                if (structureElement != null)
                {
                    BeginStructureElement(structureElement);
                }

                double previousXPositioning = 0;
                double lineOffset = 0;
                double lineY = verticalAlign;

                WindowScope.WriteBeginText(currentStream.InternalStream, textRenderingMode, tempx, tempy, stringLayoutOptions.Rotation);

                // Select the font and size
                WindowScope.WriteTextFont(currentStream.InternalStream, resourceName, stringAppearanceOptions.Font.Size);

                int count = 0;
                while (count < Lines.Count)
                {
                    // A line that ends in a line break is a paragraph end, and justification does
                    // not stretch it.
                    bool isNewLine = Lines[count].EndsWith("\r") || Lines[count].EndsWith("\n");
                    string Current_Text = Lines[count].TrimEnd('\r', '\n', ' ');

                    // align the line
                    double lineXPositioning = 0d;
                    double pwidth = stringAppearanceOptions.Font.GetTextWidth(Current_Text);
                    switch (stringLayoutOptions.HorizontalAlign)
                    {
                        case PdfStringHorizontalAlign.Left:
                            {
                                lineXPositioning = 0;
                                break;
                            }
                        case PdfStringHorizontalAlign.Center:
                            {
                                // Centering uses half of the leftover width. Example: a layout
                                // width of 200 and a text width of 120 give 40.
                                lineXPositioning = (stringLayoutOptions.Width - pwidth) / 2;
                                break;
                            }
                        case PdfStringHorizontalAlign.Right:
                            {
                                lineXPositioning = stringLayoutOptions.Width - pwidth;
                                break;
                            }
                        default:
                            {
                                lineXPositioning = 0;
                                break;
                            }
                    }

                    // move to the start of the line
                    WindowScope.WriteTextPosition(currentStream.InternalStream, lineXPositioning - previousXPositioning, lineOffset);

                    // process justify
                    byte[] buffEncodedText = null;
                    if (stringLayoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Justified && !isNewLine)
                    {
                        // The last line of a justified block is written without stretching, like a
                        // line that ends in a line break.
                        if (count == Lines.Count - 1) // last line
                        {
                            buffEncodedText = stringAppearanceOptions.Font.EncodeStringOperand(Current_Text, stringAppearanceOptions.Font.UseKerning);
                        }
                        else
                        {
                            buffEncodedText = stringAppearanceOptions.Font.EncodeJustifiedText(Current_Text, stringLayoutOptions.Width, stringAppearanceOptions.Font.UseKerning);
                        }
                    }
                    else
                    {
                        buffEncodedText = stringAppearanceOptions.Font.EncodeStringOperand(Current_Text, stringAppearanceOptions.Font.UseKerning);
                    }

                    // Write encoded text
                    WindowScope.WriteShowTextArray(currentStream.InternalStream, buffEncodedText);

                    // Three values are stored per line: x, y and width. The decoration loop reads
                    // them in steps of 3.
                    underlineStrikethroughParameters.Add(x + lineXPositioning); // x coordinate
                    underlineStrikethroughParameters.Add(y + lineY); //y coordinate
                    underlineStrikethroughParameters.Add(pwidth); //length

                    // move down by the line spacing for the next line
                    lineOffset = -(stringAppearanceOptions.Font.FontLineHeight + stringLayoutOptions.LineSpacingAdjustment);
                    previousXPositioning = lineXPositioning;
                    lineY -= lineOffset;

                    count++;
                }

                // Write end text command
                WindowScope.WriteEndText(currentStream.InternalStream);

                if (structureElement != null)
                {
                    EndStructureElement();
                }


                // Underline and Strikethrough
                if (stringAppearanceOptions.Font.Underline || stringAppearanceOptions.Font.Strikethrough)
                {
                    if (structureElement != null)
                    {
                        BeginArtifactMarkedContent();
                    }

                    double emSize = stringAppearanceOptions.Font.GetTextWidth("i");
                    double MSize = stringAppearanceOptions.Font.GetTextWidth("m");
                    double thicknkess = emSize == MSize ? emSize / 10 : emSize / 3;
                    // In this path the pen uses the full thickness, not 0.75 as elsewhere.
                    PdfPen linePen = new PdfPen(stringAppearanceOptions.Brush != null ? stringAppearanceOptions.Brush.Color : stringAppearanceOptions.Pen.Color, thicknkess);
                    for (int index = 0; index < underlineStrikethroughParameters.Count; index += 3)
                    {
                        if (stringAppearanceOptions.Font.Underline)
                        {
                            double x3 = underlineStrikethroughParameters[index];
                            double y3 = underlineStrikethroughParameters[index + 1] + thicknkess;
                            double x4 = x3 + underlineStrikethroughParameters[index + 2];
                            double y4 = underlineStrikethroughParameters[index + 1] + thicknkess;
                            WindowScope.RotatePoint(x, y, x3, y3, stringLayoutOptions.Rotation, out x3, out y3);
                            WindowScope.RotatePoint(x, y, x4, y4, stringLayoutOptions.Rotation, out x4, out y4);
                            DrawLine(linePen, x3, y3, x4, y4);
                        }
                        if (stringAppearanceOptions.Font.Strikethrough)
                        {
                            double x3 = underlineStrikethroughParameters[index];
                            // Multi-line strikethrough always uses half of ScaledAscent, ignoring
                            // StrikethroughOffset.
                            double y3 = underlineStrikethroughParameters[index + 1] - stringAppearanceOptions.Font.ScaledAscent / 2;
                            double x4 = x3 + underlineStrikethroughParameters[index + 2];
                            double y4 = underlineStrikethroughParameters[index + 1] - stringAppearanceOptions.Font.ScaledAscent / 2;
                            WindowScope.RotatePoint(x, y, x3, y3, stringLayoutOptions.Rotation, out x3, out y3);
                            WindowScope.RotatePoint(x, y, x4, y4, stringLayoutOptions.Rotation, out x4, out y4);
                            DrawLine(linePen, x3, y3, x4, y4);
                        }
                    }

                    // wrapping
                    if (structureElement != null)
                    {
                        EndMarkedContent();
                    }
                }
            }

		}

		/// <summary>
		/// Draws a specified formatted content at a specified location.
		/// </summary>
		/// <param name="formattedContent">Formatted content represented by PdfFormattedContent class.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the formatted content to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the formatted content to draw.</param>
		public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y)
		{
			DrawFormattedContent(formattedContent, x, y, 0, 0, 0);
		}

		/// <summary>
		/// Draws a specified formatted content at a specified location with a specified rotation.
		/// </summary>
		/// <param name="formattedContent">Formatted content represented by PdfFormattedContent class.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the formatted content to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the formatted content to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double rotation)
		{
			DrawFormattedContent(formattedContent, x, y, 0, 0, rotation);
		}

		/// <summary>
		/// Draws a specified formatted content within a specified layout rectangle.
		/// </summary>
		/// <param name="formattedContent">Formatted content represented by PdfFormattedContent class.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the layout region.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the layout region.</param>
		/// <param name="width">Layout rectangle width. If set to 0 - width is unrestricted</param>
		/// <param name="height">Layout rectangle height. If set to 0 - height is unrestricted</param>
		public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height)
		{
			DrawFormattedContent(formattedContent, x, y, width, height, 0);
		}

		/// <summary>
		/// Draws a specified formatted content within a specified layout rectangle with a specified rotation.
		/// </summary>
		/// <param name="formattedContent">Formatted content represented by PdfFormattedContent class.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the layout region.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the layout region.</param>
		/// <param name="width">Layout rectangle width. If set to 0 - width is unrestricted</param>
		/// <param name="height">Layout rectangle height. If set to 0 - height is unrestricted</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height, double rotation)
		{
			if (formattedContent == null)
				throw new ArgumentNullException("formattedContent");
			// Negative sizes are rejected here, while zero is allowed: a zero width is passed on
			// to the layout as is, and a zero height is replaced below.
			if (width < 0)
				throw new ArgumentOutOfRangeException("width");
			if (height < 0)
				throw new ArgumentOutOfRangeException("height");

			// A height of zero means "unrestricted". It is replaced by a large finite value, so
			// the line count taken from the content still has an upper bound.
			if (height == 0)
				height = 9999999;

			DrawFormattedContentCore(formattedContent, x, y, width, height, rotation);
		}

		private void DrawFormattedContentCore(PdfFormattedContent formattedContent, double x, double y, double width, double height, double rotation)
		{
			// Build the lines of the content
			DeviceCollection layout = formattedContent.BreakIntoLines(width);

			// Content that produces no lines writes nothing at all: no save, no transform and no
			// annotations.
			if (layout.BatchBuildGroup <= 0) // no content
				return;

			// The first line's height sets the drop from the given top-left point to the first
			// baseline. It is applied as an extra translation and is also added to y for the link
			// rectangles.
			double rectHeight = layout[0].MaxLineAscent;

			// make sure fonts are properly initialized
			// initialize resource dictionary
			PdfCosDictionary resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			// The Resources and Font dictionaries are created here if missing, before any text is
			// written, so that font selection later finds a dictionary to add to.
			if (resources == null)
			{
				resources = new PdfCosDictionary();
				graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
			}

			// initialize font resource dictionary
			PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
			if (fonts == null)
			{
				fonts = new PdfCosDictionary();
				resources[PdfNames.Font] = fonts;
			}

			// add new state
			PdfGraphicsState newGraphicsState = new PdfGraphicsState(this.CurrentGraphicsState);
			graphicsState.Push(newGraphicsState);

			// Transform
			WindowScope.WriteSaveState(currentStream.InternalStream);
			PdfMatrix matrix = new PdfMatrix(1, 0, 0, 1, x, y);
			// The translation is applied first and the rotation second, so the rotation pivots
			// around the given x, y point.
			matrix.Rotate(rotation);
			WindowScope.WriteTransform(currentStream.InternalStream, matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
			WindowScope.WriteTransform(currentStream.InternalStream, 1, 0, 0, 1, 0, rectHeight);

			// Write content
			int count = formattedContent.CountFittingLines(height);
			// Backgrounds are drawn before the text so the text paints over them. They are marked
			// as artifacts so they stay out of the structure tree.
			BeginArtifactMarkedContent();
			DrawParagraphBackgrounds(layout, count, width); // Write paragraph backgrounds
			DrawTextBlockBackgrounds(layout, count);         // Write text backgrounds
			EndMarkedContent();

			if (formattedContent.StructureElement != null)
			{
				BeginStructureElement(formattedContent.StructureElement);
			}
			DrawFormattedText(layout, count, formattedContent.LayoutWidth); // Write text
			if (formattedContent.StructureElement != null)
			{
				EndStructureElement();
			}

			// Decorations are drawn after the text and as artifacts. They take their position from
			// their own bottomRow pass, not from the text positions written earlier.
			BeginArtifactMarkedContent();
			DrawTextDecorations(layout, count);                              // Write underline and strikethrough
			EndMarkedContent();

			// Restore
			WindowScope.WriteRestoreState(currentStream.InternalStream);
			graphicsState.Pop();

			// Link rectangles are computed in page space from x and y + rectHeight, without the
			// rotation. With a non-zero rotation, the rectangles do not follow the rotated text.
			CreateLinkAnnotations(layout, x, y + rectHeight, count, formattedContent.LayoutWidth, formattedContent.StructureElement);          // Write links
		}

		private void DrawParagraphBackgrounds(DeviceCollection layout, int lineCount, double width)
		{
			double topRow = 0; // The top row position
			double bottomRow = 0; // The bottom row position
			double firstLineHeight = 0;

			for (int count = 0; count < lineCount; count++)
			{
				var line = layout[count];

				// bottomRow grows downward through the lines. Space before a paragraph is added
				// when its first line starts. The first line's height is kept only when that
				// paragraph begins at line 0, so that the first background reaches up to the top.
				if (line.NewLine) // space before paragraph
				{
					bottomRow += line.Paragraph.SpacingBefore;
					firstLineHeight = (count == 0) ? line.MaxLineHeight : 0;
				}

				// At the end of a paragraph, the space after is added first and then its
				// background is filled. The background spans from the current bottomRow up to
				// topRow, plus the first-line height when applicable.
				if (line.NewPart) // space after paragraph and paragraph background
				{
					bottomRow += line.Paragraph.SpacingAfter;

					if (line.Paragraph.BackgroundColor != null)
					{
						if (line.Paragraph.BackgroundColor.Color != null)
						{
							// make sure brush resource is initialized
							graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, line.Paragraph.BackgroundColor, graphicsContainer);

							// write draw rectangle code
							WindowScope.WriteRotatedRectangle(currentStream.InternalStream, 0, bottomRow - line.Paragraph.BackgroundBaselineOffset, width, -(bottomRow - topRow + firstLineHeight), 0);
							WindowScope.WriteFill(currentStream.InternalStream);
						}
					}

					// The next paragraph's background starts where this one ended, space after
					// included.
					topRow = bottomRow;
				}

				// A paragraph-ending line always advances by its own height. Other lines follow
				// the paragraph's spacing mode: Single uses the line height, Exact uses
				// LineSpacing, and Multiple uses height times LineSpacing, for example 12 * 1.5 =
				// 18.
				if (line.NewPart)
				{
					bottomRow += line.MaxLineHeight;
				}
				else
				{
					// A spacing mode outside these three cases adds nothing, so the following rows
					// would not move down.
					switch (line.Paragraph.LineSpacingMode)
					{
						case PdfFormattedParagraphLineSpacing.Single:
							bottomRow += line.MaxLineHeight;
							break;
						case PdfFormattedParagraphLineSpacing.Exact:
							bottomRow += line.Paragraph.LineSpacing;
							break;
						case PdfFormattedParagraphLineSpacing.Multiple:
							bottomRow += line.MaxLineHeight * line.Paragraph.LineSpacing;
							break;
					}
				}
			}
		}

		private void DrawTextBlockBackgrounds(DeviceCollection layout, int lineCount)
		{
			PdfFormattedTextBlock block = null;
			PdfFormattedBlockCollection blocks = null;
			double leftPosition = 0;
			double bottomRow = 0;
			int blockIndex = 0;

			for (int count = 0; count < lineCount; count++)
			{
				var line = layout[count];
				blocks = line.Blocks;
				leftPosition = line.LineLeftIndent;

				if (line.NewLine) // space before paragraph
					bottomRow += line.Paragraph.SpacingBefore;

				for (blockIndex = 0; blockIndex < blocks.Count; blockIndex++)
				{
					block = (PdfFormattedTextBlock)blocks[blockIndex];
					// Justified lines use the justified block width, except for a paragraph's last
					// line and for lines where Manual is set. All four passes use this
					// same choice, so backgrounds, text, decorations and links line up.
					double lineWidth = (line.Paragraph.HorizontalAlign != PdfStringHorizontalAlign.Justified
						|| line.NewPart || line.Manual)
						? block.BlockWidth
							: block.JustifiedWidth;

					// The larger of the two block margins is taken off the width and added back
					// after the scripts. Scripts therefore start right after the main text, inside
					// that margin.
					double spacing = Math.Max(block.SuperscriptWidth, block.SubscriptWidth);
					lineWidth -= spacing;

					if (block.BackgroundColor != null)
					{
						if (block.BackgroundColor.Color != null)
						{
							graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, block.BackgroundColor, graphicsContainer);

							WindowScope.WriteRotatedRectangle(currentStream.InternalStream, leftPosition, bottomRow - block.BackgroundBaselineOffset, lineWidth, -line.MaxLineHeight, 0);
							WindowScope.WriteFill(currentStream.InternalStream);
						}
					}

					leftPosition += lineWidth;

					for (int type = 0; type < 2; type++) // superscript, subscript
					{
						double offset = 0;
						List<PdfFormattedTextBlock> scriptinfo = null;
						if (type == 0)
						{
							scriptinfo = block.Superscript;
							offset = block.SuperscriptOffset; // The vertical position
						}
						else
						{
							scriptinfo = block.Subscript;
							offset = block.SubscriptOffset; // The vertical position
						}

						// Scripts start at the end of the block's text. Superscripts and
						// subscripts each start again from that point, at their own vertical
						// offsets.
						double statwidth = leftPosition;

						for (int scriptIndex = 0; scriptIndex < scriptinfo.Count; scriptIndex++)
						{
							PdfFormattedTextBlock script = scriptinfo[scriptIndex];
							double width = script.BlockWidth;

							if (script.BackgroundColor != null)
							{
								if (script.BackgroundColor.Color != null)
								{
									graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, script.BackgroundColor, graphicsContainer);

									// The offset is subtracted from bottomRow here. The text pass
									// moves by +offset in text space, where y grows upward, while
									// this pass measures downward from the top.
									WindowScope.WriteRotatedRectangle(currentStream.InternalStream, statwidth, -offset + bottomRow, width, -script.BlockAscent, 0);
									WindowScope.WriteFill(currentStream.InternalStream);
								}
							}

							statwidth += width;
						}
					}

					leftPosition += spacing;
				}

				// Spacing advances only toward lines that exist in the layout. Otherwise, the
				// spacing mode of the next line decides the advance, unlike the background pass,
				// which uses the current line.
				if (count < layout.Count - 1)
				{
					if (line.NewPart)
					{
						// After a paragraph ends, the advance is the space after plus the next
						// line's full height, whatever the next paragraph's spacing mode.
						bottomRow += line.Paragraph.SpacingAfter;
						bottomRow += layout[count + 1].MaxLineHeight;
					}
					else
					{
						switch (layout[count + 1].Paragraph.LineSpacingMode)
						{
							case PdfFormattedParagraphLineSpacing.Single:
								bottomRow += layout[count + 1].MaxLineHeight;
								break;
							case PdfFormattedParagraphLineSpacing.Exact:
								bottomRow += layout[count + 1].Paragraph.LineSpacing;
								break;
							case PdfFormattedParagraphLineSpacing.Multiple:
								bottomRow += layout[count + 1].MaxLineHeight * layout[count + 1].Paragraph.LineSpacing;
								break;
						}
					}
				}
			}
		}

		private void DrawFormattedText(DeviceCollection layout, int lineCount, double availableWidth)
		{
			PdfFormattedTextBlock uit = null;
			string dataStat = ""; // Text
			PdfFormattedBlockCollection blocks = null;
			double ha = 0;
			int ordinaryPosition = 0;
			// Text rendering mode 2 is passed when the text object is opened. Each block then sets
			// its own mode before its text is shown.
			int textRenderingMode = 2;

			// begin text
			WindowScope.WriteBeginText(currentStream.InternalStream, 2, 0, 0, 0);

			for (int count = 0; count < lineCount; count++)
			{
				var line = layout[count];

				if (line.NewLine)
				{
					// The paragraph element is opened when the paragraph starts, unless its first
					// block carries the IsBullet flag. In that case it is opened after the flagged
					// block, further down. Each opening pairs with the close at the paragraph's
					// last line.
					if (line.Blocks.Count <= 0 || !line.Blocks[0].IsBullet)
					{
						if (line.Paragraph.StructureElement != null)
						{
							if (line.Paragraph.StructureElement.GenerateMarkedContentSequence)
							{
								BeginStructureElement(line.Paragraph.StructureElement);
							}
						}
					}
					// Text-space y grows upward, so the space before is applied as a negative
					// move.
					WindowScope.WriteTextPosition(currentStream.InternalStream, 0, -line.Paragraph.SpacingBefore);
				}

				blocks = line.Blocks;
				ha = line.LineLeftIndent;
				// ha tracks the horizontal position within the current line. It must match the
				// total of all moves, because the move to the next line subtracts it to return to
				// the left edge.
				if (ha != 0)
				{
					WindowScope.WriteTextPosition(currentStream.InternalStream, ha, 0);
				}

				for (ordinaryPosition = 0; ordinaryPosition < blocks.Count; ordinaryPosition++)
				{
					uit = (PdfFormattedTextBlock)blocks[ordinaryPosition];

					dataStat = uit.Text;
					if (ordinaryPosition == blocks.Count - 1)
					{
						// Trailing spaces are trimmed from the last block only, so spaces between
						// blocks on the same line are kept.
						dataStat = dataStat.TrimEnd(new char[] { ' ' });
					}

					if (uit.TextColor != null)
					{
						// make sure color resource is initialized 
						if (uit.TextColor.Color != null)
						{
							graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, uit.TextColor, graphicsContainer);
						}
					}

					// A font mode of -1 means "not set". The mode is then derived from the text
					// color alone, with no pen.
					textRenderingMode = (int)uit.Font.TextRenderingMode;
					if (textRenderingMode == -1)
					{
						textRenderingMode = SolutionEventArgs.BatchBuildStream(null, uit.TextColor);
					}
                    WindowScope.WriteTextRenderingMode(currentStream.InternalStream, textRenderingMode);

					// select the specified font
					string resourceName = graphicsContainer.AddFontResource(uit.Font);

					// Update font with the characters used
					PdfTrueTypeFont ttf = uit.Font as PdfTrueTypeFont;
					if (ttf != null)
					{
						OutlineAttribute fd = uit.Font.FontCosDictionary[PdfCustomNames.trueTypeParserName] as OutlineAttribute;

						if (fd != null) 
							ttf.FontParser = fd.WrappedValue as OpenTypeFontParser;

						ttf.RegisterUsedGlyphs(dataStat);
					}
                    WindowScope.WriteTextFont(currentStream.InternalStream, resourceName, uit.Font.Size);

					byte[] editAddin = null;
					double allocateStream = 0;
					double leftMargin = Math.Max(uit.SubscriptWidth, uit.SuperscriptWidth);

					if (line.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !line.NewPart && !line.Manual)
					{
						allocateStream = uit.JustifiedWidth;
						editAddin = uit.Font.EncodeJustifiedText(dataStat, allocateStream, uit.Font.UseKerning);
					}
					else
					{
						allocateStream = uit.BlockWidth;
						editAddin = uit.Font.EncodeStringOperand(dataStat, uit.Font.UseKerning);
					}

					// Example: with a block width of 50 and margins of 2 and 3, the text advance
					// is 47. The 3 is skipped after any superscripts and subscripts have been
					// drawn.
					allocateStream -= leftMargin; // Move margin

					// fill the remaining line space with the filler character
					ReferenceService uitobf = uit as ReferenceService;
					if (uitobf != null)
					{
						// pass is the space left on the line after this block. For a filler block,
						// the remainder that does not fit a whole filler character is skipped
						// first. Example: 100 - 10 - 40 = 50 with a character width of 6 gives 8
						// characters and a 2-point skip.
						double pass = availableWidth - ha - allocateStream;
						if (uitobf.SearchEmulator != 0)
						{
							double cw = uit.Font.GetTextWidth(uitobf.SearchEmulator.ToString());
							// Filler is written only when at least one whole character fits.
							// Otherwise the full remaining space is skipped as empty.
							int da = (int)(pass / cw);
							if (da > 0)
							{
                                WindowScope.WriteTextPosition(currentStream.InternalStream, pass - da * cw, 0);
								// Pads an empty string out to da copies of the filler character.
								string da1 = "".PadLeft(da, uitobf.SearchEmulator);

								byte[] editAddin1 = uitobf.Font.EncodeStringOperand(da1, false);

								// filler characters are wrapped inside artifact marked content tags
								BeginArtifactMarkedContent();
                                WindowScope.WriteShowTextArray(currentStream.InternalStream, editAddin1);
								EndMarkedContent();

								// After the filler, pass holds exactly the width the filler
								// characters occupy. The move below then steps over them, so the
								// block text ends at the right edge.
								pass = da * cw;
							}
						}

						// arrange offset
                        WindowScope.WriteTextPosition(currentStream.InternalStream, pass, 0);
						// The position is set to where the block text starts, so that adding the
						// block width and margin below makes ha match the right edge, the
						// available width.
						ha = availableWidth - allocateStream;
					}

					if (uit.StructureElement != null)
					{
						if (uit.StructureElement.GenerateMarkedContentSequence)
						{
							BeginStructureElement(uit.StructureElement);
						}
					}
                    WindowScope.WriteShowTextArray(currentStream.InternalStream, editAddin);
					if (uit.StructureElement != null)
					{
						if (uit.StructureElement.GenerateMarkedContentSequence)
						{
							EndStructureElement();
						}
					}

					// Move past the text
                    WindowScope.WriteTextPosition(currentStream.InternalStream, allocateStream, 0);

					DrawScriptText(uit); // Write sub- superscript

					//Skip right margin
                    WindowScope.WriteTextPosition(currentStream.InternalStream, leftMargin, 0);

					ha = ha + allocateStream + leftMargin;

					// A block with the IsBullet flag opens the paragraph's element after it,
					// matching the skipped opening at the paragraph start. It is closed when the
					// paragraph's last line ends.
					if (uit.IsBullet)
					{
						if (line.Paragraph.StructureElement != null)
						{
							// wrap up line break text inside structure tag
							if (line.Paragraph.StructureElement.GenerateMarkedContentSequence)
							{
								BeginStructureElement(line.Paragraph.StructureElement);
							}
						}
					}
				}

				if (count < layout.Count - 1)
				{
					if (line.NewPart)
					{
                        WindowScope.WriteTextPosition(currentStream.InternalStream, 0, -line.Paragraph.SpacingAfter);
                        // Moves back to the left edge by -ha and down by the next line's height,
                        // after the space after the paragraph. A paragraph's last line always uses
                        // the full height.
                        WindowScope.WriteTextPosition(currentStream.InternalStream, -ha, -layout[count + 1].MaxLineHeight);
					}
					else
					{
						switch (layout[count + 1].Paragraph.LineSpacingMode)
						{
							case PdfFormattedParagraphLineSpacing.Single:
								WindowScope.WriteTextPosition(currentStream.InternalStream, -ha, -layout[count + 1].MaxLineHeight);
								break;

							case PdfFormattedParagraphLineSpacing.Exact:
								WindowScope.WriteTextPosition(currentStream.InternalStream, -ha, -layout[count + 1].Paragraph.LineSpacing);
								break;

							case PdfFormattedParagraphLineSpacing.Multiple:
								WindowScope.WriteTextPosition(currentStream.InternalStream, -ha, -layout[count + 1].MaxLineHeight * layout[count + 1].Paragraph.LineSpacing);
								break;
						}
					}
				}

				// The paragraph's element is closed after its last line, pairing with the opening
				// at the start or after an IsBullet block.
				if (line.NewPart)
				{
					if (line.Paragraph.StructureElement != null)
					{
						if (line.Paragraph.StructureElement.GenerateMarkedContentSequence)
						{
							EndStructureElement();
						}
					}
				}
			}

			// end text
			WindowScope.WriteEndText(currentStream.InternalStream);
		}

		/// <summary>
		/// Writes the superscripts and then the subscripts of one block, starting where its text
		/// ended. It returns to the same point after each group, so the caller's move past the
		/// margin lines up.
		/// </summary>
		private void DrawScriptText(PdfFormattedTextBlock currentBlock)
		{
			PdfFormattedTextBlock uit = null;
			int type = 0;
			double nr1 = 0; // Location
			double yy = 0d;
			PdfStructureElement tag = null; // save the text's structure element

			// superscript and subscript
			for (int count = 0; count < 2; count++)
			{
				List<PdfFormattedTextBlock> uitarray = null;
				if (count == 0)
				{
					uitarray = currentBlock.Superscript;
					yy = currentBlock.SuperscriptOffset; // The vertical location
				}
				else
				{
					uitarray = currentBlock.Subscript;
					yy = currentBlock.SubscriptOffset; // The vertical location
				}

				nr1 = 0;
				// Lifts or lowers the text by the script's vertical offset before writing. The
				// first argument is always 0 here, since nr1 has just been reset.
				WindowScope.WriteTextPosition(currentStream.InternalStream, nr1, yy);

				for (int num = 0; num < uitarray.Count; num++)
				{
					uit = uitarray[num];

					if (uit.TextColor != null)
					{
						// make sure color resource is initialized 
						if (uit.TextColor.Color != null)
						{
							graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, uit.TextColor, graphicsContainer);
						}
					}

					type = (int)uit.Font.TextRenderingMode;
					if (type == -1)
					{
						type = SolutionEventArgs.BatchBuildStream(null, uit.TextColor);
					}
                    WindowScope.WriteTextRenderingMode(currentStream.InternalStream, type);

					string resName = graphicsContainer.AddFontResource(uit.Font);

					// Update font with the characters used
					PdfTrueTypeFont ttf = uit.Font as PdfTrueTypeFont;
					if (ttf != null)
					{
						OutlineAttribute fd = uit.Font.FontCosDictionary[PdfCustomNames.trueTypeParserName] as OutlineAttribute;

						if (fd != null) 
							ttf.FontParser = fd.WrappedValue as OpenTypeFontParser;

						ttf.RegisterUsedGlyphs(uit.Text);
					}
                    WindowScope.WriteTextFont(currentStream.InternalStream, resName, uit.Font.Size);

					byte[] editAddin = null;
					double allocateStream = 0;
					double spacebehind = Math.Max( uit.SubscriptWidth, uit.SuperscriptWidth);

					allocateStream = uit.BlockWidth;
					editAddin = uit.Font.EncodeStringOperand(uit.Text, uit.Font.UseKerning);

					allocateStream -= spacebehind; // Move margin

					if (uit.StructureElement != null)
					{
						// A script without its own element uses the main block's element. Its text
						// is then tagged with the same element as the text around it.
						tag = uit.StructureElement;
					}
					else
					{
						tag = currentBlock.StructureElement;
					}

					if (tag != null)
					{
						if (tag.GenerateMarkedContentSequence)
						{
							BeginStructureElement(tag);
						}
					}
                    WindowScope.WriteShowTextArray(currentStream.InternalStream, editAddin);

					if (tag != null)
					{
						if (tag.GenerateMarkedContentSequence)
						{
							EndStructureElement();
						}
					}

					// move to the position of the next superscript or subscript
                    WindowScope.WriteTextPosition(currentStream.InternalStream, allocateStream + spacebehind, 0);

					nr1 += allocateStream + spacebehind; // Record the current starting position
				}

                // Undoes both the horizontal advance of the scripts and the vertical offset.
                // Leaving this out would move all later text on the line.
                WindowScope.WriteTextPosition(currentStream.InternalStream, -nr1, -yy);
			}
		}

		private void DrawTextDecorations(DeviceCollection layout, int lineCount)
		{
			PdfFormattedTextBlock block = null;
			PdfFormattedBlockCollection blocks = null;
			double leftPosition = 0;
			double bottomRow = 0;
			int blockIndex = 0;

			for (int count = 0; count < lineCount; count++)
			{
				var line = layout[count];
				blocks = line.Blocks;
				leftPosition = line.LineLeftIndent;

				if (line.NewLine) // space before paragraph
					bottomRow += line.Paragraph.SpacingBefore;

				for (blockIndex = 0; blockIndex < blocks.Count; blockIndex++)
				{
					block = (PdfFormattedTextBlock)blocks[blockIndex];
					double lineWidth = (line.Paragraph.HorizontalAlign != PdfStringHorizontalAlign.Justified
						|| line.NewPart || line.Manual)
						? block.BlockWidth
							: block.JustifiedWidth;

					double spacing = Math.Max(block.SuperscriptWidth, block.SubscriptWidth);
					lineWidth -= spacing;

					if (block.TextColor != null)
					{
						if (block.TextColor.Color != null)
						{
							if (block.Font.Underline || block.Font.Strikethrough)
							{
								double emSize = block.Font.GetTextWidth("i");
								double mSize = block.Font.GetTextWidth("m");
								// Thickness: when "i" and "m" measure the same width, as in a
								// fixed-pitch font, a tenth of that width is used, otherwise a
								// third of the width of "i". The line is drawn at 0.75 of it.
								// Example: an "i" width of 3 in a proportional font gives 1.0 and
								// a pen of 0.75.
								double thickness = emSize == mSize ? emSize / 10 : emSize / 3;
								PdfPen linePen = new PdfPen(block.TextColor.Color, thickness * 0.75);
								graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, linePen, graphicsContainer);

								if (block.Font.Underline)
								{
									// The underline is drawn 1.5 thicknesses below the baseline,
									// because this pass measures downward.
									WindowScope.WriteMoveTo(currentStream.InternalStream, leftPosition, bottomRow + thickness * 1.5);
									WindowScope.WriteLineTo(currentStream.InternalStream, leftPosition + lineWidth, bottomRow + thickness * 1.5);
								}
								if (block.Font.Strikethrough)
								{
									// A strikethrough offset of zero means "use half of
									// ScaledAscent". Otherwise the font's offset is used,
									// measured upward from the baseline.
									double strikethroughOffset = block.Font.StrikethroughOffset == 0 ? block.Font.ScaledAscent / 2 : block.Font.StrikethroughOffset;
									WindowScope.WriteMoveTo(currentStream.InternalStream, leftPosition, bottomRow - strikethroughOffset);
									WindowScope.WriteLineTo(currentStream.InternalStream, leftPosition + lineWidth, bottomRow - strikethroughOffset);
								}
								// Underline and strikethrough share one stroke, so both segments
								// use the same pen.
								WindowScope.WriteStroke(currentStream.InternalStream);
							}
						}
					}

					leftPosition += lineWidth;

					for (int type = 0; type < 2; type++) // superscript, subscript
					{
						double offset = 0;
						List<PdfFormattedTextBlock> scriptinfo = null;
						if (type == 0)
						{
							scriptinfo = block.Superscript;
							offset = block.SuperscriptOffset; // The vertical position
						}
						else
						{
							scriptinfo = block.Subscript;
							offset = block.SubscriptOffset; // The vertical position
						}

						double statwidth = leftPosition;

						for (int scriptIndex = 0; scriptIndex < scriptinfo.Count; scriptIndex++)
						{
							PdfFormattedTextBlock script = scriptinfo[scriptIndex];
							double width = script.BlockWidth;

							if (script.TextColor != null)
							{
								if (script.TextColor.Color != null)
								{
									if (script.Font.Underline || script.Font.Strikethrough)
									{
										double emSize = script.Font.GetTextWidth("i");
										double mSize = script.Font.GetTextWidth("m");
										double thickness = emSize == mSize ? emSize / 10 : emSize / 3;
										PdfPen linePen = new PdfPen(script.TextColor.Color, thickness * 0.75);
										graphicsState.Peek().WriteStateChanges(currentStream.InternalStream, linePen, graphicsContainer);

										if (script.Font.Underline)
										{
											WindowScope.WriteMoveTo(currentStream.InternalStream, statwidth, -offset + bottomRow + thickness * 1.5);
											WindowScope.WriteLineTo(currentStream.InternalStream, statwidth + width, -offset + bottomRow + thickness * 1.5);
										}
										if (script.Font.Strikethrough)
										{
											// Script strikethrough always uses half of
											// ScaledAscent. StrikethroughOffset is not consulted
											// here.
											WindowScope.WriteMoveTo(currentStream.InternalStream, statwidth, -offset + bottomRow - script.Font.ScaledAscent / 2);
											WindowScope.WriteLineTo(currentStream.InternalStream, statwidth + width, -offset + bottomRow - script.Font.ScaledAscent / 2);
										}
										WindowScope.WriteStroke(currentStream.InternalStream);
									}
								}
							}

							statwidth += width;
						}
					}

					leftPosition += spacing;
				}

				if (count < layout.Count - 1)
				{
					if (line.NewPart)
					{
						bottomRow += line.Paragraph.SpacingAfter;
						bottomRow += layout[count + 1].MaxLineHeight;
					}
					else
					{
						switch (layout[count + 1].Paragraph.LineSpacingMode)
						{
							case PdfFormattedParagraphLineSpacing.Single:
								bottomRow += layout[count + 1].MaxLineHeight;
								break;
							case PdfFormattedParagraphLineSpacing.Exact:
								bottomRow += layout[count + 1].Paragraph.LineSpacing;
								break;
							case PdfFormattedParagraphLineSpacing.Multiple:
								bottomRow += layout[count + 1].MaxLineHeight * layout[count + 1].Paragraph.LineSpacing;
								break;
						}
					}
				}
			}
		}

		/******************************************************************************************************************/
		private void CreateLinkAnnotations(DeviceCollection layout, double x, double y, int lineCount, double availableWidth, PdfStructureElement structureElement)
		{
			PdfFormattedTextBlock uit = null;
			PdfFormattedBlockCollection intoUITArray = null;
			double ha = 0;
			double va = 0;
			int ordinaryPosition = 0;

			for (int count = 0; count < lineCount; count++)
			{
				var line = layout[count];
				intoUITArray = line.Blocks;
				ha = line.LineLeftIndent;

				if (line.NewLine)
				{
					va += line.Paragraph.SpacingBefore;
				}

				for (ordinaryPosition = 0; ordinaryPosition < intoUITArray.Count; ordinaryPosition++)
				{
					uit = (PdfFormattedTextBlock)intoUITArray[ordinaryPosition];

					double lineWidth;
					if (line.Paragraph.HorizontalAlign != PdfStringHorizontalAlign.Justified ||
						line.NewPart || line.Manual)
					{
						lineWidth = uit.BlockWidth;
					}
					else
					{
						lineWidth = uit.JustifiedWidth;
					}

					double height = Math.Max(uit.SuperscriptWidth, uit.SubscriptWidth);
					lineWidth -= height;

					// Set the link for the whole block
					if (uit.Action != null)
					{
						// A filler block's link stretches from its position to the right edge,
						// matching how the text pass fills that space.
						if (uit is ReferenceService)
						{
							lineWidth = availableWidth - ha;
						}

						// Links are created only when the container is a page. Other containers
						// get no annotations.
						PdfPage page = graphicsContainer as PdfPage;
						if (page != null)
						{
							PdfLinkAnnotation partlink = new PdfLinkAnnotation();
							page.Annotations.Add(partlink);

							partlink.BorderWidth = 0;
							partlink.BorderColor = null;

							partlink.Action = uit.Action;
							partlink.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
							// The rectangle hangs below the running line top: its bottom is y + va
							// minus the line height. va grows by the same spacing rules as the
							// drawing passes.
							partlink.VisualRectangle = new PdfVisualRectangle(x + ha, y + va - line.MaxLineHeight, lineWidth, line.MaxLineHeight);
							partlink.Contents = uit.Text;

							// The element is taken from the block first, then the paragraph, then
							// the content's own element. The annotation is attached to the first
							// one set.
							PdfStructureElement tag1 = null;
							if (uit.StructureElement != null)
							{
								tag1 = uit.StructureElement;
							}
							else
							{
								if (line.Paragraph.StructureElement != null)
								{
									tag1 = line.Paragraph.StructureElement;
								}
								else
								{
									tag1 = structureElement;
								}
							}
							if (tag1 != null)
							{
								// The annotation is added as an object reference child and also
								// mapped in the structure tree when the document has one.
								PdfObjectReference annotReference = new PdfObjectReference();
								annotReference.Page = page;
								annotReference.Stream = partlink.CosDictionary as PdfCosDictionaryContainer;
								tag1.AppendChild(annotReference);
								if (page.Document != null)
								{
									if (page.Document.StructureTree != null)
									{
										page.Document.StructureTree.MapObjectReference(partlink, tag1);
									}
								}
							}
						}
					}

					ha += lineWidth;

					for (int type = 0; type < 2; type++) // superscript, subscript
					{
						double offset = 0;
						List<PdfFormattedTextBlock> scriptinfo = null;
						if (type == 0)
						{
							scriptinfo = uit.Superscript;
							offset = uit.SuperscriptOffset; // The vertical position
						}
						else
						{
							scriptinfo = uit.Subscript;
							offset = uit.SubscriptOffset; // The vertical position
						}

						double statwidth = ha;

						for (int scriptIndex = 0; scriptIndex < scriptinfo.Count; scriptIndex++)
						{
							PdfFormattedTextBlock uitscript = scriptinfo[scriptIndex];

							double scriptWidth = uitscript.BlockWidth;

							if (uitscript.Action != null)
							{
								PdfPage canvas = graphicsContainer as PdfPage;

								if (canvas != null)
								{
									PdfLinkAnnotation rectannot = new PdfLinkAnnotation();
									canvas.Annotations.Add(rectannot);

									rectannot.BorderWidth = 0;
									rectannot.BorderColor = null;

									rectannot.Action = uitscript.Action;
									rectannot.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
									rectannot.VisualRectangle = new PdfVisualRectangle(x + statwidth, -offset + y + va - uitscript.BlockAscent, scriptWidth, uitscript.BlockAscent);
									rectannot.Contents = uitscript.Text;

									PdfStructureElement tag1 = null;
									if (uitscript.StructureElement != null)
									{
										tag1 = uitscript.StructureElement;
									}
									else
									{
										if (uit.StructureElement != null)
										{
											tag1 = uit.StructureElement;
										}
										else
										{
											if (line.Paragraph.StructureElement != null)
											{
												tag1 = line.Paragraph.StructureElement;
											}
											else
											{
												tag1 = structureElement;
											}
										}
									}
									if (tag1 != null)
									{
										PdfObjectReference annotReference = new PdfObjectReference();
										annotReference.Page = canvas;
										annotReference.Stream = rectannot.CosDictionary as PdfCosDictionaryContainer;
										tag1.AppendChild(annotReference);
										if (canvas.Document != null)
										{
											if (canvas.Document.StructureTree != null)
											{
												canvas.Document.StructureTree.MapObjectReference(rectannot, tag1);
											}
										}
									}
								}
							}

							statwidth += scriptWidth;
						}
					}

					// The margin is added after the scripts, matching the text pass.
					ha += height;
				}

				if (count < layout.Count - 1)
				{
					if (line.NewPart)
					{
						va += line.Paragraph.SpacingAfter;

						va += layout[count + 1].MaxLineHeight;
					}
					else
					{
						switch (layout[count + 1].Paragraph.LineSpacingMode)
						{
							case PdfFormattedParagraphLineSpacing.Single:
								va += layout[count + 1].MaxLineHeight;
								break;

							case PdfFormattedParagraphLineSpacing.Exact:
								va += layout[count + 1].Paragraph.LineSpacing;
								break;

							case PdfFormattedParagraphLineSpacing.Multiple:
								va += layout[count + 1].MaxLineHeight * layout[count + 1].Paragraph.LineSpacing;
								break;
						}
					}
				}
			}
		}

		/************************************************************************************************************/

		/// <summary>
		/// Paints the specified shading.
		/// </summary>
		/// <param name="shading">PdfShading to paint.</param>
		public void DrawShading(PdfShading shading)
		{
			if (shading == null)
				throw new ArgumentNullException("shading", "shading cannot be null.");

			// The shading becomes a container resource, and its name is what the paint operator
			// refers to.
			string shadingName = graphicsContainer.AddShadingResource(shading);
			WindowScope.WriteShading(currentStream.InternalStream, shadingName);
		}

		/// <summary>
		/// Sets a clipping region of Graphics to the clipping area of the specified path using non-zero winding fill rule.
		/// </summary>
		/// <param name="path">Clip path.</param>
		public void SetClip(PdfPath path)
		{
			SetClip(path, PdfFillMode.NonZeroWinding);
		}

		/// <summary>
		/// Sets a clipping region of Graphics to the clipping area of the specified path using specified fill rule.
		/// </summary>
		/// <param name="path">Clip path.</param>
		/// <param name="fillMode">PdfFillMode enumerated value for fill rule.</param>
		public void SetClip(PdfPath path, PdfFillMode fillMode)
		{
			if (path == null)
				throw new ArgumentNullException("path", "path cannot be null.");

			// write path code
			path.StreamBuffer.WriteTo(currentStream.InternalStream);

			// write clip operator, establish clipping area and avoid painting path
			if (fillMode == PdfFillMode.NonZeroWinding)
                WindowScope.WriteClip(currentStream.InternalStream);
			else
                WindowScope.WriteEvenOddClip(currentStream.InternalStream);
		}

		/// <summary>
		/// Saves the state of PDF graphics.
		/// </summary>
		public void SaveGraphicsState()
		{
			// clone the curren state and push it to the stack
			PdfGraphicsState newState = new PdfGraphicsState(this.CurrentGraphicsState);
			graphicsState.Push(newState);

			// also write save graphics state operator
            WindowScope.WriteSaveState(currentStream.InternalStream);
		}

		/// <summary>
		/// Restores the state of PDF graphics.
		/// </summary>
		public void RestoreGraphicsState()
		{
			// before we try to restore there must be at least one save graphics state
			// because we always initialize this graphics object with a default state
			// therefore if the state count is 1 error to the caller of this method
			if (graphicsState.Count == 1)
				throw new InvalidOperationException("Invalid graphics state restore.");

			// write restore graphics state operator
            WindowScope.WriteRestoreState(currentStream.InternalStream);

			// remove the top state and discard it
			graphicsState.Pop();
		}

		/// <summary>
		/// Closes the graphics container and compresses its contents.
		/// </summary>
		public void CompressAndClose()
		{
			// use the Flate filter for the content stream
			currentStream[PdfNames.Filter] = PdfNames.FlateDecode;

			// replace the content with its compressed form
			currentStream.InternalStream = PluginHelper.DeflateData(currentStream.InternalStream);
		}

		/// <summary>
		/// Sets the extended graphics state that serves as a repository for graphics state parameters that are not part of PDF graphics state.
		/// </summary>
		/// <param name="extendedGraphicState">PdfExtendedGraphicState object.</param>
		public void SetExtendedGraphicState(PdfExtendedGraphicState extendedGraphicState)
		{
			// The extended state is registered as a resource first, and only its name goes into
			// the stream.
			string gss = graphicsContainer.AddExtGStateResource(extendedGraphicState);
            WindowScope.WriteExtGState(currentStream.InternalStream, gss);
		}

		/// <summary>
		/// Matrix	Updates the CTM by concatenating matrix with the CTM.
		/// </summary>
		/// <param name="m11"> A horizontal scaling value in a transformation matrix,
		/// and is multiplied by the x-coordinates of existing points in the content.
		/// </param>
		/// <param name="m12"> A rotation value in a transformation matrix,
		/// and is multiplied by the x and y-coordinates of existing points in the content.
		/// </param>
		/// <param name="m21"> A rotation value in a transformation matrix,
		/// and is multiplied by the x and y-coordinates of existing points in the content.
		/// </param>
		/// <param name="m22"> A vertical scaling value in a transformation matrix,
		/// and is multiplied by the y-coordinates of existing points in the content.
		/// </param>
		/// <param name="tx"> A horizontal translation x-coordinate of the origin of the transformation,
		/// in unit space, used when transforming content.
		/// </param>
		/// <param name="ty"> A vertical translation y-coordinate of the origin of the transformation,
		/// in unit space, used when transforming content.
		/// </param>
		public void MultiplyTransform(double m11, double m12, double m21, double m22, double tx, double ty)
		{
            WindowScope.WriteTransform(currentStream.InternalStream, m11, m12, m21, m22, tx, ty);
			// Kept in the state (saved and restored with it) so that patterns follow the transform.
			CurrentGraphicsState.CTM.Multiply(new PdfMatrix(m11, m12, m21, m22, tx, ty));
		}

		/// <summary>
		/// Update the CTM by concatenating the matrix [0, tx, ty] with the CTM.
		/// </summary>
		/// <param name="tx"> A horizontal translation x-coordinate of the origin of the transformation,
		/// in unit space, used when transforming content.
		/// </param>
		/// <param name="ty"> A vertical translation y-coordinate of the origin of the transformation,
		/// in unit space, used when transforming content.
		/// </param>
		public void TranslateTransform(double tx, double ty)
		{
			MultiplyTransform(1, 0, 0, 1, tx, ty);
		}

		/// <summary>
		/// Update the CTM by concatenating the matrix [sw, 0, 0, sh, x, y] with the CTM.
		/// </summary>
		/// <param name="sx"> A horizontal scaling value in a transformation matrix,
		/// and is multiplied by the x-coordinates of existing points in the content.
		/// </param>
		/// <param name="sy"> A vertical scaling value in a transformation matrix,
		/// and is multiplied by the y-coordinates of existing points in the content.
		/// </param>
		public void ScaleTransform(double sx, double sy)
		{
			MultiplyTransform(sx, 0, 0, sy, 0, 0);
		}

		/// <summary>
		/// Update the CTM by concatenating the matrix [sin(a), cos(a), -sin(a), cos(a), x, y] with the CTM.
		/// </summary>
		/// <param name="rotate">A rotation value in a transformation matrix,
		/// and is multiplied by the x and y-coordinates of existing points in the content.
		/// </param>
		public void RotateTransform(double rotate)
		{
			// The angle is negated before sin and cos, so a positive value turns clockwise.
			// Example: 90 gives the matrix 0, -1, 1, 0. The values are rounded to float.
			float v1 = (float)Math.Sin((-rotate * Math.PI / 180d));
			float v2 = (float)Math.Cos((-rotate * Math.PI / 180d));
			MultiplyTransform(v2, v1, -v1, v2, 0, 0);
		}

		/// <summary>
		/// Draws a specified bar-code object with specified appearance
		/// options at a specified location.
		/// </summary>
		/// <param name="barcode">PdfBarcode instance represents bar code image setup.</param>
		/// <param name="x">The x-coordinate of the upper-left corner
		/// of the barcode to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner
		/// of the barcode to draw.</param>
		public void DrawBarcode(PdfBarcode barcode, double x, double y)
		{
			barcode.BarcodeLeft = x;
			barcode.BarcodeTop = y;
			// The barcode is given this graphics object and the position, then renders itself.
			// Nothing is checked for null here.
			barcode.TargetGraphics = this;
			barcode.Render();
		}

		/// <summary>
		/// Draws a specified Form XObject at a specified location.
		/// </summary>
		/// <param name="formXObject">PdfFormXObject represents a form XObject.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the form XObject width to draw.</param>
		/// <param name="height">The height of the form XObject height to draw.</param>
		public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height)
		{
			DrawFormXObject(formXObject, x, y, width, height, 0d);
		}

		/// <summary>
		/// Draws a specified Form XObject at a specified location.
		/// </summary>
		/// <param name="formXObject">PdfFormXObject represents a form XObject.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the form XObject width to draw.</param>
		/// <param name="height">The height of the form XObject height to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation)
		{
			DrawFormXObject(formXObject, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
		}

		/// <summary>
		/// Draws a specified Form XObject at a specified location.
		/// </summary>
		/// <param name="formXObject">PdfFormXObject represents a form XObject.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the form XObject width to draw.</param>
		/// <param name="height">The height of the form XObject height to draw.</param>
		/// <param name="flipDirection">Direction of image flip.</param>
		public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, PdfFlipDirection flipDirection)
		{
			DrawFormXObject(formXObject, x, y, width, height, 0, flipDirection);
		}

		/// <summary>
		/// Draws a specified Form XObject at a specified location.
		/// </summary>
		/// <param name="formXObject">PdfFormXObject represents a form XObject.</param>
		/// <param name="x">The x-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="y">The y-coordinate of the lower-left corner of the image to draw.</param>
		/// <param name="width">The width of the form XObject width to draw.</param>
		/// <param name="height">The height of the form XObject height to draw.</param>
		/// <param name="rotation">Rotation value in degrees.</param>
		/// <param name="flipDirection">Direction of image flip.</param>
		public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
		{
			if (formXObject == null)
				throw new ArgumentNullException("formXObject", "formXObject cannot be null");

			// Zero sizes are rejected because the scale divides by them. Negative sizes are passed
			// through as is.
			if (width == 0)
				throw new ArgumentOutOfRangeException("width", "Form XObject width cannot be zero");

			if (height == 0)
				throw new ArgumentOutOfRangeException("height", "Form XObject height cannot be zero");

			// svg drawings are rendered before they are used
			PdfSvgDrawing svgFormXObject = formXObject as PdfSvgDrawing;
			// An SVG drawing is rendered once before use. The IsSvgDrawingRendered flag skips rendering
			// it again.
			if (svgFormXObject != null)
			{
				if (!svgFormXObject.IsSvgDrawingRendered)
					svgFormXObject.RenderSvgDrawing();
			}

			// The resource name is obtained before the marked content opens, so the resource
			// exists before the draw is written.
			string content = graphicsContainer.AddXObjectResource(formXObject.ContentStreamContainer);
			int reverseFlipFlagVertical = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
			int reverseFlipFlagHorizontal = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

			bool structureElementArtifacted = false;
			// if we're putting Form XObject inside structure element that is not already composed then wrap it
			// otherwise it's supposed to be done in the calling code
			if (formXObject.StructureElement != null)
			{
				// we just need to check the Children property, 
				// if structure element has children then we don't know if all marked content
				// sequence numbers the element is responsible for (if any) were wrapped
				// - in this case PDF structure tree won't be valid
				if (formXObject.StructureElement.Children == null)
				{
					BeginStructureElement(formXObject.StructureElement);
					structureElementArtifacted = true;
				}
			}

            // The scale is the target size over the form's own size. Example: a 200-wide target on
            // a 100-wide form gives 2.
            WindowScope.WriteImageXObject(currentStream.InternalStream, content, x, y, width, height, rotation, width / formXObject.Width, height / formXObject.Height,
                reverseFlipFlagVertical, reverseFlipFlagHorizontal);


			if (structureElementArtifacted)
				EndStructureElement();
		}

		/// <summary>
		/// Opens a marked content sequence.
		/// </summary>
		/// <param name="tag">A string value indicating the name of the mark used as a marked content tag.</param>
		public void BeginMarkedContent(string tag)
		{
            WindowScope.WriteBeginMarkedContent(currentStream.InternalStream, tag);
		}

		/// <summary>
		/// Opens a marked content sequence.
		/// </summary>
		/// <param name="tag">A string value indicating the name of the mark used as a marked content tag.</param>
		/// <param name="inlineDictionary">Dictionary with marked content properties.</param>
		public void BeginMarkedContent(string tag, PdfCosDictionary inlineDictionary)
		{
            WindowScope.WriteBeginMarkedContent(currentStream.InternalStream, tag, inlineDictionary);
		}

		/// <summary>
		/// Opens an artifact marked content sequence.
		/// </summary>
		public void BeginArtifactMarkedContent()
		{
			// Artifact content gets a Type entry of Layout and no MCID. It is kept out of the
			// structure tree and does not use the counter.
			PdfCosDictionary properties = new PdfCosDictionary();
			properties[PdfNames.Type] = PdfNames.Layout;
			BeginMarkedContent("/Artifact", properties);
		}

		/// <summary>
		/// Closes opened BMC (BBC) marked content sequence.
		/// </summary>
		public void EndMarkedContent()
		{
			WindowScope.WriteEndMarkedContent(currentStream.InternalStream);
		}

		/// <summary>
		/// Opens a marked content sequence and assocites it with logical structure element.
		/// </summary>
		/// <param name="structureElement">Structure element object.</param>
		public void BeginStructureElement(PdfStructureElement structureElement)
		{
			// The ArgumentNullException constructor used here takes a parameter name, so the text
			// passed is reported as that name.
			if (structureElement == null)
				throw new ArgumentNullException("structureElement cannot be null.");

			if (string.IsNullOrEmpty(structureElement.Type))
				throw new ArgumentException("PdfStructureElement.Type property must be set before calling this method.");

			// When the element has no page or already belongs to this container, a plain marked
			// content identifier is added. When it belongs to another page, a reference carrying
			// this page and the identifier is used, so elements can span pages.
			if (structureElement.Page == null || structureElement.Page == graphicsContainer)
			{
				structureElement.Page = graphicsContainer as PdfPage;
				// The current counter value is attached as the MCID, then written into the
				// properties and mapped to the element. All three must use the same number, which
				// is why the increment comes last.
				structureElement.AppendChild(new PdfMarkedContentSequenceIdentifier(mcidCount));
			}
			else
			{
				PdfMarkedContentReference identifier = new PdfMarkedContentReference();
				identifier.Page = graphicsContainer as PdfPage;
				identifier.Identifier = mcidCount;
				structureElement.AppendChild(identifier);
			}

			PdfCosDictionary properties = new PdfCosDictionary();
			properties[PdfNames.MCID] = new PdfCosNumber(mcidCount);

			BeginMarkedContent("/" + structureElement.Type, properties);

			graphicsContainer.MapMarkedContentIdentifierToStructureElement(mcidCount, structureElement);
			// Each call uses a new MCID on this graphics object. Reusing a value would map two
			// marked content sequences to one identifier.
			++mcidCount;
		}

		/// <summary>
		/// Opens a marked content sequence and assocites it with logical structure element.
		/// </summary>
		/// <param name="structureElementType">Structure element type.</param>
		/// <param name="properties">Marked content properties.</param>
		/// <returns>Newly created marked content sequence identifier.</returns>
		public PdfMarkedContentSequenceIdentifier BeginStructureElement(string structureElementType, PdfCosDictionary properties)
		{
			if (string.IsNullOrEmpty(structureElementType))
				throw new ArgumentNullException("structureElementType cannot be null.");

			if (properties == null)
				properties = new PdfCosDictionary();

			// A caller-supplied MCID in the properties is used unchanged, and the counter does not
			// move. Only when no MCID is present, read as -1, is the next counter value taken.
			// Supplying the same number twice therefore gives duplicate identifiers.
			int mcid = properties.GetKeyValueAsInt(PdfNames.MCID, -1);
			if (mcid == -1)
			{
				// Post-increment: the current value is used and the counter is advanced for the
				// next call. Example: a counter of 5 gives MCID 5 and leaves 6.
				mcid = mcidCount++;
				properties[PdfNames.MCID] = new PdfCosNumber(mcid);
			}
			// The type is used as a PDF name, so a leading slash is added when missing. "P" and
			// "/P" write the same tag.
			if (!structureElementType.StartsWith("/"))
			{
				structureElementType = "/" + structureElementType;
			}

			BeginMarkedContent(structureElementType, properties);
			// Unlike the element overload, this method does not add the identifier to any
			// structure element or map it in the container. The caller receives the identifier to
			// link it.
			return new PdfMarkedContentSequenceIdentifier(mcid);
		}

		/// <summary>
		/// Closes the currently opened structure element and ends the marked content sequence.
		/// </summary>
		public void EndStructureElement()
		{
			EndMarkedContent();
		}
	}
}
