namespace Mivoza.Pdf.Standards {
	/// <summary>
	/// Provides methods that enhances PDF document with additional information to conform PDF document in particular PDF standard specification.
	/// </summary>
	public abstract class PdfStandardFormatter {
		protected PdfStandardFormatter() {
		}

		/// <summary>
		/// Base implementations do nothing, so a derived formatter overrides only the hooks it
		/// needs.
		/// </summary>
		internal virtual void ValidateDocument(PdfFixedDocument document, bool flag) {
		}

		internal virtual void WriteConformanceMetadata(PdfFixedDocument document) {
		}
	}
}
