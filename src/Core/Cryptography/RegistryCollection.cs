using System.IO;

namespace Mivoza.Pdf.Core.Cryptography
{
	/// <summary>
	/// Bit reader for data that comes in pieces (LZW data read a buffer at a time): the bits left
	/// at the end of one piece are kept for the next one, and a value is never padded past the end.
	/// </summary>
	internal class RegistryCollection : BitStreamReader
	{
		internal override void StartReading(Stream input)
		{
			this.input = input;
		}

		internal override int ReadBits(int count)
		{
			while (this.bitCount < count)
			{
				int b = this.input.ReadByte();
				if (b < 0)
				{
					return -1;
				}
				this.AddByte(b);
			}
			return this.TakeBits(count);
		}
	}
}
