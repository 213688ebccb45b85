namespace Mivoza.Pdf.Standards {
	/// <summary>
	/// Provides methods to save PDF file in PDFUA formats.
	/// </summary>
	public class PdfUAFormatter: PdfStandardFormatter {
		PdfUAFormat pdfuaFormat;
		string pdfConformanceLevel;

		private PdfUAFormatter() {
		}
		/// <summary>
		/// Initializes new instance.
		/// </summary>
		public PdfUAFormatter(PdfUAFormat format) : this() {
			// The conformance label defaults to "PDF/UA" and becomes "PDF/UA-1" only for PdfUA1;
			// it is stored here but not read by any code in this class.
			this.pdfuaFormat = format;
			pdfConformanceLevel = "PDF/UA";

			if (format == PdfUAFormat.PdfUA1) {
				pdfConformanceLevel = "PDF/UA-1";
			}
		}

		/// <summary>
		/// Saves the PDF document to the specified stream in specified PDFUA format.
		/// </summary>
		/// <param name="document">
		/// The PdfFixedDocument object that is used to create the document.
		/// </param>
		/// <param name="stream">
		/// The stream to which the document is to be saved.
		/// </param>
		/// <param name="format">
		/// The format of the PDFUA document.
		/// </param>
		public static void Save(PdfFixedDocument document, System.IO.Stream stream, PdfUAFormat format) {
			PdfUAFormatter formatter = new PdfUAFormatter(format);
			// Metadata must be adjusted before Save writes the document, otherwise the stream gets
			// the document without the PDF/UA properties.
			formatter.WriteConformanceMetadata(document);
			document.Save(stream);
		}

		/// <see cref="PdfStandardFormatter.WriteConformanceMetadata"/>
		internal override void WriteConformanceMetadata(PdfFixedDocument document) {
			document.XmpMetadata.PdfuaExtension = true;

			// Only PdfUA1 sets the part value "1" (written as pdfuaid:part) and clears the conformance;
			// any other format only sets PdfuaExtension.
			if (pdfuaFormat == PdfUAFormat.PdfUA1) {
				document.XmpMetadata.PdfaPart = "1";
				document.XmpMetadata.PdfaConformance = "";
			}
		}

		/// <summary>
		/// Saves the document to the specified file in the specified PDF/UA format.
		/// </summary>
		/// <param name="document">
		/// The PdfFixedDocument object that is used to create the PDF/UA document.
		/// </param>
		/// <param name="fileName">
		/// The path to the file where the PDF/UA document is to be saved.
		/// </param>
		/// <param name="format">
		/// The format of the PDF/UA document.
		/// </param>
		public static void Save(PdfFixedDocument document, string fileName, PdfUAFormat format) {
			// FileMode.Create truncates an existing file; FileShare.Read lets other readers open
			// it while writing.
			using (System.IO.FileStream fStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read)) {
				Save(document, fStream, format);
				fStream.Flush();
				fStream.Close();
			}
		}
	}
}
