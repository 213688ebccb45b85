/*
 * Wraps a 3D render mode dictionary and exposes its auxiliary colour, face colour, mode, opacity
 * and crease angle as typed properties that read and write the dictionary on each access. The
 * public constructor creates a dictionary with the render mode type, a "/Solid" subtype, opacity
 * 0.5 and crease 45. These match the defaults the getters return when those keys are missing.
 * Colours are stored as four-element arrays: a colour space name followed by three components
 * between 0 and 1.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Defines 3D rendering settings.
    /// </summary>
    public class Pdf3DRendering
    {
        private PdfCosDictionary pdfCosDictionary;

        /// <summary>
        /// Creates new instance of Pdf3DRendering object.
        /// </summary>
        public Pdf3DRendering()
        {
            pdfCosDictionary = new PdfCosDictionaryContainer();
            pdfCosDictionary[PdfNames.Type] = PdfNames._3DRenderMode;
            pdfCosDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/Solid");
            pdfCosDictionary[PdfNames.O] = new PdfCosNumber(0.5);
            pdfCosDictionary[PdfNames.CV] = new PdfCosNumber(45);
        }

        internal Pdf3DRendering(PdfCosDictionary pdfDictionary)
        {
            pdfCosDictionary = pdfDictionary;
        }

        /// <summary>
        /// The setter swaps the backing dictionary, and all later property reads and writes go to
        /// the new one.
        /// </summary>
        internal PdfCosDictionary RenderModeCosDictionary
        {
            get { return pdfCosDictionary; }
            set { pdfCosDictionary = value; }
        }

        /// <summary>
        /// Gets or sets 3D rendering auxiliary color.
        /// </summary>
        public PdfRgbColor AuxiliaryColor
        {
            get
            {
                PdfRgbColor col = null;

                // Only a four-element array is decoded. A missing key, a non-array value or any
                // other length makes the getter return null.
                PdfCosArray pdfArray = pdfCosDictionary[PdfNames.AC] as PdfCosArray;

                if (pdfArray != null)
                {
                    if (pdfArray.Length == 4)
                    {
                        // Element 0, the colour space, is not checked. Components are scaled from
                        // 0 to 1 up to 0 to 255 and rounded by adding 0.5 before truncation, so
                        // 0.5 becomes 127.5 + 0.5, which is 128.
                        byte r = (byte)((pdfArray.GetElementAsNumber(1) * 255) + 0.5);
                        byte g = (byte)((pdfArray.GetElementAsNumber(2) * 255) + 0.5);
                        byte b = (byte)((pdfArray.GetElementAsNumber(3) * 255) + 0.5);

                        col = new PdfRgbColor(r, g, b);
                    }
                }

                return col;
            }

            set
            {
                if (value != null)
                {
                    // Builds the same layout the getter expects: "/DeviceRGB", then R, G and B
                    // divided by 255.0. A value of 128 is stored as about 0.502 and reads back as
                    // 128.
                    PdfCosArray pdfArray = new PdfCosArray();

                    pdfArray.Add(PdfNames.DeviceRGB);
                    pdfArray.Add(new PdfCosNumber(value.R / 255.0));
                    pdfArray.Add(new PdfCosNumber(value.G / 255.0));
                    pdfArray.Add(new PdfCosNumber(value.B / 255.0));

                    pdfCosDictionary[PdfNames.AC] = pdfArray;
                }
                else
                {
                    // Assigning null sets "/AC" to null.
                    pdfCosDictionary[PdfNames.AC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets 3D rendering face color.
        /// </summary>
        public PdfRgbColor FaceColor
        {
            get
            {
                PdfRgbColor col = null;

                // Uses the same array layout and rounding as AuxiliaryColor, but under "/FC".
                PdfCosArray pdfArray = pdfCosDictionary[PdfNames.FC] as PdfCosArray;

                if (pdfArray != null)
                {
                    if (pdfArray.Length == 4)
                    {
                        byte r = (byte)((pdfArray.GetElementAsNumber(1) * 255) + 0.5);
                        byte g = (byte)((pdfArray.GetElementAsNumber(2) * 255) + 0.5);
                        byte b = (byte)((pdfArray.GetElementAsNumber(3) * 255) + 0.5);

                        col = new PdfRgbColor(r, g, b);
                    }
                }

                return col;
            }

            set
            {
                if (value != null)
                {
                    PdfCosArray pdfArray = new PdfCosArray();

                    pdfArray.Add(PdfNames.DeviceRGB);
                    pdfArray.Add(new PdfCosNumber(value.R / 255.0));
                    pdfArray.Add(new PdfCosNumber(value.G / 255.0));
                    pdfArray.Add(new PdfCosNumber(value.B / 255.0));

                    pdfCosDictionary[PdfNames.FC] = pdfArray;
                }
                else
                {
                    pdfCosDictionary[PdfNames.FC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets 3D rendering mode.
        /// </summary>
        public Pdf3DRenderingMode Mode
        {
            get
            {
                // Starting from Solid means that both a missing "/Subtype" and any unrecognised
                // name read as Solid.
                Pdf3DRenderingMode mode = Pdf3DRenderingMode.Solid;

                string value = pdfCosDictionary.GetKeyValueAsString("/Subtype", "/Solid");

                if (value == "/Solid")
                {
                    mode = Pdf3DRenderingMode.Solid;
                }
                else if (value == "/SolidWireframe")
                {
                    mode = Pdf3DRenderingMode.SolidWireframe;
                }
                else if (value == "/Transparent")
                {
                    mode = Pdf3DRenderingMode.Transparent;
                }
                else if (value == "/TransparentWireframe")
                {
                    mode = Pdf3DRenderingMode.TransparentWireframe;
                }
                else if (value == "/BoundingBox")
                {
                    mode = Pdf3DRenderingMode.BoundingBox;
                }
                else if (value == "/TransparentBoundingBox")
                {
                    mode = Pdf3DRenderingMode.TransparentBoundingBox;
                }
                else if (value == "/TransparentBoundingBoxOutline")
                {
                    mode = Pdf3DRenderingMode.TransparentBoundingBoxOutline;
                }
                else if (value == "/Wireframe")
                {
                    mode = Pdf3DRenderingMode.Wireframe;
                }
                else if (value == "/ShadedWireframe")
                {
                    mode = Pdf3DRenderingMode.ShadedWireframe;
                }
                else if (value == "/HiddenWireframe")
                {
                    mode = Pdf3DRenderingMode.HiddenWireframe;
                }
                else if (value == "/Vertices")
                {
                    mode = Pdf3DRenderingMode.Vertices;
                }
                else if (value == "/ShadedVertices")
                {
                    mode = Pdf3DRenderingMode.ShadedVertices;
                }
                else if (value == "/Illustration")
                {
                    mode = Pdf3DRenderingMode.Illustration;
                }
                else if (value == "/SolidOutline")
                {
                    mode = Pdf3DRenderingMode.SolidOutline;
                }
                else if (value == "/ShadedIllustration")
                {
                    mode = Pdf3DRenderingMode.ShadedIllustration;
                }

                return mode;
            }

            set
            {
                // Builds the name from the enum member's identifier, so SolidWireframe becomes
                // "/SolidWireframe". Each member name must therefore match a string the getter
                // compares against.
                pdfCosDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets opacity of the 3D rendering.
        /// </summary>
        public double Opacity
        {
            get
            {
                // Returns 0.5 when "/O", the opacity key, is absent.
                return pdfCosDictionary.GetKeyValueAsNumber("/O", 0.5);
            }

            set
            {
                // Clamps the value to the range 0 to 1, so 1.3 is stored as 1 and -0.2 as 0.
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 1)
                {
                    value = 1;
                }

                pdfCosDictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets crease value of the 3D rendering in degrees.
        /// </summary>
        public double CreaseValue
        {
            get
            {
                // Returns 45 degrees when "/CV" is absent.
                return pdfCosDictionary.GetKeyValueAsNumber("/CV", 45);
            }

            set
            {
                // Clamps the value to the range 0 to 360 degrees, so 400 is stored as 360.
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 360)
                {
                    value = 360;
                }

                pdfCosDictionary[PdfNames.CV] = new PdfCosNumber(value);
            }
        }
    }
}
