using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines 'OS/2' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OS2Table
	{
		///<summary>
		///Average Character Width.
		///</summary>
		public short AvgCharWidth;

		///<summary>
		///Weight Class.
		///</summary>
		public int WeightClass;

		///<summary>
		///Width Class.
		///</summary>
		public int WidthClass;

		///<summary>
		///Type.
		///</summary>
		public short Type;

		///<summary>
		///Subscript X Size.
		///</summary>
		public short SubscriptXSize;

		///<summary>
		///Subscript Y Size.
		///</summary>
		public short SubscriptYSize;

		///<summary>
		///Subscript X Offset.
		///</summary>
		public short SubscriptXOffset;

		///<summary>
		///Subscript Y Offset.
		///</summary>
		public short SubscriptYOffset;

		///<summary>
		///Superscript X Size.
		///</summary>
		public short SuperscriptXSize;

		///<summary>
		///Superscript Y Size.
		///</summary>
		public short SuperscriptYSize;

		///<summary>
		///Superscript X Offset.
		///</summary>
		public short SuperscriptXOffset;

		///<summary>
		///Superscript Y Offset.
		///</summary>
		public short SuperscriptYOffset;

		///<summary>
		///Strikeout Size.
		///</summary>
		public short StrikeoutSize;

		///<summary>
		///Strikeout Position.
		///</summary>
		public short StrikeoutPosition;

		///<summary>
		///Family Class.
		///</summary>
		public short FamilyClass;

		///<summary>
		///Panose.
		///</summary>
		public byte[] Panose;

		///<summary>
		///Vendor ID.
		///</summary>
		public byte[] VendorID;

		///<summary>
		///Selection.
		///</summary>
		public int Selection;

		///<summary>
		///First Char Index.
		///</summary>
		public int FirstCharIndex;

		///<summary>
		///Last Char Index.
		///</summary>
		public int LastCharIndex;

		///<summary>
		///Typo Ascender.
		///</summary>
		public short TypoAscender;

		///<summary>
		///Typo Descender.
		///</summary>
		public short TypoDescender;

		///<summary>
		///Typo Line Gap.
		///</summary>
		public short TypoLineGap;

		///<summary>
		///Typo Leading.
		///</summary>
		public short TypoLeading;

		///<summary>
		///Win Ascent.
		///</summary>
		public int WinAscent;

		///<summary>
		///Win Descent.
		///</summary>
		public int WinDescent;

		///<summary>
		///Code Page Range 1.
		///</summary>
		public int CodePageRange1;

		///<summary>
		///Code Page Range 2.
		///</summary>
		public int CodePageRange2;

		///<summary>
		///xHeight.
		///</summary>
		public int XHeight;

		///<summary>
		///CapHeight.
		///</summary>
		public int CapHeight;

		///<summary>
		///Initializes new instance of OS2Table.
		///</summary>
		public OS2Table()
		{
		}
	}
}
