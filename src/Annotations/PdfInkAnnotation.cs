/*
 * Models a PDF ink annotation, whose freehand strokes are stored in the annotation dictionary as
 * an InkList of flat x,y number arrays in page space. The Points property converts between those
 * arrays and visual points through the owning page, and it refits Rect around the strokes. Each
 * setter for points, color or width rebuilds the normal appearance stream with
 * CreateAppearanceStream. That method reads Rect, Rotation, Opacity, InkColor, InkWidth and
 * InkList at the moment it runs. Rect must therefore be final before a rebuild, which is why the
 * Points setter writes Rect first and redraws last.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents the ink annotation.
    /// </summary>
    public class PdfInkAnnotation : PdfMarkupAnnotation
    {

        /// <summary>
        /// Initializes a new instance of the PdfInkAnnotation class.
        /// </summary>
        /// <remarks>
        /// Use Points property to specify lines for the annotation.
        /// You can use InkColor property to specify the ink color and InkWidth
        /// property to specify the ink width. 
        /// Use Page.Annotations.Add method to add ink annotation to a page of the document.
        /// Changes made in the Points, InkColor, InkWidth properties will cause regenerations
        /// of the ink annotation drawing content automatically.
        /// </remarks>
        public PdfInkAnnotation()
        {
            // A new annotation starts with an empty InkList, a placeholder 1 by 1 Rect at the
            // origin, and a C entry of three components (1, 0, 0), which the InkColor getter reads
            // back as an RGB color of 255, 0, 0.
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Ink;
            this.AnnotationDictionary[PdfNames.InkList] = new PdfCosArray();
            this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            this.annotationType = PdfAnnotationType.Ink;
        }

        /// <summary>
        /// Wraps an existing annotation dictionary, such as one read from a file, and leaves its
        /// InkList, Rect and C entries as they are.
        /// </summary>
        internal PdfInkAnnotation(PdfCosDictionary currentUrl)
            : base(currentUrl)
        {
            this.annotationType = PdfAnnotationType.Ink;
        }

        #region public properties

        /// <summary>
        /// Gets or sets the points of the ink annotation.
        /// All lines represent a complete path following pen movements.
        /// </summary>
        /// <remarks>
        /// The points are specified as an array of line arrays.
        /// Each line array consists of consecutive points forming a path that
        /// should be stroked together as a single, connected stroke.
        /// </remarks>
        public PdfPoint[][] Points
        {
            get
            {
                PdfPoint[][] result = null;
                // Returns null when InkList is missing, is not an array or is empty, so callers
                // must handle null as well as an empty result.
                PdfCosArray ink = this.AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
                if (ink != null)
                {
                    if (ink.Length > 0)
                    {
                        result = new PdfPoint[ink.Length][];
                        for (int i = 0; i < result.Length; i++)
                        {
                            // An element that is not an array leaves a null entry at that index
                            // instead of being skipped, so indexes match the stored InkList.
                            PdfCosArray line = ink[i] as PdfCosArray;
                            if (line != null)
                            {
                                // Numbers are taken in x,y pairs and integer division drops a
                                // trailing unpaired value, so a stored line of 5 numbers yields 2
                                // points.
                                result[i] = new PdfPoint[line.Length / 2];
                                for (int j = 0; j < result[i].Length; j++)
                                {
                                    double x = line.GetElementAsNumber(2 * j);
                                    double y = line.GetElementAsNumber(2 * j + 1);
                                    // Without a page there is nothing to convert through, so the
                                    // stored page-space numbers are returned unchanged.
                                    if (this.Page != null)
                                    {
                                        result[i][j] = AssemblyOptions.PageToVisualPoint(new PdfPoint(x, y), this.Page);
                                    }
                                    else
                                    {
                                        result[i][j] = new PdfPoint(x, y);
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                // Stored points depend on the page through AssemblyOptions.VisualToPagePoint, so
                // the annotation must already be on a page before points can be set.
                if (this.Page == null)
                {
                    throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
                }
                if (value == null)
                {
                    // A null value clears the InkList entry; Rect and the current appearance are
                    // left as they were, since this path returns before the redraw.
                    this.AnnotationDictionary[PdfNames.InkList] = null;
                    return;
                }
                // The ±999999 seeds are bounds that any real coordinate will pass; minimaxi
                // records whether at least one point was seen, so the seeds never reach Rect.
                double minx = 999999;
                double miny = 999999;
                double maxx = -999999;
                double maxy = -999999;
                bool minimaxi = false;
                PdfCosArray inkList = new PdfCosArray();
                // The new array replaces the old InkList at once, so previous strokes are
                // discarded, not merged.
                this.AnnotationDictionary[PdfNames.InkList] = inkList;
                for (int i = 0; i < value.Length; i++)
                {
                    // Null or empty lines are skipped entirely, so the stored InkList can have
                    // fewer lines than value, and getter indexes may then differ from the ones
                    // passed in.
                    if ((value[i] != null) && (value[i].Length != 0))
                    {
                        PdfCosArray line = new PdfCosArray();
                        for (int j = 0; j < value[i].Length; j++)
                        {
                            // Null points inside a line are skipped; a line made only of null
                            // points is still added as an empty array.
                            if (value[i][j] != null)
                            {
                                PdfPoint temp = AssemblyOptions.VisualToPagePoint(value[i][j], this.Page);
                                line.Add(new PdfCosNumber(temp.X));
                                line.Add(new PdfCosNumber(temp.Y));
                                if (temp.X < minx)
                                {
                                    minx = temp.X;
                                }
                                if (temp.X > maxx)
                                {
                                    maxx = temp.X;
                                }
                                if (temp.Y < miny)
                                {
                                    miny = temp.Y;
                                }
                                if (temp.Y > maxy)
                                {
                                    maxy = temp.Y;
                                }
                                minimaxi = true;
                            }
                        }
                        inkList.Add(line);
                    }
                }
                if (minimaxi)
                {
                    // Rect becomes the page-space bounding box of all points padded by 25 on each
                    // side; for example points (10, 20) and (40, 60) give Rect [-15, -5, 65, 85].
                    // When no point was seen, Rect is kept.
                    this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minx - 25, miny - 25, maxx + 25, maxy + 25 });
                }
                // Runs after Rect is written because the appearance offsets every point by the
                // lower-left corner of Rect and sizes its BBox from it.
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the stroke color of the ink annotation.
        /// </summary>
        public PdfColor InkColor
        {
            get
            {
                PdfColor result = null;
                PdfCosArray c = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (c != null)
                {
                    // The number of components selects the color kind; any count other than 1, 3
                    // or 4 returns null.
                    double[] color = c.ToDoubleArray();
                    switch (color.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(color[0]);
                            break;
                        case 3:
                            // Stored RGB components in the 0 to 1 range are scaled to bytes and
                            // rounded; for example 0.5 gives 255 * 0.5 + 0.5 = 128.
                            result = new PdfRgbColor((byte)(255.0 * color[0] + 0.5), (byte)(255.0 * color[1] + 0.5), (byte)(255.0 * color[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(color[0], color[1], color[2], color[3]);
                            break;
                    }
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Only Gray, RGB and CMYK are accepted, matching the three component counts
                    // the getter can read back.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray)
                    {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Rgb)
                        {
                            if (value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                            {
                                throw new ArgumentOutOfRangeException("InkColor", "InkColor must be Gray, RGB or CMYK.");
                            }
                        }
                    }
                    double[] color = value.ComponentArray;
                    this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(color);
                }
                else
                {
                    // With no color, the rebuilt appearance writes no strokes, because
                    // CreateAppearanceStream draws only when InkColor is not null.
                    this.AnnotationDictionary[PdfNames.C] = null;
                }
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the width of the ink annotation.
        /// </summary>
        public double InkWidth
        {
            get
            {
                // Defaults to 1 when there is no BS dictionary, and GetKeyValueAsNumber falls back
                // to 1 when BS has no W entry.
                double result = 1;
                PdfCosDictionary bs = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bs != null)
                {
                    result = bs.GetKeyValueAsNumber("/W", 1);
                }
                return result;
            }
            set
            {
                // Zero is allowed; a zero width makes CreateAppearanceStream skip drawing the
                // strokes.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }
                // Setting the current width again does nothing, so no appearance rebuild happens.
                if (value != this.InkWidth)
                {
                    PdfCosDictionary bs = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (bs == null)
                    {
                        // A missing BS dictionary is created and attached before W is written into
                        // it.
                        bs = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.BS] = bs;
                        bs[PdfNames.S] = PdfNames.S;
                    }
                    bs[PdfNames.W] = new PdfCosNumber(value);
                    this.CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Gets or sets the annotation visual rectangle.
        /// Cannot be used for ink annotations.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Use Points property to set lines of an ink annotation, VisualRectangle property cannot be set for ink annotations
        /// </exception>
        public override PdfVisualRectangle VisualRectangle
        {
            get { return base.VisualRectangle; }
            // Every attempt to set this throws, because Rect is derived from the stroke points in
            // the Points setter and GrowRectToInkStrokes.
            set { throw new InvalidOperationException("VisualRectangle property cannot be set for ink annotations, use the Points property instead."); }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Works on the stored page-space numbers directly, without any page conversion, and refits
        /// Rect only when the strokes reach outside it.
        /// </summary>
        internal void GrowRectToInkStrokes()
        {
            double minx = 999999;
            double miny = 999999;
            double maxx = -999999;
            double maxy = -999999;
            bool minimaxi = false;
            // A missing or empty InkList leaves minimaxi false, so Rect is left untouched.
            PdfCosArray inkList = this.AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
            if (inkList != null)
            {
                if (inkList.Length > 0)
                {
                    for (int i = 0; i < inkList.Length; i++)
                    {
                        PdfCosArray line = inkList[i] as PdfCosArray;
                        if (line != null)
                        {
                            for (int j = 0; j < line.Length; j += 2)
                            {
                                double x = line.GetElementAsNumber(j);
                                double y = line.GetElementAsNumber(j + 1);
                                if (x < minx)
                                {
                                    minx = x;
                                }
                                if (x > maxx)
                                {
                                    maxx = x;
                                }
                                if (y < miny)
                                {
                                    miny = y;
                                }
                                if (y > maxy)
                                {
                                    maxy = y;
                                }
                                minimaxi = true;
                            }
                        }
                    }
                }
            }
            PdfStandardRectangle rect = this.RawRectangle;
            // Rect is replaced only when the lowest or highest corner of the strokes falls outside
            // the current rectangle; the new value is the padded box of all strokes, not the old
            // one enlarged.
            if (minimaxi && (!rect.IsPointInRectangle(minx, miny) || !rect.IsPointInRectangle(maxx, maxy)))
            {
                this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minx - 25, miny - 25, maxx + 25, maxy + 25 });
            }
        }

        /// <summary>
        /// Builds a Form XObject whose content strokes each InkList line, and installs it as the
        /// normal appearance under AP N, replacing any earlier appearance.
        /// </summary>
        internal
override void CreateAppearanceStream()
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosArray procsetArray = new PdfCosArray();
            procsetArray.Add(PdfNames.PDF);
            PdfCosDictionary resource = new PdfCosDictionary();
            resource[PdfNames.ProcSet] = procsetArray;
            string stateName = "";
            // A graphics state named Opacity is added only for opacities from 0 up to but not
            // including 1; it sets both CA and ca, the stroking and non-stroking alpha.
            if (this.Opacity < 1)
            {
                if (this.Opacity >= 0)
                {
                    PdfCosDictionaryContainer opacityDictionary = new PdfCosDictionaryContainer();
                    opacityDictionary[PdfNames.Type] = PdfNames.ExtGState;
                    opacityDictionary[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                    opacityDictionary[PdfNames.ca] = new PdfCosNumber(this.Opacity);
                    PdfCosDictionary gs = new PdfCosDictionary();
                    gs["/Opacity"] = opacityDictionary;
                    resource[PdfNames.ExtGState] = gs;
                    stateName = "/Opacity gs\n";
                }
            }
            stream[PdfNames.Resources] = resource;
            stream.InternalStream = new PdfBlockStream();
            // The gs operator, when present, is written first so the alpha applies to everything
            // drawn after it.
            FileHelper.BatchBuildStream(stream.InternalStream, stateName);
            PdfStandardRectangle rect = this.RawRectangle;
            double width = rect.Width;
            double height = rect.Height;
            int endAngle = this.Rotation;
            // A quarter or three-quarter turn swaps the BBox sides; for example a Rect 200 wide
            // and 50 high at rotation 90 gets BBox [0, 0, 50, 200].
            switch (endAngle)
            {
                case -270:
                case -90:
                case 90:
                case 270:
                    width = rect.Height;
                    height = rect.Width;
                    break;
            }
            // The points are in page space, so on a turned annotation the content first undoes
            // the form Matrix (the turn back, about the rectangle) and the points land where they are.
            if (endAngle != 0)
            {
                FileHelper.WriteDoubles(stream.InternalStream, WindowScope.GetRotationOffsetMatrix(new double[] { 0, 0, rect.Width, rect.Height }, 360 - endAngle));
                FileHelper.BatchBuildStream(stream.InternalStream, "cm\n");
            }
            double[] BBox = new double[] { 0, 0, width, height };
            stream[PdfNames.BBox] = new PdfCosArray(BBox);
            // The Matrix turns the form by the annotation rotation; the cm written above with 360
            // minus that angle sets this turn back inside the content.
            double[] Matrix = WindowScope.GetRotationOffsetMatrix(BBox, endAngle);
            stream[PdfNames.Matrix] = new PdfCosArray(Matrix);
            
            double inkWidth = this.InkWidth;
            // Nothing is stroked without a color or with a zero width, yet the form is still
            // written, giving an appearance with no visible ink.
            if ((this.InkColor != null) && (inkWidth > 0))
            {
                //write Color
                int endOfStream = this.InkColor.WriteComponents(this.doubleBuffer, 0);
                // Writes the color components followed by the matching stroking color operator
                // into the content.
                FileHelper.WriteColorOperator(stream.InternalStream, this.doubleBuffer, 0, endOfStream, true);
                FileHelper.WriteDoubles(stream.InternalStream, new double[] { inkWidth });
                FileHelper.BatchBuildStream(stream.InternalStream, "w\n");
                // Line join 1 and line cap 1 round the corners and ends of each stroke.
                FileHelper.BatchBuildStream(stream.InternalStream, "1 j 1 J\n");
                PdfCosArray inkList = this.AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
                if (inkList != null)
                {
                    for (int i = 0; i < inkList.Length; i++)
                    {
                        PdfCosArray line = inkList[i] as PdfCosArray;
                        if (line != null)
                        {
                            if (line.Length > 0)
                            {
                                double[] realValues = line.ToDoubleArray();
                                if (realValues.Length > 1)
                                {
                                    // Points are made relative to the lower-left corner of Rect;
                                    // for example (110, 220) with LLX 100 and LLY 200 is written
                                    // as 10 20 m.
                                    FileHelper.WriteDoubles(stream.InternalStream, new double[] { realValues[0] - rect.LLX, realValues[1] - rect.LLY });
                                    FileHelper.BatchBuildStream(stream.InternalStream, "m\n");
                                }
                                // Each further pair extends the path with a straight segment from
                                // the previous point.
                                for (int j = 2; j < realValues.Length; j += 2)
                                {
                                    FileHelper.WriteDoubles(stream.InternalStream, new double[] { realValues[j] - rect.LLX, realValues[j + 1] - rect.LLY });
                                    FileHelper.BatchBuildStream(stream.InternalStream, "l\n");
                                }
                                // The path is stroked only when the line has at least two points;
                                // a single point produces a moveto with no stroke.
                                if (realValues.Length > 3)
                                {
                                    FileHelper.BatchBuildStream(stream.InternalStream, "S\n");
                                }
                            }
                        }
                    }
                }
            }
            // The finished content is compressed, and the Filter entry is set so readers inflate
            // it.
            stream.InternalStream = PluginHelper.DeflateData(stream.InternalStream);
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary apDictionary = new PdfCosDictionary();
            apDictionary[PdfNames.N] = stream;
            this.AnnotationDictionary[PdfNames.AP] = apDictionary;
            // Keeps the in-memory appearance object in step with the AP dictionary just written.
            this.appearance = new PdfAnnotationAppearance(stream);
        }

        #endregion
    }
}
