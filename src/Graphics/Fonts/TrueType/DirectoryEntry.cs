using System;
using System.ComponentModel;
using System.Globalization;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	/// <summary>
	/// Defines directory entry.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DirectoryEntry
	{
		///<summary>Table identifier as 4 character tag of numeric representation.</summary>
		public uint Tag;

		///<summary>
		///CheckSum for this table.
		///</summary>
		public uint CheckSum;
		///<summary>
		///Offset from beginning of TrueType font file.
		///</summary>
		public uint Offset;

		///<summary>
		///Length of this table.
		///</summary>
		public uint Length;

		///<summary>
		///Table data.
		///</summary>
		public Byte[] TableData;

		///<summary>
		///Initializes new instance of DirectoryEntry.
		///</summary>
		public DirectoryEntry()
		{

		}

		/// <summary>
		/// Gets name of table represented by this entry.
		/// </summary>
		public string TagName
		{
			get
			{
				// The four bytes of Tag are read from most to least significant, so a tag stored
				// big-endian prints in its written order.
				return string.Format("{0}{1}{2}{3}", (char)(this.Tag >> 24 & 0xFF), (char)(this.Tag >> 16 & 0xFF), (char)(this.Tag >> 8 & 0xFF), (char)(this.Tag & 0xFF));
			}
		}

		/// <summary>
		/// Gets string representation of directory entry.
		/// </summary>
		public override string ToString()
		{
			// Invariant culture keeps the numbers the same on every machine locale.
			return string.Format(CultureInfo.InvariantCulture, "{0}; Tag: {1}; Offset: {2}; Length: {3}", this.TagName, this.Tag, this.Offset, this.Length);
		}
	}
}
