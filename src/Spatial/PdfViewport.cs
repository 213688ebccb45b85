using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a part or all of a page.
    /// This class can be used to specify a rectangular region of a PDF page and optionally establish a local
    /// geospatial coordinate system by providing a measure dictionary for that region of the page.
    /// </summary>
    public class PdfViewport
    {
        private PdfCosDictionary _cosViewport;
        private PdfStandardRectangle _bounds;
        private PdfMeasure _measure;
        private PdfPointData _pointData;

        /// <summary>
        /// Initializes new instance of PdfViewport class.
        /// </summary>
        public PdfViewport()
        {
            _cosViewport = new PdfCosDictionaryContainer();
            _cosViewport[Core.PdfNames.Type] = Core.PdfNames.Viewport;
            // Zero bounds are set through the property so that BBox is always written, even before
            // the caller gives real bounds.
            this.Bounds = new PdfStandardRectangle(0, 0, 0, 0);
        }

        internal PdfViewport(PdfCosDictionary cosViewport)
        {
            _cosViewport = cosViewport;
            // Parts of a loaded dictionary that are missing or of the wrong type leave the
            // matching field null; Bounds can therefore be null only for loaded viewports.
            PdfCosArray bBoxArray = _cosViewport[Core.PdfNames.BBox] as PdfCosArray;
            if (bBoxArray != null)
            {
                _bounds = new PdfStandardRectangle();
                // The rectangle wraps the existing array, so changes to Bounds edit the loaded
                // viewport in place.
                _bounds.CosArray = bBoxArray;
            }
            PdfCosDictionary cosMeasure = _cosViewport[Core.PdfNames.Measure] as PdfCosDictionary;
            if (cosMeasure != null)
            {
                // The concrete measure type is chosen from the stored dictionary.
                _measure = PdfMeasure.CreateMeasure(cosMeasure);
            }
            PdfCosDictionary cosPtData = _cosViewport[Core.PdfNames.PtData] as PdfCosDictionary;
            if (cosPtData != null)
            {
                _pointData = new PdfPointData(cosPtData);
            }
        }

        internal PdfCosDictionary ViewportCosDictionary
        {
            get
            {
                return _cosViewport;
            }
        }

        /// <summary>
        /// Gets or sets bounds of the viewport.
        /// </summary>
        public PdfStandardRectangle Bounds 
        {
            get
            {
                return _bounds;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Bounds");
                }
                _bounds = value;
                // The rectangle's own array is stored, so later changes to the rectangle are
                // reflected here.
                _cosViewport[Core.PdfNames.BBox] = value.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets name, suitable for display in a viewer user interface.
        /// </summary>
        public string Name
        {
            get
            {
                return _cosViewport.GetKeyValueAsString("/Name", null);
            }
            set
            {
                // Null removes the name key instead of storing an empty string.
                if (value != null)
                {
                    _cosViewport[Core.PdfNames.Name] = new PdfCosString(value);
                }
                else
                {
                    _cosViewport[Core.PdfNames.Name] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets geospatial coordinate system for the page region.
        /// </summary>
        public PdfMeasure Measure
        {
            get
            {
                return _measure;
            }
            set
            {
                _measure = value;
                if (_measure != null)
                {
                    // The measure's dictionary is shared, not copied; one measure given to two
                    // viewports is one object in both.
                    _cosViewport[Core.PdfNames.Measure] = _measure.MeasureCosDictionary;
                }
                else
                {
                    _cosViewport[Core.PdfNames.Measure] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets point data object.
        /// </summary>
        public PdfPointData PointData
        {
            get
            {
                return _pointData;
            }
            set
            {
                _pointData = value;
                if (_pointData != null)
                {
                    _cosViewport[Core.PdfNames.PtData] = _pointData.PointDataCosDictionary;
                }
                else
                {
                    _cosViewport[Core.PdfNames.PtData] = null;
                }
            }
        }
    }
}
