using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base class for PDF patterns (tiling and shading patterns) used through a <see cref="PdfPatternColorSpace"/>.
	/// </summary>
	public abstract class PdfPattern
	{
		private PdfCosDictionary patternDictionary;

		internal PdfPattern(PdfCosDictionary patternDictionary)
		{
			this.patternDictionary = patternDictionary;
		}

		/// <summary>
		/// The pattern dictionary (a stream for tiling patterns) that the Pattern resources refer to.
		/// </summary>
		internal PdfCosDictionary PatternDictionary
		{
			get { return this.patternDictionary; }
		}
	}
}
