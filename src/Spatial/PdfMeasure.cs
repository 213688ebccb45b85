using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial {
	/// <summary>
	/// The Measure dictionary contains the definitions and specifications for measuring distances, angles, areas, and so forth. This includes linear distance, diagonal distance, angle, slope, and so forth as well as coordinate system support for precise geospatial measurement alignment with such data sources as Google maps or national datasets.
	/// </summary>
	public abstract class PdfMeasure {
		protected PdfCosDictionary cosMeasure;

		/// <summary>
		/// Initializes a new instance of the PdfMeasure class.
		/// </summary>
		public PdfMeasure() {
			// The base dictionary is typed /Measure; subclasses add the Subtype.
			cosMeasure = new PdfCosDictionaryContainer();
			cosMeasure[PdfNames.Type] = PdfNames.Measure;
		}

		internal PdfCosDictionary MeasureCosDictionary {
			get {
				return cosMeasure;
			}
			set {
				cosMeasure = value;
			}
		}

		/// <summary>
		/// /GEO and /RL subtypes produce an object; any other or missing subtype returns null.
		/// </summary>
		internal static PdfMeasure CreateMeasure(PdfCosDictionary cosDictionary) {
			PdfMeasure measure = null;
			PdfCosName subtype = cosDictionary[PdfNames.Subtype] as PdfCosName;

			if (subtype != null) {
				if (subtype.Value == "/GEO") {
					measure = new PdfGeospatialMeasure(cosDictionary);
				}
				else if (subtype.Value == "/RL") {
					measure = new PdfRectilinearMeasure(cosDictionary);
				}
			}

			return measure;
		}
	}
}
