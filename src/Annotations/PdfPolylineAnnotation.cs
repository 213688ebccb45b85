/*
 * Models a PDF polyline markup annotation by reading and writing entries of its COS dictionary
 * directly: Vertices holds the points, C and IC the line and interior colors, BS the border width
 * and Rect the bounds. The setters for colors, width and non-null points call
 * CreateAppearanceStream after changing the dictionary. That method regenerates a Flate-compressed
 * Form XObject and stores it as the normal appearance under AP, so the drawn look follows the
 * stored values. Points can be set only once the annotation has a page, because converting between
 * visual and page coordinates needs it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfPolylineAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Builds a new annotation with a placeholder 1x1 Rect and a red line color ([1 0 0] in
        /// RGB), then draws its first appearance; it has no vertices until Points is set.
        /// </summary>
        public PdfPolylineAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.PolyLine;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.Polyline;
            CreateAppearanceStream();
        }

        /// <summary>
        /// Wraps an existing annotation dictionary as read from a document; unlike the public
        /// constructor, it leaves Subtype, Rect, C and the appearance as they are.
        /// </summary>
        internal PdfPolylineAnnotation(PdfCosDictionary currentUrl)
            : base(currentUrl)
        {
            annotationType = PdfAnnotationType.Polyline;
        }


        public PdfPoint[] Points
        {
            // Returns null when Vertices is missing or empty; otherwise it pairs consecutive
            // numbers into points, and integer division drops a trailing odd number.
            get
            {
                PdfPoint[] points = null;
                var theCosArray = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
                if (theCosArray != null)
                {
                    if (theCosArray.Length > 0)
                    {
                        points = new PdfPoint[theCosArray.Length/2];
                        for (int i = 0; i < points.Length; i++)
                        {
                            double x = theCosArray.GetElementAsNumber(2*i);
                            double y = theCosArray.GetElementAsNumber(2*i + 1);
                            // Stored vertices are in page space; with a page attached they are
                            // converted to visual coordinates, and without one they are returned
                            // unconverted.
                            if (Page != null)
                            {
                                points[i] = AssemblyOptions.PageToVisualPoint(new PdfPoint(x, y), Page);
                            }
                            else
                            {
                                points[i] = new PdfPoint(x, y);
                            }
                        }
                    }
                }
                return points;
            }
            set
            {
                // Needs the page because VisualToPagePoint converts each visual point against it
                // before storing.
                if (Page == null)
                {
                    throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
                }
                // Null removes Vertices but leaves Rect and the current appearance stream
                // unchanged.
                if (value == null)
                {
                    AnnotationDictionary[PdfNames.Vertices] = null;
                    return;
                }
                // Start extremes that the first non-null point replaces on every side, so the
                // bounds come only from real vertices.
                double left = 999999;
                double bottom = 999999;
                double right = -999999;
                double top = -999999;
                bool done = false;
                PdfCosArray theCosArray = new PdfCosArray();
                AnnotationDictionary[PdfNames.Vertices] = theCosArray;
                for (int i = 0; i < value.Length; i++)
                {
                    // Null entries are skipped, so they add no coordinates to Vertices and have no
                    // effect on the bounds.
                    if (value[i] != null)
                    {
                        PdfPoint point = AssemblyOptions.VisualToPagePoint(value[i], Page);
                        theCosArray.Add(new PdfCosNumber(point.X));
                        theCosArray.Add(new PdfCosNumber(point.Y));
                        if (point.X < left) left = point.X;
                        if (point.X > right) right = point.X;
                        if (point.Y < bottom) bottom = point.Y;
                        if (point.Y > top) top = point.Y;
                        done = true;
                    }
                }
                // Rect is the vertex bounds padded by 25 units on each side; for example, page
                // points (10,20) and (50,80) give [-15 -5 75 105]. If every entry was null, Rect
                // keeps its old value while Vertices becomes an empty array.
                if (done)
                {
                    AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { left - 25, bottom - 25, right + 25, top + 25 });
                }
                CreateAppearanceStream();
            }
        }

        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            // The rectangle is derived from the vertices in the Points setter, so it cannot be set
            // on its own.
            set
            {
                throw new InvalidOperationException("VisualRectangle property cannot be set for polyline / polygon annotations, use the Points property instead.");
            }
        }

        public PdfColor InteriorColor
        {
            // Maps the IC array by its length: 1 gives gray, 3 gives RGB and 4 gives CMYK; any
            // other length returns null.
            get
            {
                PdfColor color = null;
                var theCosArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (theCosArray != null)
                {
                    var numbers = theCosArray.ToDoubleArray();
                    if (numbers.Length == 1)
                    {
                        color = new PdfGrayColor(numbers[0]);
                    }
                    else if (numbers.Length == 3)
                    {
                        // Scales each component from 0..1 to a byte, rounding to nearest; for
                        // example, 0.5 becomes 255*0.5+0.5 = 128.
                        color = new PdfRgbColor((byte)(255 * numbers[0] + 0.5), (byte)(255 * numbers[1] + 0.5), (byte)(255 * numbers[2] + 0.5));
                    }
                    else if (numbers.Length == 4)
                    {
                        color = new PdfCmykColor(numbers[0], numbers[1], numbers[2], numbers[3]);
                    }
                }
                return color;
            }
            set
            {
                // The getter builds a new color object on each call, so this reference check skips
                // the rebuild only when both the current and new values are null.
                if (!ReferenceEquals(InteriorColor, value))
                {
                    if (value != null)
                    {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb
                            && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }
                        // The component array is stored as-is; the getter later tells the color
                        // space apart by the number of components.
                        double[] colors = value.ComponentArray;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(colors);
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.IC] = null;
                    }
                    CreateAppearanceStream();
                }
            }
        }

        public PdfColor LineColor
        {
            get
            {
                PdfColor color = null;
                var theCosArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (theCosArray != null)
                {
                    var numbers = theCosArray.ToDoubleArray();
                    if (numbers.Length == 1)
                    {
                        color = new PdfGrayColor(numbers[0]);
                    }
                    else if (numbers.Length == 3)
                    {
                        color = new PdfRgbColor((byte)(255 * numbers[0] + 0.5), (byte)(255 * numbers[1] + 0.5), (byte)(255 * numbers[2] + 0.5));
                    }
                    else if (numbers.Length == 4)
                    {
                        color = new PdfCmykColor(numbers[0], numbers[1], numbers[2], numbers[3]);
                    }
                }
                return color;
            }
            // Unlike InteriorColor, there is no comparison with the current value, so every
            // assignment rewrites C and rebuilds the appearance.
            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb
                        && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }
                    double[] colors = value.ComponentArray;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(colors);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }
                CreateAppearanceStream();
            }
        }

        public double LineWidth
        {
            get
            {
                // Defaults to 1 when there is no BS dictionary or it has no /W entry.
                double lineWidth = 1;
                var theDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (theDictionary != null)
                {
                    lineWidth = theDictionary.GetKeyValueAsNumber("/W", 1);
                }
                return lineWidth;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("LineWidth");
                }
                // Comparing with the current width skips the rebuild when the value is unchanged,
                // including setting 1 when BS is missing. A width of 0 is accepted and suppresses
                // the stroke when drawing.
                if (value != LineWidth)
                {
                    var theDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (theDictionary == null)
                    {
                        theDictionary = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = theDictionary;
                        // A newly created BS dictionary gets its style key S set to the name S
                        // before the width is written.
                        theDictionary[PdfNames.S] = PdfNames.S;
                    }
                    theDictionary[PdfNames.W] = new PdfCosNumber(value);
                    CreateAppearanceStream();
                }
            }
        }

        internal override void CreateAppearanceStream()
        {
            // Builds a Form XObject whose content draws the vertices relative to the lower-left
            // corner of Rect, then installs it as the normal appearance.
            var context = new PdfCosStream();
            context[PdfNames.Type] = PdfNames.XObject;
            context[PdfNames.Subtype] = PdfNames.Form;
            context[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            PdfCosDictionary theSource = new PdfCosDictionary();
            theSource[PdfNames.ProcSet] = procSet;
            string str = "";
            PdfCosDictionaryContainer stream;
            PdfCosDictionary theDictionary;
            // Only an opacity from 0 up to but not including 1 adds an ExtGState named /Opacity,
            // setting stroke (CA) and fill (ca) alpha, and starts the content by selecting it.
            // Other values draw fully opaque.
            if (Opacity < 1)
            {
                if (Opacity >= 0)
                {
                    stream = new PdfCosDictionaryContainer();
                    stream[PdfNames.Type] = PdfNames.ExtGState;
                    stream[PdfNames.CA] = new PdfCosNumber(Opacity);
                    stream[PdfNames.ca] = new PdfCosNumber(Opacity);
                    theDictionary = new PdfCosDictionary();
                    theDictionary["/Opacity"] = stream;
                    theSource[PdfNames.ExtGState] = theDictionary;
                    str = "/Opacity gs\r\n";
                }
            }
            context[PdfNames.Resources] = theSource;
            context.InternalStream = new PdfBlockStream();
            context.InternalStream.WriteText(str);
            var Markup = RawRectangle;
            double width = Markup.Width;
            double height = Markup.Height;
            int rotation = Rotation;
            // For quarter-turn rotations, the box dimensions are swapped and the content is scaled
            // to fit. For a Rect 100 wide and 50 high: width becomes 50 and height 100, giving
            // xRatio 0.5 and yRatio 2, written as "0.5 0 0 2 0 0 cm".
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = Markup.Height;
                height = Markup.Width;

                double yRatio = Markup.Width/width;
                double xRatio = Markup.Height/height;
                context.InternalStream.WriteNumbers(new double[] { xRatio, 0, 0, yRatio });
                context.InternalStream.WriteText("0 0 cm\n");
            }
            double[] boundingBox = new double[] { 0, 0, width, height };
            context[PdfNames.BBox] = new PdfCosArray(boundingBox);
            double[] matrix = WindowScope.GetRotationOffsetMatrix(boundingBox, rotation);
            context[PdfNames.Matrix] = new PdfCosArray(matrix);
            double lineWidth = LineWidth;
            // The painting operator is picked by index: a stroke (line color with positive width)
            // adds 2 and a fill (interior color) adds 1. So 0 paints nothing, 1 fills (f), 2
            // strokes (S) and 3 fills and strokes (B).
            string[] operators = { "", "f", "S", "B" };
            int index = 0;
            if (LineColor != null && lineWidth > 0)
            {
                int start = LineColor.WriteComponents(doubleBuffer, 0);
                context.InternalStream.WriteColor(doubleBuffer, 0, start, true);
                index += 2;
            }
            if (InteriorColor != null)
            {
                int start = InteriorColor.WriteComponents(doubleBuffer, 0);
                context.InternalStream.WriteColor(doubleBuffer, 0, start, false);
                index += 1;
            }
            // The width operator is written only for a positive width; with 0 no stroke is planned
            // either.
            if (lineWidth > 0)
            {
                context.InternalStream.WriteNumbers(new double[] { lineWidth });
                context.InternalStream.WriteText("w\n");
            }
            var theCosArray = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
            if (theCosArray != null)
            {
                if (theCosArray.Length > 0)
                {
                    double[] numbers = theCosArray.ToDoubleArray();
                    if (numbers.Length > 1)
                    {
                        // Each vertex is shifted by Rect's lower-left corner to match the BBox
                        // origin. With Rect [-15 -5 75 105], page vertex (10,20) is drawn at
                        // (25,25), which is the padding added in the Points setter.
                        double x = numbers[0] - Markup.LLX;
                        double y = numbers[1] - Markup.LLY;
                        context.InternalStream.WriteNumbers(new[] { x, y });
                        context.InternalStream.WriteText("m\n");
                    }
                    // Every vertex after the first extends the path with a line segment from the
                    // previous one.
                    for (int i = 2; i < numbers.Length; i += 2)
                    {
                        double x = numbers[i] - Markup.LLX;
                        double y = numbers[i + 1] - Markup.LLY;
                        context.InternalStream.WriteNumbers(new[] { x, y });
                        context.InternalStream.WriteText("l\n");
                    }
                    // The painting operator is written only when there are at least two vertices
                    // (four numbers); a single vertex gets just a move.
                    if (numbers.Length > 3)
                    {
                        // Polygons close the path back to the first vertex before painting;
                        // polylines stay open.
                        if ((annotationType) == PdfAnnotationType.Polygon)
                        {
                            context.InternalStream.WriteText("h ");
                        }
                        context.InternalStream.WriteText(operators[index] + "\n");
                    }
                }
            }
            // The content is compressed, and the Filter entry is set so readers inflate it.
            context.InternalStream = PluginHelper.DeflateData(context.InternalStream);
            context[PdfNames.Filter] = PdfNames.FlateDecode;
            // The stream is stored as the normal (N) appearance under AP, replacing any earlier
            // appearance dictionary. The appearance field is updated to match.
            PdfCosDictionary theDictionary2 = new PdfCosDictionary();
            theDictionary2[PdfNames.N] = context;
            AnnotationDictionary[PdfNames.AP] = theDictionary2;
            appearance = new PdfAnnotationAppearance(context);
        }
    }
}
