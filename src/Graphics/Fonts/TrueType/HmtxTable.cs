using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines 'hmtx' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HmtxTable
	{
		///<summary>
		///Widths.
		///</summary>
		public ushort[] Widths;

		///<summary>
		///Advance widths.
		///</summary>
		public ushort[] AdvanceWidth;

		///<summary>
		///Left side bearing.
		///</summary>
		public short[] LeftSideBearing;

		///<summary>
		///Initializes new instance of HmtxTable.
		///</summary>
		public HmtxTable()
		{
		}

	}

}
