/*
 * Wraps a PDF coordinate-system dictionary and exposes its EPSG code and well-known text as typed
 * properties. The public constructor starts from an empty dictionary. CreateCoordinateSystem
 * instead picks a subclass from the dictionary's /Type name (/GEOGCS or /PROJCS), and that
 * subclass adopts the given dictionary as its backing store.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial {
	/// <summary>
	/// Base class for the coordinate systems used by geospatial measures.
	/// </summary>
	public abstract class PdfCoordinateSystem {
		/// <summary>
		/// Backing dictionary. Subclass constructors may replace it, and PdfGeospatialMeasure
		/// stores it under /GCS or /DCS through CoordinateSystemCosDictionary.
		/// </summary>
		protected PdfCosDictionary cosCoodinateSystem;

		/// <summary>
		/// Initializes a new instance of the PdfCoordinateSystem class.
		/// </summary>
		public PdfCoordinateSystem() {
			cosCoodinateSystem = new PdfCosDictionary();
		}

		internal PdfCosDictionary CoordinateSystemCosDictionary {
			get {
				return cosCoodinateSystem;
			}
		}

		public int EPSG {
			get {
				// A missing /EPSG entry reads as the fallback 0.
				return cosCoodinateSystem.GetKeyValueAsInt("/EPSG", 0);
			}
			set {
				cosCoodinateSystem[PdfNames.EPSG] = new PdfCosNumber(value);
			}
		}

		public string WellKnownText {
			get {
				return cosCoodinateSystem.GetKeyValueAsString("/WKT", null);
			}
			set {
				if (value != null) {
					cosCoodinateSystem[PdfNames.WKT] = new PdfCosString(value);
				} else {
					cosCoodinateSystem[PdfNames.WKT] = null;
				}
			}
		}

		internal static PdfCoordinateSystem CreateCoordinateSystem(PdfCosDictionary cosDictionary) {
			PdfCoordinateSystem cs = null;
			// A missing /Type, or one that is not a name, leaves cs null, as does any name other
			// than the two checked below, so callers get null.
			PdfCosName type = cosDictionary[PdfNames.Type] as PdfCosName;

			if (type != null) {
				if (type.Value == "/GEOGCS") {
					cs = new PdfGeographicCoordinateSystem(cosDictionary);
				} else if (type.Value == "/PROJCS") {
					cs = new PdfProjectedCoordinateSystem(cosDictionary);
				}
			}

			return cs;
		}
	}
}
