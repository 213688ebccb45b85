/*
 * Wraps a form XObject that serves as an annotation's normal appearance, built either at a given
 * size or over a stream loaded from a file. Setting the rotation rewrites the stream's /Matrix so
 * that the /BBox, read as llx, lly, urx, ury, is turned and then shifted back to start at the
 * origin.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents annotation appearance visual object.
    /// </summary>
    public class PdfAnnotationAppearance : PdfFormXObject
    {
        /// <summary>
        /// Constructs new instance of PdfAnnotationAppearance.
        /// </summary>
        /// <param name="width">The width of visual object representing this annotation appearance.</param>
        /// <param name="height">The height of visual object representing this annotation appearance.</param>
        public PdfAnnotationAppearance(double width, double height)
            : base(width, height)
        {
        }

        internal PdfAnnotationAppearance(PdfCosStream cosStream) : base(cosStream)
        {                
        }

        internal virtual int AppearanceRotation
        {
            get
            {
                // No rotation is stored, so the getter returns 0; the setter's only effect is the
                // /Matrix it writes.
                return 0;
            }

            set
            {
                double[] bboxArray = (this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray).ToDoubleArray();
                double[] matrix = null;

                switch (value)
                {
                    case 0:
                        // No turn; only moves the box's lower-left corner to the origin.
                        matrix = new double[] { 1, 0, 0, 1, -bboxArray[0], -bboxArray[1] };
                        break;

                    case 90:
                    case -270:
                        // With BBox [0 0 100 50] this gives [0 1 -1 0 50 0]: (0,0) maps to (50,0)
                        // and (100,50) maps to (0,100), so the result spans 0..50 by 0..100.
                        matrix = new double[] { 0, 1, -1, 0, bboxArray[3], -bboxArray[0] };
                        break;

                    case 180:
                    case -180:
                        matrix = new double[] { -1, 0, 0, -1, bboxArray[2], bboxArray[3] };
                        break;

                    case 270:
                    case -90:
                        matrix = new double[] { 0, -1, 1, 0, -bboxArray[1], bboxArray[2] };
                        break;
                }

                this.ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(matrix);
            }
        }
    }
}
