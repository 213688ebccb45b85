using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines 'maxp' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MaxpTable
	{
		///<summary>
		///Version.
		///</summary>
		public double Version;

		///<summary>
		///Number of glyphs.
		///</summary>
		public uint NumGlyphs;

		/// <summary>
		/// Initializes new instance of MaxpTable.
		/// </summary>
		public MaxpTable()
		{

		}
	}
}
