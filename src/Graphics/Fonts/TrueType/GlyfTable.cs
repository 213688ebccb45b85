using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines composite glyph information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CompositeGlyph
	{
		///<summary>
		///Composite flags.
		///</summary>
		public int Flags;

		///<summary>
		///Glyph index.
		///</summary>
		public int GlyphIndex;

		///<summary>
		///Argument 1.
		///</summary>
		public int Argument1;

		///<summary>
		///Argument 2.
		///</summary>
		public int Argument2;
		
		/// <summary>
		///X scale value.
		/// </summary>
		public double XScale;

		/// <summary>
		///Y scale value.
		/// </summary>
		public double YScale;

		/// <summary>
		/// Scale 01.
		/// </summary>
		public double Scale01;

		/// <summary>
		/// Scale 10.
		/// </summary>
		public double Scale10;

		///<summary>
		///Initializes new instance of CompositeGlyph.
		///</summary>
		public CompositeGlyph()
		{
		}

	}

	/// <summary>
	/// Defines 'glyf' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GlyfTable
	{
		///<summary>
		///Number of contours.
		///</summary>
		public int NumberOfContours;

		///<summary>
		///X Minumum.
		///</summary>
		public int XMin;

		///<summary>
		///Y Minumum.
		///</summary>
		public int YMin;

		///<summary>
		/// X Maximum.
		///</summary>
		public int XMax;

		///<summary>
		///Y Maximum.
		///</summary>
		public int YMax;

		///<summary>
		///End points of contours.
		///</summary>
		public ushort[] EndPtsOfContours;

		///<summary>
		///Points of the glyph.
		///</summary>
		public PdfPoint[] Points;

		///<summary>
		///Point flags.
		///</summary>
		public byte[] Flags;

		///<summary>
		///Composite information.
		///</summary>
		public CompositeGlyph[] Composites;

		///<summary>
		///Initializes new instance of GlyfTable.
		///</summary>
		public GlyfTable()
		{

		}

		/// <summary>
		/// Gets string representation of this instance.
		/// </summary>
		public override string ToString()
		{
			// No table data is shown; this returns the default type name.
			return base.ToString();
		}
	}
}
