namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Specifies the changes a certifying signature allows; each value is the /P value of the DocMDP transform parameters.
	/// </summary>
	public enum PdfDigitalSignatureAllowedChanges
	{
		/// <summary>
		/// No changes to the document are allowed.
		/// </summary>
		NoChanges = 1,

		/// <summary>
		/// Filling in forms, instantiating page templates and signing are allowed.
		/// </summary>
		FillingForms = 2,

		/// <summary>
		/// As FillingForms, and also creating, deleting and changing annotations.
		/// </summary>
		FillingFormsAndAnnotations = 3
	}
}
