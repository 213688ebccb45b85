using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines 'post' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PostTable
	{
		///<summary>
		///Version.
		///</summary>
		public double Version;

		///<summary>
		///Italic angle.
		///</summary>
		public double ItalicAngle;

		///<summary>
		///Underline position.
		///</summary>
		public int UnderlinePosition;

		///<summary>
		///Underline thickness.
		///</summary>
		public int UnderlineThickness;

		///<summary>
		///Is fixed pitch.
		///</summary>
		public uint IsFixedPitch;

		///<summary>
		///Glyph naes.
		///</summary>
		public string[] GlyphNames;
	}
}
