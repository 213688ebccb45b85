/*
 * Represents a rectilinear measure dictionary, with Subtype RL, held in the cosMeasure field
 * inherited from PdfMeasure. The six number-format collections are cached in fields and mirrored
 * under the keys X, Y, D, A, T and S. The loading constructor fills the fields from the
 * dictionary, each setter updates its field and its key together, and each getter returns only the
 * field. As a result, a key changed directly in the dictionary later is not seen by these getters.
 * ScaleRatio, Origin and CXY read the dictionary directly on each call.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a rectilinear measurement.
    /// </summary>
    public class PdfRectilinearMeasure : PdfMeasure
    {
        /// <summary>
        /// Set by the setters, or by the loading constructor from the arrays the dictionary holds.
        /// </summary>
        private PdfNumberFormatCollection _x;
        /// <summary>
        /// These five fields follow the same rule as _x, each tied to its own key.
        /// </summary>
        private PdfNumberFormatCollection _y;
        private PdfNumberFormatCollection _distance;
        private PdfNumberFormatCollection _area;
        private PdfNumberFormatCollection _angle;
        private PdfNumberFormatCollection _slope;

        /// <summary>
        /// Initializes new instance of PdfRectilinearMeasure class.
        /// </summary>
        public PdfRectilinearMeasure()
        {
            cosMeasure[Core.PdfNames.Subtype] = Core.PdfNames.RL;
        }

        internal PdfRectilinearMeasure(PdfCosDictionary cosRectilinearMeasure)
        {
            // The dictionary must be assigned before the loads, because LoadFormats reads from
            // cosMeasure.
            cosMeasure = cosRectilinearMeasure;
            _x = LoadFormats(Core.PdfNames.X);
            _y = LoadFormats(Core.PdfNames.Y);
            _distance = LoadFormats(Core.PdfNames.D);
            _area = LoadFormats(Core.PdfNames.A);
            _angle = LoadFormats(Core.PdfNames.T);
            _slope = LoadFormats(Core.PdfNames.S);
        }

        /// <summary>
        /// Returns null when the key is missing or does not hold an array, so an absent format
        /// stays null, as in a new instance.
        /// </summary>
        private PdfNumberFormatCollection LoadFormats(PdfCosName key)
        {
            PdfCosArray cosFormats = cosMeasure[key] as PdfCosArray;
            return cosFormats != null ? new PdfNumberFormatCollection(cosFormats) : null;
        }

        /// <summary>
        /// Gets or sets scale ratio.
        /// </summary>
        public string ScaleRatio
        {
            get
            {
                // Returns null when R is missing.
                return cosMeasure.GetKeyValueAsString("/R", null);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ScaleRatio");
                }
                cosMeasure[Core.PdfNames.R] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets X axis format.
        /// </summary>
        public PdfNumberFormatCollection X
        {
            get
            {
                return _x;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("X");
                }
                // The field and the key are set together, so the getter and the dictionary agree.
                _x = value;
                cosMeasure[Core.PdfNames.X] = _x.NumberFormatsCosArray;
            }
        }

        /// <summary>
        /// Gets or sets Y axis format.
        /// </summary>
        public PdfNumberFormatCollection Y
        {
            get
            {
                return _y;
            }
            set
            {
                // Unlike X, Distance and Area, a null value is allowed here and is written to the
                // key as null.
                _y = value;
                if (_y != null)
                {
                    cosMeasure[Core.PdfNames.Y] = _y.NumberFormatsCosArray;
                }
                else
                {
                    cosMeasure[Core.PdfNames.Y] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets distance formats.
        /// </summary>
        public PdfNumberFormatCollection Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Distance");
                }
                _distance = value;
                cosMeasure[Core.PdfNames.D] = _distance.NumberFormatsCosArray;
            }
        }

        /// <summary>
        /// Gets or sets area formats.
        /// </summary>
        public PdfNumberFormatCollection Area
        {
            get
            {
                return _area;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Area");
                }
                _area = value;
                cosMeasure[Core.PdfNames.A] = _area.NumberFormatsCosArray;
            }
        }

        /// <summary>
        /// Gets or sets angle formats.
        /// </summary>
        public PdfNumberFormatCollection Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                // Null is allowed here and is written to the T key.
                _angle = value;
                if (_angle != null)
                {
                    cosMeasure[Core.PdfNames.T] = _angle.NumberFormatsCosArray;
                }
                else
                {
                    cosMeasure[Core.PdfNames.T] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets slope formats
        /// </summary>
        public PdfNumberFormatCollection Slope
        {
            get
            {
                return _slope;
            }
            set
            {
                // Null is allowed here and is written to the S key.
                _slope = value;
                if (_slope != null)
                {
                    cosMeasure[Core.PdfNames.S] = _slope.NumberFormatsCosArray;
                }
                else
                {
                    cosMeasure[Core.PdfNames.S] = null;
                }
            }
        }

        /// <summary>
        /// Gets measure origin.
        /// </summary>
        public PdfPoint Origin
        {
            get
            {
                PdfPoint result = null;
                PdfCosArray cosOrigin = cosMeasure[Core.PdfNames.O] as PdfCosArray;
                if (cosOrigin != null)
                {
                    double[] originValue = cosOrigin.ToDoubleArray();
                    // Only an array of exactly two numbers gives a point. For example, [10 20]
                    // gives (10, 20), while [10] or [10 20 30] gives null.
                    if (originValue.Length == 2)
                    {
                        result = new PdfPoint(originValue[0], originValue[1]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets or sets display value for X and Y axes.
        /// </summary>
        public double CXY
        {
            get
            {
                // Returns 0 when CXY is missing, so a missing entry reads the same as a stored
                // zero.
                return cosMeasure.GetKeyValueAsNumber("/CXY", 0d);
            }
            set
            {
                // A number is always written, even 0, so after any set the key is present.
                cosMeasure[Core.PdfNames.CXY] = new PdfCosNumber(value);
            }
        }
    }
}
