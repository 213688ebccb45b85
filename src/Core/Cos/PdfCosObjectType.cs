namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Kinds of COS objects.
	/// </summary>
	public enum PdfCosObjectType
	{
		/// <summary>Array object.</summary>
		Array,
		/// <summary>Boolean object.</summary>
		Bool,
		/// <summary>Indirect dictionary or stream object.</summary>
		Cos,
		/// <summary>Indirect object written by its own saver.</summary>
		CosContainer,
		/// <summary>Direct dictionary object.</summary>
		Dictionary,
		/// <summary>Indirect reference.</summary>
		IndirectReference,
		/// <summary>Name object.</summary>
		Name,
		/// <summary>Null object.</summary>
		Null,
		/// <summary>Numeric object.</summary>
		Number,
		/// <summary>String object.</summary>
		String
	}
}
