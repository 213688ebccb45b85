/*
 * Stores a CID font's widths as a sparse map from index to width plus one default.
 * PdfFontMetrics.FromType1FontDescriptor fills both from the font.
 */
namespace Mivoza.Pdf.NetStandard {
	using System.Collections.Generic;
	using Mivoza.Pdf.Graphics;

	internal class CidFontMetrics : PdfFontMetrics {
		private Dictionary<int, double> widths;
		private double defaultWidth;

		internal CidFontMetrics(string name, double ascent, double descent, double leading,
		double capHeight, double xHeight, double stemV, double stemH, double averageWidth,
		double maxWidth, double[] bbox) : base(name, ascent, descent, leading,
		capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, bbox) {
			widths = new Dictionary<int, double>();
		}

		internal Dictionary<int, double> Widths {
			get {
				return widths;
			}
			set {
				widths = value;
			}
		}

		internal double DefaultWidth {
			get {
				return defaultWidth;
			}
			set {
				defaultWidth = value;
			}
		}

		/// <summary>
		/// Indexes missing from the map use DefaultWidth. The result is truncated toward zero, so
		/// 499.9 gives 499.
		/// </summary>
		internal override int GetCharacterWidth(int index) {
			double value = 0;
			if (!widths.TryGetValue(index, out value)) {
				value = defaultWidth;
			}
			return (int)value;
		}
	}
}
