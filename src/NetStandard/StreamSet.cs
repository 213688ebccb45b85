using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Decodes CCITT fax data (ITU-T T.4 one- and two-dimensional, T.6) into rows of 1-bit pixels.
	/// </summary>
	internal class StreamSet
	{
		private int k;
		private int columns;
		private int rows;
		private bool byteAlign;
		private bool blackIs1;

		private Stream source;
		private long bitBuffer;
		private int bitCount;
		private List<int> reference = new List<int>();

		/// <summary>
		/// Takes the CCITTFaxDecode parameters (K, Columns, Rows or else Height, EncodedByteAlign,
		/// BlackIs1); null gives the defaults.
		/// </summary>
		internal StreamSet(PdfCosDictionary parameters)
		{
			this.k = parameters != null ? parameters.GetKeyValueAsInt("/K", 0) : 0;
			this.columns = parameters != null ? parameters.GetKeyValueAsInt("/Columns", 1728) : 1728;
			this.rows = parameters != null ? parameters.GetKeyValueAsInt("/Rows", parameters.GetKeyValueAsInt("/Height", 0)) : 0;
			this.byteAlign = parameters != null && parameters.GetKeyValueAsBool("/EncodedByteAlign", false);
			this.blackIs1 = parameters != null && parameters.GetKeyValueAsBool("/BlackIs1", false);
		}

		/// <summary>
		/// Starts the next strip: the row before it no longer serves as reference.
		/// </summary>
		internal void OrderImage()
		{
			this.reference.Clear();
		}

		/// <summary>
		/// Decodes the source and appends the rows to destination, stopping at the end of the data,
		/// at an end of block, after Rows rows, or at data that is not valid. A following call
		/// continues from the last row decoded unless OrderImage is called in between.
		/// </summary>
		internal void SortBuilder(Stream source, Stream destination)
		{
			this.source = source;
			this.bitBuffer = 0;
			this.bitCount = 0;

			int rowBytes = (this.columns + 7) / 8;
			byte[] row = new byte[rowBytes];
			List<int> reference = this.reference;
			List<int> current = new List<int>();

			for (int rowIndex = 0; this.rows <= 0 || rowIndex < this.rows; rowIndex++)
			{
				if (this.byteAlign)
				{
					this.bitCount -= this.bitCount % 8;
					this.bitBuffer &= (1L << this.bitCount) - 1;
				}

				bool twoDimensional = this.k < 0;
				if (this.SkipEol())
				{
					// Two EOLs in a row end the block.
					if (this.k < 0 || this.PeekEol())
						break;
				}
				if (this.k > 0)
				{
					int tag = this.ReadBit();
					if (tag < 0)
						break;
					twoDimensional = tag == 0;
				}
				current.Clear();
				bool ok = twoDimensional ? this.DecodeRow2D(reference, current) : this.DecodeRow1D(current);
				if (!ok && current.Count == 0)
					break;

				this.WriteRow(row, current);
				destination.Write(row, 0, rowBytes);
				if (!ok)
					break;

				List<int> swap = reference;
				reference = current;
				current = swap;
			}
			this.reference = reference;
		}

		private void WriteRow(byte[] row, List<int> changes)
		{
			byte white = this.blackIs1 ? (byte)0 : (byte)0xFF;
			for (int i = 0; i < row.Length; i++)
				row[i] = white;
			for (int i = 0; i + 1 <= changes.Count; i += 2)
			{
				int start = changes[i];
				int end = i + 1 < changes.Count ? changes[i + 1] : this.columns;
				for (int x = start; x < end && x < this.columns; x++)
				{
					if (this.blackIs1)
						row[x >> 3] |= (byte)(0x80 >> (x & 7));
					else
						row[x >> 3] &= (byte)~(0x80 >> (x & 7));
				}
			}
		}

		private bool DecodeRow1D(List<int> changes)
		{
			int a0 = 0;
			bool black = false;
			while (a0 < this.columns)
			{
				int run = this.ReadRun(black);
				if (run < 0)
					return false;
				a0 += run;
				changes.Add(Math.Min(a0, this.columns));
				black = !black;
			}
			return true;
		}

		private bool DecodeRow2D(List<int> reference, List<int> changes)
		{
			int a0 = -1;
			bool black = false;
			while (a0 < this.columns)
			{
				// b1: the first change on the reference line right of a0 to the colour opposite
				// a0's; b2 the change after it.
				int i = 0;
				while (i < reference.Count && (reference[i] <= a0 || ((i & 1) == 1) != black))
					i++;
				int b1 = i < reference.Count ? reference[i] : this.columns;
				int b2 = i + 1 < reference.Count ? reference[i + 1] : this.columns;

				int mode = this.ReadMode();
				if (mode == int.MinValue)
					return false;
				if (mode == 100)
				{
					// Pass: the colour stays up to b2.
					a0 = b2;
				}
				else if (mode == 200)
				{
					int start = Math.Max(a0, 0);
					int run1 = this.ReadRun(black);
					int run2 = run1 < 0 ? -1 : this.ReadRun(!black);
					if (run2 < 0)
						return false;
					int a1 = Math.Min(start + run1, this.columns);
					int a2 = Math.Min(a1 + run2, this.columns);
					changes.Add(a1);
					changes.Add(a2);
					a0 = a2;
				}
				else
				{
					int a1 = b1 + mode;
					if (a1 < 0 || a1 > this.columns || a1 < a0)
						return false;
					changes.Add(a1);
					a0 = a1;
					black = !black;
				}
			}
			return true;
		}

		// 100 for pass, 200 for horizontal, -3..3 for vertical, int.MinValue otherwise.
		private int ReadMode()
		{
			int code = 0;
			for (int length = 1; length <= 7; length++)
			{
				int bit = this.ReadBit();
				if (bit < 0)
					return int.MinValue;
				code = (code << 1) | bit;
				int key = (length << 16) | code;
				if (key == CcittCodes.Key(CcittCodes.Pass))
					return 100;
				if (key == CcittCodes.Key(CcittCodes.Horizontal))
					return 200;
				for (int d = 0; d < CcittCodes.Vertical.Length; d++)
				{
					if (key == CcittCodes.Key(CcittCodes.Vertical[d]))
						return d - 3;
				}
			}
			return int.MinValue;
		}

		// A run: make-up codes followed by a terminating code; -1 for data that is not valid.
		private int ReadRun(bool black)
		{
			Dictionary<int, int> runs = black ? CcittCodes.BlackRuns : CcittCodes.WhiteRuns;
			int total = 0;
			while (true)
			{
				int code = 0;
				int run = -1;
				for (int length = 1; length <= 13 && run < 0; length++)
				{
					int bit = this.ReadBit();
					if (bit < 0)
						return -1;
					code = (code << 1) | bit;
					if (!runs.TryGetValue((length << 16) | code, out run))
						run = -1;
				}
				if (run < 0)
					return -1;
				total += run;
				if (run < 64)
					return total;
			}
		}

		// Reads an EOL (eleven or more zero bits and a one) when one comes next.
		private bool SkipEol()
		{
			if (!this.PeekEol())
				return false;
			while (this.ReadBit() == 0)
			{
			}
			return true;
		}

		private bool PeekEol()
		{
			int zeros = 0;
			while (true)
			{
				if (!this.Fill(zeros + 1))
					return false;
				if (((this.bitBuffer >> (this.bitCount - zeros - 1)) & 1) == 1)
					return zeros >= 11;
				zeros++;
				if (zeros > 24)
					return false;
			}
		}

		private bool Fill(int count)
		{
			while (this.bitCount < count)
			{
				int b = this.source.ReadByte();
				if (b < 0)
					return false;
				this.bitBuffer = (this.bitBuffer << 8) | b;
				this.bitCount += 8;
			}
			return true;
		}

		private int ReadBit()
		{
			if (!this.Fill(1))
				return -1;
			this.bitCount--;
			int bit = (int)((this.bitBuffer >> this.bitCount) & 1);
			this.bitBuffer &= (1L << this.bitCount) - 1;
			return bit;
		}
	}
}
