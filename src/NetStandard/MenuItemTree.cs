/*
 * Pads a buffer to its end with the pad count and reads that count back from the last byte.
 */
namespace Mivoza.Pdf.NetStandard;

internal class MenuItemTree
{
	internal int AddPadding(byte[] data, int offset)
	{
		// Each padding byte holds the count: a 16-byte block filled from offset 13 gets three 3s.
		byte padValue = (byte)(data.Length - offset);
		while (offset < data.Length)
		{
			data[offset] = padValue;
			offset++;
		}
		return padValue;
	}

	internal int GetPaddingLength(byte[] data)
	{
		int padLength = data[data.Length - 1] & 0xFF;
		if (padLength < data.Length)
		{
			for (int i = 1; i <= padLength; i++)
			{
				if (data[data.Length - i] != padLength)
				{
					padLength = data.Length - i;
				}
			}
		}
		else
		{
			padLength = data.Length;
		}
		return padLength;
	}
}
