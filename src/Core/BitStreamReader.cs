using System.IO;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Reads values of up to 24 bits from a stream, most significant bit first.
	/// </summary>
	internal class BitStreamReader
	{
		protected Stream input;
		protected int bitBuffer;
		protected int bitCount;
		private bool noMoreData;

		internal BitStreamReader()
		{
		}

		internal BitStreamReader(Stream input)
		{
			this.StartReading(input);
		}

		/// <summary>
		/// True when the last value read ran past the end of the input and was padded with zero bits.
		/// </summary>
		internal bool NoMoreData
		{
			get { return this.noMoreData; }
		}

		/// <summary>
		/// Starts reading the specified stream from its current position.
		/// </summary>
		internal virtual void StartReading(Stream input)
		{
			this.input = input;
			this.bitBuffer = 0;
			this.bitCount = 0;
			this.noMoreData = false;
		}

		/// <summary>
		/// Reads the next count bits, or returns -1 when no bit is left.
		/// </summary>
		internal virtual int ReadBits(int count)
		{
			while (this.bitCount < count)
			{
				int b = this.input.ReadByte();
				if (b < 0)
				{
					if (this.bitCount == 0)
						return -1;
					this.noMoreData = true;
					return this.TakeBits(this.bitCount) << (count - this.bitCount);
				}
				this.AddByte(b);
			}
			return this.TakeBits(count);
		}

		protected virtual void AddByte(int b)
		{
			this.bitBuffer = (this.bitBuffer << 8) | b;
			this.bitCount += 8;
		}

		protected virtual int TakeBits(int count)
		{
			this.bitCount -= count;
			int value = (this.bitBuffer >> this.bitCount) & ((1 << count) - 1);
			this.bitBuffer &= (1 << this.bitCount) - 1;
			return value;
		}
	}
}
