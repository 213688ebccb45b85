namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies the type of an annotation.
	/// </summary>
	public enum PdfAnnotationType
	{
		/// <summary>
		/// Annotation of a type that has no class of its own.
		/// </summary>
		Unknown,

		/// <summary>
		/// Text (sticky note) annotation.
		/// </summary>
		Text,

		/// <summary>
		/// Link annotation.
		/// </summary>
		Link,

		/// <summary>
		/// Free text annotation.
		/// </summary>
		FreeText,

		/// <summary>
		/// Line annotation.
		/// </summary>
		Line,

		/// <summary>
		/// Square annotation.
		/// </summary>
		Square,

		/// <summary>
		/// Circle annotation.
		/// </summary>
		Circle,

		/// <summary>
		/// Polygon annotation.
		/// </summary>
		Polygon,

		/// <summary>
		/// Polyline annotation.
		/// </summary>
		Polyline,

		/// <summary>
		/// Text markup annotation: highlight, underline, strike-out or squiggly.
		/// </summary>
		TextMarkup,

		/// <summary>
		/// Rubber stamp annotation.
		/// </summary>
		RubberStamp,

		/// <summary>
		/// Ink annotation.
		/// </summary>
		Ink,

		/// <summary>
		/// File attachment annotation.
		/// </summary>
		FileAttachment,

		/// <summary>
		/// Sound annotation.
		/// </summary>
		Sound,

		/// <summary>
		/// Screen annotation.
		/// </summary>
		Screen,

		/// <summary>
		/// Widget annotation of a form field.
		/// </summary>
		Widget,

		/// <summary>
		/// Rich media annotation.
		/// </summary>
		RichMedia,

		/// <summary>
		/// 3D annotation.
		/// </summary>
		_3D,

		/// <summary>
		/// Redaction annotation.
		/// </summary>
		Redaction
	}
}
