using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines offset subtable.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OffsetTable
	{
		///<summary>Value that determines TrueType version.</summary>
		public double SfntVersion;

		///<summary>Number of tables in TTF directory.</summary>
		public ushort NumTables;

		///<summary>Maximum power of 2 less than or equal to NumTables.</summary>
		public ushort SearchRange;

		///<summary>Log2(maximum power of 2 less than or equal to NumTables).</summary>
		public ushort EntryRange;

		///<summary>NumTables minus SearchRange.</summary>
		public ushort RangeShift;

		///<summary>
		///Initializes new instance of OffsetTable.
		///</summary>
		public OffsetTable()
		{
		}

	}
}
