/*
 * Geographic coordinate system: new instances tag their dictionary /Type /GEOGCS, while loaded
 * ones keep the given dictionary as is.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial {
	public class PdfGeographicCoordinateSystem: PdfCoordinateSystem {
		public PdfGeographicCoordinateSystem() {
			cosCoodinateSystem[PdfNames.Type] = PdfNames.GEOGCS;
		}

		internal PdfGeographicCoordinateSystem(PdfCosDictionary cosDictionary) {
			cosCoodinateSystem = cosDictionary;
		}
	}
}
