namespace Mivoza.Pdf.Core.Cryptography
{
	/// <summary>
	/// Bit reader for data packed least significant bit first.
	/// </summary>
	internal class RegistryCollection : BitStreamReader
	{
		protected override void AddByte(int b)
		{
			this.bitBuffer |= b << this.bitCount;
			this.bitCount += 8;
		}

		protected override int TakeBits(int count)
		{
			int value = this.bitBuffer & ((1 << count) - 1);
			this.bitBuffer >>= count;
			this.bitCount -= count;
			return value;
		}
	}
}
