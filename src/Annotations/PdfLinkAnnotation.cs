/*
 * Represents a link annotation by reading and writing its annotation dictionary, exposing the A,
 * Dest, H, C and BS entries as typed properties. The public constructor fills a new dictionary
 * with defaults. The internal constructor parses an existing dictionary, turning A into an action
 * and Dest (an array, string or name) into one of three destination kinds. The Action and
 * Destination setters keep A and Dest exclusive by clearing the other entry when a non-null value
 * is assigned. Changing the border color, border width or rectangle rebuilds the appearance
 * stream, which strokes an inset rectangle and stores it as the normal appearance under AP.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

using System;

// PDF...Annotation class family:
// Implements annotations identified as Links (Type=Annot, Subtype=Link), including links to destination inside PDF or to web sites / servers
namespace Mivoza.Pdf.Annotations
{
    public class PdfLinkAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Cached action object that mirrors the A entry; the Action setter keeps the two in step.
        /// </summary>
        private PdfAction action;
        /// <summary>
        /// Cached destination that mirrors the Dest entry; the Destination setter keeps the two in
        /// step.
        /// </summary>
        private Mivoza.Pdf.Destinations.PdfDestination destination;
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member 'type'

        /// <summary>
        /// Creates a new annotation PdfLinkAnnotation, with preset Subtype = Link
        /// </summary>
        public PdfLinkAnnotation():base()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Link;

            // Set default values
            AnnotationDictionary[PdfNames.H] = PdfNames.I;
            // A unit-square Rect gives CreateAppearanceStream a valid box until the caller sets a
            // real rectangle.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });

            annotationType = PdfAnnotationType.Link;
        }

        /// <summary>
        /// Creates new instance of annotation using destination PDF dictionary
        /// </summary>
        internal PdfLinkAnnotation(PdfCosDictionary dictionary):base(dictionary)
        {
            // A is read only when it is a dictionary; any other kind of value leaves the action
            // null.
            PdfCosDictionary a = AnnotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (a != null)
            {
                action = PdfAction.CreateAction(a);
            }

            // A and Dest are parsed independently here, so a dictionary that carries both leaves
            // both fields set.
            PdfCosArray d = AnnotationDictionary[PdfNames.Dest] as PdfCosArray;
            if (d != null)
            {
                // The first array element decides the kind: a number selects a page-number
                // destination, and anything else (for example a page reference) selects a direct
                // page destination.
                if (d[0] is PdfCosNumber)
                {
                    destination = new Mivoza.Pdf.Destinations.PdfPageNumberDestination(d);
                }
                else
                {
                    destination = new Mivoza.Pdf.Destinations.PdfPageDirectDestination(d);
                }
            }
            else
            {
                PdfCosString pdfCosObject = AnnotationDictionary[PdfNames.Dest] as PdfCosString;
                if (pdfCosObject != null)
                {
                    destination = new Mivoza.Pdf.Destinations.PdfNamedDestination();
                    (destination as Mivoza.Pdf.Destinations.PdfNamedDestination).NameCosString = pdfCosObject;
                }
                else
                {
                    // A Dest given as a name is turned into a named destination whose string is
                    // the name without its first character, so a name value "/Intro" becomes the
                    // string "Intro".
                    PdfCosName pdfCosObject2 = AnnotationDictionary[PdfNames.Dest] as PdfCosName;
                    if (pdfCosObject2 != null)
                    {
                        destination = new Mivoza.Pdf.Destinations.PdfNamedDestination();
                        (destination as Mivoza.Pdf.Destinations.PdfNamedDestination).NameCosString = new PdfCosString(pdfCosObject2.Value.Substring(1));
                    }
                }
            }

            annotationType = PdfAnnotationType.Link;
        }

        /// <summary>
        /// Defines an action for Link annotation:
        /// go to destination in this document go to destination in other document launch, play a sound...
        /// go to https://www.google.com/
        /// and other
        /// </summary>
        public PdfAction Action
        {
            get
            {
                return action;
            }

            set
            {
                // Assigning the instance already held does nothing, so A is not rewritten in that
                // case.
                if (!ReferenceEquals(action, value))
                {
                    action = value;
                    if (action != null)
                    {
                        AnnotationDictionary[PdfNames.A] = action.CosAction;
                        // Setting an action clears Dest and drops the cached destination, so the
                        // link keeps only the action.
                        AnnotationDictionary[PdfNames.Dest] = null;
                        this.destination = null;
                    }
                    else
                    {
                        // Clearing the action touches only A; any destination already set stays in
                        // place.
                        AnnotationDictionary[PdfNames.A] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Defines PDF destination for Link 
        /// </summary>
        public Mivoza.Pdf.Destinations.PdfDestination Destination
        {
            get
            {
                return this.destination;
            }

            set
            {
                if (!ReferenceEquals(this.destination, value))
                {
                    this.destination = value;
                    if (this.destination == null)
                    {
                        AnnotationDictionary[PdfNames.Dest] = null;
                    }
                    else
                    {
                        // Named destinations are written as their name string, others as their array.
                        var namedDestination = destination as Mivoza.Pdf.Destinations.PdfNamedDestination;
                        // A named destination is stored as its name string, and every other
                        // destination is stored as its array form.
                        AnnotationDictionary[PdfNames.Dest] = namedDestination != null ? (PdfCosObject)namedDestination.NameCosString : destination.CosArray;

                        // A and Dest are mutually exclusive
                        AnnotationDictionary[PdfNames.A] = null;
                        action = null;
                    }
                }
            }
        }

        /// <summary>
        /// Defines highlighting style: Animation of clicking Link annotation. None, Invert, Outline, Push
        /// </summary>
        public PdfLinkAnnotationHighlightStyle HighlightStyle
        {
            get
            {
                PdfLinkAnnotationHighlightStyle result = PdfLinkAnnotationHighlightStyle.None;

                // A missing H entry reads as an empty string, and any value not matched below,
                // such as "/N", falls through to None.
                switch (AnnotationDictionary.GetKeyValueAsString("/H", ""))
                {
                    case "/I":
                        result = PdfLinkAnnotationHighlightStyle.Invert;
                        break;
                    case "/O":
                        result = PdfLinkAnnotationHighlightStyle.Outline;
                        break;
                    case "/P":
                        result = PdfLinkAnnotationHighlightStyle.Push;
                        break;
                }

                return result;
            }

            set
            {
                // Writes a slash plus the first letter of the enum name: Invert gives "/I",
                // Outline "/O", Push "/P" and None "/N", which the getter maps back to None by
                // default.
                AnnotationDictionary[PdfNames.H] =
                    new PdfCosName("/" + value.ToString().Substring(0, 1));
            }
        }

        /// <summary>
        /// Gets or sets color of link annotation border. Setting to null will result in not drawing border
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor borderColor = null;
                PdfCosArray c = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (c != null)
                {
                    double[] arrayValues = c.ToDoubleArray();
                    // The number of components selects the color space: 1 is gray, 3 is RGB and 4
                    // is CMYK, and any other length returns null.
                    switch (arrayValues.Length)
                    {
                        case 1:
                            borderColor = new PdfGrayColor(arrayValues[0]);
                            break;
                        case 3:
                            // Each RGB component is scaled to 0–255 and rounded, so 0.5 becomes
                            // (byte)(127.5 + 0.5) = 128.
                            borderColor = new PdfRgbColor((byte)((255.0 * arrayValues[0]) + 0.5), (byte)((255.0 * arrayValues[1]) + 0.5), (byte)((255.0 * arrayValues[2]) + 0.5));
                            break;
                        case 4:
                            borderColor = new PdfCmykColor(arrayValues[0], arrayValues[1], arrayValues[2], arrayValues[3]);
                            break;
                    }

                }

                return borderColor;
            }

            set
            {
                if (value != null)
                {
                    // Only the three color spaces that the getter can rebuild from a component
                    // count are accepted.
                    if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    double[] borderArray = value.ComponentArray; // Gray/RGB/CMYK conversion occurs here										 
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(borderArray);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }
                // The appearance is rebuilt even when the color is cleared, so the stroked border
                // disappears from AP.
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets width of link annotation border.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // The width defaults to 1.0 when there is no BS dictionary or when BS has no W
                // entry.
                double result = 1.0;
                PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bs != null)
                {
                    result = bs.GetKeyValueAsNumber("/W", 1.0);
                }
                return result;
            }

            set
            {
                // Zero is allowed and suppresses the border stroke in CreateAppearanceStream. Negative widths
                // throw.
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // An unchanged width skips the rewrite and the redraw, so setting 1.0 on a link
                // without BS creates no BS dictionary.
                if (value != this.BorderWidth)
                {
                    PdfCosDictionary bsDict = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (bsDict == null)
                    {
                        // A new border-style dictionary is created with its S entry set to the S
                        // name before the width is stored.
                        bsDict = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bsDict;
                        bsDict[PdfNames.S] = PdfNames.S;
                    }
                    bsDict[PdfNames.W] = new PdfCosNumber(value);
                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Overridden so that any move or resize of the rectangle regenerates the appearance to the
        /// new size.
        /// </summary>
        internal override Mivoza.Pdf.Graphics.PdfStandardRectangle RawRectangle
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

        internal override void CreateAppearanceStream()
        {
            // Builds a Form XObject stream that the annotation dictionary uses as its normal
            // appearance.
            PdfCosStream cacheDictionary = new PdfCosStream();
            cacheDictionary[PdfNames.Type] = PdfNames.XObject;
            cacheDictionary[PdfNames.Subtype] = PdfNames.Form;
            cacheDictionary[PdfNames.FormType] = new PdfCosNumber(1.0);

            PdfCosArray procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);

            PdfCosDictionary resDictoionary = new PdfCosDictionary();
            resDictoionary[PdfNames.ProcSet] = procSetArray;
            cacheDictionary[PdfNames.Resources] = resDictoionary;

            Mivoza.Pdf.Graphics.PdfStandardRectangle rectangle = RawRectangle;
            double dimensionMinor = rectangle.Width, dimensionMajor = rectangle.Height;
            int currentCaliber = Rotation;
            // For a quarter or three-quarter rotation, width and height are swapped, so a 100×20
            // rectangle rotated by 90 gets the BBox 0 0 20 100.
            if ((currentCaliber == 90) || (currentCaliber == -90) ||
                (currentCaliber == 270) || (currentCaliber == -270))
            {
                dimensionMinor = rectangle.Height;
                dimensionMajor = rectangle.Width;
            }

            double[] bboxData = new double[] { 0.0, 0.0, dimensionMinor, dimensionMajor };
            cacheDictionary[PdfNames.BBox] = new PdfCosArray(bboxData);

            // The form matrix is derived from the BBox and the rotation so that the drawing lines
            // up with the rotated rectangle.
            double[] matrixData = WindowScope.GetRotationOffsetMatrix(bboxData, currentCaliber);
            cacheDictionary[PdfNames.Matrix] = new PdfCosArray(matrixData);

            cacheDictionary.InternalStream = new PdfBlockStream();

            double lineWeight = BorderWidth;
            // The border is stroked only when a color exists and the width is positive; otherwise
            // the stream stays empty.
            if ((BorderColor != null) && (lineWeight > 0.0))
            {
                // The returned component count tells the color operator how many buffered values
                // belong to this color.
                int indexValue = BorderColor.WriteComponents(doubleBuffer, 0);

                FileHelper.WriteColorOperator(cacheDictionary.InternalStream, doubleBuffer, 0, indexValue, true);
                FileHelper.WriteDoubles(cacheDictionary.InternalStream, new double[] { lineWeight });
                FileHelper.BatchBuildStream(cacheDictionary.InternalStream, "w\n");
                // Insets the rectangle by half the line width so the stroke centred on the path
                // stays inside the BBox; for example, width 2 on a 100×20 box gives "1 1 98 18
                // re".
                FileHelper.WriteDoubles(cacheDictionary.InternalStream, new double[] { lineWeight / 2.0,
																					   lineWeight / 2.0,
																					  dimensionMinor - lineWeight,
																					  dimensionMajor - lineWeight});
                FileHelper.BatchBuildStream(cacheDictionary.InternalStream, "re S\n");
            }

            // The content is deflated first and then marked with FlateDecode so that the Filter
            // entry matches the stored bytes.
            cacheDictionary.InternalStream = PluginHelper.DeflateData(cacheDictionary.InternalStream);
            cacheDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary nDictionary = new PdfCosDictionary();
            nDictionary[PdfNames.N] = cacheDictionary;
            // AP is replaced with a dictionary that holds only the normal (N) appearance, and the
            // appearance wrapper is refreshed to match.
            AnnotationDictionary[PdfNames.AP] = nDictionary;
            appearance = new PdfAnnotationAppearance(cacheDictionary);
        }
    }
}
