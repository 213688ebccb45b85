/*
 * Models a redaction markup annotation whose appearance is rebuilt from its own dictionary entries
 * whenever a drawn property changes. The interior colour lives in the IC array, the border colour
 * in C, the border width in the BS dictionary and an optional overlay form in RO, and each setter
 * writes its entry and then calls CreateAppearanceStream. That method builds the normal stream, a
 * bordered rectangle, and asks CreateOverlayAppearance for a second stream that it stores as both
 * the rollover and the down appearance. Both streams read RawRectangle and Rotation when they are
 * built, so those values decide the size of every rebuilt appearance.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRedactionAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Overlay form wrapping the RO stream; while it is set, CreateOverlayAppearance draws it
        /// instead of the filled interior rectangle.
        /// </summary>
        private PdfFormXObject overlayForm;

        /// <summary>
        /// A new annotation starts with a unit rectangle and a black border and interior, so the
        /// first appearance build already has a size and colours to draw.
        /// </summary>
        public PdfRedactionAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Redact;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 0, 0, 0 });
            AnnotationDictionary[PdfNames.IC] = new PdfCosArray(new double[] { 0, 0, 0 });
            annotationType = PdfAnnotationType.Redaction;

            CreateAppearanceStream();
        }

        /// <summary>
        /// Loading path: the existing dictionary is kept as it is and no appearance is rebuilt
        /// here; only an RO stream, if present, is wrapped as overlayForm.
        /// </summary>
        internal PdfRedactionAnnotation(PdfCosDictionary currentUrl) : base(currentUrl)
        {
            annotationType = PdfAnnotationType.Redaction;

            PdfCosStream stream = currentUrl[PdfNames.RO] as PdfCosStream;
            if (stream != null)
            {
                overlayForm = new PdfFormXObject(stream);
            }
        }

        /// <summary>
        /// Reads IC as RGB, or returns null when IC is missing or has a component count other than
        /// 1, 3 or 4.
        /// </summary>
        public PdfRgbColor OverlayInteriorColor
        {
            get
            {
                PdfRgbColor pdfRgbColor = null;
                if (AnnotationDictionary[PdfNames.IC] is PdfCosArray pdfCosArray)
                {
                    double[] array = pdfCosArray.ToDoubleArray();
                    switch (array.Length)
                    {
                        case 1:
                            // A single gray component is copied into all three channels; each
                            // channel is scaled by 255 and rounded by adding 0.5 before the byte
                            // cast, so 0.5 becomes 128.
                            pdfRgbColor = new PdfRgbColor((byte)((255.0 * array[0]) + 0.5),
                                (byte)((255.0 * array[0]) + 0.5), (byte)((255.0 * array[0]) + 0.5));
                            break;
                        case 3:
                            pdfRgbColor = new PdfRgbColor((byte)((255.0 * array[0]) + 0.5),
                                (byte)((255.0 * array[1]) + 0.5), (byte)((255.0 * array[2]) + 0.5));
                            break;
                        // Four components are CMYK and are converted to RGB.
                        case 4:
                            double r = 0, g = 0, b = 0;
                            PdfColorUtility.ConvertCmykToRgb(array, 0, ref r, ref g, ref b);
                            pdfRgbColor = new PdfRgbColor((byte)((255.0 * r) + 0.5),
                                (byte)((255.0 * g) + 0.5), (byte)((255.0 * b) + 0.5));
                            break;
                    }
                }
                return pdfRgbColor;
            }
            set
            {
                // The appearance is rebuilt only when the new value differs from the current one;
                // null is written to IC, after which the getter returns null.
                if (OverlayInteriorColor != value)
                {
                    if (value != null)
                    {
                        double[] insertContext = value.ComponentArray;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(insertContext);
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
        /// Unlike OverlayInteriorColor, the border colour keeps its colour space: one component
        /// gives gray, three give RGB bytes, and four give CMYK built from the raw components.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor pdfColor = null;
                if (AnnotationDictionary[PdfNames.C] is PdfCosArray pdfCosArray)
                {
                    double[] array = pdfCosArray.ToDoubleArray();
                    switch (array.Length)
                    {
                        case 1:
                            pdfColor = new PdfGrayColor(array[0]);
                            break;
                        case 3:
                            pdfColor = new PdfRgbColor((byte)((255.0 * array[0]) + 0.5),
                                (byte)((255.0 * array[1]) + 0.5), (byte)((255.0 * array[2]) + 0.5));
                            break;
                        case 4:
                            pdfColor = new PdfCmykColor(array[0], array[1], array[2], array[3]);
                            break;
                    }
                }
                return pdfColor;
            }
            set
            {
                // Only gray, RGB and CMYK are accepted, matching the three array lengths the
                // getter can read back; this setter rebuilds the appearance even when the colour
                // is unchanged.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }
                    double[] insertContext = value.ComponentArray;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(insertContext);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Defaults to 1 when there is no BS dictionary or when it has no W entry.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                double num = 1.0;
                if (AnnotationDictionary[PdfNames.BS] is PdfCosDictionary pdfCosDictionary)
                {
                    num = pdfCosDictionary.GetKeyValueAsNumber("/W", 1.0);
                }
                return num;
            }
            set
            {
                // Negative widths throw and an equal width does nothing; a different width creates
                // BS on demand, then writes W and rebuilds.
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }
                if (value != BorderWidth)
                {
                    PdfCosDictionary pdfCosDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (pdfCosDictionary == null)
                    {
                        pdfCosDictionary = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = pdfCosDictionary;
                        pdfCosDictionary[PdfNames.S] = PdfNames.S;
                    }
                    pdfCosDictionary[PdfNames.W] = new PdfCosNumber(value);
                    CreateAppearanceStream();
                }
            }
        }

        public PdfFormXObject OverlayAppearance
        {
            get
            {
                return overlayForm;
            }
            set
            {
                overlayForm = value;
                // Like the colour setters this rebuilds, so the R and D streams show the new
                // overlay.
                if (overlayForm != null)
                {
                    AnnotationDictionary[PdfNames.RO] = overlayForm.ContentStreamContainer;
                }
                else
                {
                    AnnotationDictionary[PdfNames.RO] = null;
                }
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Overridden so that moving or resizing the annotation regenerates both appearance streams
        /// at the new size.
        /// </summary>
        internal override PdfStandardRectangle RawRectangle
        {
            get
            {
                return base.RawRectangle;
            }
            set
            {
                base.RawRectangle = value;
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Builds the normal appearance from the optional opacity state and the border stroke,
        /// deflates it, and stores it with the overlay stream in a fresh AP dictionary that
        /// replaces any earlier one.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
            PdfCosStream pdfCosStream = new PdfCosStream();
            pdfCosStream[PdfNames.Type] = PdfNames.XObject;
            pdfCosStream[PdfNames.Subtype] = PdfNames.Form;
            pdfCosStream[PdfNames.FormType] = new PdfCosNumber(1.0);
            PdfCosArray pdfCosArray = new PdfCosArray();
            pdfCosArray.Add(PdfNames.PDF);
            PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
            pdfCosDictionary[PdfNames.ProcSet] = pdfCosArray;
            string text = "";
            // Opacity in [0, 1) adds an ExtGState resource named /Opacity that carries the value
            // for both stroking and non-stroking alpha, and the stream then starts with "/Opacity
            // gs"; full opacity, or a value outside that range, adds nothing.
            if (Opacity < 1.0 && Opacity >= 0.0)
            {
                PdfCosDictionaryContainer pdfCosObject = new PdfCosDictionaryContainer();
                pdfCosObject[PdfNames.Type] = PdfNames.ExtGState;
                pdfCosObject[PdfNames.CA] = new PdfCosNumber(Opacity);
                pdfCosObject[PdfNames.ca] = new PdfCosNumber(Opacity);
                PdfCosDictionary pdfCosDictionary2 = new PdfCosDictionary();
                pdfCosDictionary2["/Opacity"] = pdfCosObject;
                pdfCosDictionary[PdfNames.ExtGState] = pdfCosDictionary2;
                text = "/Opacity gs\r\n";
            }
            pdfCosStream[PdfNames.Resources] = pdfCosDictionary;
            PdfStandardRectangle generateLine = RawRectangle;
            double pageWidth = generateLine.Width;
            double pageHeight = generateLine.Height;
            int rotation = Rotation;
            // Quarter-turn rotations swap width and height, so a 100 by 40 rectangle rotated 90
            // gets BBox [0 0 40 100]; GetRotationOffsetMatrix then supplies the Matrix for that
            // rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                pageWidth = generateLine.Height;
                pageHeight = generateLine.Width;
            }
            double[] matrix = new double[]
            {
                0.0,
                0.0,
                pageWidth,
                pageHeight
            };
            pdfCosStream[PdfNames.BBox] = new PdfCosArray(matrix);
            double[] values = WindowScope.GetRotationOffsetMatrix(matrix, rotation);
            pdfCosStream[PdfNames.Matrix] = new PdfCosArray(values);
            pdfCosStream.InternalStream = new PdfBlockStream();
            FileHelper.BatchBuildStream(pdfCosStream.InternalStream, text);
            double borderWidth = BorderWidth;
            // Painting operators indexed by the choice below: 0 appends nothing, 1 fills, 2
            // strokes, and 3 fills and strokes.
            string[] array = new string[]
            {
                "",
                "f",
                "S",
                "B"
            };
            int num = 0;
            // The border is stroked only when a border colour exists and the width is positive;
            // WriteComponents puts the colour into doubleBuffer from index 0, and its return value
            // is passed on as the component count. Otherwise index 0 stays selected and the
            // rectangle path is written without a painting operator.
            if (BorderColor != null && borderWidth > 0.0)
            {
                int pageStart = BorderColor.WriteComponents(doubleBuffer, 0);
                FileHelper.WriteColorOperator(pdfCosStream.InternalStream, doubleBuffer, 0, pageStart, true);
                num = 2;
            }
            if (borderWidth > 0.0)
            {
                FileHelper.WriteDoubles(pdfCosStream.InternalStream, new double[] { borderWidth });
                FileHelper.BatchBuildStream(pdfCosStream.InternalStream, "w\n");
            }
            // The rectangle is inset by half the width so the stroke's outer edge meets the box: a
            // width of 2 in a 100 by 50 box writes 1 1 98 48 re.
            FileHelper.WriteDoubles(pdfCosStream.InternalStream, new double[] { borderWidth / 2.0, borderWidth / 2.0,
                pageWidth - borderWidth, pageHeight - borderWidth });
            FileHelper.BatchBuildStream(pdfCosStream.InternalStream, "re\n");
            FileHelper.BatchBuildStream(pdfCosStream.InternalStream, array[num] + "\n");
            // Deflating replaces the block stream, so the Filter entry is set right after it to
            // match the compressed data.
            pdfCosStream.InternalStream = PluginHelper.DeflateData(pdfCosStream.InternalStream);
            pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary pdfCosDictionary3 = new PdfCosDictionary();
            pdfCosDictionary3[PdfNames.N] = pdfCosStream;
            // The same overlay stream object is stored under both R and D.
            PdfCosStream value = CreateOverlayAppearance();
            pdfCosDictionary3[PdfNames.R] = value;
            pdfCosDictionary3[PdfNames.D] = value;
            AnnotationDictionary[PdfNames.AP] = pdfCosDictionary3;
            appearance = new PdfAnnotationAppearance(pdfCosStream);
        }

        /// <summary>
        /// Builds the stream shown for R and D, using the same BBox and Matrix rules as the normal
        /// appearance but without the opacity state.
        /// </summary>
        internal PdfCosStream CreateOverlayAppearance()
        {
            PdfCosStream pdfCosStream = new PdfCosStream();
            pdfCosStream[PdfNames.Type] = PdfNames.XObject;
            pdfCosStream[PdfNames.Subtype] = PdfNames.Form;
            pdfCosStream[PdfNames.FormType] = new PdfCosNumber(1.0);
            PdfCosArray pdfCosArray = new PdfCosArray();
            pdfCosArray.Add(PdfNames.PDF);
            PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
            pdfCosDictionary[PdfNames.ProcSet] = pdfCosArray;
            pdfCosStream[PdfNames.Resources] = pdfCosDictionary;
            PdfStandardRectangle generateLine = RawRectangle;
            double pageWidth = generateLine.Width;
            double pageHeight = generateLine.Height;
            int rotation = Rotation;
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                pageWidth = generateLine.Height;
                pageHeight = generateLine.Width;
            }
            double[] matrix = new double[]
            {
                0.0,
                0.0,
                pageWidth,
                pageHeight
            };
            pdfCosStream[PdfNames.BBox] = new PdfCosArray(matrix);
            double[] values = WindowScope.GetRotationOffsetMatrix(matrix, rotation);
            pdfCosStream[PdfNames.Matrix] = new PdfCosArray(values);
            pdfCosStream.InternalStream = new PdfBlockStream();
            // A set overlay form is registered as the /OverlayAppearance XObject and scaled to
            // fill the box: a 200 by 100 box and a 100 by 50 form give 2 0 0 2 0 0 cm before Do.
            if (overlayForm != null)
            {
                PdfCosDictionary pdfCosDictionary2 = new PdfCosDictionary();
                pdfCosDictionary[PdfNames.XObject] = pdfCosDictionary2;
                pdfCosDictionary2["/OverlayAppearance"] = overlayForm.ContentStreamContainer;
                FileHelper.WriteDoubles(pdfCosStream.InternalStream, new double[] { pageWidth / overlayForm.Width, 0.0, 0.0,
                    pageHeight / overlayForm.Height, 0.0, 0.0 });
                FileHelper.BatchBuildStream(pdfCosStream.InternalStream, " cm\n/OverlayAppearance Do");
            }
            else
            {
                // Without an overlay, the whole box is covered with no inset, because the width
                // here is zero, and it is filled with the interior colour; when there is no
                // interior colour, index 0 appends no operator.
                double num = 0.0;
                string[] array = new string[]
                {
                    "",
                    "f",
                    "S",
                    "B"
                };
                int num2 = 0;
                if (OverlayInteriorColor != null)
                {
                    int pageStart = OverlayInteriorColor.WriteComponents(doubleBuffer, 0);
                    FileHelper.WriteColorOperator(pdfCosStream.InternalStream, doubleBuffer, 0, pageStart, false);
                    num2++;
                }
                FileHelper.WriteDoubles(pdfCosStream.InternalStream, new double[] { num / 2.0, num / 2.0, pageWidth - num,
                    pageHeight - num });
                FileHelper.BatchBuildStream(pdfCosStream.InternalStream, "re\n");
                FileHelper.BatchBuildStream(pdfCosStream.InternalStream, array[num2] + "\n");
            }
            pdfCosStream.InternalStream = PluginHelper.DeflateData(pdfCosStream.InternalStream);
            pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
            return pdfCosStream;
        }
    }
}
