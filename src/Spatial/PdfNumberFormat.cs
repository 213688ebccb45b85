/*
 * Wraps a number-format dictionary and maps each property to one key: /U unit, /C factor, /F
 * fraction mode, /D precision or denominator, /FD, /RT, /RD, /PS, /SS and /O. Getters read the
 * dictionary on each call and fall back to a default when a key is absent. Setters write the COS
 * value straight back. Precision and Denominator share /D, so setting one replaces the other.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial {
	/// <summary>
	/// The NumberFormat dictionary is used to specify the display format of the measured value and appears as a logical element within the array of the X, D, A, T, and S dictionaries of the Measure dictionary. The NumberFormat dictionary includes the unit, conversion, fraction, decimal, and prefix and suffix for the number format.
	/// </summary>
	public class PdfNumberFormat {
		/// <summary>
		/// Either a new dictionary tagged /Type /NumberFormat or one adopted from an existing
		/// document. PdfNumberFormatCollection reaches it through NumberFormatCosDictionary.
		/// </summary>
		PdfCosDictionary cosNumberFormat;

		public PdfNumberFormat() {
			cosNumberFormat = new PdfCosDictionaryContainer();
			cosNumberFormat[PdfNames.Type] = PdfNames.NumberFormat;
		}

		internal PdfNumberFormat(PdfCosDictionary cosNumberFormat) {
			this.cosNumberFormat = cosNumberFormat;
		}

		internal PdfCosDictionary NumberFormatCosDictionary {
			get {
				return cosNumberFormat;
			}
		}

		public string MeasureUnit {
			get {
				return cosNumberFormat.GetKeyValueAsString("/U", null);
			}
			set {
				if (value == null) {
					throw new System.ArgumentNullException("MeasureUnit");
				}

				cosNumberFormat[PdfNames.U] = new PdfCosString(value);
			}
		}

		public double ConversionFactor {
			get {
				// An absent /C reads as 0.
				return cosNumberFormat.GetKeyValueAsNumber("/C", 0);
			}
			set {
				cosNumberFormat[PdfNames.C] = new PdfCosNumber(value);
			}
		}

		public PdfFractionDisplay FractionDisplay {
			get {
				PdfFractionDisplay fractionDisplay = PdfFractionDisplay.Decimal;
				// An absent /F reads as /D, and any name other than /F, /R or /T also gives
				// Decimal.
				string fractionN = cosNumberFormat.GetKeyValueAsString("/F", "/D");
				switch (fractionN) {
					case "/F": {
							fractionDisplay = PdfFractionDisplay.Fraction;
							break;
						}
					case "/R": {
							fractionDisplay = PdfFractionDisplay.Round;
							break;
						}
					case "/T": {
							fractionDisplay = PdfFractionDisplay.Truncate;
							break;
						}
				}

				return fractionDisplay;
			}
			set {
				// A value outside the four listed members writes nothing.
				switch (value) {
					case PdfFractionDisplay.Decimal: {
							cosNumberFormat[PdfNames.F] = PdfNames.D;
							break;
						}
					case PdfFractionDisplay.Fraction: {
							cosNumberFormat[PdfNames.F] = PdfNames.F;
							break;
						}
					case PdfFractionDisplay.Round: {
							cosNumberFormat[PdfNames.F] = PdfNames.R;
							break;
						}
					case PdfFractionDisplay.Truncate: {
							cosNumberFormat[PdfNames.F] = PdfNames.T;
							break;
						}
				}
			}
		}

		public int Precision {
			get {
				// Returns -1 when /D is absent; the stored value may have been written through
				// Denominator.
				return cosNumberFormat.GetKeyValueAsInt("/D", -1);
			}
			set {
				//restrictions based on real implementation: a power of ten (1, 10, 100, ...)
				if (value.ToString(System.Globalization.CultureInfo.InvariantCulture).TrimEnd('0') != "1") {
					throw new System.ArgumentOutOfRangeException("Precision");
				}

				cosNumberFormat[PdfNames.D] = new PdfCosNumber(value);
			}
		}

		public int Denominator {
			get {
				return cosNumberFormat.GetKeyValueAsInt("/D", -1);
			}
			set {
				//restrictions based on real implementation
				if (value == 0) {
					throw new System.ArgumentOutOfRangeException("Denominator");
				}

				// Overwrites any Precision value, since both use /D.
				cosNumberFormat[PdfNames.D] = new PdfCosNumber(value);
			}
		}

		public bool ReduceFraction {
			get {
				// An absent /FD reads as false.
				return cosNumberFormat.GetKeyValueAsBool("/FD", false);
			}
			set {
				cosNumberFormat[PdfNames.FD] = value ? PdfCosBoolean.True : PdfCosBoolean.False;
			}
		}

		public string ThousandsSeparator {
			get {
				return cosNumberFormat.GetKeyValueAsString("/RT", null);
			}
			set {
				// Null sets the entry to null rather than writing an empty string;
				// DecimalSeparator, Prefix and Suffix follow the same rule.
				if (value != null) {
					cosNumberFormat[PdfNames.RT] = new PdfCosString(value);
				} else {
					cosNumberFormat[PdfNames.RT] = null;
				}
			}
		}

		public string DecimalSeparator {
			get {
				return cosNumberFormat.GetKeyValueAsString("/RD", null);
			}
			set {
				if (value != null) {
					cosNumberFormat[PdfNames.RD] = new PdfCosString(value);
				} else {
					cosNumberFormat[PdfNames.RD] = null;
				}
			}
		}

		public string Prefix {
			get {
				return cosNumberFormat.GetKeyValueAsString("/PS", null);
			}
			set {
				if (value != null) {
					cosNumberFormat[PdfNames.PS] = new PdfCosString(value);
				} else {
					cosNumberFormat[PdfNames.PS] = null;
				}
			}
		}

		public string Suffix {
			get {
				return cosNumberFormat.GetKeyValueAsString("/SS", null);
			}
			set {
				if (value != null) {
					cosNumberFormat[PdfNames.SS] = new PdfCosString(value);
				} else {
					cosNumberFormat[PdfNames.SS] = null;
				}
			}
		}

		public bool DisplayMeasureUnitAsPrefix {
			get {
				// /O is the name /P (prefix) or /S (suffix, the default).
				return cosNumberFormat.GetKeyValueAsString("/O", "/S") == "/P";
			}
			set {
				// Writes /P or /S explicitly, even for the default suffix position.
				cosNumberFormat[PdfNames.O] = value ? PdfNames.P : PdfNames.S;
			}
		}
	}
}
