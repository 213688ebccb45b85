/*
 * Builds PDF page content streams from static helpers that either compute geometry or write
 * content-stream operators as text to a Stream through FileHelper. Most shape writers (rectangles,
 * rounded rectangles, ellipses, arcs) lay out their points in an unrotated frame, turn each one
 * about the shape's first corner with RotateAboutPoint, then emit m, l, c, y and h through the
 * Append… helpers. Those helpers only build a path, so a caller must follow with a painting
 * operator such as S, f or B, or with W n to clip. SplitControl clips a polygon to an axis-aligned
 * rectangle in four passes, and GenerateBookmark returns Bézier control points instead of writing
 * them. Operators that open a scope (q, BT, BMC, BDC) must be matched by their closers (Q, ET,
 * EMC) in nesting order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Holds no fields, so calls can be mixed on one stream as long as the operators they write
	/// come in an order a PDF reader accepts.
	/// </summary>
	internal class ServerDictionary
	{

		/// <summary>
		/// Rotates the point (activeNode, namesInstance) about the centre (currentCancel,
		/// previousManager) by outputInstance degrees and returns it in containerMap and
		/// keywordsToken. It works in polar form: it takes the distance to the centre and the
		/// current angle, adds the rotation, and converts back. With centre (0,0), point (1,0) and
		/// 90 degrees, the angle goes from 0 to 90 and the result is (≈0, -1). The centre itself
		/// has length 0 and stays put, so shape writers can leave their pivot corner unrotated.
		/// </summary>
		internal static void RotateAboutPoint(double currentCancel, double previousManager, double activeNode, double namesInstance, double outputInstance, out double containerMap, out double keywordsToken)
		{
			containerMap = activeNode;
			keywordsToken = namesInstance;

			double length = Math.Sqrt((activeNode - currentCancel) * (activeNode - currentCancel) + (namesInstance - previousManager) * (namesInstance - previousManager));

			// The Y difference is taken the other way round, and the result subtracts the sine, so
			// the whole method equals a standard Y-up rotation by minus the given angle.
			double angle = Math.Atan2(previousManager - namesInstance, activeNode - currentCancel) * 180.0 / Math.PI;

			angle += outputInstance;

			containerMap = currentCancel + length * Math.Cos(angle * Math.PI / 180.0);
			keywordsToken = previousManager - length * Math.Sin(angle * Math.PI / 180.0);
		}

		/// <summary>
		/// Builds a PdfMatrix from the array and returns whatever its GetAngle reports; nothing is
		/// computed here.
		/// </summary>
		internal static double FreeReference(double[] currentCancel)
		{
			return new PdfMatrix(currentCancel).GetAngle();
		}

		/// <summary>
		/// Returns the matrix [a b c d e f] that moves one corner of the box in currentCancel to
		/// the origin for a rotation of 0, 90, 180 or 270 degrees; any other value, such as -90 or
		/// 360, leaves it null. Case 0 reads indices 0 and 1, and the other cases read up to index
		/// 3, so the array needs four entries unless the rotation is 0.
		/// </summary>
		internal static double[] BatchBuildTextFile(double[] currentCancel, int previousManager)
		{
			double[] transformationMatrix = null;

			switch (previousManager)
			{
				case 0:
					// Plain translation: with currentCancel = {10, 20, ...} the result is {1, 0,
					// 0, 1, -10, -20}, which moves (10, 20) to (0, 0).
					transformationMatrix = new double[6] { 1.0d, 0.0d, 0.0d, 1.0d, -currentCancel[0], -currentCancel[1] };
					break;
				case 90:
					// Maps (x, y) to (currentCancel[3] - y, x - currentCancel[0]), so the point
					// (currentCancel[0], currentCancel[3]) lands on the origin.
					transformationMatrix = new double[6] { 0.0d, 1.0d, -1.0d, 0.0d, currentCancel[3], -currentCancel[0] };
					break;
				case 180:
					// Maps (x, y) to (currentCancel[2] - x, currentCancel[3] - y), sending
					// (currentCancel[2], currentCancel[3]) to the origin.
					transformationMatrix = new double[6] { -1.0d, 0.0d, 0.0d, -1.0d, currentCancel[2], currentCancel[3] };
					break;
				case 270:
					// Maps (x, y) to (y - currentCancel[1], currentCancel[2] - x), sending
					// (currentCancel[2], currentCancel[1]) to the origin.
					transformationMatrix = new double[6] { 0.0d, -1.0d, 1.0d, 0.0d, -currentCancel[1], currentCancel[2] };
					break;
			}

			return transformationMatrix;
		}

		/// <summary>
		/// Returns true only when every point passes the rectangle's IsPointInRectangle; an empty
		/// array gives true.
		/// </summary>
		internal static bool DeletePage(PdfStandardRectangle currentCancel, PdfPoint[] previousManager)
		{
			bool result = true;

			for (int i = 0; i < previousManager.Length; ++i)
			{
				// Because && short-circuits, points after the first failure are no longer tested,
				// although the loop still runs to the end.
				result = result &&
				(
					currentCancel.IsPointInRectangle(previousManager[i])
				);
			}

			return result;
		}

		/// <summary>
		/// True when RectFromPoints returns a non-empty array for these points; the array's content
		/// is not looked at.
		/// </summary>
		internal static bool ViewForm(PdfStandardRectangle currentCancel, PdfPoint[] previousManager)
		{
			return currentCancel.RectFromPoints(previousManager).Length != 0;
		}

		/// <summary>
		/// Clips the closed polygon previousManager to the rectangle spanned by currentCancel[0]
		/// and currentCancel[1], in Sutherland–Hodgman fashion. Each pass keeps the part of the
		/// previous pass's vertex list that lies on the inner side of one boundary line. Vertices
		/// lying on a boundary are kept. An empty polygon stays empty, and a polygon wholly outside
		/// comes back as an empty array. The code relies on currentCancel[0] holding the smaller X
		/// and Y and currentCancel[1] the larger.
		/// </summary>
		internal static PdfPoint[] SplitControl(PdfPoint[] currentCancel, PdfPoint[] previousManager)
		{
			List<PdfPoint> clipRectPoints = new List<PdfPoint>(previousManager);

			// The passes bound Y from above, X from above, Y from below, then X from below, and
			// each pass works on the list returned by the pass before it.
			clipRectPoints = ExitForm(currentCancel[1].Y, clipRectPoints);
			clipRectPoints = EditEditor(currentCancel[1].X, clipRectPoints);
			clipRectPoints = HidePane(currentCancel[0].Y, clipRectPoints);
			clipRectPoints = SortOutline(currentCancel[0].X, clipRectPoints);

			return clipRectPoints.ToArray();
		}


		/// <summary>
		/// Keeps the part of the closed polygon with Y at or below currentCancel. For each edge
		/// from a vertex to the next (the last wraps to the first), it adds the vertex if it is
		/// inside, then the crossing point if the edge strictly crosses the line. Worked example:
		/// the square (0,0),(10,0),(10,10),(0,10) with a limit of 5 gives
		/// (0,0),(10,0),(10,5),(0,5).
		/// </summary>
		static List<PdfPoint> ExitForm(double currentCancel, List<PdfPoint> previousManager)
		{
			List<PdfPoint> resultedPointList = new List<PdfPoint>(); ;
			for (int i = 0; i < previousManager.Count; ++i)
			{
				PdfPoint currentPoint = previousManager[i];
				PdfPoint nextPoint = i == previousManager.Count - 1 ? previousManager[0] : previousManager[i + 1];

				// A vertex exactly on the line counts as inside. Crossings are strict, so such a
				// vertex never also yields an intersection point, and touching vertices add no
				// duplicates.
				if (currentPoint.Y <= currentCancel)
				{
					resultedPointList.Add(currentPoint);
				}

				// Only edges that strictly cross the line continue past here. An edge that merely
				// ends on the line is handled when its end vertex is visited.
				if (!((currentPoint.Y < currentCancel) && (nextPoint.Y > currentCancel)) &&
					!((currentPoint.Y > currentCancel) && (nextPoint.Y < currentCancel)))
				{
					continue;
				}

				// A vertical edge has no finite slope, so GetSlopeIntercept cannot be used and the X is
				// taken directly. A horizontal edge cannot strictly cross a horizontal line, so
				// the slope reaching PointOnLineAtY is never zero.
				if (currentPoint.X == nextPoint.X)
				{
					resultedPointList.Add(new PdfPoint(currentPoint.X, currentCancel));
				}
				else
				{
					PdfPoint newPoint = PointOnLineAtY(currentCancel, currentPoint, nextPoint);

					resultedPointList.Add(newPoint);
				}

			}

			return resultedPointList;
		}

		/// <summary>
		/// Uses the same vertex-then-crossing walk as ExitForm, keeping the part with X at or below
		/// currentCancel.
		/// </summary>
		static List<PdfPoint> EditEditor(double currentCancel, List<PdfPoint> previousManager)
		{
			List<PdfPoint> resultedPointList = new List<PdfPoint>();
			for (int i = 0; i < previousManager.Count; ++i)
			{
				PdfPoint currentPoint = previousManager[i];
				PdfPoint nextPoint = i == previousManager.Count - 1 ? previousManager[0] : previousManager[i + 1];

				if (currentPoint.X <= currentCancel)
				{
					resultedPointList.Add(currentPoint);
				}

				if (!((currentPoint.X < currentCancel) && (nextPoint.X > currentCancel)) &&
					!((currentPoint.X > currentCancel) && (nextPoint.X < currentCancel)))
				{
					continue;
				}

				// A horizontal edge meets the vertical line at its own Y, so the point is built
				// directly. A vertical edge cannot strictly cross a vertical line, so
				// PointOnLineAtX always gets a finite slope.
				if (currentPoint.Y == nextPoint.Y)
				{
					resultedPointList.Add(new PdfPoint(currentCancel, currentPoint.Y));
				}
				else
				{
					PdfPoint newPoint = PointOnLineAtX(currentCancel, currentPoint, nextPoint);

					resultedPointList.Add(newPoint);
				}

			}

			return resultedPointList;
		}

		/// <summary>
		/// Keeps the part with Y at or above currentCancel, with the same vertex-then-crossing
		/// order as ExitForm, written as a while loop.
		/// </summary>
		static List<PdfPoint> HidePane(double currentCancel, List<PdfPoint> previousManager)
		{
			List<PdfPoint> resultedPointList = new List<PdfPoint>(); ;

			int i = 0;
			while (i < previousManager.Count)
			{
				PdfPoint currentPoint = previousManager[i];
				PdfPoint nextPoint = i == previousManager.Count - 1 ? previousManager[0] : previousManager[i + 1];

				if (currentPoint.Y >= currentCancel)
				{
					resultedPointList.Add(currentPoint);
				}

				if (((currentPoint.Y > currentCancel) && (nextPoint.Y < currentCancel)) ||
					((currentPoint.Y < currentCancel) && (nextPoint.Y > currentCancel)))
				{
					if (currentPoint.X == nextPoint.X)
					{
						resultedPointList.Add(new PdfPoint(currentPoint.X, currentCancel));
					}
					else
					{
						PdfPoint newPoint = PointOnLineAtY(currentCancel, currentPoint, nextPoint);

						resultedPointList.Add(newPoint);
					}
				}

				++i;
			}

			return resultedPointList;
		}

		/// <summary>
		/// Keeps the part with X at or above currentCancel, mirroring EditEditor.
		/// </summary>
		static List<PdfPoint> SortOutline(double currentCancel, List<PdfPoint> previousManager)
		{
			List<PdfPoint> resultedPointList = new List<PdfPoint>(); ;

			int i = 0;
			while (i < previousManager.Count)
			{
				PdfPoint currentPoint = previousManager[i];
				PdfPoint nextPoint = i == previousManager.Count - 1 ? previousManager[0] : previousManager[i + 1];

				if (currentPoint.X >= currentCancel)
				{
					resultedPointList.Add(currentPoint);
				}

				if (((currentPoint.X < currentCancel) && (nextPoint.X > currentCancel)) ||
					((currentPoint.X > currentCancel) && (nextPoint.X < currentCancel)))
				{
					if (currentPoint.Y == nextPoint.Y)
					{
						resultedPointList.Add(new PdfPoint(currentCancel, currentPoint.Y));
					}
					else
					{
						PdfPoint newPoint = PointOnLineAtX(currentCancel, currentPoint, nextPoint);

						resultedPointList.Add(newPoint);
					}
				}

				++i;
			}

			return resultedPointList;
		}

		/// <summary>
		/// Returns the point on the segment's line at X = currentCancel. Callers have already
		/// excluded vertical segments, so the slope from GetSlopeIntercept is finite.
		/// </summary>
		static PdfPoint PointOnLineAtX(double currentCancel, PdfPoint previousManager, PdfPoint activeNode)
		{
			double tetta, alfa;
			GetSlopeIntercept(previousManager, activeNode, out tetta, out alfa);

			double y = tetta * currentCancel + alfa;

			return new PdfPoint() { X = currentCancel, Y = y };
		}

		/// <summary>
		/// Solves y = slope·x + intercept for x. It is only called for edges that strictly cross
		/// the horizontal line and are not vertical, so the slope is finite and non-zero. Example:
		/// the edge (0,1)–(2,5) at Y = 3 gives slope 2, intercept 1 and X = 1.
		/// </summary>
		static PdfPoint PointOnLineAtY(double currentCancel, PdfPoint previousManager, PdfPoint activeNode)
		{
			double tetta, alfa;
			GetSlopeIntercept(previousManager, activeNode, out tetta, out alfa);

			double x = (currentCancel - alfa) / tetta;

			return new PdfPoint() { X = x, Y = currentCancel };
		}


		/// <summary>
		/// Returns the slope and Y-intercept of the line through the two points in activeNode and
		/// namesInstance. Equal X values leave the denominator at zero, so callers handle vertical
		/// edges before calling.
		/// </summary>
		static void GetSlopeIntercept(PdfPoint currentCancel, PdfPoint previousManager,
										out double activeNode, out double namesInstance)
		{
			activeNode = (previousManager.Y - currentCancel.Y) / (previousManager.X - currentCancel.X);
			// The intercept is written as (y1·x2 − y2·x1)/(x2 − x1), which equals y1 − slope·x1.
			// For (0,1) and (2,5) it is (2 − 0)/2 = 1.
			namesInstance = (currentCancel.Y * previousManager.X - previousManager.Y * currentCancel.X) / (previousManager.X - currentCancel.X);
		}

		/// <summary>
		/// Approximates an elliptical arc with cubic Béziers and returns their points instead of
		/// writing them. The ellipse fills the box at (currentCancel, previousManager) with width
		/// activeNode and height namesInstance. The arc starts at outputInstance degrees and sweeps
		/// containerMap degrees in either direction. Each segment takes eight values (start point,
		/// two control points, end point), so each segment's end equals the next one's start.
		/// </summary>
		internal static double[] GenerateBookmark(double currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap)
		{
			double part;
			int arcSegmentCount;

			if (Math.Abs(containerMap) <= 90)
			{
				part = containerMap;
				arcSegmentCount = 1;
			}
			else
			{
				// Segments never exceed 90 degrees: a 270-degree sweep gives 3 segments of 90, a
				// 100-degree sweep gives 2 of 50, and -180 gives 2 of -90.
				arcSegmentCount = (int)Math.Ceiling(Math.Abs(containerMap) / 90.0);
				part = containerMap / arcSegmentCount;
			}

			double[] controlPoints = new double[arcSegmentCount * 8];

			double ox = activeNode / 2.0;
			double oy = namesInstance / 2.0;

			// Handle length as a fraction of the radius, 4/3·(1 − cos(θ/2))/sin(θ/2), with θ the
			// segment angle; Math.PI·part/360 is already θ/2 in radians. For 90 degrees this is
			// about 0.5523, close to the 0.55 used by CloneView and AllocateMenuItem. Math.Abs
			// leaves the direction to the sign branch below.
			double b = (double)Math.Abs(4.0 / 3.0 * (1.0 - Math.Cos(Math.PI * part / 360.0)) / Math.Sin(Math.PI * part / 360.0));

			for (int i = 0; i < arcSegmentCount; ++i)
			{
				double lx = currentCancel + activeNode / 2.0;
				double ly = previousManager + namesInstance / 2.0;

				double a1 = (double)(Math.PI * (outputInstance + i * part) / 180.0);
				double a2 = (double)(Math.PI * (outputInstance + (i + 1) * part) / 180.0);

				double a1c = (double)Math.Cos(a1);
				double a2c = (double)Math.Cos(a2);

				double a1s = (double)Math.Sin(a1);
				double a2s = (double)Math.Sin(a2);

				// For a positive sweep the handles point towards increasing angle; for a negative
				// sweep they point the other way, so each curve leaves and enters along the arc's
				// tangent.
				if (part > 0)
				{
					// Y is the centre minus radius·sin, so angles grow towards smaller Y, matching
					// RotateAboutPoint.
					controlPoints[8 * i + 0] = lx + ox * a1c;
					controlPoints[8 * i + 1] = ly - oy * a1s;

					controlPoints[8 * i + 2] = lx + ox * (a1c - b * a1s);
					controlPoints[8 * i + 3] = ly - oy * (a1s + b * a1c);

					controlPoints[8 * i + 4] = lx + ox * (a2c + b * a2s);
					controlPoints[8 * i + 5] = ly - oy * (a2s - b * a2c);

					controlPoints[8 * i + 6] = lx + ox * a2c;
					controlPoints[8 * i + 7] = ly - oy * a2s;
				}
				else
				{
					controlPoints[8 * i + 0] = lx + ox * a1c;
					controlPoints[8 * i + 1] = ly - oy * a1s;

					controlPoints[8 * i + 2] = lx + ox * (a1c + b * a1s);
					controlPoints[8 * i + 3] = ly - oy * (a1s - b * a1c);

					controlPoints[8 * i + 4] = lx + ox * (a2c - b * a2s);
					controlPoints[8 * i + 5] = ly - oy * (a2s + b * a2c);

					controlPoints[8 * i + 6] = lx + ox * a2c;
					controlPoints[8 * i + 7] = ly - oy * a2s;
				}
			}

			return controlPoints;
		}

		/// <summary>
		/// Writes two or three cm operators that set up a coordinate system for a rotation of 0,
		/// 90, 180, or 270 (equal to -90) degrees; any other containerMap writes nothing. Depending
		/// on the case, the translation takes previousManager or namesInstance for X and
		/// outputInstance or activeNode for Y. Because cm multiplies onto the front of the current
		/// matrix, the last cm written is the first applied to drawn coordinates, so the flip or
		/// turn acts before the translation.
		/// </summary>
		internal static void ReduceReference(Stream currentCancel, double previousManager, double activeNode,
												 double namesInstance, double outputInstance, int containerMap)
		{
			if (containerMap == 0)
			{
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 1 ");
				FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, outputInstance });
				FileHelper.BatchBuildStream(currentCancel, "cm\n");

				// Flips Y, so later drawing can use coordinates that grow downwards from the
				// translated origin.
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 -1 0 0 cm\n");
			}
			if (containerMap == 90)
			{
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 1 ");
				FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode });
				FileHelper.BatchBuildStream(currentCancel, "cm\n");

				// Drawn points are flipped first, then turned by 90 degrees, then moved.
				FileHelper.BatchBuildStream(currentCancel, "0 1 -1 0 0 0 cm\n");
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 -1 0 0 cm\n");
			}
			if (containerMap == 180)
			{
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 1 ");
				FileHelper.WriteDoubles(currentCancel, new double[] { namesInstance, activeNode });
				FileHelper.BatchBuildStream(currentCancel, "cm\n");

				// A single X mirror stands for a 180-degree turn followed by a Y flip, since
				// (-1,0,0,-1) times (1,0,0,-1) is (-1,0,0,1).
				FileHelper.BatchBuildStream(currentCancel, "-1 0 0 1 0 0 cm\n");
			}
			// -90 and 270 are treated the same.
			if ((containerMap == 270) || (containerMap == -90))
			{
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 1 ");
				FileHelper.WriteDoubles(currentCancel, new double[] { namesInstance, outputInstance });
				FileHelper.BatchBuildStream(currentCancel, "cm\n");

				FileHelper.BatchBuildStream(currentCancel, "0 -1 1 0 0 0 cm\n");
				FileHelper.BatchBuildStream(currentCancel, "1 0 0 -1 0 0 cm\n");
			}
		}

		/// <summary>
		/// Sets the line width with w.
		/// </summary>
		internal static void EnableOutline(Stream currentCancel, double previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "w\n");
		}

		/// <summary>
		/// Sets the miter limit with M.
		/// </summary>
		internal static void UnregisterServer(Stream currentCancel, double previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "M\n");
		}

		/// <summary>
		/// Sets the line cap style with J; the int is written through WriteDoubles.
		/// </summary>
		internal static void TestEditor(Stream currentCancel, int previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "J\n");

		}

		/// <summary>
		/// Sets the line join style with j.
		/// </summary>
		internal static void ChangeOutline(Stream currentCancel, int previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "j\n");

		}

		/// <summary>
		/// Writes a dash pattern with d: the array of dash and gap lengths, then the phase
		/// activeNode. A null array writes "[] 0 d", a solid line, and ignores the phase.
		/// </summary>
		internal static void AllocateDomain(Stream currentCancel, double[] previousManager, double activeNode)
		{
			if (previousManager == null)
			{
				FileHelper.BatchBuildStream(currentCancel, "[] 0 d\n");
				return;
			}

			FileHelper.BatchBuildStream(currentCancel, "[");
			FileHelper.WriteDoubles(currentCancel, previousManager);
			FileHelper.BatchBuildStream(currentCancel, "] ");
			FileHelper.WriteDoubles(currentCancel, new double[] { activeNode });
			FileHelper.BatchBuildStream(currentCancel, "d\n");
		}

		/// <summary>
		/// Concatenates the matrix [a b c d e f], given by the six arguments, onto the current
		/// transformation.
		/// </summary>
		internal static void AllocateConnection(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													   double outputInstance, double containerMap, double keywordsToken)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode, namesInstance, outputInstance, containerMap, keywordsToken });
			FileHelper.BatchBuildStream(currentCancel, "cm\n");
		}

		/// <summary>
		/// Applies a named graphics-state parameter dictionary with gs; the name is written exactly
		/// as given.
		/// </summary>
		internal static void BuildDomain(Stream currentCancel, string previousManager)
		{
			FileHelper.BatchBuildStream(currentCancel, previousManager);
			FileHelper.BatchBuildStream(currentCancel, " gs\n");

		}

		/// <summary>
		/// q saves the graphics state; pair it with OpenPath.
		/// </summary>
		internal static void DisconnectBookmark(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "q\n");
		}

		/// <summary>
		/// Q restores the state saved by the matching q.
		/// </summary>
		internal static void OpenPath(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "Q\n");
		}

		/// <summary>
		/// Makes the current path a clip with the nonzero rule and ends it unpainted with n; the
		/// clip takes effect once n is read.
		/// </summary>
		internal static void UnregisterProcess(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "W\nn\n");
		}

		/// <summary>
		/// Same as UnregisterProcess but with the even-odd rule (W*).
		/// </summary>
		internal static void ToggleStore(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "W*\nn\n");
		}

		/// <summary>
		/// Sets the stroking color space with CS; the name is written verbatim.
		/// </summary>
		internal static void TestAddin(Stream currentCancel, string previousManager)
		{
			FileHelper.BatchBuildStream(currentCancel, previousManager);
			FileHelper.BatchBuildStream(currentCancel, " CS\n");

		}

		/// <summary>
		/// Sets the non-stroking color space with cs; the name is written verbatim.
		/// </summary>
		internal static void OrderStub(Stream currentCancel, string previousManager)
		{
			FileHelper.BatchBuildStream(currentCancel, previousManager);
			FileHelper.BatchBuildStream(currentCancel, " cs\n");

		}

		/// <summary>
		/// Writes the color components, then the fill operator that the color space reports; the
		/// two ints are passed unchanged to the WriteDoubles overload.
		/// </summary>
		internal static void ClearBitmap(Stream currentCancel, PdfColorSpace previousManager, double[] activeNode, int namesInstance,
														 int outputInstance)
		{
			FileHelper.WriteDoubles(currentCancel, activeNode, namesInstance, outputInstance);
			FileHelper.BatchBuildStream(currentCancel, previousManager.FillOperator + "\n");
		}

		/// <summary>
		/// Sets the stroking color with SCN: optional components first, then an optional pattern
		/// name, the order the operator expects for a Pattern color space. Either part may be null,
		/// and with both null only SCN is written.
		/// </summary>
		internal static void ResolveMethod(Stream currentCancel, PdfColorSpace previousManager, string activeNode,
													 double[] namesInstance, int outputInstance, int containerMap)
		{
			if (namesInstance != null)
			{
				FileHelper.WriteDoubles(currentCancel, namesInstance, outputInstance, containerMap);
			}

			if (activeNode != null)
			{
				// The name follows the components and takes a trailing space, so SCN stays a
				// separate token.
				FileHelper.BatchBuildStream(currentCancel, activeNode + " ");
			}

			FileHelper.BatchBuildStream(currentCancel, "SCN\n");
		}


		/// <summary>
		/// Stroking counterpart of ClearBitmap, ending with the color space's StrokeOperator.
		/// </summary>
		internal static void EditOptions(Stream currentCancel, PdfColorSpace previousManager, double[] activeNode, int namesInstance, int outputInstance)
		{
			FileHelper.WriteDoubles(currentCancel, activeNode, namesInstance, outputInstance);
			FileHelper.BatchBuildStream(currentCancel, previousManager.StrokeOperator + "\n");
		}

		/// <summary>
		/// Non-stroking counterpart of ResolveMethod, ending with scn.
		/// </summary>
		internal static void AttachMenu(Stream currentCancel, PdfColorSpace previousManager, string activeNode,
													 double[] namesInstance, int outputInstance, int containerMap)
		{
			if (namesInstance != null)
			{
				FileHelper.WriteDoubles(currentCancel, namesInstance, outputInstance, containerMap);
			}

			if (activeNode != null)
			{
				FileHelper.BatchBuildStream(currentCancel, activeNode + " ");
			}

			FileHelper.BatchBuildStream(currentCancel, "scn\n");
		}

		/// <summary>
		/// S strokes the current path.
		/// </summary>
		internal static void SelectToolbar(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "S\n");
		}

		/// <summary>
		/// f fills the current path with the nonzero rule.
		/// </summary>
		internal static void DisposeActivity(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "f\n");
		}

		/// <summary>
		/// f* fills with the even-odd rule.
		/// </summary>
		internal static void CheckPlugin(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "f*\n");
		}

		/// <summary>
		/// B fills with the nonzero rule, then strokes.
		/// </summary>
		internal static void DisableSolution(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "B\n");
		}

		/// <summary>
		/// B* fills with the even-odd rule, then strokes.
		/// </summary>
		internal static void Uncheck(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "B*\n");
		}

		/// <summary>
		/// n ends the path without painting it, as after a clip.
		/// </summary>
		internal static void GenerateTextFile(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "n\n");
		}

		/// <summary>
		/// sh paints the named shading over the current clip.
		/// </summary>
		internal static void RemoveIcon(Stream currentCancel, string previousManager)
		{
			FileHelper.BatchBuildStream(currentCancel, previousManager);
			FileHelper.BatchBuildStream(currentCancel, " sh\n");
		}

		/// <summary>
		/// h closes the current subpath with a straight line back to its start.
		/// </summary>
		internal static void AppendClosePath(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "h\n");
		}

		/// <summary>
		/// m starts a new subpath at the point.
		/// </summary>
		internal static void AppendMoveTo(Stream currentCancel, double previousManager, double activeNode)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode });
			FileHelper.BatchBuildStream(currentCancel, "m\n");

		}

		/// <summary>
		/// l appends a straight line from the current point.
		/// </summary>
		internal static void AppendLineTo(Stream currentCancel, double previousManager, double activeNode)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode });
			FileHelper.BatchBuildStream(currentCancel, "l\n");

		}

		/// <summary>
		/// c appends a cubic Bézier: two control points, then the end point.
		/// </summary>
		internal static void AppendCurveTo(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap, double keywordsToken)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode, namesInstance, outputInstance, containerMap, keywordsToken });
			FileHelper.BatchBuildStream(currentCancel, "c\n");
		}

		/// <summary>
		/// v curve: the current point serves as the first control point, so only the second control
		/// point and the end point are given.
		/// </summary>
		internal static void ExitAspect(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode, namesInstance, outputInstance });
			FileHelper.BatchBuildStream(currentCancel, "v\n");

		}

		/// <summary>
		/// y curve: the end point also serves as the second control point, so the arguments are the
		/// first control point and the end point.
		/// </summary>
		internal static void RebuildIcon(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode, namesInstance, outputInstance });
			FileHelper.BatchBuildStream(currentCancel, "y\n");
		}

		/// <summary>
		/// One open segment from (previousManager, activeNode) to (namesInstance, outputInstance),
		/// written as m then l.
		/// </summary>
		internal static void SplitWindow(Stream currentCancel, double previousManager, double activeNode, double namesInstance, double outputInstance)
		{
			AppendMoveTo(currentCancel, previousManager, activeNode);
			AppendLineTo(currentCancel, namesInstance, outputInstance);
		}

		/// <summary>
		/// Adds a closed rectangle of width namesInstance and height outputInstance with a corner
		/// at (previousManager, activeNode), turned by containerMap degrees about that corner. The
		/// pivot needs no rotation; the other corners, (x+w, y), (x+w, y+h) and (x, y+h), are
		/// rotated before the path runs around them.
		/// </summary>
		internal static void EditMenuItem(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap)
		{
			double xBottomRight, yBottomRight;
			double xTopLeft, yTopLeft;
			double xBottomLeft, yBottomLeft;

			RotateAboutPoint(previousManager, activeNode, previousManager + namesInstance, activeNode, containerMap,
								out xBottomRight, out yBottomRight);

			RotateAboutPoint(previousManager, activeNode, previousManager + namesInstance, activeNode + outputInstance, containerMap,
								out xTopLeft, out yTopLeft);

			RotateAboutPoint(previousManager, activeNode, previousManager, activeNode + outputInstance, containerMap,
								out xBottomLeft, out yBottomLeft);

			// The path goes to the pivot, then to the three turned corners, then h back to the
			// pivot.
			AppendMoveTo(currentCancel, previousManager, activeNode);

			AppendLineTo(currentCancel, xBottomRight, yBottomRight);
			AppendLineTo(currentCancel, xTopLeft, yTopLeft);
			AppendLineTo(currentCancel, xBottomLeft, yBottomLeft);

			AppendClosePath(currentCancel);
		}

		/// <summary>
		/// Adds a rounded rectangle at (previousManager, activeNode) with width namesInstance and
		/// height outputInstance, turned by childHandler degrees about that corner. Each corner is
		/// cut back by containerMap/2 along X and keywordsToken/2 along Y. It is rounded with a y
		/// curve whose only control point is the box corner itself. The path ends where it started
		/// and has no h.
		/// </summary>
		internal static void ReduceXmlFile(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap, double keywordsToken, double childHandler)
		{
			double xBottomRight = previousManager;
			double yBottomRight = activeNode;

			double xTopLeft = previousManager + namesInstance;
			double yTopLeft = activeNode;

			double xBottomLeft = previousManager + namesInstance;
			double yBottomLeft = activeNode + outputInstance;

			double xTopRight = previousManager;
			double yTopRight = activeNode + outputInstance;



			// Before rotation the path visits (x + containerMap/2, y), (x + w − containerMap/2,
			// y), (x + w, y + keywordsToken/2) and so on around the box. With x = 0, w = 100 and
			// containerMap = 10, the bottom edge runs from 5 to 95.
			double xBottomRightArcP1 = xBottomRight + containerMap / 2.0;
			double yBottomRightArcP1 = yBottomRight;

			double xBottomRightArcP2 = xTopLeft - containerMap / 2.0;
			double yBottomRightArcP2 = yTopLeft;

			double xBottomRightArcP3 = xTopLeft;
			double yBottomRightArcP3 = yTopLeft + keywordsToken / 2.0;

			double xTopLeftArcP1 = xBottomLeft;
			double yTopLeftArcP1 = yBottomLeft - keywordsToken / 2.0;

			double xTopLeftArcP2 = xBottomLeft - containerMap / 2.0;
			double yTopLeftArcP2 = yBottomLeft;

			double xTopLeftArcP3 = xTopRight + containerMap / 2.0;
			double yTopLeftArcP3 = yTopRight;

			double xTopRightArcP1 = xTopRight;
			double yTopRightArcP1 = yTopRight - keywordsToken / 2.0;

			double xTopRightArcP2 = xBottomRight;
			double yTopRightArcP2 = yBottomRight + keywordsToken / 2.0;


			// Every point except the pivot corner is rotated. The pivot is the rotation centre,
			// and it is used unrotated as the control point of the last curve.
			RotateAboutPoint(previousManager, activeNode, xTopLeft, yTopLeft, childHandler, out xTopLeft, out yTopLeft);
			RotateAboutPoint(previousManager, activeNode, xBottomLeft, yBottomLeft, childHandler, out xBottomLeft, out yBottomLeft);
			RotateAboutPoint(previousManager, activeNode, xTopRight, yTopRight, childHandler, out xTopRight, out yTopRight);
			RotateAboutPoint(previousManager, activeNode, xBottomRightArcP1, yBottomRightArcP1, childHandler, out xBottomRightArcP1, out yBottomRightArcP1);
			RotateAboutPoint(previousManager, activeNode, xBottomRightArcP2, yBottomRightArcP2, childHandler, out xBottomRightArcP2, out yBottomRightArcP2);
			RotateAboutPoint(previousManager, activeNode, xBottomRightArcP3, yBottomRightArcP3, childHandler, out xBottomRightArcP3, out yBottomRightArcP3);
			RotateAboutPoint(previousManager, activeNode, xTopLeftArcP1, yTopLeftArcP1, childHandler, out xTopLeftArcP1, out yTopLeftArcP1);
			RotateAboutPoint(previousManager, activeNode, xTopLeftArcP2, yTopLeftArcP2, childHandler, out xTopLeftArcP2, out yTopLeftArcP2);
			RotateAboutPoint(previousManager, activeNode, xTopLeftArcP3, yTopLeftArcP3, childHandler, out xTopLeftArcP3, out yTopLeftArcP3);
			RotateAboutPoint(previousManager, activeNode, xTopRightArcP1, yTopRightArcP1, childHandler, out xTopRightArcP1, out yTopRightArcP1);
			RotateAboutPoint(previousManager, activeNode, xTopRightArcP2, yTopRightArcP2, childHandler, out xTopRightArcP2, out yTopRightArcP2);


			AppendMoveTo(currentCancel, xBottomRightArcP1, yBottomRightArcP1);
			AppendLineTo(currentCancel, xBottomRightArcP2, yBottomRightArcP2);
			RebuildIcon(currentCancel, xTopLeft, yTopLeft, xBottomRightArcP3, yBottomRightArcP3);
			AppendLineTo(currentCancel, xTopLeftArcP1, yTopLeftArcP1);
			RebuildIcon(currentCancel, xBottomLeft, yBottomLeft, xTopLeftArcP2, yTopLeftArcP2);
			AppendLineTo(currentCancel, xTopLeftArcP3, yTopLeftArcP3);
			RebuildIcon(currentCancel, xTopRight, yTopRight, xTopRightArcP1, yTopRightArcP1);
			AppendLineTo(currentCancel, xTopRightArcP2, yTopRightArcP2);
			RebuildIcon(currentCancel, previousManager, activeNode, xBottomRightArcP1, yBottomRightArcP1);
		}

		/// <summary>
		/// Rounded rectangle like ReduceXmlFile, but with full c curves. Corners are cut back by
		/// containerMap/2 along X and keywordsToken/2 along Y, handles sit at 0.55 of those
		/// lengths, and all points are turned by childHandler degrees about (previousManager,
		/// activeNode). The path starts and ends at (x + containerMap/2, y) without h.
		/// </summary>
		internal static void CloneView(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap, double keywordsToken, double childHandler)
		{
			// Handle factor for a quarter ellipse; GenerateBookmark's formula gives about 0.5523
			// for 90 degrees.
			double v = 0.55;


			double radius = containerMap / 2.0;
			double chamferXSize = keywordsToken / 2.0;


			double xBottomRight = previousManager + radius;
			double yBottomRight = activeNode;

			double xBottomRightArcP1 = previousManager + namesInstance - radius;
			double yBottomRightArcP1 = activeNode;

			// Example: x = 0, w = 100 and containerMap = 20 give a radius of 10. The first corner
			// curve starts at X 90, and its first handle sits at 90 + 5.5 = 95.5 on the same
			// bottom line.
			double xBottomRightArcP2 = previousManager + namesInstance - radius + v * radius;
			double yBottomRightArcP2 = activeNode;

			double xBottomRightArcP3 = previousManager + namesInstance;
			double yBottomRightArcP3 = activeNode + chamferXSize - v * chamferXSize;


			double xTopLeft = previousManager + namesInstance;
			double yTopLeft = activeNode + chamferXSize;

			double xTopLeftArcP1 = previousManager + namesInstance;
			double yTopLeftArcP1 = activeNode + outputInstance - chamferXSize;

			double xTopLeftArcP2 = previousManager + namesInstance;
			double yTopLeftArcP2 = activeNode + outputInstance - chamferXSize + v * chamferXSize;

			double xTopLeftArcP3 = previousManager + namesInstance - radius + v * radius;
			double yTopLeftArcP3 = activeNode + outputInstance;


			double xBottomLeft = previousManager + namesInstance - radius;
			double yBottomLeft = activeNode + outputInstance;

			double xBottomLeftArcP1 = previousManager + radius;
			double yBottomLeftArcP1 = activeNode + outputInstance;

			double xBottomLeftArcP2 = previousManager + radius - v * radius;
			double yBottomLeftArcP2 = activeNode + outputInstance;

			double xBottomLeftArcP3 = previousManager;
			double yBottomLeftArcP3 = activeNode + outputInstance - chamferXSize + v * chamferXSize;


			double xTopRight = previousManager;
			double yTopRight = activeNode + outputInstance - chamferXSize;

			double xTopRightArcP1 = previousManager;
			double yTopRightArcP1 = activeNode + chamferXSize;

			double xTopRightArcP2 = previousManager;
			double yTopRightArcP2 = activeNode + chamferXSize - v * chamferXSize;

			double xTopRightArcP3 = previousManager + radius - v * radius;
			double yTopRightArcP3 = activeNode;



			// Points are rotated one by one after layout, so the corner radii stay aligned with
			// the box's own sides.
			RotateAboutPoint(previousManager, activeNode, xBottomRight, yBottomRight, childHandler, out xBottomRight, out yBottomRight);
			RotateAboutPoint(previousManager, activeNode, xBottomRightArcP1, yBottomRightArcP1, childHandler, out xBottomRightArcP1, out yBottomRightArcP1);
			RotateAboutPoint(previousManager, activeNode, xBottomRightArcP2, yBottomRightArcP2, childHandler, out xBottomRightArcP2, out yBottomRightArcP2);
			RotateAboutPoint(previousManager, activeNode, xBottomRightArcP3, yBottomRightArcP3, childHandler, out xBottomRightArcP3, out yBottomRightArcP3);
			RotateAboutPoint(previousManager, activeNode, xTopLeft, yTopLeft, childHandler, out xTopLeft, out yTopLeft);
			RotateAboutPoint(previousManager, activeNode, xTopLeftArcP1, yTopLeftArcP1, childHandler, out xTopLeftArcP1, out yTopLeftArcP1);
			RotateAboutPoint(previousManager, activeNode, xTopLeftArcP2, yTopLeftArcP2, childHandler, out xTopLeftArcP2, out yTopLeftArcP2);
			RotateAboutPoint(previousManager, activeNode, xTopLeftArcP3, yTopLeftArcP3, childHandler, out xTopLeftArcP3, out yTopLeftArcP3);
			RotateAboutPoint(previousManager, activeNode, xBottomLeft, yBottomLeft, childHandler, out xBottomLeft, out yBottomLeft);
			RotateAboutPoint(previousManager, activeNode, xBottomLeftArcP1, yBottomLeftArcP1, childHandler, out xBottomLeftArcP1, out yBottomLeftArcP1);
			RotateAboutPoint(previousManager, activeNode, xBottomLeftArcP2, yBottomLeftArcP2, childHandler, out xBottomLeftArcP2, out yBottomLeftArcP2);
			RotateAboutPoint(previousManager, activeNode, xBottomLeftArcP3, yBottomLeftArcP3, childHandler, out xBottomLeftArcP3, out yBottomLeftArcP3);
			RotateAboutPoint(previousManager, activeNode, xTopRight, yTopRight, childHandler, out xTopRight, out yTopRight);
			RotateAboutPoint(previousManager, activeNode, xTopRightArcP1, yTopRightArcP1, childHandler, out xTopRightArcP1, out yTopRightArcP1);
			RotateAboutPoint(previousManager, activeNode, xTopRightArcP2, yTopRightArcP2, childHandler, out xTopRightArcP2, out yTopRightArcP2);
			RotateAboutPoint(previousManager, activeNode, xTopRightArcP3, yTopRightArcP3, childHandler, out xTopRightArcP3, out yTopRightArcP3);

			// The path alternates side and corner, four of each, and ends on its start point.
			AppendMoveTo(currentCancel, xBottomRight, yBottomRight);
			AppendLineTo(currentCancel, xBottomRightArcP1, yBottomRightArcP1);
			AppendCurveTo(currentCancel, xBottomRightArcP2, yBottomRightArcP2, xBottomRightArcP3, yBottomRightArcP3, xTopLeft, yTopLeft);

			AppendLineTo(currentCancel, xTopLeftArcP1, yTopLeftArcP1);
			AppendCurveTo(currentCancel, xTopLeftArcP2, yTopLeftArcP2, xTopLeftArcP3, yTopLeftArcP3, xBottomLeft, yBottomLeft);

			AppendLineTo(currentCancel, xBottomLeftArcP1, yBottomLeftArcP1);
			AppendCurveTo(currentCancel, xBottomLeftArcP2, yBottomLeftArcP2, xBottomLeftArcP3, yBottomLeftArcP3, xTopRight, yTopRight);

			AppendLineTo(currentCancel, xTopRightArcP1, yTopRightArcP1);
			AppendCurveTo(currentCancel, xTopRightArcP2, yTopRightArcP2, xTopRightArcP3, yTopRightArcP3, xBottomRight, yBottomRight);
		}


		/// <summary>
		/// Adds one closed polygon from a flat [x0, y0, x1, y1, …] array: m to the first pair, l to
		/// each later pair, then h. The array needs an even length of at least two; six values give
		/// m, l, l, h.
		/// </summary>
		internal static void SortBuilder(Stream currentCancel, double[] previousManager)
		{
			AppendMoveTo(currentCancel, previousManager[0], previousManager[1]);

			for (int i = 2; i < previousManager.Length; i += 2)
			{
				AppendLineTo(currentCancel, previousManager[i], previousManager[i + 1]);
			}

			AppendClosePath(currentCancel);
		}

		/// <summary>
		/// Adds each polygon as its own subpath of one path, so the later fill or clip rule decides
		/// how overlapping parts combine.
		/// </summary>
		internal static void ResolvePane(Stream currentCancel, double[][] previousManager)
		{
			for (int i = 0; i < previousManager.Length; ++i)
			{
				SortBuilder(currentCancel, previousManager[i]);
			}
		}

		/// <summary>
		/// Adds an ellipse inscribed in the namesInstance by outputInstance box at
		/// (previousManager, activeNode), made of four c curves with 0.55 handles. It is turned by
		/// containerMap degrees about the box corner, not about the ellipse centre. It starts and
		/// ends at the middle of the right side, (x + w, y + h/2), with no h.
		/// </summary>
		internal static void AllocateMenuItem(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap)
		{
			double v = 0.55;

			double rx = namesInstance / 2.0;
			double ry = outputInstance / 2.0;

			double xRightTop = previousManager + namesInstance;
			double yRightTop = activeNode + ry;

			double xRightTopArcP1 = previousManager + namesInstance;
			double yRightTopArcP1 = activeNode + ry + v * ry;

			double xRightTopArcP2 = previousManager + rx + v * rx;
			double yRightTopArcP2 = activeNode + outputInstance;

			double xTop = previousManager + rx;
			double yTop = activeNode + outputInstance;

			double xTopArcP1 = previousManager + rx - v * rx;
			double yTopArcP1 = activeNode + outputInstance;

			double xTopArcP2 = previousManager;
			double yTopArcP2 = activeNode + ry + v * ry;


			double xLeftTop = previousManager;
			double yLeftTop = activeNode + ry;

			double xLeftTopArcP1 = previousManager;
			double yLeftTopArcP1 = activeNode + ry - v * ry;

			double xLeftTopArcP2 = previousManager + rx - v * rx;
			double yLeftTopArcP2 = activeNode;

			double xLeftTopArcP3 = previousManager + rx;
			double yLeftTopArcP3 = activeNode;

			double xBottomArcP1 = previousManager + rx + v * rx;
			double yBottomArcP1 = activeNode;

			double xBottomArcP2 = previousManager + namesInstance;
			double yBottomArcP2 = activeNode + ry - v * ry;

			double xRightBottom = previousManager + namesInstance;
			double yRightBottom = activeNode + ry;

			RotateAboutPoint(previousManager, activeNode, xRightTop, yRightTop, containerMap, out xRightTop, out yRightTop);
			RotateAboutPoint(previousManager, activeNode, xRightTopArcP1, yRightTopArcP1, containerMap, out xRightTopArcP1, out yRightTopArcP1);
			RotateAboutPoint(previousManager, activeNode, xRightTopArcP2, yRightTopArcP2, containerMap, out xRightTopArcP2, out yRightTopArcP2);
			RotateAboutPoint(previousManager, activeNode, xTop, yTop, containerMap, out xTop, out yTop);
			RotateAboutPoint(previousManager, activeNode, xTopArcP1, yTopArcP1, containerMap, out xTopArcP1, out yTopArcP1);
			RotateAboutPoint(previousManager, activeNode, xTopArcP2, yTopArcP2, containerMap, out xTopArcP2, out yTopArcP2);
			RotateAboutPoint(previousManager, activeNode, xLeftTop, yLeftTop, containerMap, out xLeftTop, out yLeftTop);
			RotateAboutPoint(previousManager, activeNode, xLeftTopArcP1, yLeftTopArcP1, containerMap, out xLeftTopArcP1, out yLeftTopArcP1);
			RotateAboutPoint(previousManager, activeNode, xLeftTopArcP2, yLeftTopArcP2, containerMap, out xLeftTopArcP2, out yLeftTopArcP2);
			RotateAboutPoint(previousManager, activeNode, xLeftTopArcP3, yLeftTopArcP3, containerMap, out xLeftTopArcP3, out yLeftTopArcP3);
			RotateAboutPoint(previousManager, activeNode, xBottomArcP1, yBottomArcP1, containerMap, out xBottomArcP1, out yBottomArcP1);
			RotateAboutPoint(previousManager, activeNode, xBottomArcP2, yBottomArcP2, containerMap, out xBottomArcP2, out yBottomArcP2);
			RotateAboutPoint(previousManager, activeNode, xRightBottom, yRightBottom, containerMap, out xRightBottom, out yRightBottom);

			// The curves pass through the top middle, left middle and bottom middle and back to
			// the start. For a 20 by 10 box at the origin these are (20,5), (10,10), (0,5),
			// (10,0), (20,5).
			AppendMoveTo(currentCancel, xRightTop, yRightTop);
			AppendCurveTo(currentCancel, xRightTopArcP1, yRightTopArcP1, xRightTopArcP2, yRightTopArcP2, xTop, yTop);
			AppendCurveTo(currentCancel, xTopArcP1, yTopArcP1, xTopArcP2, yTopArcP2, xLeftTop, yLeftTop);
			AppendCurveTo(currentCancel, xLeftTopArcP1, yLeftTopArcP1, xLeftTopArcP2, yLeftTopArcP2, xLeftTopArcP3, yLeftTopArcP3);
			AppendCurveTo(currentCancel, xBottomArcP1, yBottomArcP1, xBottomArcP2, yBottomArcP2, xRightBottom, yRightBottom);
		}

		/// <summary>
		/// Writes an elliptical arc like GenerateBookmark's: box (previousManager, activeNode,
		/// namesInstance, outputInstance), start angle containerMap, sweep keywordsToken. Every
		/// point is then turned by childHandler degrees about the box corner. nodeCount picks the
		/// shape: 0 gives an open arc, 1 a pie slice from the ellipse centre, and 2 a chord closed
		/// straight across.
		/// </summary>
		internal static void GenerateResource(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap, double keywordsToken, double childHandler, int nodeCount)
		{
			double part;
			int arcSegmentCount;

			if (Math.Abs(keywordsToken) <= 90)
			{
				part = keywordsToken;
				arcSegmentCount = 1;
			}
			else
			{
				arcSegmentCount = (int)Math.Ceiling(Math.Abs(keywordsToken) / 90.0);
				part = keywordsToken / arcSegmentCount;
			}

			double rx = namesInstance / 2.0;
			double ry = outputInstance / 2.0;

			// Same handle formula as GenerateBookmark.
			double b = (double)Math.Abs(4.0 / 3.0 * (1.0 - Math.Cos(Math.PI * part / 360.0)) / Math.Sin(Math.PI * part / 360.0));

			bool needFirstPoint = true;
			for (int i = 0; i < arcSegmentCount; i++)
			{
				// The centre is recomputed on every pass because the rotation below overwrites lx
				// and ly.
				double lx = previousManager + namesInstance / 2;
				double ly = activeNode + outputInstance / 2;

				double a1 = (double)(Math.PI * (containerMap + i * part) / 180.0);
				double a2 = (double)(Math.PI * (containerMap + (i + 1) * part) / 180.0);

				double a1c = (double)Math.Cos(a1);
				double a2c = (double)Math.Cos(a2);

				double a1s = (double)Math.Sin(a1);
				double a2s = (double)Math.Sin(a2);

				double[] controlPoints = null;

				if (part > 0)
				{
					controlPoints = new double[] 
					{
						lx + rx * a1c,
						ly - ry * a1s,

						lx + rx * (a1c - b * a1s),
						ly - ry * (a1s + b * a1c),

						lx + rx * (a2c + b * a2s),
						ly - ry * (a2s - b * a2c),

						lx + rx * a2c,
						ly - ry * a2s 
					};
				}
				else
				{
					controlPoints = new double[] 
					{
						lx + rx * a1c,
						ly - ry * a1s,

						lx + rx * (a1c + b * a1s),
						ly - ry * (a1s - b * a1c),

						lx + rx * (a2c - b * a2s),
						ly - ry * (a2s + b * a2c),

						lx + rx * a2c,
						ly - ry * a2s 
					};
				}


				// The centre is rotated as well, for the pie slice's opening m.
				RotateAboutPoint(previousManager, activeNode, lx, ly, childHandler, out lx, out ly);
				RotateAboutPoint(previousManager, activeNode, controlPoints[0], controlPoints[1], childHandler, out controlPoints[0], out controlPoints[1]);

				RotateAboutPoint(previousManager, activeNode, controlPoints[2], controlPoints[3], childHandler, out controlPoints[2], out controlPoints[3]);

				RotateAboutPoint(previousManager, activeNode, controlPoints[4], controlPoints[5], childHandler, out controlPoints[4], out controlPoints[5]);

				RotateAboutPoint(previousManager, activeNode, controlPoints[6], controlPoints[7], childHandler, out controlPoints[6], out controlPoints[7]);

				// Only the first segment begins the subpath; later segments continue from the
				// previous end point.
				if (needFirstPoint)
				{
					switch (nodeCount)
					{
						case 0:
						case 2:
							{
								AppendMoveTo(currentCancel, controlPoints[0], controlPoints[1]);
								break;
							}
						case 1:
							{
								AppendMoveTo(currentCancel, lx, ly);
								AppendLineTo(currentCancel, controlPoints[0], controlPoints[1]);
								break;
							}
					}
					needFirstPoint = false;
				}

				AppendCurveTo(currentCancel, controlPoints[2], controlPoints[3], controlPoints[4], controlPoints[5],
								   controlPoints[6], controlPoints[7]);
			}

			// Pie and chord close with h: in mode 1 this draws the edge back to the centre, in
			// mode 2 the chord between the arc's ends.
			if ((nodeCount == 1) || (nodeCount == 2))
			{
				AppendClosePath(currentCancel);
			}
		}

		/// <summary>
		/// One subpath: m to the first point, then a single c with the remaining six values.
		/// </summary>
		internal static void FreeDirectory(Stream currentCancel, double previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap, double keywordsToken, double childHandler,
													  double nodeCount)
		{
			AppendMoveTo(currentCancel, previousManager, activeNode);
			AppendCurveTo(currentCancel, namesInstance, outputInstance, containerMap, keywordsToken, childHandler, nodeCount);
		}

		/// <summary>
		/// Reads a flat array: the first pair for m, then six values per c, then h. The length must
		/// be 2 + 6k; for example, 14 values give two curves.
		/// </summary>
		internal static void DisconnectForm(Stream currentCancel, double[] previousManager)
		{
			AppendMoveTo(currentCancel, previousManager[0], previousManager[1]);

			for (int i = 2; i < previousManager.Length; i += 6)
			{
				AppendCurveTo(currentCancel, previousManager[i],
								   previousManager[i + 1], previousManager[i + 2],
								   previousManager[i + 3], previousManager[i + 4], previousManager[i + 5]);
			}

			AppendClosePath(currentCancel);
		}

		/// <summary>
		/// Paints the XObject named previousManager into a box at (activeNode, namesInstance) of
		/// width outputInstance and height containerMap, turned by keywordsToken degrees and scaled
		/// by childHandler and nodeCount. With the default of 1 the image is flipped in Y;
		/// captionInitialized = -1 cancels that flip, and nextId = -1 mirrors it in X. Everything
		/// sits between q and Q, so neither cm outlasts the call.
		/// </summary>
		internal static void TogglePartition(Stream currentCancel, string previousManager, double activeNode, double namesInstance,
													  double outputInstance, double containerMap, double keywordsToken, double childHandler,
													  double nodeCount, int captionInitialized, int nextId)
		{
			// The angle is negated once here; the RotateAboutPoint calls pass -keywordsToken to
			// get the original value back.
			keywordsToken = -keywordsToken;

			double sinus = Math.Sin(Math.PI * keywordsToken / 180.0);
			double cosinus = Math.Cos(Math.PI * keywordsToken / 180.0);

			// Default origin: the point (activeNode, namesInstance + containerMap) turned about
			// (activeNode, namesInstance). This is the box's far-Y corner, which the Y-flipping
			// scale below needs as its origin.
			double xRight = activeNode - containerMap * sinus;
			double yRight = namesInstance + containerMap * cosinus;


			// Each flag combination moves the origin to the corner the mirrored image starts from,
			// so the image still covers the same box. Both flags at -1 use (x + w, y),
			// captionInitialized alone uses (x, y), and nextId alone uses (x + w, y + h). Any
			// value other than -1 keeps the default.
			if ((captionInitialized == -1) && (nextId == -1))
			{
				RotateAboutPoint(activeNode, namesInstance, activeNode + outputInstance, namesInstance, -keywordsToken,
									 out xRight, out yRight);
			}
			else if (captionInitialized == -1)
			{
				xRight = activeNode;
				yRight = namesInstance;
			}
			else if (nextId == -1)
			{
				RotateAboutPoint(activeNode, namesInstance, activeNode + outputInstance, namesInstance + containerMap,
									 -keywordsToken, out xRight, out yRight);
			}



			FileHelper.BatchBuildStream(currentCancel, "q\n");
			// The matrix [cos sin -sin cos] built from the negated angle turns in the same
			// direction as RotateAboutPoint, so the origin and the axes agree.
			FileHelper.WriteDoubles(currentCancel, new double[] { cosinus, sinus, -sinus, cosinus, xRight, yRight });
			FileHelper.BatchBuildStream(currentCancel, "cm\n");

			FileHelper.WriteDoubles(currentCancel, new double[] { childHandler * nextId, 0, 0, -nodeCount * captionInitialized, 0, 0 });
			FileHelper.BatchBuildStream(currentCancel, "cm\n");// Воссоздание масштаба

			// Do paints the XObject in the unit square of the current space, which the two cm
			// operators stretch onto the box; Q then restores the state.
			FileHelper.BatchBuildStream(currentCancel, previousManager + " Do\nQ\n");
		}

		/// <summary>
		/// Writes a complete text object: BT, text matrix and render mode, font and size, the TJ
		/// array, then ET. TJ must sit between BT and ET and after a font has been set, which fixes
		/// this call order.
		/// </summary>
		internal static void OpenBuilder(Stream currentCancel, byte[] previousManager, string activeNode, double namesInstance, int outputInstance, 
														 double containerMap, double keywordsToken, double childHandler)
		{
			BuildImage(currentCancel, outputInstance, containerMap, keywordsToken, childHandler);

			ResolveForm(currentCancel, activeNode, namesInstance);

			// The bytes are copied verbatim inside [ ], so they must already be valid array
			// content.
			AttachActivity(currentCancel, previousManager);

			TogglePciture(currentCancel);
		}

		/// <summary>
		/// Opens a text object with BT, sets the text matrix at (activeNode, namesInstance) turned
		/// by outputInstance degrees, then sets the render mode from previousManager. The caller
		/// must write ET later.
		/// </summary>
		internal static void BuildImage(Stream currentCancel, int previousManager, double activeNode, double namesInstance, double outputInstance)
		{
			outputInstance = -outputInstance;

			double sinus = Math.Sin(Math.PI * outputInstance / 180.0);
			double cosinus = Math.Cos(Math.PI * outputInstance / 180.0);


			FileHelper.BatchBuildStream(currentCancel, "BT\n");
			// After the negation the matrix is [cosθ, −sinθ, −sinθ, −cosθ, x, y], a turn combined
			// with a Y flip. At 0 degrees it is [1 0 0 -1 x y], so glyphs stay upright when
			// drawing coordinates grow downwards.
			FileHelper.WriteDoubles(currentCancel, new double[] { cosinus, sinus, sinus, -cosinus, activeNode, namesInstance });
			FileHelper.BatchBuildStream(currentCancel, "Tm\n");
			FileHelper.BatchBuildStream(currentCancel, previousManager.ToString() + " Tr\n");
		}

		/// <summary>
		/// Sets the text render mode alone with Tr, written through WriteIntegers.
		/// </summary>
		internal static void ExtractDisk(Stream currentCancel, int previousManager)
		{
			FileHelper.WriteIntegers(currentCancel, new long[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "Tr\n");

		}

		/// <summary>
		/// Writes the TJ operator; only the brackets and the operator are added around the bytes.
		/// </summary>
		internal static void AttachActivity(Stream currentCancel, byte[] previousManager)
		{
			currentCancel.WriteByte((byte)'[');

			currentCancel.Write(previousManager, 0, previousManager.Length);

			FileHelper.BatchBuildStream(currentCancel, "] TJ\n");
		}

		/// <summary>
		/// Sets word spacing with Tw.
		/// </summary>
		internal static void OrderPath(Stream currentCancel, double previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "Tw\n");
		}

		/// <summary>
		/// Td moves to the start of the next line, offset by (previousManager, activeNode) from the
		/// current line start.
		/// </summary>
		internal static void RemoveDockingPane(Stream currentCancel, double previousManager, double activeNode)
		{

			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager, activeNode });
			FileHelper.BatchBuildStream(currentCancel, "Td\n");

		}

		/// <summary>
		/// Tf: the font resource name as given, then the size.
		/// </summary>
		internal static void ResolveForm(Stream currentCancel, string previousManager, double activeNode)
		{
			FileHelper.BatchBuildStream(currentCancel, previousManager + " ");
			FileHelper.WriteDoubles(currentCancel, new double[] { activeNode });
			FileHelper.BatchBuildStream(currentCancel, "Tf\n");
		}

		/// <summary>
		/// ET closes the text object opened by BT.
		/// </summary>
		internal static void TogglePciture(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "ET\n");
		}

		/// <summary>
		/// Sets character spacing with Tc.
		/// </summary>
		internal static void JoinNetwork(Stream currentCancel, double previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "Tc\n");

		}

		/// <summary>
		/// Sets horizontal scaling with Tz, in percent.
		/// </summary>
		internal static void JoinDockingPane(Stream currentCancel, double previousManager)
		{
			FileHelper.WriteDoubles(currentCancel, new double[] { previousManager });
			FileHelper.BatchBuildStream(currentCancel, "Tz\n");
		}

		/// <summary>
		/// AssemblySerializer.EscapeName is told whether the tag already starts with "/". Opens a
		/// marked-content sequence, which SortActivator must close with EMC.
		/// </summary>
		internal static void ViewBookmark(Stream currentCancel, string previousManager)
		{
			string value = AssemblySerializer.EscapeName(previousManager, previousManager.StartsWith("/"));

			FileHelper.BatchBuildStream(currentCancel, value + " BMC\n");
		}

		/// <summary>
		/// Like the one-argument overload, but opens the sequence with BDC and an inline property
		/// dictionary; it is closed with SortActivator in the same way.
		/// </summary>
		internal static void ViewBookmark(Stream currentCancel, string previousManager, PdfCosDictionary activeNode)
		{
			string value = AssemblySerializer.EscapeName(previousManager, previousManager.StartsWith("/"));

			FileHelper.BatchBuildStream(currentCancel, value + " ");
			// The dictionary is serialized straight into the same stream, between the tag and BDC,
			// through a new XmlFileResolver made for this call.
			XmlFileResolver tempContext = new XmlFileResolver(0, currentCancel, new ContextProvider(), false);
			activeNode.Save(tempContext, 0L);

			FileHelper.BatchBuildStream(currentCancel, " BDC\n");
		}

		/// <summary>
		/// Opens an /OC marked-content sequence with the given property name. The name is inserted
		/// as is, without the escaping ViewBookmark applies. Close it with SortActivator.
		/// </summary>
		internal static void DeleteFile(Stream currentCancel, string previousManager)
		{
			FileHelper.BatchBuildStream(currentCancel, "/OC " + previousManager + " BDC\n");
		}

		/// <summary>
		/// EMC closes the innermost open BMC or BDC sequence.
		/// </summary>
		internal static void SortActivator(Stream currentCancel)
		{
			FileHelper.BatchBuildStream(currentCancel, "EMC\n");
		}
	}

}
