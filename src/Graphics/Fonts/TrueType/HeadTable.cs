using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines 'head' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HeadTable
	{
		///<summary>
		///Font version number.
		///</summary>
		public double Version;

		///<summary>
		///Font release number.
		///</summary>
		public double FontRevision;

		///<summary>
		/// Bit 0 - baseline for font at y=0. Bit 1 - left side -bearing point at x=0. Bit 2 - instructions may depended on point size.
		/// Bit 3 - force ppem to integer values for all internal scaler math;may use fractional ppem sizes if this bit is clear. Bit 4 - instructions may alter advance width (the advance widths might not scale linearly). Bits 5-10 - These should be set according to Apple's specification.
		/// However, they are not implemented in OpenType. Bit 11 - font data is 'lossless' as a results of having been subjected to optimizing transformation and/or compression (beyond compression)
		/// (such as CFF charstring encryption defined by Type 1) e.e. this can be used to enable or disable the track kerning data found in the kerning table in apps that want to honor it. Bit 12 - font converted (produce compatible metrics). Bit 13 - font optimized for ClearType. Applies only to bitmap fonts. Bit 14 - last resort font. If this bit is set, the Mac OS font menu will always display this font. Bit 15 - reserved; set to zero.
		/// </summary>
		public ushort Flags;

		///<summary>
		///Value between 64 and 16384. Font size in font design units.
		///</summary>
		public ushort UnitsPerEm;

		///<summary>
		///Number of seconds since 12:00 midnight, January 1, 1904, in GMT/UTC time zone. LONGDATETIME
		///</summary>
		public int Created1;

		///<summary>
		///Number of seconds since 12:00 midnight, January 1, 1904, in GMT/UTC time zone. LONGDATETIME
		///</summary>
		public int Created2;

		///<summary>
		///Number of seconds since 12:00 midnight, January 1, 1904, in GMT/UTC time zone. LONGDATETIME
		///</summary>
		public int Modified1;

		///<summary>
		///Number of seconds since 12:00 midnight, January 1, 1904, in GMT/UTC time zone. LONGDATETIME
		///</summary>
		public int Modified2;

		///<summary>
		///For all glyph bounding boxes.
		///</summary>
		public double[] Bounds;

		///<summary>
		///MacStyle.
		///</summary>
		public ushort MacStyle;

		///<summary>
		///Glyph direction hint.
		///0: Fully mixed directional glyphs
		///1: Only strongly left to right; includes neutrals
		///2: Like 1 but also contains neutrals
		///-1: Only strongly right to left
		///-2: Like -1 but also contains neutrals.
		///</summary>
		public short FontDirection;

		///<summary>
		///Index to loc format
		///0: Short offsets, 16-bit
		///1: Long offsets, 32-bit
		///</summary>
		public int IndexToLocFormat;

		///<summary>
		///Reserved value. Set to zero.
		///</summary>
		public int GlyphDataFormat;

		///<summary>
		///Initializes new instance of HeadTable.
		///</summary>
		public HeadTable()
		{
		}
	}
}
