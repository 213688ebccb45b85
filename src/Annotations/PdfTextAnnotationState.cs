namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the state of a text annotation.
	/// </summary>
	public enum PdfTextAnnotationState
	{
		/// <summary>
		/// The annotation has no state.
		/// </summary>
		NoState,

		/// <summary>
		/// The user has indicated nothing about the change (review model).
		/// </summary>
		None,

		/// <summary>
		/// The annotation has been marked by the user (marked model).
		/// </summary>
		Marked,

		/// <summary>
		/// The annotation has not been marked by the user (marked model).
		/// </summary>
		Unmarked,

		/// <summary>
		/// The user agrees with the change (review model).
		/// </summary>
		Accepted,

		/// <summary>
		/// The user disagrees with the change (review model).
		/// </summary>
		Rejected,

		/// <summary>
		/// The change has been cancelled (review model).
		/// </summary>
		Cancelled,

		/// <summary>
		/// The change has been completed (review model).
		/// </summary>
		Completed
	}
}
