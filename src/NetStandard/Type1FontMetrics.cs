/*
 * Stores a simple font's widths as an array indexed by character code.
 */
namespace Mivoza.Pdf.NetStandard {
	using Mivoza.Pdf.Graphics;

	internal class Type1FontMetrics : PdfFontMetrics {
		private int[] widths;

		internal Type1FontMetrics(string name, double ascent, double descent,
		double leading, double capHeight, double xHeight, double stemV,
		double stemH, double averageWidth, double maxWidth, double[] bbox) : base(name,
		ascent, descent, leading, capHeight, xHeight, stemV, stemH,
		averageWidth, maxWidth, bbox) {
			widths = new int[256];
		}

		internal int[] Widths {
			get {
				return widths;
			}
			set {
				widths = value;
			}
		}

		/// <summary>
		/// Negative codes and codes past the end of the array return 0. The array has 256 entries
		/// unless it is replaced through Widths.
		/// </summary>
		internal override int GetCharacterWidth(int index) {
			int value = 0;
			if (index >= 0) {
				if (index < widths.Length) {
					value = widths[index];
				}
			}
			return value;
		}
	}
}
