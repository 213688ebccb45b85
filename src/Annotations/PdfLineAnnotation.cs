/*
 * Exposes a PDF line annotation as an editable object and keeps its appearance in step with its
 * dictionary entries. Each public setter writes its value into the annotation dictionary: /C and
 * /IC for colors, /BS for width, /LE for end symbols and /L for the endpoints. Setters that move
 * the line or change its width also recompute /Rect. Each setter then calls
 * CreateAppearanceStream, which rebuilds the /AP normal appearance from the current dictionary.
 * That method reads the line, colors, width and symbols back through the getters, so a setter must
 * write its entry before it regenerates.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents PDF file line annotation (Subtype = /Line).
	/// </summary>
	public class PdfLineAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes new instance of the PdfLineAnnotation class.
		/// </summary>
		public PdfLineAnnotation()
		{
			// The entries are written before CreateAppearanceStream runs because that method reads
			// /C, /Rect and /L back from the dictionary. The default /C of three components reads
			// back as an RGB color of 255, 0, 0.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Line;
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.L] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			annotationType = PdfAnnotationType.Line;
			CreateAppearanceStream();
		}

		/// <summary>
		/// Wraps a dictionary that already exists and keeps its stored /AP; no appearance is built
		/// here.
		/// </summary>
		internal PdfLineAnnotation(PdfCosDictionary source) : base(source)
		{
			annotationType = PdfAnnotationType.Line;
		}

		/// <summary>
		/// Gets or sets color of the line annotation interior.
		/// Set this property to null for transparent interior.
		/// </summary>
		public PdfColor InteriorColor
		{
			// Decodes /IC by its number of entries: 1 gives gray, 3 gives RGB and 4 gives CMYK.
			// Any other length, or a missing /IC, gives null. RGB components are scaled to bytes
			// with rounding, so 0.5 becomes (byte)(127.5 + .5) = 128.
			get
			{
				PdfColor color = null;
				PdfCosArray iC = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
				if (iC != null)
				{
					double[] colorValues = iC.ToDoubleArray();
					switch (colorValues.Length)
					{
						case 1:
							color = new PdfGrayColor(colorValues[0]); break;
						case 3:
							color = new PdfRgbColor(
								(byte)(255 * colorValues[0] + .5),
								(byte)(255 * colorValues[1] + .5),
								(byte)(255 * colorValues[2] + .5)); break;
						case 4:
							color = new PdfCmykColor(colorValues[0],
													 colorValues[1],
													 colorValues[2],
													 colorValues[3]);
							break;
					}
				}
				return color;
			}

			set
			{
				// The getter builds a new color object on every call, so this check only skips the
				// rewrite when both the stored color and the value are null.
				if (!ReferenceEquals(InteriorColor, value))
				{
					if (value != null)
					{
						// Only these three color spaces are accepted, which are the ones the
						// getter can decode from the component count.
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
							value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
							value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException(nameof(InteriorColor), "InteriorColor must be Gray, RGB or CMYK.");
						}

						double[] components = value.ComponentArray;
						AnnotationDictionary[PdfNames.IC] = new PdfCosArray(components);
					}
					else
					{
						AnnotationDictionary[PdfNames.IC] = null;
					}
					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets color of the line.
		/// </summary>
		public PdfColor LineColor
		{
			// Decodes /C the same way as InteriorColor: 1, 3 or 4 entries give gray, RGB or CMYK,
			// and anything else gives null.
			get
			{
				PdfColor color = null;
				PdfCosArray pdfCosArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (pdfCosArray != null)
				{
					double[] colorValues = pdfCosArray.ToDoubleArray();
					switch (colorValues.Length)
					{
						case 1:
							color = new PdfGrayColor(colorValues[0]); break;
						case 3:
							color = new PdfRgbColor(
								(byte)(255 * colorValues[0] + .5),
								(byte)(255 * colorValues[1] + .5),
								(byte)(255 * colorValues[2] + .5)); break;
						case 4:
							color = new PdfCmykColor(colorValues[0],
													 colorValues[1],
													 colorValues[2],
													 colorValues[3]);
							break;
					}
				}
				return color;
			}

			set
			{
				// A null value clears /C. CreateAppearanceStream then draws no stroke, and if
				// there is no interior color either, the path gets no painting operator.
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException(nameof(LineColor), "LineColor must be Gray, RGB or CMYK.");
					}

					double[] components = value.ComponentArray;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				CreateAppearanceStream();
			}
		}


		/// <summary>
		/// Gets or sets the width in points of the line.
		/// </summary>
		public double LineWidth
		{
			get
			{
				// Falls back to 1 when /BS or its /W entry is absent.
				double width = 1;
				PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (borderStyle != null)
				{
					width = borderStyle.GetKeyValueAsNumber("/W", 1);
				}
				return width;
			}
			set
			{
				// Zero is accepted. A zero width makes CreateAppearanceStream leave out the stroke
				// color and the w operator.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				if (value != LineWidth)
				{
					PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (borderStyle == null)
					{
						borderStyle = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = borderStyle;
						borderStyle[PdfNames.S] = PdfNames.S;
					}
					borderStyle[PdfNames.W] = new PdfCosNumber(value);

					// Pads /Rect by five line widths around the endpoints so the symbols fit
					// inside it. For example, a line from (100,200) to (300,250) with width 2
					// gives a Rect of [90, 190, 310, 260].
					PdfCosArray line = AnnotationDictionary[PdfNames.L] as PdfCosArray;
					if (line != null)
					{
						if (line.Length == 4)
						{
							double x1 = line.GetElementAsNumber(0);
							double y1 = line.GetElementAsNumber(1);
							double x2 = line.GetElementAsNumber(2);
							double y2 = line.GetElementAsNumber(3);
							// The width is read back from /BS rather than taken from value, so the
							// padding uses the number that was just stored.
							double w = LineWidth;
							AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]{Math.Min(x1, x2) - 5 * w,
						Math.Min(y1, y2) - 5 * w, Math.Max(x1, x2) + 5 * w, Math.Max(y1, y2) + 5 * w});
						}
					}

					CreateAppearanceStream();
				}
			}
		}


		/// <summary>
		/// Gets or sets the type of symbol, that is attached to the start of the line.
		/// </summary>
		public PdfLineEndSymbol StartLineSymbol
		{
			get
			{
				// Reads entry 0 of /LE. A missing array, or a name other than the four listed,
				// gives None.
				PdfLineEndSymbol symbol = PdfLineEndSymbol.None;
				PdfCosArray lineEndings = AnnotationDictionary.GetKeyValueAsArray("/LE", null);
				if (lineEndings != null)
				{
					string name = (lineEndings[0] as PdfCosName).Value;
					if (name == "/None")
					{
						symbol = PdfLineEndSymbol.None;
					}
					else if (name == "/Circle")
					{
						symbol = PdfLineEndSymbol.Circle;
					}
					else if (name == "/ClosedArrow")
					{
						symbol = PdfLineEndSymbol.ClosedArrow;
					}
					else if (name == "/OpenArrow")
					{
						symbol = PdfLineEndSymbol.OpenArrow;
					}
				}
				return symbol;
			}
			set
			{
				if (value != StartLineSymbol)
				{
					// The array is created with two /None entries so that setting one end leaves
					// the other end readable.
					PdfCosArray lineEndings = AnnotationDictionary[PdfNames.LE] as PdfCosArray;
					if (lineEndings == null)
					{
						lineEndings = new PdfCosArray();
						lineEndings.Add(new PdfCosName("/None"));
						lineEndings.Add(new PdfCosName("/None"));
						AnnotationDictionary[PdfNames.LE] = lineEndings;
					}
					// The PDF name is built from the enum member's name, so the getter can only
					// map it back for the four names it compares against.
					lineEndings[0] = new PdfCosName("/" + value.ToString());
					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of symbol, that is attached to the end of the line.
		/// </summary>
		public PdfLineEndSymbol EndLineSymbol
		{
			// Reads entry 1 of /LE, which holds the end symbol; unknown names fall back to None.
			get
			{
				PdfLineEndSymbol symbol = PdfLineEndSymbol.None;
				PdfCosArray lineEndings = AnnotationDictionary.GetKeyValueAsArray("/LE", null);
				if (lineEndings != null)
				{
					string name = (lineEndings[1] as PdfCosName).Value;
					if (name == "/None")
					{
						symbol = PdfLineEndSymbol.None;
					}
					else if (name == "/Circle")
					{
						symbol = PdfLineEndSymbol.Circle;
					}
					else if (name == "/ClosedArrow")
					{
						symbol = PdfLineEndSymbol.ClosedArrow;
					}
					else if (name == "/OpenArrow")
					{
						symbol = PdfLineEndSymbol.OpenArrow;
					}
				}
				return symbol;
			}
			set
			{
				if (value != EndLineSymbol)
				{
					PdfCosArray lineEndings = AnnotationDictionary[PdfNames.LE] as PdfCosArray;
					if (lineEndings == null)
					{
						lineEndings = new PdfCosArray();
						lineEndings.Add(new PdfCosName("/None"));
						lineEndings.Add(new PdfCosName("/None"));
						AnnotationDictionary[PdfNames.LE] = lineEndings;
					}
					// Only index 1 is replaced, so the start symbol stored at index 0 stays as it
					// was.
					lineEndings[1] = new PdfCosName("/" + value.ToString());
					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Invalid operation, VisualRectangle cannot be set for line annotations.
		/// Use the StartPoint and EndPoint properties instead.
		/// </summary>
		public override PdfVisualRectangle VisualRectangle
		{
			// The rectangle is derived from /L and the line width by the point and width setters,
			// which is why it can only be read here.
			get
			{
				return base.VisualRectangle;
			}
			set
			{
				throw new InvalidOperationException("VisualRectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead.");
			}
		}

		/// <summary>
		/// Gets or sets coordinates of the starting point of the line.
		/// </summary>
		public PdfPoint StartPoint
		{
			get
			{
				// Returns null when /L is missing or does not have exactly four numbers.
				// Coordinates are stored in page space and are converted to visual space only
				// while the annotation has a page.
				PdfPoint point = null;

				PdfCosArray line = AnnotationDictionary[PdfNames.L] as PdfCosArray;
				if (line != null)
				{
					if (line.Length == 4)
					{
						point = new PdfPoint();
						point.X = line.GetElementAsNumber(0);
						point.Y = line.GetElementAsNumber(1);

						if (Page != null)
						{
							point = AssemblyOptions.PageToVisualPoint(point, Page);
						}
					}
				}

				return point;
			}
			set
			{
				// A page is required because the given point must be converted from visual space
				// to page space.
				if (Page == null)
				{
					throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
				}

				if (value == null)
				{
					throw new ArgumentNullException(nameof(StartPoint));
				}

				PdfCosArray line = AnnotationDictionary[PdfNames.L] as PdfCosArray;

				// A missing or malformed /L is replaced by the default line from (0,0) to (1,1)
				// before the start point is overwritten.
				if (line == null || line.Length != 4)
				{
					line = new PdfCosArray();
					line.Add(new PdfCosNumber(0));
					line.Add(new PdfCosNumber(0));
					line.Add(new PdfCosNumber(1));
					line.Add(new PdfCosNumber(1));
					AnnotationDictionary[PdfNames.L] = line;
				}

				value = AssemblyOptions.VisualToPagePoint(value, Page);
				line[0] = new PdfCosNumber(value.X);
				line[1] = new PdfCosNumber(value.Y);

				// The other endpoint is kept, and /Rect is recomputed around both points with the
				// same 5 × width padding the LineWidth setter uses.
				double x2 = line.GetElementAsNumber(2);
				double y2 = line.GetElementAsNumber(3);
				double w = LineWidth;
				AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]{Math.Min(value.X, x2) - 5 * w,
					Math.Min(value.Y, y2) - 5 * w, Math.Max(value.X, x2) + 5 * w, Math.Max(value.Y, y2) + 5 * w});

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets coordinates of the ending point of the line.
		/// </summary>
		public PdfPoint EndPoint
		{
			get
			{
				// Same lookup as StartPoint, but reads entries 2 and 3 of /L.
				PdfPoint point = null;

				PdfCosArray line = AnnotationDictionary[PdfNames.L] as PdfCosArray;
				if (line != null)
				{
					if (line.Length == 4)
					{
						point = new PdfPoint();
						point.X = line.GetElementAsNumber(2);
						point.Y = line.GetElementAsNumber(3);

						if (Page != null)
						{
							point = AssemblyOptions.PageToVisualPoint(point, Page);
						}
					}
				}

				return point;
			}
			set
			{
				if (Page == null)
				{
					throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
				}

				if (value == null)
				{
					throw new ArgumentNullException(nameof(StartPoint));
				}

				// As in StartPoint, a malformed /L is reset first, then only the end coordinates
				// are replaced, and /Rect is rebuilt around both points.
				PdfCosArray line = AnnotationDictionary[PdfNames.L] as PdfCosArray;

				if (line == null || line.Length != 4)
				{
					line = new PdfCosArray();
					line.Add(new PdfCosNumber(0));
					line.Add(new PdfCosNumber(0));
					line.Add(new PdfCosNumber(1));
					line.Add(new PdfCosNumber(1));
					AnnotationDictionary[PdfNames.L] = line;
				}

				value = AssemblyOptions.VisualToPagePoint(value, Page);
				line[2] = new PdfCosNumber(value.X);
				line[3] = new PdfCosNumber(value.Y);

				double x1 = line.GetElementAsNumber(0);
				double y1 = line.GetElementAsNumber(1);
				double w = LineWidth;
				AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]{Math.Min(value.X, x1) - 5 * w,
					Math.Min(value.Y, y1) - 5 * w, Math.Max(value.X, x1) + 5 * w, Math.Max(value.Y, y1) + 5 * w});

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Builds a Form XObject whose content draws the end symbols and then the line, in the
		/// rectangle's own coordinate system. It replaces /AP with a new dictionary holding only
		/// /N, and caches the result in appearance.
		/// </summary>
		internal override void CreateAppearanceStream()
		{
			PdfCosStream appearanceStream = new PdfCosStream();

			appearanceStream[PdfNames.Type] = PdfNames.XObject;
			appearanceStream[PdfNames.Subtype] = PdfNames.Form;
			appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;
            string content = "";

            // Only a value in [0,1) adds transparency. A graphics state named /Opacity sets both
            // the stroke alpha (CA) and the fill alpha (ca), and the content starts by selecting
            // it with gs.
            if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
				extGState[PdfNames.Type] = PdfNames.ExtGState;
				extGState[PdfNames.CA] = new PdfCosNumber(Opacity);
				extGState[PdfNames.ca] = new PdfCosNumber(Opacity);

				PdfCosDictionary extGStates = new PdfCosDictionary();
				extGStates["/Opacity"] = extGState;
				resources[PdfNames.ExtGState] = extGStates;

				content = "/Opacity gs\r\n";
			}

			appearanceStream[PdfNames.Resources] = resources;
			appearanceStream.InternalStream = new PdfBlockStream();
			FileHelper.BatchBuildStream(appearanceStream.InternalStream, content);

			PdfStandardRectangle rect = RawRectangle;

			double w = rect.Width;
			double h = rect.Height;

			int rotation = Rotation;

			// For a quarter or three-quarter turn, the BBox width and height are swapped so the
			// box matches the turned rectangle.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				w = rect.Height;
				h = rect.Width;
			}
			// The points are in page space, so on a turned annotation the content first undoes
			// the form Matrix (the turn back, about the rectangle) and the points land where they are.
			if (rotation != 0)
			{
				FileHelper.WriteDoubles(appearanceStream.InternalStream, WindowScope.GetRotationOffsetMatrix(new double[] { 0, 0, rect.Width, rect.Height }, 360 - rotation));
				FileHelper.BatchBuildStream(appearanceStream.InternalStream, "cm\n");
			}

			double[] bbox = { 0, 0, w, h };
			appearanceStream[PdfNames.BBox] = new PdfCosArray(bbox);

			double[] matrix = WindowScope.GetRotationOffsetMatrix(bbox, rotation);

			appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

			double lineWidth = LineWidth;

			// The painting operator is chosen by adding up flags: a visible stroke adds 2 and an
			// interior color adds 1. Stroke only gives "S" (2), fill only gives "f" (1), both give
			// "B" (3), and neither gives "" with no painting operator.
			string[] symbols = new string[] { "", "f", "S", "B" };
			int symCount = 0;

			// The stroke color is skipped when the width is zero, so a zero-width line is never
			// stroked.
			if (LineColor != null && lineWidth > 0)
			{
				int entryCount = LineColor.WriteComponents(doubleBuffer, 0);
				FileHelper.WriteColorOperator(appearanceStream.InternalStream, doubleBuffer, 0, entryCount, true);
				symCount = 2;
			}

			if (InteriorColor != null)
			{
				int count = InteriorColor.WriteComponents(doubleBuffer, 0);
				FileHelper.WriteColorOperator(appearanceStream.InternalStream, doubleBuffer, 0, count, false);
				symCount++;
			}
			if (lineWidth > 0)
			{
				FileHelper.WriteDoubles(appearanceStream.InternalStream, new double[] { lineWidth });
				FileHelper.BatchBuildStream(appearanceStream.InternalStream, "w\n");
			}

			// The endpoints are shifted by the rectangle's lower-left corner because the content
			// is drawn relative to the BBox origin.
			PdfCosArray line = AnnotationDictionary[PdfNames.L] as PdfCosArray;
			if (line != null)
			{
				if (line.Length == 4)
				{
					var start = new PdfPoint(line.GetElementAsNumber(0) - rect.LLX,
						line.GetElementAsNumber(1) - rect.LLY);
					var end = new PdfPoint(line.GetElementAsNumber(2) - rect.LLX,
						line.GetElementAsNumber(3) - rect.LLY);
					// The symbol paths are emitted before the line, so they and the line form one
					// path painted by the single operator written at the end. The returned points
					// are where the line itself starts and stops: the tip, the arrow base or the
					// edge of the circle.
					var firstPoint = DrawStartSymbol(appearanceStream.InternalStream, start, end);
					var secondPoint = DrawEndSymbol(appearanceStream.InternalStream, start, end);
					FileHelper.WriteDoubles(appearanceStream.InternalStream, new double[]{firstPoint.X, firstPoint.Y});
					FileHelper.BatchBuildStream(appearanceStream.InternalStream, "m\n");
					FileHelper.WriteDoubles(appearanceStream.InternalStream, new double[]{secondPoint.X, secondPoint.Y});
					FileHelper.BatchBuildStream(appearanceStream.InternalStream, "l " + symbols[symCount] + "\n");
				}
			}

			// Compression happens only after all content is written, and /Filter is set to match
			// the compressed data.
			appearanceStream.InternalStream = PluginHelper.DeflateData(appearanceStream.InternalStream);
			// The stream is marked FlateDecode once the content has been passed through
			// DeflateData.
			appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary apDictionary = new PdfCosDictionary();
			apDictionary[PdfNames.N] = appearanceStream;
			AnnotationDictionary[PdfNames.AP] = apDictionary;

			appearance = new PdfAnnotationAppearance(appearanceStream);
		}

		/// <summary>
		/// Dispatches on StartLineSymbol, passing the start point as the tip and the end point as
		/// the direction the symbol faces.
		/// </summary>
		private PdfPoint DrawStartSymbol(Stream stream, PdfPoint start, PdfPoint end)
		{
			PdfLineEndSymbol symbol = StartLineSymbol;
			PdfPoint point = null;

			switch (symbol)
			{
				case PdfLineEndSymbol.None:
					point = start; break;
				case PdfLineEndSymbol.Circle:
					point = DrawCircle(stream, start, end); break;
				case PdfLineEndSymbol.ClosedArrow:
					point = DrawArrow(stream, start, end, false); break;
				case PdfLineEndSymbol.OpenArrow:
					point = DrawArrow(stream, start, end, true); break;
			}

			return point;
		}

		/// <summary>
		/// Mirrors DrawStartSymbol with the two points swapped, so the symbol at the end faces back
		/// along the line.
		/// </summary>
		private PdfPoint DrawEndSymbol(Stream stream, PdfPoint start, PdfPoint end)
		{
			PdfLineEndSymbol symbol = EndLineSymbol;
			PdfPoint point = null;

			switch (symbol)
			{
				case PdfLineEndSymbol.None:
					point = end; break;
				case PdfLineEndSymbol.Circle:
					point = DrawCircle(stream, end, start); break;
				case PdfLineEndSymbol.ClosedArrow:
					point = DrawArrow(stream, end, start, false); break;
				case PdfLineEndSymbol.OpenArrow:
					point = DrawArrow(stream, end, start, true); break;
			}

			return point;
		}

		/// <summary>
		/// The arrow length is the smaller of one third of the line's length and five line widths.
		/// For example, with width 1 and a tip at (0,0) on a line to (30,0), the length is 5. The
		/// base is then (5,0), the wings are (5,-2.5) and (5,2.5), and the path runs wing, tip,
		/// wing.
		/// </summary>
		private PdfPoint DrawArrow(Stream stream, PdfPoint tip, PdfPoint other, bool openArrow)
		{
			double w = LineWidth;
			double markLength = Math.Min(Math.Sqrt((tip.X - other.X) * (tip.X - other.X) +
				(tip.Y - other.Y) * (tip.Y - other.Y)) / 3, w * 5);

			// The Y difference is taken as tip minus other, and below the base uses minus sine.
			// Together these make the direction (cos, -sin) point from the tip toward the other
			// point. For example, a tip at (0,0) with the other point at (0,30) gives a base at
			// (0, length).
			double angle = Math.Atan2(tip.Y - other.Y, other.X - tip.X);
			double baseX = tip.X + markLength * Math.Cos(angle);
			double baseY = tip.Y - markLength * Math.Sin(angle);

			double lineX = baseX - markLength / 2 * Math.Sin(angle);
			double lineY = baseY - markLength / 2 * Math.Cos(angle);

			double otherLineX = baseX + markLength / 2 * Math.Sin(angle);
			double otherLineY = baseY + markLength / 2 * Math.Cos(angle);

			FileHelper.WriteDoubles(stream, new double[] { lineX, lineY });
			FileHelper.BatchBuildStream(stream, "m ");
			FileHelper.WriteDoubles(stream, new double[] { tip.X, tip.Y });
			FileHelper.BatchBuildStream(stream, "l ");
			FileHelper.WriteDoubles(stream, new double[] { otherLineX, otherLineY });
			FileHelper.BatchBuildStream(stream, "l ");
			if (!openArrow)
			{
				FileHelper.BatchBuildStream(stream, "h ");
			}

			// An open arrow returns the tip, so the line runs all the way to it. A closed arrow
			// returns the base, so the line stops at the closed triangle.
			return openArrow ? tip : new PdfPoint(baseX, baseY);
		}

		/// <summary>
		/// Draws a circle of radius r centered on the endpoint, where r is the smaller of one third
		/// of the line's length and three line widths. It returns the point on the circle that
		/// faces the other endpoint, so the line starts at the circle's edge instead of its center.
		/// </summary>
		private PdfPoint DrawCircle(Stream stream, PdfPoint center, PdfPoint other)
		{
			double w = LineWidth;
			double markLength = Math.Min(Math.Sqrt((center.X - other.X) * (center.X - other.X) +
				(center.Y - other.Y) * (center.Y - other.Y)) / 3, w * 3);

			double angle = Math.Atan2(center.Y - other.Y, other.X - center.X);
			double baseX = center.X + markLength * Math.Cos(angle);
			double baseY = center.Y - markLength * Math.Sin(angle);

			double arcKappa = 0.552299976348877;
			// The circle starts at its rightmost point and is built from four cubic curves, each
			// covering one quarter, running counter-clockwise back to the start. arcKappa sets how
			// far each control point lies from its quarter's endpoint, as a fraction of r.
			FileHelper.WriteDoubles(stream, new double[] { center.X + markLength, center.Y });
			FileHelper.BatchBuildStream(stream, "m\n");

			FileHelper.WriteDoubles(stream, new double[] { center.X + markLength, center.Y + markLength * arcKappa, center.X + markLength * arcKappa,
				center.Y + markLength, center.X, center.Y + markLength });
			FileHelper.BatchBuildStream(stream, "c\n");
			FileHelper.WriteDoubles(stream, new double[] { center.X - markLength * arcKappa, center.Y + markLength,
				 center.X - markLength, center.Y + markLength * arcKappa, center.X - markLength, center.Y });
			FileHelper.BatchBuildStream(stream, "c\n");
			FileHelper.WriteDoubles(stream, new double[] { center.X - markLength, center.Y - markLength * arcKappa, center.X - markLength * arcKappa,
				center.Y - markLength, center.X, center.Y - markLength });
			FileHelper.BatchBuildStream(stream, "c\n");
			FileHelper.WriteDoubles(stream, new double[] { center.X + markLength * arcKappa, center.Y - markLength, center.X + markLength, center.Y - markLength * arcKappa,
				center.X + markLength, center.Y });
			FileHelper.BatchBuildStream(stream, "c\n");

			return new PdfPoint(baseX, baseY);
		}
	}
}
