namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a sound annotation name.
	/// </summary>
	public class PdfSoundAnnotationName
	{
		/// <summary>
		/// Represents a speaker sound annotation name.
		/// </summary>
		public const string Speaker = "Speaker";

		/// <summary>
		/// Represents a microphone sound annotation name.
		/// </summary>
		public const string Microphone = "Microphone";
		
		/// <summary>
		/// Create a new instance of the PdfSoundAnnotationName class.
		/// </summary>
		public PdfSoundAnnotationName()
		{
		}

		/// <summary>
		/// True only for the two predefined names; the comparison is ordinal and case-sensitive.
		/// </summary>
		internal static bool IsDefault(string name)
		{
			return (name == Speaker || name == Microphone);
		}
	}
}
