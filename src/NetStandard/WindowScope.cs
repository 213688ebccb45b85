/*
 * Writes PDF page content-stream operators to a stream and works out the geometry they need. The
 * shape writers (rectangles, ellipse, arc) build their outline points around the box corner (left,
 * baseline). They turn each point about that corner with RotatePoint, which treats y as growing
 * downward, and emit the results through the single-operator writers m, l, c, y and h. The polygon
 * clipper runs one Sutherland–Hodgman pass per side of an axis-aligned box. The arc code cuts
 * sweeps into pieces of at most 90 degrees, one cubic Bézier each. The class keeps no fields, so
 * pairing q/Q, BT/ET and BMC or BDC with EMC is left to the caller.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.NetStandard;
using IO = System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class WindowScope
	{
		/// <summary>
		/// Turns (currentAddress, currentNumber) about (priorAddress, priorNumber) by theta
		/// degrees, keeping the distance r. The y difference is negated before Atan2 and the sine
		/// term is subtracted on the way back, so positive theta turns counter-clockwise as seen
		/// with y growing downward. Example: pivot (0,0), point (10,0), theta 90 gives r 10 and
		/// angle 0 then 90, so the result is about (0, -10).
		/// </summary>
		static internal void RotatePoint( 
			double priorAddress, 
			double priorNumber, 
			double  currentAddress, 
			double currentNumber, 
			double theta,
			out double outboundAddress, 
			out double outboundNumber)
		{
			outboundAddress = currentAddress;
			outboundNumber = currentNumber;

			var r = Math.Sqrt((currentAddress - priorAddress) * (currentAddress - priorAddress) + (currentNumber - priorNumber) * (currentNumber - priorNumber));
			// Angle in degrees from the positive x axis with the y difference flipped; Atan2
			// covers all four quadrants and gives 0 when both differences are zero, and then r is
			// 0 so the result is the pivot.
			var a = Math.Atan2(priorNumber - currentNumber, currentAddress - priorAddress) * 180.0 / Math.PI;

			a += theta;

			outboundAddress = priorAddress + r * Math.Cos(a * Math.PI / 180);
			outboundNumber = priorNumber - r * Math.Sin(a * Math.PI / 180);
		}

		static internal double GetMatrixAngle(
			double[] matrix)
		{
			return new Graphics.PdfMatrix(matrix).GetAngle();
		}

		/// <summary>
		/// Builds a six-entry [a b c d e f] matrix for page rotation rotangle from entries 0 to 3
		/// of matrix. Any rotangle other than 0, 90, 180 or 270, including -90, returns null, so
		/// callers must check. With x' = a·x + c·y + e and y' = b·x + d·y + f, case 90 maps (x, y)
		/// to (matrix[3] - y, x - matrix[0]); for example matrix {0, 0, 612, 792} gives {0, 1, -1,
		/// 0, 792, 0}.
		/// </summary>
		static internal double[] GetRotationOffsetMatrix(
			double[] matrix, 
			int rotangle)
		{
			double[] result = null;

			switch (rotangle)
			{
				case 0:
					// Rotation 0 is a plain shift that moves (matrix[0], matrix[1]) to the origin.
					result = new double[6] { 1, 0, 0, 1, -matrix[0], -matrix[1] };
					break;
				case 90:
					result = new double[6] { 0, 1, -1, 0, matrix[3], -matrix[0] };
					break;
				case 180:
					result = new double[6] { -1, 0, 0, -1, matrix[2], matrix[3] };
					break;
				case 270:
					result = new double[6] { 0, -1, 1, 0, -matrix[1], matrix[2] };
					break;
			}

			return result;
		}

		/// <summary>
		/// True only when every point passes IsPointInRectangle, and an empty array gives true.
		/// Once result is false, &amp;&amp; short-circuits, so IsPointInRectangle is not called for
		/// later points even though the loop runs to the end.
		/// </summary>
		internal static bool AllPointsInRectangle(
			Graphics.PdfStandardRectangle rect, 
			Graphics.PdfPoint[] points)
		{
			var result = true;

			for (var i = 0; i < points.Length; i++)
			{
				result = result && rect.IsPointInRectangle(points[i]);
			}

			return result;
		}

		internal static bool AnyPointInRectangle(
			Graphics.PdfStandardRectangle rect, 
			Graphics.PdfPoint[] points)
		{
			// The answer rests wholly on RectFromPoints: any returned element counts as a hit, and
			// an empty result counts as none.
			var intersectPoints = rect.RectFromPoints(points);

			return intersectPoints.Length != 0;
		}

		/// <summary>
		/// Clips a polygon to the box whose minimum corner is bounds[0] and maximum corner
		/// bounds[1], one side per pass in the order max Y, max X, min Y, min X. Each pass feeds
		/// the next, so a polygon fully outside one side becomes empty and later passes loop zero
		/// times. Example: square (0,0),(10,0),(10,10),(0,10) with max Y 5 becomes
		/// (0,0),(10,0),(10,5),(0,5) after the first pass.
		/// </summary>
		static internal Graphics.PdfPoint[] ClipPolygon(
			Graphics.PdfPoint[] bounds,
			Graphics.PdfPoint[] points)
		{
			var brePoints = ClipToMaxY(bounds[1].Y, new List<Graphics.PdfPoint>(points));
			brePoints = ClipToMaxX(bounds[1].X, brePoints);
			brePoints = ClipToMinY(bounds[0].Y, brePoints);
			brePoints = ClipToMinX(bounds[0].X, brePoints);

			return brePoints.ToArray();
		}

		/// <summary>
		/// Keeps each vertex at or below y, and for each edge that strictly crosses y it adds the
		/// crossing point. Edges are walked in order, with the last vertex joined back to the
		/// first. A vertex exactly on y is kept once and adds no crossing, because the crossing
		/// test uses strict comparisons.
		/// </summary>
		static private List<Graphics.PdfPoint> ClipToMaxY(
			double y, 
			List<Graphics.PdfPoint> points)
		{
			var newPoints = new List<Graphics.PdfPoint>();

			for (var i = 0; i < points.Count; i++)
			{
				var p1 = points[i];
				var p2 = i == points.Count - 1 ? points[0] : points[i + 1];

				if (p1.Y <= y)
				{
					newPoints.Add(p1);
				}
				if (p1.Y < y && p2.Y > y || p1.Y > y && p2.Y < y)
				{
					// A vertical edge has no finite slope, so its crossing is taken straight from
					// p1.X instead of dividing by zero in GetLineCoefficients.
					if (p1.X == p2.X)
					{
						newPoints.Add(new Graphics.PdfPoint(p1.X, y));
					}
					else
					{
						// The edge strictly crosses y, so p1.Y and p2.Y differ and the slope a is
						// non-zero, which keeps (y - b) / a finite.
						var pi = IntersectAtY(y, p1, p2);
						newPoints.Add(pi);
					}
				}
			}

			return newPoints;
		}

		/// <summary>
		/// Same pass as ClipToMaxY with x and y swapped: keeps vertices whose X is at or left of x
		/// and adds crossings of that vertical line.
		/// </summary>
		static private List<Graphics.PdfPoint> ClipToMaxX(
			double x, 
			List<Graphics.PdfPoint> points)
		{
			var newPoints = new List<Graphics.PdfPoint>();

			for (var i = 0; i < points.Count; i++)
			{
				var p1 = points[i];
				var p2 = i == points.Count - 1 ? points[0] : points[i + 1];

				if (p1.X <= x)
				{
					newPoints.Add(p1);
				}
				if (p1.X < x && p2.X > x || p1.X > x && p2.X < x)
				{
					// A horizontal edge crosses at its own Y. A vertical edge cannot reach this
					// branch, because its ends would need different X values to cross.
					if (p1.Y == p2.Y)
					{
						newPoints.Add(new Graphics.PdfPoint(x, p1.Y));
					}
					else
					{
						var pi = IntersectAtX(x, p1, p2);
						newPoints.Add(pi);
					}
				}
			}

			return newPoints;
		}

		/// <summary>
		/// Mirror of ClipToMaxY for the lower side: keeps vertices whose Y is at or above y.
		/// </summary>
		static private List<Graphics.PdfPoint> ClipToMinY(
			double y, 
			List<Graphics.PdfPoint> points)
		{
			var newPoints = new List<Graphics.PdfPoint>();

			for (var i = 0; i < points.Count; i++)
			{
				var p1 = points[i];
				var p2 = i == points.Count - 1 ? points[0] : points[i + 1];

				if (p1.Y >= y)
				{
					newPoints.Add(p1);
				}
				if (p1.Y > y && p2.Y < y || p1.Y < y && p2.Y > y)
				{
					if (p1.X == p2.X)
					{
						newPoints.Add(new Graphics.PdfPoint(p1.X, y));
					}
					else
					{
						var pi = IntersectAtY(y, p1, p2);
						newPoints.Add(pi);
					}
				}
			}

			return newPoints;
		}

		/// <summary>
		/// Mirror of ClipToMaxX for the left side: keeps vertices whose X is at or right of x.
		/// </summary>
		static private List<Graphics.PdfPoint> ClipToMinX(
			double x, 
			List<Graphics.PdfPoint> points)
		{
			var newPoints = new List<Graphics.PdfPoint>();

			for (var i = 0; i < points.Count; i++)
			{
				var p1 = points[i];
				var p2 = i == points.Count - 1 ? points[0] : points[i + 1];

				if (p1.X >= x)
				{
					newPoints.Add(p1);
				}
				if (p1.X < x && p2.X > x || p1.X > x && p2.X < x)
				{
					if (p1.Y == p2.Y)
					{
						newPoints.Add(new Graphics.PdfPoint(x, p1.Y));
					}
					else
					{
						var pi = IntersectAtX(x, p1, p2);
						newPoints.Add(pi);
					}
				}
			}

			return newPoints;
		}

		/// <summary>
		/// Evaluates the edge's line y = a·x + b at the given x; the caller must make sure p1.X
		/// differs from p2.X.
		/// </summary>
		static private Graphics.PdfPoint IntersectAtX(
			double x, 
			Graphics.PdfPoint p1, 
			Graphics.PdfPoint p2)
		{

			double a;
			double b;

			GetLineCoefficients(p1, p2, out a, out b);

			return new Graphics.PdfPoint { X = x, Y = a * x + b };
		}

		/// <summary>
		/// Solves y = a·x + b for x, which needs p1.X different from p2.X and a non-zero slope.
		/// Example: (0,0) to (10,10) gives a = 1 and b = 0, so y = 5 yields (5, 5).
		/// </summary>
		static private Graphics.PdfPoint IntersectAtY(
			double y, 
			Graphics.PdfPoint p1, 
			Graphics.PdfPoint p2)
		{
			double a;
			double b;

			GetLineCoefficients(p1, p2, out a, out b);

			return new Graphics.PdfPoint { X = (y - b) / a, Y = y };
		}

		/// <summary>
		/// Slope a and intercept b of the line through both points, where b is y1 - a·x1 put over
		/// one denominator: (y1·x2 - y2·x1) / (x2 - x1). Equal X values divide by zero, which is
		/// why the clip passes branch off vertical and horizontal edges first.
		/// </summary>
		static private void GetLineCoefficients(
			Graphics.PdfPoint p1,
			Graphics.PdfPoint p2,
			out double a, 
			out double b)
		{
			a = (p2.Y - p1.Y) / (p2.X - p1.X);
			b = (p1.Y * p2.X - p2.Y * p1.X) / (p2.X - p1.X);
		}

		/// <summary>
		/// Returns cubic Bézier points for an elliptical arc in the box with corner (cx, cy) and
		/// size bbw by bbh. Angles are in degrees and turn counter-clockwise with y growing
		/// downward, since y uses minus sine. The sweep is cut into equal pieces of at most 90
		/// degrees, and each piece fills eight slots: start point, two control points, end point.
		/// Example: angleExtent 200 gives ceil(200/90) = 3 segments of 66.67 degrees and a
		/// 24-element array.
		/// </summary>
		static internal double[] GetArcBezierPoints(
			double cx, 
			double cy, 
			double bbw, 
			double bbh,
			double angleBegin, 
			double angleExtent)
		{
			double angleStep;
			int segments;

			if (Math.Abs(angleExtent) <= 90d)
			{
				angleStep = angleExtent;
				segments = 1;
			}
			else
			{
				segments = (int)Math.Ceiling(Math.Abs(angleExtent) / 90);
				angleStep = angleExtent / segments;
			}

			var points = new double[segments * 8];

			var mAx = bbw / 2.0;
			var mAy = bbh / 2.0;

			// Half the step angle, in radians: step·π/360.
			var angleStepPi = angleStep * Math.PI / (360.0);

			// Control-point length factor for a unit circle: 4/3·(1 - cos h)/sin h equals
			// 4/3·tan(step/4). For a 90-degree step, h is 45 degrees and the factor is about
			// 0.5523. Abs keeps it positive, so the branch below sets the direction.
			var tan = (double)Math.Abs(1.3333333333333333 * (1.0 - Math.Cos(angleStepPi)) / Math.Sin(angleStepPi));

			for (var i = 0; i < segments; ++i)
			{
				// The box centre, since cx and cy are the box corner.
				var ppX = cx + bbw / 2.0;
				var ppY = cy + bbh / 2.0;

				var rA1 = (double)((angleBegin + i * angleStep) * Math.PI / 180.0);
				var rA2 = (double)((angleBegin + (i + 1) * angleStep) * Math.PI / 180.0);

				var cosA1 = (double)Math.Cos(rA1);
				var cosA2 = (double)Math.Cos(rA2);

				var sinA1 = (double)Math.Sin(rA1);
				var sinA2 = (double)Math.Sin(rA2);

				// Control points lie on the tangent at each end of the piece; the sign of the tan
				// terms follows the sweep direction so they point along the arc rather than away
				// from it.
				if (angleStep > 0d)
				{
					points[8 * i + 0] = ppX + mAx * cosA1;
					points[8 * i + 1] = ppY - mAy * sinA1;
					points[8 * i + 2] = ppX + mAx * (cosA1 - tan * sinA1);
					points[8 * i + 3] = ppY - mAy * (sinA1 + tan * cosA1);
					points[8 * i + 4] = ppX + mAx * (cosA2 + tan * sinA2);
					points[8 * i + 5] = ppY - mAy * (sinA2 - tan * cosA2);
					points[8 * i + 6] = ppX + mAx * cosA2;
					points[8 * i + 7] = ppY - mAy * sinA2;
				}
				else
				{
					points[8 * i + 0] = ppX + mAx * cosA1;
					points[8 * i + 1] = ppY - mAy * sinA1;
					points[8 * i + 2] = ppX + mAx * (cosA1 + tan * sinA1);
					points[8 * i + 3] = ppY - mAy * (sinA1 - tan * cosA1);
					points[8 * i + 4] = ppX + mAx * (cosA2 - tan * sinA2);
					points[8 * i + 5] = ppY - mAy * (sinA2 + tan * cosA2);
					points[8 * i + 6] = ppX + mAx * cosA2;
					points[8 * i + 7] = ppY - mAy * sinA2;
				}
			}

			return points;
		}

		/// <summary>
		/// Writes cm operators that set up the page frame for rotangle: a shift to the chosen
		/// corner, then a quarter-turn for 90 and 270, then a vertical flip for 0, 90 and 270 (180
		/// mirrors x instead). cm concatenates onto the current matrix, so each later line acts in
		/// the space set by the earlier one and the order must stay as it is. 270 and -90 are
		/// handled alike; any other value writes nothing.
		/// </summary>
		static internal void WritePageRotationTransform(
			IO.Stream stream,
			double tlCornerAddress,
			double tlCornerNumber,
			double brCornerAddress,
			double brCornerNumber,
			int rotangle)
		{
			if (rotangle == 0)
			{
				FileHelper.BatchBuildStream(stream, "1 0 0 1 ");
				FileHelper.WriteDoubles(stream, tlCornerAddress, brCornerNumber);
				FileHelper.BatchBuildStream(stream, "cm\n");
				// 1 0 0 -1 negates the y axis about the origin that the shift above has just
				// placed.
				FileHelper.BatchBuildStream(stream, "1 0 0 -1 0 0 cm\n");
			}

			if (rotangle == 90)
			{
				FileHelper.BatchBuildStream(stream, "1 0 0 1 ");
				FileHelper.WriteDoubles(stream, tlCornerAddress, tlCornerNumber);
				FileHelper.BatchBuildStream(stream, "cm\n");
				FileHelper.BatchBuildStream(stream, "0 1 -1 0 0 0 cm\n");
				FileHelper.BatchBuildStream(stream, "1 0 0 -1 0 0 cm\n");
			}

			if (rotangle == 180)
			{
				FileHelper.BatchBuildStream(stream, "1 0 0 1 ");
				FileHelper.WriteDoubles(stream, brCornerAddress, tlCornerNumber);
				FileHelper.BatchBuildStream(stream, "cm\n");
				FileHelper.BatchBuildStream(stream, "-1 0 0 1 0 0 cm\n");
			}

			if (rotangle == 270 || rotangle == -90)
			{
				FileHelper.BatchBuildStream(stream, "1 0 0 1 ");
				FileHelper.WriteDoubles(stream, brCornerAddress, brCornerNumber);
				FileHelper.BatchBuildStream(stream, "cm\n");
				FileHelper.BatchBuildStream(stream, "0 -1 1 0 0 0 cm\n");
				FileHelper.BatchBuildStream(stream, "1 0 0 -1 0 0 cm\n");
			}
		}

		static internal void WriteLineWidth(
			IO.Stream stream,
			double pageWidth)
		{
			FileHelper.WriteDoubles(stream, pageWidth);
			FileHelper.BatchBuildStream(stream, "w\n");
		}

		static internal void WriteMiterLimit(
			IO.Stream stream, 
			double x)
		{
			FileHelper.WriteDoubles(stream, x);
			FileHelper.BatchBuildStream(stream, "M\n");
		}

		static internal void WriteLineCap(
			IO.Stream stream, 
			int cap)
		{
			FileHelper.WriteDoubles(stream, cap);
			FileHelper.BatchBuildStream(stream, "J\n");
		}

		static internal void WriteLineJoin(
			IO.Stream stream, 
			int join)
		{
			FileHelper.WriteDoubles(stream, join);
			FileHelper.BatchBuildStream(stream, "j\n");
		}

		/// <summary>
		/// A null pattern writes an empty dash array with phase 0, which PDF reads as a solid line.
		/// Otherwise the entries go inside brackets, followed by the phase.
		/// </summary>
		static internal void WriteDashPattern(
			IO.Stream stream,
			double[] pattern,
			double phase)
		{
			if (pattern == null)
			{
				FileHelper.BatchBuildStream(stream, "[] 0 d\n");
			}
			else
			{
				FileHelper.BatchBuildStream(stream, "[");
				FileHelper.WriteDoubles(stream, pattern);
				FileHelper.BatchBuildStream(stream, "] ");
				FileHelper.WriteDoubles(stream, phase);
				FileHelper.BatchBuildStream(stream, "d\n");
			}
		}

		/// <summary>
		/// Emits cm with the numbers in PDF order a b c d e f. The matrix multiplies onto the
		/// current one, so repeated calls accumulate until a matching WriteRestoreState.
		/// </summary>
		static internal void WriteTransform(
			IO.Stream stream,
			double a,
			double b,
			double c,
			double d,
			double e,
			double f)
		{
			FileHelper.WriteDoubles(stream, a, b, c, d, e, f);
			FileHelper.BatchBuildStream(stream, "cm\n");
		}

		/// <summary>
		/// The label is written as given, with no slash or escaping added, so it must already be an
		/// ExtGState resource name.
		/// </summary>
		static internal void WriteExtGState(
			IO.Stream stream, 
			string gsDictionaryObjectResourceLabel)
		{
			FileHelper.BatchBuildStream(stream, gsDictionaryObjectResourceLabel);
			FileHelper.BatchBuildStream(stream, " gs\n");
		}

		/// <summary>
		/// q pushes the graphics state; every q needs a later Q from WriteRestoreState in the same
		/// content stream.
		/// </summary>
		static internal void WriteSaveState(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "q\n");
		}

		static internal void WriteRestoreState(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "Q\n");
		}

		/// <summary>
		/// W only marks the current path as the clip. The n that follows ends the path without
		/// painting, and that is when the new clip takes effect, so the path must be built before
		/// this call.
		/// </summary>
		static internal void WriteClip(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "W\nn\n");
		}

		/// <summary>
		/// Same as WriteClip but with the even-odd rule, so overlapping subpaths can cut holes in
		/// the clip.
		/// </summary>
		static internal void WriteEvenOddClip(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "W*\nn\n");
		}

		/// <summary>
		/// operStringName is written unchanged before CS, so it must already be a valid colour
		/// space name.
		/// </summary>
		static internal void WriteStrokeColorSpace(
			IO.Stream stream, 
			string operStringName)
		{
			FileHelper.BatchBuildStream(stream, operStringName);
			FileHelper.BatchBuildStream(stream, " CS\n");
		}

		static internal void WriteFillColorSpace(
			IO.Stream stream, 
			string operStringName)
		{
			FileHelper.BatchBuildStream(stream, operStringName);
			FileHelper.BatchBuildStream(stream, " cs\n");
		}

		/// <summary>
		/// Writes the colour components through the WriteDoubles overload that also takes the two
		/// int flags, then the colour space's own StrokeOperator, so the operator follows the space
		/// in use.
		/// </summary>
		static internal void WriteStrokeColor(
			IO.Stream stream,
			Graphics.PdfColorSpace colorSpace,
			double[] arguments,
			int isPatternColorSpace,
			int isDesignColorSpace)
		{
			FileHelper.WriteDoubles(stream, arguments, isPatternColorSpace, isDesignColorSpace);

			FileHelper.BatchBuildStream(stream, colorSpace.StrokeOperator + "\n");
		}

		/// <summary>
		/// Operands go in PDF order: optional components first, then the pattern name, then SCN. A
		/// null part is left out, and with both null only SCN is written.
		/// </summary>
		static internal void WriteStrokePatternColor(
			IO.Stream stream,
			Graphics.PdfColorSpace colorSpace,
			string patternResouceName,
			double[] arguments,
			int isPatternColorSpace,
			int isDesignColorSpace)
		{
			if (arguments != null)
			{
				FileHelper.WriteDoubles(stream, arguments, isPatternColorSpace, isDesignColorSpace);
			}
			if (patternResouceName != null)
			{
				FileHelper.BatchBuildStream(stream, patternResouceName + " ");
			}

			FileHelper.BatchBuildStream(stream, "SCN\n");
		}

		/// <summary>
		/// Fill counterpart of WriteStrokeColor, ending with the colour space's FillOperator.
		/// </summary>
		static internal void WriteFillColor(
			IO.Stream stream,
			Graphics.PdfColorSpace colorSpace,
			double[] arguments,
			int isPatternColorSpace,
			int isDesignColorSpace)
		{
			FileHelper.WriteDoubles(stream, arguments, isPatternColorSpace, isDesignColorSpace);

			FileHelper.BatchBuildStream(stream, colorSpace.FillOperator + "\n");
		}

		/// <summary>
		/// Fill counterpart of WriteStrokePatternColor, ending with scn.
		/// </summary>
		static internal void WriteFillPatternColor(
			IO.Stream stream,
			Graphics.PdfColorSpace colorSpace,
			string patternResourceName,
			double[] arguments,
			int isPatternColorSpace,
			int isDesignColorSpace)
		{
			if (arguments != null)
			{
				FileHelper.WriteDoubles(stream, arguments, isPatternColorSpace, isDesignColorSpace);
			}
			if (patternResourceName != null)
			{
				FileHelper.BatchBuildStream(stream, patternResourceName + " ");
			}

			FileHelper.BatchBuildStream(stream, "scn\n");
		}

		/// <summary>
		/// Each painting operator ends the current path: S strokes, f fills by nonzero winding, f*
		/// by even-odd, B and B* fill then stroke, and n ends it without painting.
		/// </summary>
		static internal void WriteStroke(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "S\n");
		}

		static internal void WriteFill(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "f\n");
		}

		static internal void WriteEvenOddFill(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "f*\n");
		}

		static internal void WriteFillStroke(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "B\n");
		}

		static internal void WriteEvenOddFillStroke(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "B*\n");
		}

		static internal void WriteEndPath(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "n\n");
		}

		/// <summary>
		/// sh paints the named shading over the current clip region, with no path needed.
		/// </summary>
		static internal void WriteShading(
			IO.Stream stream, 
			string name)
		{
			FileHelper.BatchBuildStream(stream, name);
			FileHelper.BatchBuildStream(stream, " sh\n");
		}

		static internal void WriteClosePath(
			IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "h\n");
		}

		/// <summary>
		/// m starts a new subpath; l, c, v and y below all extend it from its current point.
		/// </summary>
		static internal void WriteMoveTo(
			IO.Stream stream, 
			double x, 
			double y)
		{
			FileHelper.WriteDoubles(stream, x, y);
			FileHelper.BatchBuildStream(stream, "m\n");
		}

		static internal void WriteLineTo(
			IO.Stream stream, 
			double x, 
			double y)
		{
			FileHelper.WriteDoubles(stream, x, y);
			FileHelper.BatchBuildStream(stream, "l\n");
		}

		static internal void WriteCurveTo(
			IO.Stream stream,
			double x1,
			double y1,
			double x2,
			double y2,
			double x3,
			double y3)
		{
			FileHelper.WriteDoubles(stream, x1, y1, x2, y2, x3, y3);
			FileHelper.BatchBuildStream(stream, "c\n");
		}

		/// <summary>
		/// v uses the current point as the first control point, so only the second control point
		/// and the end point are passed.
		/// </summary>
		static internal void WriteCurveToV(
			IO.Stream stream, 
			double x2,
			double y2,
			double x3,
			double y3)
		{
			FileHelper.WriteDoubles(stream, x2, y2, x3, y3);
			FileHelper.BatchBuildStream(stream, "v\n");
		}

		/// <summary>
		/// y makes the second control point equal to the end point, so only the first control point
		/// and the end point are passed.
		/// </summary>
		static internal void WriteCurveToY(
			IO.Stream stream, 
			double x1,
			double y1,
			double x3,
			double y3)
		{
			FileHelper.WriteDoubles(stream, x1, y1, x3, y3);
			FileHelper.BatchBuildStream(stream, "y\n");
		}

		/// <summary>
		/// Starts a fresh subpath at (x, y) on each call, so consecutive segments are not joined.
		/// </summary>
		static internal void WriteLineSegment(
			IO.Stream stream, 
			double x, 
			double y,
			double x1,
			double y1)
		{
			WriteMoveTo(stream, x, y);
			WriteLineTo(stream, x1, y1);
		}

		/// <summary>
		/// Corners are turned about (left, baseline), so that corner stays put and is written
		/// unrotated. Example: left and baseline 0, width 10, height 5, theta 90 gives the corners
		/// (0,0), (0,-10), (5,-10), (5,0).
		/// </summary>
		static internal void WriteRotatedRectangle(
			IO.Stream stream, 
			double left,
			double baseline,
			double width,
			double height,
			double theta)
		{
			double x1;
			double y1;
			RotatePoint(left, baseline, left + width, baseline, theta, out x1, out y1);

			double x2;
			double y2;
			RotatePoint(left, baseline, left + width, baseline + height, theta, out x2, out y2);

			double x3;
			double y3;
			RotatePoint(left, baseline, left, baseline + height, theta, out x3, out y3);

			WriteMoveTo(stream, left, baseline);
			WriteLineTo(stream, x1, y1);
			WriteLineTo(stream, x2, y2);
			WriteLineTo(stream, x3, y3);
			WriteClosePath(stream);
		}

		/// <summary>
		/// Outlines a rectangle with curved corners. Each side stops lineWidth/2 (horizontal sides)
		/// or lineHeight/2 (vertical sides) short of a corner, and a y curve joins the two stops
		/// with the corner itself as its only control point. All points are built unrotated, then
		/// turned about (left, baseline); x1, y1 is that pivot and needs no turn. The last curve
		/// ends at the start point.
		/// </summary>
		static internal void WriteCurvedCornerRectangle(
			IO.Stream stream,
			double left,
			double baseline,
			double width,
			double height,
			double lineWidth,
			double lineHeight,
			double theta)
		{
			var x1 = left;
			var y1 = baseline;

			var x2 = left + width;
			var y2 = baseline;

			var x3 = left + width;
			var y3 = baseline + height;

			var x4 = left;
			var y4 = baseline + height;

			var i1X = x1 + lineWidth / 2.0;
			var i1Y = y1;

			var i2X = x2 - lineWidth / 2.0;
			var i2Y = y2;

			var i3X = x2;
			var i3Y = y2 + lineHeight / 2.0;

			var i4X = x3;
			var i4Y = y3 - lineHeight / 2.0;

			var i5X = x3 - lineWidth / 2.0;
			var i5Y = y3;

			var i6X = x4 + lineWidth / 2.0;
			var i6Y = y4;

			var i7X = x4;
			var i7Y = y4 - lineHeight / 2.0;

			var i8X = x1;
			var i8Y = y1 + lineHeight / 2.0;

			RotatePoint(left, baseline, x2, y2, theta, out x2, out y2);
			RotatePoint(left, baseline, x3, y3, theta, out x3, out y3);
			RotatePoint(left, baseline, x4, y4, theta, out x4, out y4);

			RotatePoint(left, baseline, i1X, i1Y, theta, out i1X, out i1Y);
			RotatePoint(left, baseline, i2X, i2Y, theta, out i2X, out i2Y);
			RotatePoint(left, baseline, i3X, i3Y, theta, out i3X, out i3Y);
			RotatePoint(left, baseline, i4X, i4Y, theta, out i4X, out i4Y);
			RotatePoint(left, baseline, i5X, i5Y, theta, out i5X, out i5Y);
			RotatePoint(left, baseline, i6X, i6Y, theta, out i6X, out i6Y);
			RotatePoint(left, baseline, i7X, i7Y, theta, out i7X, out i7Y);
			RotatePoint(left, baseline, i8X, i8Y, theta, out i8X, out i8Y);

			WriteMoveTo(stream, i1X, i1Y);
			WriteLineTo(stream, i2X, i2Y);
			WriteCurveToY(stream, x2, y2, i3X, i3Y);
			WriteLineTo(stream, i4X, i4Y);
			WriteCurveToY(stream, x3, y3, i5X, i5Y);
			WriteLineTo(stream, i6X, i6Y);
			WriteCurveToY(stream, x4, y4, i7X, i7Y);
			WriteLineTo(stream, i8X, i8Y);
			WriteCurveToY(stream, x1, y1, i1X, i1Y);
		}

		/// <summary>
		/// Rounded rectangle with corner radii lineWidth/2 across and lineHeight/2 up. Each corner
		/// is a cubic whose control points sit kappa of a radius along the two sides; 0.55 is close
		/// to the 0.5523 circle factor. Example: width 100 and lineWidth 20 give px 10, a baseline
		/// edge from left + 10 to left + 90, and a first control point at left + 95.5. Every point
		/// is turned about (left, baseline) before any is written.
		/// </summary>
		static internal void WriteRoundedRectangle(
			IO.Stream stream,
			double left,
			double baseline,
			double width,
			double height,
			double lineWidth,
			double lineHeight,
			double theta)
		{
			var kappa = 0.55;

			var px = lineWidth / 2.0;
			var py = lineHeight / 2.0;

			var x1 = left + px;
			var y1 = baseline;

			var x2 = left + width - px;
			var y2 = baseline;

			var i1X = x2 + kappa * px;
			var i1Y = baseline;

			var i2X = left + width;
			var i2Y = baseline + py - kappa * py;

			var x4 = left + width;
			var y4 = baseline + py;

			var x5 = left + width;
			var y5 = baseline + height - py;

			var i3X = x5;
			var i3Y = y5 + kappa * py;

			var i4X = left + width - px + kappa * px;
			var i4Y = baseline + height;

			var x6 = left + width - px;
			var y6 = baseline + height;

			var x7 = left + px;
			var y7 = y6;

			var i5X = x7 - kappa * px;
			var i5Y = y7;

			var x8 = left;
			var y8 = baseline + height - py;

			var i7X = left;
			var i7Y = y8 + kappa * py;

			var i8X = left;
			var i8Y = baseline + py;

			var i9X = left;
			var i9Y = baseline + py - kappa * py;

			var i10X = left + px - kappa * px;
			var i10Y = baseline;

			var x9 = left + px;
			var y9 = baseline;

			RotatePoint(left, baseline, x1, y1, theta, out x1, out y1);
			RotatePoint(left, baseline, x2, y2, theta, out x2, out y2);
			RotatePoint(left, baseline, i1X, i1Y, theta, out i1X, out i1Y);
			RotatePoint(left, baseline, i2X, i2Y, theta, out i2X, out i2Y);
			RotatePoint(left, baseline, x4, y4, theta, out x4, out y4);
			RotatePoint(left, baseline, x5, y5, theta, out x5, out y5);
			RotatePoint(left, baseline, i3X, i3Y, theta, out i3X, out i3Y);
			RotatePoint(left, baseline, i4X, i4Y, theta, out i4X, out i4Y);
			RotatePoint(left, baseline, x6, y6, theta, out x6, out y6);
			RotatePoint(left, baseline, x7, y7, theta, out x7, out y7);
			RotatePoint(left, baseline, i5X, i5Y, theta, out i5X, out i5Y);
			RotatePoint(left, baseline, x8, y8, theta, out x8, out y8);
			RotatePoint(left, baseline, i7X, i7Y, theta, out i7X, out i7Y);
			RotatePoint(left, baseline, i8X, i8Y, theta, out i8X, out i8Y);
			RotatePoint(left, baseline, i9X, i9Y, theta, out i9X, out i9Y);
			RotatePoint(left, baseline, i10X, i10Y, theta, out i10X, out i10Y);
			RotatePoint(left, baseline, x9, y9, theta, out x9, out y9);

			WriteMoveTo(stream, x1, y1);
			WriteLineTo(stream, x2, y2);
			WriteCurveTo(stream, i1X, i1Y, i2X, i2Y, x4, y4);
			WriteLineTo(stream, x5, y5);
			WriteCurveTo(stream, i3X, i3Y, i4X, i4Y, x6, y6);
			WriteLineTo(stream, x7, y7);
			WriteCurveTo(stream, i5X, i5Y, i7X, i7Y, x8, y8);
			WriteLineTo(stream, i8X, i8Y);
			WriteCurveTo(stream, i9X, i9Y, i10X, i10Y, x9, y9);
		}

		/// <summary>
		/// points is a flat x, y list. The first pair opens the subpath, each later pair adds a
		/// line, and h closes back to the first. The list needs at least one pair and an even
		/// length, since i + 1 is read for every pair.
		/// </summary>
		static internal void WritePolygon(
			IO.Stream stream, 
			double[] points)
		{
			WriteMoveTo(stream, points[0], points[1]);

			for (var i = 2; i < points.Length; i += 2)
			{
				WriteLineTo(stream, points[i], points[i + 1]);
			}

			WriteClosePath(stream);
		}

		/// <summary>
		/// Each inner array becomes its own closed subpath within one path, so a single later fill
		/// or clip covers them all and the winding rule decides the holes.
		/// </summary>
		static internal void WritePolygons(
			IO.Stream stream, 
			double[][] points)
		{
			for (var i = 0; i < points.Length; i++)
			{
				WritePolygon(stream, points[i]);
			}
		}

		/// <summary>
		/// Ellipse in the box at (left, baseline) of size width by height, drawn as four cubics.
		/// They start at the middle of the right side, pass the middle of the baseline + height
		/// side, the left side and the baseline side, and return to the start. Some i-prefixed
		/// names hold on-curve points and some x-prefixed ones hold control points, so follow the
		/// WriteCurveTo argument order. theta turns about the corner (left, baseline), not the
		/// centre.
		/// </summary>
		static internal void WriteEllipse(
			IO.Stream stream,
			double left,
			double baseline,
			double width,
			double height,
			double theta)
		{
			var kappa = 0.55;

			var px = width / 2.0;
			var py = height / 2.0;

			var x1 = left + width;
			var y1 = baseline + py;

			var i1X = x1;
			var i1Y = baseline + py + kappa * py;

			var x2 = left + px + kappa * px;
			var y2 = baseline + height;

			var i2X = left + px;
			var i2Y = y2;

			var x3 = left + px - kappa * px;
			var y3 = baseline + height;

			var i3X = left;
			var i3Y = baseline + py + kappa * py;

			var x4 = left;
			var y4 = baseline + py;

			var i4X = x4;
			var i4Y = baseline + py - kappa * py;

			var x5 = left + px - kappa * px;
			var y5 = baseline;

			var i5X = left + px;
			var i5Y = y5;

			var x6 = left + px + kappa * px;
			var y6 = baseline;

			var i6X = left + width;
			var i6Y = baseline + py - kappa * py;

			var x7 = left + width;
			var y7 = baseline + py;

			RotatePoint(left, baseline, x1, y1, theta, out x1, out y1);	
			RotatePoint(left, baseline, i1X, i1Y, theta, out i1X, out i1Y);	
			RotatePoint(left, baseline, x2, y2, theta, out x2, out y2);	
			RotatePoint(left, baseline, i2X, i2Y, theta, out i2X, out i2Y);	
			RotatePoint(left, baseline, x3, y3, theta, out x3, out y3);	
			RotatePoint(left, baseline, i3X, i3Y, theta, out i3X, out i3Y);	
			RotatePoint(left, baseline, x4, y4, theta, out x4, out y4);	
			RotatePoint(left, baseline, i4X, i4Y, theta, out i4X, out i4Y);	
			RotatePoint(left, baseline, x5, y5, theta, out x5, out y5);	
			RotatePoint(left, baseline, i5X, i5Y, theta, out i5X, out i5Y);	
			RotatePoint(left, baseline, x6, y6, theta, out x6, out y6);	
			RotatePoint(left, baseline, i6X, i6Y, theta, out i6X, out i6Y);	
			RotatePoint(left, baseline, x7, y7, theta, out x7, out y7);	

			WriteMoveTo(stream, x1, y1);
			WriteCurveTo(stream, i1X, i1Y, x2, y2, i2X, i2Y);
			WriteCurveTo(stream, x3, y3, i3X, i3Y, x4, y4);
			WriteCurveTo(stream, i4X, i4Y, x5, y5, i5X, i5Y);
			WriteCurveTo(stream, x6, y6, i6X, i6Y, x7, y7);
		}

		/// <summary>
		/// Writes an elliptical arc with the same segment split and control factor as
		/// GetArcBezierPoints, turning each segment's points and the box centre about (left,
		/// baseline). startPointCase 0 leaves an open arc. Case 1 draws a pie: move to the centre,
		/// line to the arc start, then close. Case 2 closes the arc into a chord. Any other value
		/// writes no m, so the first curve extends whatever current point the path already has.
		/// </summary>
		static internal void WriteArc(
			IO.Stream stream,
			double left,
			double baseline,
			double width,
			double height,
			double startAngle,
			double sweepAngle,
			double theta,
			int startPointCase)
		{
			double angleStep;
			int segments;

			if (Math.Abs(sweepAngle) <= 90d)
			{
				angleStep = sweepAngle;
				segments = 1;
			}
			else
			{
				segments = (int)Math.Ceiling(Math.Abs(sweepAngle) / 90);
				angleStep = sweepAngle / segments;
			}

			var mAx = width / 2.0;
			var mAy = height / 2.0;


			// Half the step angle in radians; for a 90-degree step the factor below is about
			// 0.5523, as in GetArcBezierPoints.
			var ax1 = (double)(angleStep * Math.PI / (360.0));

			var tan = (double)Math.Abs(1.3333333333333333 * (1.0 - Math.Cos(ax1)) / Math.Sin(ax1));

			var isFirstPoint = true;

			for (var i = 0; i < segments; ++i)
			{
				var ppX = left + width / 2.0;
				var ppY = baseline + height / 2.0;

				var rA1 = (double)((startAngle + i * angleStep) * Math.PI / 180.0);
				var rA2 = (double)((startAngle + (i + 1) * angleStep) * Math.PI / 180.0);

				var cosA1 = (double)Math.Cos(rA1);
				var cosA2 = (double)Math.Cos(rA2);

				var sinA1 = (double)Math.Sin(rA1);
				var sinA2 = (double)Math.Sin(rA2);

				double[] points = null;

				if (angleStep > 0d)
				{
					points = new double[8] {
						ppX + mAx * cosA1,
						ppY - mAy * sinA1,
						ppX + mAx * (cosA1 - tan * sinA1),
						ppY - mAy * (sinA1 + tan * cosA1),
						ppX + mAx * (cosA2 + tan * sinA2),
						ppY - mAy * (sinA2 - tan * cosA2),
						ppX + mAx * cosA2,
						ppY - mAy * sinA2};
				}
				else
				{
					points = new double[8] {
						ppX + mAx * cosA1,
						ppY - mAy * sinA1,
						ppX + mAx * (cosA1 + tan * sinA1),
						ppY - mAy * (sinA1 - tan * cosA1),
						ppX + mAx * (cosA2 - tan * sinA2),
						ppY - mAy * (sinA2 + tan * cosA2),
						ppX + mAx * cosA2,
						ppY - mAy * sinA2};
				}

				// The centre is turned on every pass, but only case 1 uses it, for the opening
				// move.
				RotatePoint(left, baseline, ppX, ppY, theta, out ppX, out ppY);
				RotatePoint(left, baseline, points[0], points[1], theta, out points[0], out points[1]);
				RotatePoint(left, baseline, points[2], points[3], theta, out points[2], out points[3]);
				RotatePoint(left, baseline, points[4], points[5], theta, out points[4], out points[5]);
				RotatePoint(left, baseline, points[6], points[7], theta, out points[6], out points[7]);

				// Only the first segment opens the subpath; later segments begin where the
				// previous curve ended, so their points[0] and points[1] are not written.
				if (isFirstPoint)
				{
					switch (startPointCase)
					{
						case 0:
							WriteMoveTo(stream, points[0], points[1]);
							break;
						case 1:
							WriteMoveTo(stream, ppX, ppY);
							WriteLineTo(stream, points[0], points[1]);
							break;
						case 2:
							WriteMoveTo(stream, points[0], points[1]);
							break;
					}

					isFirstPoint = false;
				}
			
				WriteCurveTo(stream, points[2], points[3], points[4], points[5], points[6], points[7]);
			}

			// h joins the last arc point back to the subpath start: the centre for a pie, the arc
			// start for a chord.
			if (startPointCase == 1 || startPointCase == 2)
			{
				WriteClosePath(stream);
			}
		}

		static internal void WriteBezier(
			IO.Stream stream,
			double x0,
			double y0,
			double x1,
			double y1,
			double x2,
			double y2,
			double x3,
			double y3)
		{
			WriteMoveTo(stream, x0, y0);

			WriteCurveTo(stream, x1, y1, x2, y2, x3, y3);
		}

		/// <summary>
		/// points holds a start pair followed by six numbers per curve (two control points and an
		/// end point). Its length must be 2 plus a multiple of 6, or the last group reads past the
		/// end.
		/// </summary>
		static internal void WriteClosedBeziers(
			IO.Stream stream,
			double[] points)
		{
			WriteMoveTo(stream, points[0], points[1]);

			for (var i = 2; i < points.Length; i += 6)
			{
				WriteCurveTo(stream, points[i + 0], points[i + 1], points[i + 2], points[i + 3], points[i + 4], points[i + 5]);
			}

			WriteClosePath(stream);
		}

		/// <summary>
		/// Draws an image XObject inside q and Q so its matrices do not leak. The first cm turns by
		/// theta and moves the origin to a corner of the box. The second cm scales the unit image
		/// square by lineWidth and lineHeight, negating the vertical scale, and a multiplier of -1
		/// mirrors an axis. vMultiplier multiplies lineWidth and hMultiplier multiplies lineHeight.
		/// </summary>
		static internal void WriteImageXObject(
			IO.Stream stream,
			string resourceName,
			double left,
			double baseline,
			double width,
			double height,
			double theta,
			double lineWidth,
			double lineHeight,
			int hMultiplier,
			int vMultiplier)
		{
			theta = -theta;

			var r1 = Math.Sin(Math.PI * theta / 180.0);
			var r2 = Math.Cos(Math.PI * theta / 180.0);

			// Default origin is the corner (left, baseline + height) turned about (left,
			// baseline); with theta 0, r1 is 0 and r2 is 1, which gives exactly (left, baseline +
			// height).
			var x = left - height * r1;
			var y = baseline + height * r2;

			// Mirroring moves the origin to another corner. Both multipliers at -1 use the turned
			// (left + width, baseline), hMultiplier alone uses (left, baseline), and vMultiplier
			// alone uses the turned (left + width, baseline + height).
			if (hMultiplier == -1 && vMultiplier == -1)
			{
				RotatePoint(left, baseline, left + width, baseline, -theta, out x, out y);
			}
			else if (hMultiplier == -1)
			{
				x = left;
				y = baseline;
			}
			else if (vMultiplier == -1)
			{
				RotatePoint(left, baseline, left + width, baseline + height, -theta, out x, out y);
			}	

			FileHelper.BatchBuildStream(stream, "q\n");
			FileHelper.WriteDoubles(stream, r2, r1, -r1, r2, x, y);
			FileHelper.BatchBuildStream(stream, "cm\n");
			FileHelper.WriteDoubles(stream, lineWidth * vMultiplier, 0d, 0d, -lineHeight * hMultiplier, 0d, 0d);
			FileHelper.BatchBuildStream(stream, "cm\n");
			FileHelper.BatchBuildStream(stream, resourceName + " Do\nQ\n");
		}

		/// <summary>
		/// Writes one complete text object in the order BT with matrix and render mode, then font,
		/// then the TJ array, then ET; TJ is valid only between BT and ET.
		/// </summary>
		static internal void WriteTextObject(
			IO.Stream stream,
			byte[] arr,
			string fontResourceName,
			double fontSize,
			int mode,
			double left,
			double baseline,
			double theta)
		{
			WriteBeginText(stream, mode, left, baseline, theta);
			WriteTextFont(stream, fontResourceName, fontSize);
			WriteShowTextArray(stream, arr);
			WriteEndText(stream);
		}

		/// <summary>
		/// Opens a text object and sets the text matrix to [cos t, sin t, sin t, -cos t, left,
		/// baseline] with t = -theta. For theta 0 that is 1 0 0 -1 left baseline, which places text
		/// at (left, baseline) with the y axis mirrored. The call must be matched by WriteEndText.
		/// </summary>
		static internal void WriteBeginText(
			IO.Stream stream,
			int renderingMode,
			double left,
			double baseline,
			double theta)
		{
			theta = -theta;

			var r1 = Math.Sin(Math.PI * theta / 180.0);
			var r2 = Math.Cos(Math.PI * theta / 180.0);

			FileHelper.BatchBuildStream(stream, "BT\n");
			FileHelper.WriteDoubles(stream, r2, r1, r1, -r2, left, baseline);
			FileHelper.BatchBuildStream(stream, "Tm\n");
			FileHelper.BatchBuildStream(stream, renderingMode.ToString() + " Tr\n");
		}

		/// <summary>
		/// The value passed as spacing is written as an integer operand of Tr, the text rendering
		/// mode.
		/// </summary>
		static internal void WriteTextRenderingMode(IO.Stream stream, int spacing)
		{
			FileHelper.WriteIntegers(stream, spacing);
			FileHelper.BatchBuildStream(stream, "Tr\n");
		}

		/// <summary>
		/// arr is copied byte for byte between [ and ] TJ with no escaping, so it must already hold
		/// valid TJ array contents such as encoded strings and kerning numbers.
		/// </summary>
		static internal void WriteShowTextArray(IO.Stream stream, byte[] arr)
		{
			stream.WriteByte((byte)'[');
			stream.Write(arr, 0, arr.Length);
			FileHelper.BatchBuildStream(stream, "] TJ\n");
		}

		static internal void WriteWordSpacing(IO.Stream stream, double wspacing)
		{
			FileHelper.WriteDoubles(stream, wspacing);
			FileHelper.BatchBuildStream(stream, "Tw\n");
		}

		/// <summary>
		/// Td moves to the start of the next line, offset by (left, baseline) from the current line
		/// start in text space, not to an absolute position.
		/// </summary>
		static internal void WriteTextPosition(IO.Stream stream, double left, double baseline)
		{
			FileHelper.WriteDoubles(stream, left, baseline);
			FileHelper.BatchBuildStream(stream, "Td\n");
		}

		/// <summary>
		/// The font name is written as given, with nothing added, so it must already be a font
		/// resource name.
		/// </summary>
		static internal void WriteTextFont(
			IO.Stream stream, 
			string fontResourceName, 
			double fontSize)
		{
			FileHelper.BatchBuildStream(stream, fontResourceName + " ");
			FileHelper.WriteDoubles(stream, fontSize);
			FileHelper.BatchBuildStream(stream, "Tf\n");
		}

		static internal void WriteEndText(IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "ET\n");
		}

		static internal void WriteCharacterSpacing(IO.Stream stream, double cspacing)
		{
			FileHelper.WriteDoubles(stream, cspacing);
			FileHelper.BatchBuildStream(stream, "Tc\n");
		}

		static internal void WriteHorizontalScaling(IO.Stream stream, double scale)
		{
			FileHelper.WriteDoubles(stream, scale);
			FileHelper.BatchBuildStream(stream, "Tz\n");
		}

		static internal void WriteBeginMarkedContent(IO.Stream stream, string resourceLabel)
		{
			// EscapeName gets a flag telling whether the label already starts with a slash; a null
			// label throws at StartsWith.
			var convertedResourceLabel = AssemblySerializer.EscapeName(resourceLabel, resourceLabel.StartsWith("/"));

			FileHelper.BatchBuildStream(stream, convertedResourceLabel + " BMC\n");
		}

		/// <summary>
		/// Writes the tag, then the property dictionary serialized inline through a new
		/// XmlFileResolver on the same stream, then BDC, which is PDF's tag, properties, operator
		/// order. The call must be closed by WriteEndMarkedContent.
		/// </summary>
		static internal void WriteBeginMarkedContent(IO.Stream stream, string resourceLabel, Core.Cos.PdfCosDictionary dictionary)
		{
			var convertedResourceLabel = AssemblySerializer.EscapeName(resourceLabel, resourceLabel.StartsWith("/"));

			FileHelper.BatchBuildStream(stream, convertedResourceLabel + " ");

			var serializer = new XmlFileResolver(0, stream, new ContextProvider(), false);

			dictionary.Save(serializer, 0);

			FileHelper.BatchBuildStream(stream, " BDC\n"); 
		}

		/// <summary>
		/// Unlike the marked-content writers, resourceLabel is not escaped here, so it must already
		/// be a properties resource name.
		/// </summary>
		static internal void WriteBeginOptionalContent(IO.Stream stream, string resourceLabel)
		{
			FileHelper.BatchBuildStream(stream, "/OC " + resourceLabel + " BDC\n");
		}

		/// <summary>
		/// EMC closes the innermost open BMC or BDC, so openings and closings must balance within
		/// the stream.
		/// </summary>
		static internal void WriteEndMarkedContent(IO.Stream stream)
		{
			FileHelper.BatchBuildStream(stream, "EMC\n");
		}
	}
}
