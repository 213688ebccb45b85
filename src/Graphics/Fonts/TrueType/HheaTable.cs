using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines 'hhea' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HheaTable
	{
		///<summary>
		///Version.
		///</summary>
		public uint Version;

		///<summary>
		///Ascender.
		///</summary>
		public int Ascender;

		///<summary>
		///Descender.
		///</summary>
		public int Descender;

		///<summary>
		///Line Gap.
		///</summary>
		public int LineGap;

		///<summary>
		///Advance Width Max.
		///</summary>
		public int AdvanceWidthMax;

		///<summary>
		///Min Left Side Bearing.
		///</summary>
		public int MinLeftSideBearing;

		///<summary>
		///Min RightSideBearing.
		///</summary>
		public int MinRightSideBearing;

		///<summary>
		///X Max Extent.
		///</summary>
		public int XMaxExtent;

		///<summary>
		///Caret Slop Rise.
		///</summary>
		public int CaretSlopRise;

		///<summary>
		///Caret Slop Run.
		///</summary>
		public int CaretSlopRun;

		///<summary>
		///Caret Offset.
		///</summary>
		public int CaretOffset;

		///<summary>
		///Metric Data Format.
		///</summary>
		public int MetricDataFormat;

		///<summary>
		///Number of Horizontal Metrics.
		///</summary>
		public int NumberOfHMetrics;

		///<summary>
		///Initializes new instance of HheaTable.
		///</summary>
		public HheaTable()
		{

		}
	}

}
