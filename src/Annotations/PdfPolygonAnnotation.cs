using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;


// PDF...Annotation class family:
// Implements annotation identified by subtype Polygon.
namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Polygon uses the polyline machinery with subtype /Polygon, so the path is closed.
    /// </summary>
    public class PdfPolygonAnnotation : PdfPolylineAnnotation
    {
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member 'type'
        /// <summary>
        /// Creates new instance of polygon annotation
        /// </summary>
        public PdfPolygonAnnotation():base()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Polygon;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
            // The default color is red in RGB, set before the first appearance build so it is
            // drawn.
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1.0, 0.0, 0.0 });
            annotationType = PdfAnnotationType.Polygon;
            // An appearance is generated immediately so a new polygon has an /AP even before any
            // vertices change.
            CreateAppearanceStream();
        }

        /// <summary>
        /// Creates new polygon annotation using destination PDF dictionary
        /// </summary>
        internal PdfPolygonAnnotation(PdfCosDictionary dictionary):base(dictionary)
        {
            // Loaded dictionaries keep their existing /AP. No appearance is rebuilt here.
            annotationType = PdfAnnotationType.Polygon;
        }
    }
#pragma warning restore 1591 // Missing XML comment for publicly visible type or member 'type'
}
