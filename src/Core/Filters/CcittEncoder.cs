using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Core.Filters
{
	/// <summary>
	/// Encodes 1-bit pixel rows with CCITT Group 4 (ITU-T T.6), the data of CCITTFaxDecode with K -1.
	/// </summary>
	internal class CcittEncoder
	{
		private int width;
		private int height;
		private Stream input;

		private PdfBlockStream output;
		private int bitBuffer;
		private int bitCount;

		/// <summary>
		/// Takes height rows of (width + 7) / 8 bytes from input; bit 1 is a black pixel, bit 0 a
		/// white one, so the data decodes back unchanged with BlackIs1 true.
		/// </summary>
		internal CcittEncoder(int width, int height, Stream input)
		{
			this.width = width;
			this.height = height;
			this.input = input;
		}

		/// <summary>
		/// Encodes the rows and returns the data, ended by EOFB, at position 0.
		/// </summary>
		internal PdfBlockStream Encode()
		{
			this.output = new PdfBlockStream();
			byte[] row = new byte[(this.width + 7) / 8];
			List<int> reference = new List<int>();
			List<int> current = new List<int>();

			for (int y = 0; y < this.height; y++)
			{
				int read = 0;
				while (read < row.Length)
				{
					int n = this.input.Read(row, read, row.Length - read);
					if (n <= 0)
						break;
					read += n;
				}
				for (int i = read; i < row.Length; i++)
					row[i] = 0;

				current.Clear();
				bool black = false;
				for (int x = 0; x < this.width; x++)
				{
					bool pixelBlack = (row[x >> 3] & (0x80 >> (x & 7))) != 0;
					if (pixelBlack != black)
					{
						current.Add(x);
						black = pixelBlack;
					}
				}
				this.EncodeRow(reference, current);

				List<int> swap = reference;
				reference = current;
				current = swap;
			}

			this.WriteCode("000000000001");
			this.WriteCode("000000000001");
			if (this.bitCount > 0)
				this.output.WriteByte((byte)(this.bitBuffer << (8 - this.bitCount)));
			this.output.Position = 0;
			return this.output;
		}

		private void EncodeRow(List<int> reference, List<int> changes)
		{
			int a0 = -1;
			bool black = false;
			while (a0 < this.width)
			{
				int a1 = this.Next(changes, a0);
				int i = 0;
				while (i < reference.Count && (reference[i] <= a0 || ((i & 1) == 1) != black))
					i++;
				int b1 = i < reference.Count ? reference[i] : this.width;
				int b2 = i + 1 < reference.Count ? reference[i + 1] : this.width;

				if (b2 < a1)
				{
					this.WriteCode(CcittCodes.Pass);
					a0 = b2;
				}
				else if (Math.Abs(a1 - b1) <= 3)
				{
					this.WriteCode(CcittCodes.Vertical[a1 - b1 + 3]);
					a0 = a1;
					black = !black;
				}
				else
				{
					int a2 = this.Next(changes, a1);
					this.WriteCode(CcittCodes.Horizontal);
					foreach (string code in CcittCodes.RunCodes(a1 - Math.Max(a0, 0), black))
						this.WriteCode(code);
					foreach (string code in CcittCodes.RunCodes(a2 - a1, !black))
						this.WriteCode(code);
					a0 = a2;
				}
			}
		}

		// The first change right of position (the width when there is none).
		private int Next(List<int> changes, int position)
		{
			for (int i = 0; i < changes.Count; i++)
			{
				if (changes[i] > position)
					return changes[i];
			}
			return this.width;
		}

		private void WriteCode(string code)
		{
			for (int i = 0; i < code.Length; i++)
			{
				this.bitBuffer = (this.bitBuffer << 1) | (code[i] - '0');
				this.bitCount++;
				if (this.bitCount == 8)
				{
					this.output.WriteByte((byte)this.bitBuffer);
					this.bitBuffer = 0;
					this.bitCount = 0;
				}
			}
		}
	}
}
