/*
 * Presents a geospatial measure dictionary (/Subtype /GEO) as typed properties: bounds, local and
 * geographic point lists, the two coordinate systems and preferred display units. Every getter
 * reads cosMeasure at call time, except the coordinate systems. Those are parsed once in the
 * loading constructor and cached in fields, which the setters keep in step with /GCS and /DCS.
 * Point lists are flattened into number arrays of pairs, and /GPTS stores each pair in Y,X order.
 * The three unit properties share one /PDU array, whose slots 0, 1 and 2 hold the distance, area
 * and angle units.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial {
	public class PdfGeospatialMeasure: PdfMeasure {
		/// <summary>
		/// Cached wrapper for /GCS; null when the entry is absent or its /Type is neither /GEOGCS
		/// nor /PROJCS.
		/// </summary>
		PdfCoordinateSystem coordinateSystem;
		/// <summary>
		/// Cached wrapper for /DCS, exposed as DisplayCoordinateSystem.
		/// </summary>
		PdfCoordinateSystem dataCoordinateSystem;

		public PdfGeospatialMeasure(): base() {
			cosMeasure[PdfNames.Subtype] = PdfNames.GEO;
		}

		internal PdfGeospatialMeasure(PdfCosDictionary cosDictionary) {
			// The implicit base constructor first builds a fresh /Type /Measure dictionary, and
			// this assignment discards it in favour of the loaded one.
			cosMeasure = cosDictionary;

			// An entry that is not a dictionary leaves the field null.
			PdfCosDictionary coodinateSystemD = cosDictionary[PdfNames.GCS] as PdfCosDictionary;
			if (coodinateSystemD != null) {
				coordinateSystem = PdfCoordinateSystem.CreateCoordinateSystem(coodinateSystemD);
			}

			coodinateSystemD = cosDictionary[PdfNames.DCS] as PdfCosDictionary;
			if (coodinateSystemD != null) {
				dataCoordinateSystem = PdfCoordinateSystem.CreateCoordinateSystem(coodinateSystemD);
			}
		}

		public PdfPoint[] Bounds {
			get {
				PdfPoint[] bounds = null;

				PdfCosArray boundsA = cosMeasure[PdfNames.Bounds] as PdfCosArray;
				if (boundsA != null) {
					double[] boundsN = boundsA.ToDoubleArray();
					// Numbers are read as (X, Y) pairs, and an odd count drops the last number: 5
					// numbers give 2 points.
					bounds = new PdfPoint[boundsN.Length / 2];

					for (int i = 0; i < bounds.Length; i++) {
						bounds[i] = new PdfPoint(boundsN[2 * i], boundsN[2 * i + 1]);
					}
				}

				return bounds;
			}
			set {
				if (value != null) {
					double[] boundsN = new double[2 * value.Length];
					for (int i = 0; i < value.Length; i++) {
						// A null point is written as (0, 0), since a new double array starts
						// zeroed.
						if (value[i] != null) {
							boundsN[2 * i] = value[i].X;
							boundsN[2 * i + 1] = value[i].Y;
						}
					}

					// Replaces the whole /Bounds array; a null value sets the entry to null
					// instead.
					cosMeasure[PdfNames.Bounds] = new PdfCosArray(boundsN);

				} else {
					cosMeasure[PdfNames.Bounds] = null;
				}
			}
		}

		public PdfCoordinateSystem CoordinateSystem {
			get {
				return coordinateSystem;
			}
			set {
				// Unlike DisplayCoordinateSystem, this coordinate system cannot be cleared.
				if (value == null) {
					throw new ArgumentNullException("CoordinateSystem");
				}

				coordinateSystem = value;
				// The field and the /GCS entry are updated together, so the getter and the
				// dictionary agree.
				cosMeasure[PdfNames.GCS] = coordinateSystem.CoordinateSystemCosDictionary;
			}
		}

		public PdfCoordinateSystem DisplayCoordinateSystem {
			get {
				return dataCoordinateSystem;
			}
			set {
				dataCoordinateSystem = value;

				if (dataCoordinateSystem != null) {
					cosMeasure[PdfNames.DCS] = dataCoordinateSystem.CoordinateSystemCosDictionary;
				} else {
					cosMeasure[PdfNames.DCS] = null;
				}
			}
		}

		public PdfPreferredDisplayUnit PreferredDistanceDisplayUnit {
			get {
				// Metre is returned when /PDU is missing or empty, or when its first element is a
				// name not listed here.
				PdfPreferredDisplayUnit pmUnit = PdfPreferredDisplayUnit.Metre;

				PdfCosArray pduA = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (pduA != null) {
					if (pduA.Length > 0) {
						string pduS = pduA.GetElementAsString(0);
						if (pduS == "/M") {
							pmUnit = PdfPreferredDisplayUnit.Metre;
						} else if (pduS == "/KM") {
							pmUnit = PdfPreferredDisplayUnit.Kilometre;
						} else if (pduS == "/FT") {
							pmUnit = PdfPreferredDisplayUnit.Foot;
						} else if (pduS == "/USFT") {
							pmUnit = PdfPreferredDisplayUnit.USFoot;
						} else if (pduS == "/MI") {
							pmUnit = PdfPreferredDisplayUnit.Mile;
						} else if (pduS == "/NM") {
							pmUnit = PdfPreferredDisplayUnit.NauticalMile;
						}
					}
				}

				return pmUnit;
			}
			set {
				// The range check treats the enum values from Metre to NauticalMile as the
				// distance group, so area and angle units are rejected.
				if (value < PdfPreferredDisplayUnit.Metre || value > PdfPreferredDisplayUnit.NauticalMile) {
					throw new ArgumentOutOfRangeException("PreferredDistanceDisplayUnit");
				}

				PdfCosArray pduA = cosMeasure[PdfNames.PDU] as PdfCosArray;
				// Without a /PDU array, one is created with /M, /SQM and /DEG, so the other two
				// slots also hold a unit.
				if (pduA == null) {
					pduA = new PdfCosArray();
					pduA.Add(PdfNames.M);
					pduA.Add(PdfNames.SQM);
					pduA.Add(PdfNames.DEG);
					cosMeasure[PdfNames.PDU] = pduA;
				}

				// Pads a short existing array with nulls so the index write below is in range: a
				// one-element array gains two nulls.
				while (pduA.Length < 3) {
					pduA.Add(PdfCosNull.SharedInstance);
				}

				PdfCosObject su = PdfCosNull.SharedInstance;
				if (value == PdfPreferredDisplayUnit.Metre) {
					su = PdfNames.M;
				} else if (value == PdfPreferredDisplayUnit.Kilometre) {
					su = PdfNames.KM;
				} else if (value == PdfPreferredDisplayUnit.Foot) {
					su = PdfNames.FT;
				} else if (value == PdfPreferredDisplayUnit.USFoot) {
					su = PdfNames.USFT;
				} else if (value == PdfPreferredDisplayUnit.Mile) {
					su = PdfNames.MI;
				} else if (value == PdfPreferredDisplayUnit.NauticalMile) {
					su = PdfNames.NM;
				}
				// Only slot 0 changes; the area and angle slots keep what they held.
				pduA[0] = su;
			}
		}

		public PdfPreferredDisplayUnit PreferredAreaDisplayUnit {
			get {
				// Reads slot 1 of /PDU; a missing array or an unlisted name yields SquareMetre.
				PdfPreferredDisplayUnit pmUnit = PdfPreferredDisplayUnit.SquareMetre;

				PdfCosArray pduA = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (pduA != null) {
					if (pduA.Length > 0) {
						string pduS = pduA.GetElementAsString(1);
						if (pduS == "/SQM") {
							pmUnit = PdfPreferredDisplayUnit.SquareMetre;
						} else if (pduS == "/HA") {
							pmUnit = PdfPreferredDisplayUnit.Hectare;
						} else if (pduS == "/SQKM") {
							pmUnit = PdfPreferredDisplayUnit.SquareKilometre;
						} else if (pduS == "/SQFT") {
							pmUnit = PdfPreferredDisplayUnit.SquareUSFoot;
						} else if (pduS == "/A") {
							pmUnit = PdfPreferredDisplayUnit.Acre;
						} else if (pduS == "/SQMI") {
							pmUnit = PdfPreferredDisplayUnit.SquareMile;
						}
					}
				}

				return pmUnit;
			}
			set {
				if (value < PdfPreferredDisplayUnit.SquareMetre || value > PdfPreferredDisplayUnit.SquareMile) {
					throw new ArgumentOutOfRangeException("PreferredAreaDisplayUnit");
				}

				PdfCosArray pduA = cosMeasure[PdfNames.PDU] as PdfCosArray;
				if (pduA == null) {
					pduA = new PdfCosArray();
					pduA.Add(PdfNames.M);
					pduA.Add(PdfNames.SQM);
					pduA.Add(PdfNames.DEG);
					cosMeasure[PdfNames.PDU] = pduA;
				}

				while (pduA.Length < 3) {
					pduA.Add(PdfCosNull.SharedInstance);
				}

				PdfCosObject su = PdfCosNull.SharedInstance;
				if (value == PdfPreferredDisplayUnit.SquareMetre) {
					su = PdfNames.SQM;
				} else if (value == PdfPreferredDisplayUnit.Hectare) {
					su = PdfNames.HA;
				} else if (value == PdfPreferredDisplayUnit.SquareKilometre) {
					su = PdfNames.SQKM;
				} else if (value == PdfPreferredDisplayUnit.SquareUSFoot) {
					su = PdfNames.SQFT;
				} else if (value == PdfPreferredDisplayUnit.Acre) {
					su = PdfNames.A;
				} else if (value == PdfPreferredDisplayUnit.SquareMile) {
					su = PdfNames.SQMI;
				}
				// Only slot 1, the area unit, is replaced.
				pduA[1] = su;
			}
		}

		public PdfPreferredDisplayUnit PreferredAngularDisplayUnit {
			get {
				PdfPreferredDisplayUnit pmUnit = PdfPreferredDisplayUnit.Degree;

				PdfCosArray pduA = cosMeasure[PdfNames.PDU] as PdfCosArray;

				if (pduA != null) {
					if (pduA.Length > 0) {
						// Slot 2 holds the angle unit; only /DEG and /GRD are recognized, and
						// anything else gives Degree.
						string pduS = pduA.GetElementAsString(2);
						if (pduS == "/DEG") {
							pmUnit = PdfPreferredDisplayUnit.Degree;
						} else if (pduS == "/GRD") {
							pmUnit = PdfPreferredDisplayUnit.Grad;
						}
					}
				}

				return pmUnit;
			}
			set {
				if (value < PdfPreferredDisplayUnit.Degree || value > PdfPreferredDisplayUnit.Grad) {
					throw new ArgumentOutOfRangeException("PreferredAngularDisplayUnit");
				}

				PdfCosArray pduA = cosMeasure[PdfNames.PDU] as PdfCosArray;
				if (pduA == null) {
					pduA = new PdfCosArray();
					pduA.Add(PdfNames.M);
					pduA.Add(PdfNames.SQM);
					pduA.Add(PdfNames.DEG);
					cosMeasure[PdfNames.PDU] = pduA;
				}

				while (pduA.Length < 3) {
					pduA.Add(PdfCosNull.SharedInstance);
				}

				PdfCosObject su = PdfCosNull.SharedInstance;
				if (value == PdfPreferredDisplayUnit.Degree) {
					su = PdfNames.DEG;
				} else if (value == PdfPreferredDisplayUnit.Grad) {
					su = PdfNames.GRD;
				}
				// Only slot 2, the angle unit, is replaced.
				pduA[2] = su;
			}
		}

		public PdfPoint[] GeographicPoints {
			get {
				PdfPoint[] coordinates = null;

				PdfCosArray gptsA = cosMeasure[PdfNames.GPTS] as PdfCosArray;
				if (gptsA != null) {
					double[] boundsN = gptsA.ToDoubleArray();
					coordinates = new PdfPoint[boundsN.Length / 2];

					for (int i = 0; i < coordinates.Length; i++) {
						// /GPTS stores each pair Y first, so the numbers are swapped back: [20,
						// 10] becomes the point X=10, Y=20.
						coordinates[i] = new PdfPoint(boundsN[2 * i + 1], boundsN[2 * i]);
					}
				}

				return coordinates;
			}
			set {
				// Unlike Bounds and LocalPoints, null is rejected rather than clearing the entry.
				if (value == null) {
					throw new ArgumentNullException("GeographicPoints");
				}

				double[] boundsN = new double[2 * value.Length];
				for (int i = 0; i < value.Length; i++) {
					if (value[i] != null) {
						// Y is written before X, matching the swap in the getter.
						boundsN[2 * i] = value[i].Y;
						boundsN[2 * i + 1] = value[i].X;
					}
				}

				cosMeasure[PdfNames.GPTS] = new PdfCosArray(boundsN);
			}
		}

		public PdfPoint[] LocalPoints {
			get {
				PdfPoint[] points = null;

				PdfCosArray lptsA = cosMeasure[PdfNames.LPTS] as PdfCosArray;
				if (lptsA != null) {
					double[] pointsN = lptsA.ToDoubleArray();
					// Pairs are read as (X, Y), the same as Bounds, and an odd trailing number is
					// ignored.
					points = new PdfPoint[pointsN.Length / 2];

					for (int i = 0; i < points.Length; i++) {
						points[i] = new PdfPoint(pointsN[2 * i], pointsN[2 * i + 1]);
					}
				}

				return points;
			}
			set {
				if (value != null) {
					double[] pointsN = new double[2 * value.Length];
					for (int i = 0; i < value.Length; i++) {
						if (value[i] != null) {
							pointsN[2 * i] = value[i].X;
							pointsN[2 * i + 1] = value[i].Y;
						}
					}

					// Null points inside the array become (0, 0); a null array sets /LPTS to null.
					cosMeasure[PdfNames.LPTS] = new PdfCosArray(pointsN);
				} else {
					cosMeasure[PdfNames.LPTS] = null;
				}
			}
		}
	}

}
