namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Applies a <see cref="PdfPageTransform"/> to the content of a page or form XObject.
	/// </summary>
	public class PdfPageTransformer
	{
		private PdfContentStreamContainer container;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPageTransformer"/> class.
		/// </summary>
		/// <param name="container">The page or form XObject whose content is transformed.</param>
		public PdfPageTransformer(PdfContentStreamContainer container)
		{
			this.container = container;
		}

		/// <summary>
		/// Rewrites the content with the transform, including the content of the form XObjects it displays.
		/// </summary>
		/// <param name="transform">The transform to apply.</param>
		public void ApplyTransform(PdfPageTransform transform)
		{
			transform.context = container;
			transform.TransformContent();
		}
	}
}
