/*
 * Computes Reed–Solomon error-correction symbols over a binary finite field: each overload builds
 * log and antilog tables, forms the generator polynomial, then runs the data through a
 * shift-register division whose remainder is returned.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal class LineLayout
	{
		/// <summary>
		/// Initializes a new instance of the LineLayout class
		/// </summary>
		protected LineLayout() { }
		
		/// <summary>
		/// Multiplies two field elements by adding their logarithms modulo fieldSize - 1; zero has
		/// no logarithm, so it returns zero directly.
		/// </summary>
		private static int Multiply(int left, int right, int[] logTable, int[] expTable, int fieldSize)
		{
			if (left == 0 || right == 0)
			{
				return 0;
			}

			return expTable[(logTable[left] + logTable[right]) % (fieldSize - 1)];		}

		public static byte[] FreeReference(byte[] data, int eccCount, int fieldSize, int polynomial)
		{
			return FreeReference(data, data.Length, eccCount, fieldSize, polynomial);
		}
		
		public static byte[] FreeReference(byte[] data, int length, int eccCount, int fieldSize, int polynomial)
		{
			int[] logTable = new int[fieldSize];
			int[] expTable = new int[fieldSize];

			logTable[0] = 1 - fieldSize;
			expTable[0] = 1;

			int i = 1;

			for (; i < fieldSize; i++)
			{
				// Doubling and reducing by polynomial gives successive powers; with fieldSize 256
				// and polynomial 285, entry 8 is 256, which becomes 256 ^ 285 = 29.
				expTable[i] = expTable[i-1] * 2;

				if (expTable[i] >= fieldSize)
				{
					expTable[i] = expTable[i] ^ polynomial;
				}

				logTable[expTable[i]] = i;
			}

			int[] generator = new int[eccCount + 1];
			generator[0] = 1;

			for (i = 1; i <= eccCount; i++)
			{
				generator[i] = 0;
			}

			i = 1;

			// Multiplies the generator by (x + expTable[i]) in place, high coefficient first so
			// each step reads the old lower coefficient; generator[k] is the coefficient of x^k.
			for (; i <= eccCount; i++)
			{
				generator[i] = generator[i-1];

				for (int j = i - 1; j >= 1; j--)
				{
					generator[j] = generator[j-1] ^ Multiply(generator[j], expTable[i], logTable, expTable, fieldSize);
				}

				generator[0] = Multiply(generator[0], expTable[i], logTable, expTable, fieldSize);
			}

			// ecc[eccCount] is never written, so it stays zero and shifts in as each step moves
			// the remainder down one slot.
			byte[] ecc = new byte[eccCount + 1];

			// length must not exceed data.Length; results fit a byte only when fieldSize is at
			// most 256.
			for (i = 0; i < length; i++)
			{
				int feedback = ecc[0] ^ data[i];

				for (int j = 0; j < eccCount; j++)
				{
					ecc[j] = (byte)(ecc[j + 1] ^ Multiply(feedback, generator[eccCount - j - 1], logTable, expTable, fieldSize));
				}
			}

			return ecc;
		}

		public static short[] FreeReference(short[] data, int length, int eccCount, int fieldSize, int polynomial)
		{
			int[] logTable = new int[fieldSize];
			int[] expTable = new int[fieldSize];

			logTable[0] = 1 - fieldSize;
			expTable[0] = 1;

			int i = 1;

			for (; i < fieldSize; i++)
			{
				expTable[i] = expTable[i-1] * 2;

				if (expTable[i] >= fieldSize)
				{
					expTable[i] = expTable[i] ^ polynomial;
				}

				logTable[expTable[i]] = i;
			}

			int[] generator = new int[eccCount + 1];
			generator[0] = 1;

			for (i = 1; i <= eccCount; i++)
			{
				generator[i] = 0;
			}

			i = 1;

			for (; i <= eccCount; i++)
			{
				generator[i] = generator[i-1];

				for (int j = i - 1; j >= 1; j--)
				{
					generator[j] = generator[j-1] ^ Multiply(generator[j], expTable[i], logTable, expTable, fieldSize);
				}

				generator[0] = Multiply(generator[0], expTable[i], logTable, expTable, fieldSize);
			}

			short[] ecc = new short[eccCount + 1];

			for (i = 0; i < length; i++)
			{
				int feedback = ecc[0] ^ data[i];

				for (int j = 0; j < eccCount; j++)
				{
					ecc[j] = (short)(ecc[j + 1] ^ Multiply(feedback, generator[eccCount - j - 1], logTable, expTable, fieldSize));
				}
			}

			return ecc;
		}
	}
}
