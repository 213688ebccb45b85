/*
 * Wraps a 3D projection dictionary, translating enum and number properties to and from the names
 * and numbers stored under "/Subtype", "/CS", "/F", "/N", "/FOV", "/OS", "/PS" and "/OB". Every
 * property reads or writes the dictionary at the time of access and keeps no other state. The
 * public constructor builds a perspective projection with automatic near/far clipping and a 90
 * degree field of view, while the internal constructor wraps an existing dictionary unchanged.
 * Scaling picks its key from Type, so Type should be set before Scaling.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Defines the 3D view projection object.
    /// </summary>
    public class Pdf3DProjection
    {
        private PdfCosDictionary pdfCosDictionary;

        /// <summary>
        /// Creates new instance of Pdf3DProjection object.
        /// </summary>
        public Pdf3DProjection()
        {
            pdfCosDictionary = new PdfCosDictionaryContainer();
            pdfCosDictionary[PdfNames.Subtype] = new PdfCosString("/P");
            pdfCosDictionary[PdfNames.CS] = new PdfCosString("/ANF");
            pdfCosDictionary[PdfNames.FOV] = new PdfCosNumber(90);
        }

        internal Pdf3DProjection(PdfCosDictionary pdfDictionary)
        {
            pdfCosDictionary = pdfDictionary;
        }

        /// <summary>
        /// Gives other types in the assembly the backing dictionary, so it can be placed inside a
        /// larger structure.
        /// </summary>
        internal PdfCosDictionary ProjectionCosDictionary
        {
            get { return pdfCosDictionary; }
        }

        /// <summary>
        /// Gets or sets type of the projection.
        /// </summary>
        public Pdf3DProjectionType Type
        {
            get
            {
                // A missing "/Subtype" defaults to "/O", so such a dictionary reads as
                // orthographic, and any value other than "/O" reads as perspective.
                string value = pdfCosDictionary.GetKeyValueAsString("/Subtype", "/O");
                if (value == "/O")
                {
                    return Pdf3DProjectionType.Orthographic;
                }

                return Pdf3DProjectionType.Perspective;
            }

            set
            {
                string textValue = value == Pdf3DProjectionType.Perspective ? "/P" : "/O";
                pdfCosDictionary[PdfNames.Subtype] = new PdfCosString(textValue);
            }
        }

        /// <summary>
        /// Gets or sets clipping style used during projection.
        /// </summary>
        public Pdf3DProjectionClippingStyle ClippingStyle
        {
            get
            {
                // A missing "/CS" reads as automatic, and any other value, including an
                // unrecognised one, reads as explicit.
                string value = pdfCosDictionary.GetKeyValueAsString("/CS", "/ANF");
                if (value == "/ANF")
                {
                    return Pdf3DProjectionClippingStyle.AutomaticNearFar;
                }

                return Pdf3DProjectionClippingStyle.ExplicitNearFar;
            }

            set
            {
                string textValue = value == Pdf3DProjectionClippingStyle.AutomaticNearFar ? "/ANF" : "/XNF";
                pdfCosDictionary[PdfNames.CS] = new PdfCosString(textValue);
            }
        }

        /// <summary>
        /// Gets or sets the distance of the far clipping plane from the camera.
        /// </summary>
        public double FarClippingDistance
        {
            get 
            { 
                // Returns 0 when "/F" is absent.
                return pdfCosDictionary.GetKeyValueAsNumber("/F", 0);
            }

            set { pdfCosDictionary[PdfNames.F] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the distance of the near clipping plane from the camera.
        /// </summary>
        public double NearClippingDistance
        {
            get 
            { 
                return pdfCosDictionary.GetKeyValueAsNumber("/N", 0);
            }

            set { pdfCosDictionary[PdfNames.N] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the field of view of the camera.
        /// </summary>
        public double FieldOfView
        {
            get 
            {
                // Returns 0 when "/FOV" is absent, even though the public constructor writes 90.
                return pdfCosDictionary.GetKeyValueAsNumber("/FOV", 0);
            }

            set
            {
                // Clamps the angle to the range 0 to 180, so 200 is stored as 180 and -5 as 0.
                if (value > 180)
                {
                    value = 180;
                }

                if (value < 0)
                {
                    value = 0;
                }

                pdfCosDictionary[PdfNames.FOV] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets scale (zoom) which is applied to projection.
        /// </summary>
        public double Scaling
        {
            get
            {
                // The same property maps to "/OS" for orthographic and "/PS" for perspective.
                // After Type is changed, the getter reads the other key, which may be absent and
                // yield 0.
                if (Type == Pdf3DProjectionType.Orthographic)
                {
                    return pdfCosDictionary.GetKeyValueAsNumber("/OS", 0);
                }

                return pdfCosDictionary.GetKeyValueAsNumber("/PS", 0);
            }

            set
            {
                // Negative values are clamped to 0, and there is no upper bound.
                if (value < 0)
                {
                    value = 0;
                }

                if (Type == Pdf3DProjectionType.Orthographic)
                {
                    pdfCosDictionary[PdfNames.OS] = new PdfCosNumber(value);
                }
                else
                {
                    pdfCosDictionary[PdfNames.PS] = new PdfCosNumber(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets strategy used to scale the orthographic projection.
        /// </summary>
        public Pdf3DProjectionOrthoScaleStrategy OrthoScaleStrategy
        {
            get
            {
                // A missing or unrecognised "/OB" reads as Absolute.
                Pdf3DProjectionOrthoScaleStrategy strategy = Pdf3DProjectionOrthoScaleStrategy.Absolute;

                string value = pdfCosDictionary.GetKeyValueAsString("/OB", "");

                if (value == "/W")
                {
                    strategy = Pdf3DProjectionOrthoScaleStrategy.Width;
                }
                else if (value == "/H")
                {
                    strategy = Pdf3DProjectionOrthoScaleStrategy.Height;
                }
                else if (value == "/Min")
                {
                    strategy = Pdf3DProjectionOrthoScaleStrategy.Min;
                }
                else if (value == "/Max")
                {
                    strategy = Pdf3DProjectionOrthoScaleStrategy.Max;
                }

                return strategy;
            }

            set 
            {
                // Any enum value without a case below, including Absolute, is written as
                // "/Absolute".
                string scaleString = "/Absolute";

                switch (value)
                {
                    case Pdf3DProjectionOrthoScaleStrategy.Width:
                        scaleString = "/W";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Height:
                        scaleString = "/H";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Min:
                        scaleString = "/Min";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Max:
                        scaleString = "/Max";
                        break;
                }

                pdfCosDictionary[PdfNames.OB] = PdfNames.GetMatchingName(scaleString);
            }
        }
    }
}
