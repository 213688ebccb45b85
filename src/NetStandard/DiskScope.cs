namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// String table and working state of the LZW decoder.
	/// </summary>
	internal class DiskScope
	{
		private DomainSet[] entries;
		private byte[] output;

		internal DiskScope()
		{
			this.entries = new DomainSet[4096];
			for (int i = 0; i < this.entries.Length; i++)
				this.entries[i] = new DomainSet();
			this.output = new byte[4097];
		}

		/// <summary>True once the end of data has been met.</summary>
		internal bool IsEndOfData { get; set; }

		/// <summary>The EarlyChange parameter.</summary>
		internal int EarlyChangeValue { get; set; }

		/// <summary>Code width in bits.</summary>
		internal int CodeWidth { get; set; }

		/// <summary>Current code.</summary>
		internal int CurrentCode { get; set; }

		/// <summary>Previous code, -1 after a clear.</summary>
		internal int PreviousCode { get; set; }

		/// <summary>Next free table entry.</summary>
		internal int NextFreeEntry { get; set; }

		/// <summary>The string table.</summary>
		internal DomainSet[] StringTable
		{
			get { return this.entries; }
		}

		/// <summary>Bytes of the string being written out.</summary>
		internal byte[] OutputBytes
		{
			get { return this.output; }
		}

		/// <summary>Next byte of OutputBytes to write.</summary>
		internal int OutputPosition { get; set; }

		/// <summary>Length of the string in OutputBytes.</summary>
		internal int OutputLength { get; set; }
	}

	/// <summary>
	/// One LZW table entry: its last byte, its first byte, its length and the code of its prefix.
	/// </summary>
	internal class DomainSet
	{
		internal byte LastByte;
		internal byte FirstByte;
		internal ushort StringLength;
		internal int PrefixCode;
	}
}
