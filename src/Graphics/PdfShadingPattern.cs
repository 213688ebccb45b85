using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Pattern that paints a shading.
	/// </summary>
	public class PdfShadingPattern : PdfPattern
	{
		private PdfShading shading;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfShadingPattern"/> class.
		/// </summary>
		/// <param name="shading">The shading painted by the pattern.</param>
		public PdfShadingPattern(PdfShading shading)
			: base(new PdfCosDictionary())
		{
			if (shading == null)
			{
				throw new System.ArgumentNullException("shading");
			}

			this.shading = shading;
			this.PatternDictionary[PdfNames.Type] = PdfNames.Pattern;
			this.PatternDictionary["/PatternType"] = new PdfCosNumber(2);
			this.PatternDictionary[PdfNames.Shading] = shading.ShadingDictionary;
		}

		/// <summary>
		/// Gets the shading painted by the pattern.
		/// </summary>
		public PdfShading Shading
		{
			get { return this.shading; }
		}
	}
}
