using System;
using System.ComponentModel;
using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines character encoding record information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class EncodingRecord
	{
		///<summary>
		/// Platform ID 0:Unicode 1:Macintosh.
		/// 2:deprecated for ISO/IEC 10646. 3:Microsoft.
		///</summary>
		public ushort PlatformID;

		///<summary>
		///Encoding ID.
		///</summary>
		public ushort EncodingID;

		///<summary>
		///Offset to subtable.
		///</summary>
		public int Offset;

		///<summary>
		///Language code-not used.
		///</summary>
		public ushort Language;

		///<summary>
		///Format.
		///</summary>
		public ushort Format;

		///<summary>
		///Font encoding deduced from platform/encoding ID.
		///</summary>
		public PdfFontEncoding Encoding;

		///<summary>
		///Encoding map.
		///</summary>
		public System.Collections.Generic.Dictionary<int, int> EncodingMap = new System.Collections.Generic.Dictionary<int,int>();

		///<summary>
		///Initializes new instance of EncodingRecord.
		///</summary>
		public EncodingRecord()
		{
		}
	}

	/// <summary>
	/// Defines 'cmap' table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CmapTable
	{
		///<summary>
		///Version.
		///</summary>
		public double Version;

		///<summary>
		///NumTabl.
		///</summary>
		public ushort NumTables;

		///<summary>
		///Encoding records.
		///</summary>
		public EncodingRecord[] EncodingRecords;

		///<summary>
		///Initializes new instance of CmapTable.
		///</summary>
		public CmapTable()
		{
		}
	}
}
