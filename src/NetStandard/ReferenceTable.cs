namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Implements Reed-Solomon error correction over a Galois field.
	/// </summary>
	///<seealso href="http://www.geeksforgeeks.org/algorithms-for-generating-reed-solomon-codes-used-in-qr-codes/"/>
	///<seealso href="http://en.wikiversity.org/wiki/Reed–Solomon_codes_for_coders"/>
	internal class ReferenceTable
	{
		/// <summary>
		/// Initializes a new instance of the ReferenceTable class.
		/// </summary>
		protected ReferenceTable()
		{
		}

		/// <summary>
		/// Multiplies two elements of the Galois field.
		/// </summary>
		/// <param name="x">The first factor.</param>
		/// <param name="y">The second factor.</param>
		/// <param name="logTable">The logarithm table.</param>
		/// <param name="expTable">The anti-logarithm table.</param>
		/// <param name="fieldSize">The field size, which is also the length of the anti-logarithm table.</param>
		/// <returns>Returns the product, or zero if either factor is zero.</returns>
		private static int Multiply(int x, int y, int[] logTable, int[] expTable, int fieldSize)
		{
			// Zero has no logarithm, so a zero factor must short-circuit before the table lookup.
			if (x == 0 || y == 0)
			{
				return 0;
			}
			// Exponents wrap modulo fieldSize - 1, the order of the multiplicative group; e.g. in
			// a 256 field log 200 + log 100 wraps modulo 255.
			return expTable[(logTable[x] + logTable[y]) % (fieldSize - 1)];
		}

		/// <summary>
		/// Calculates the error correction code C8 by the given data block.
		/// </summary>
		/// <param name="data">The data block array.</param>
		/// <param name="eccCount">The number of error correction codewords used for error checking and correction.</param>
		/// <param name="fieldSize">The field size.</param>
		/// <param name="primitive">The primitive polynomial of the field.</param>
		/// <returns>Returns an array containing the error code block.</returns>
		public static byte[] ComputeErrorCode(byte[] data, int eccCount, int fieldSize, int primitive)
		{
			return ComputeErrorCode(data, data.Length, eccCount, fieldSize, primitive);
		}

		/// <summary>
		/// Calculates the error correction code C8 by the given data block.
		/// </summary>
		/// <param name="data">The data block array.</param>
		/// <param name="dataLength">The length of the data block.</param>
		/// <param name="eccCount">The number of error correction codewords used for error checking and correction.</param>
		/// <param name="fieldSize">The field size.</param>
		/// <param name="primitive">The primitive polynomial of the field.</param>
		/// <returns>Returns an array containing the error code block.</returns>
		public static byte[] ComputeErrorCode(byte[] data, int dataLength, int eccCount, int fieldSize, int primitive)
		{
			// Tables hold one entry per field element, so fieldSize must be a power of two
			// matching the primitive polynomial's degree.
			int[] logTable = new int[fieldSize];
			int[] expTable = new int[fieldSize];
			// logTable[0] is never used by Multiply; the value only fills the slot.
			logTable[0] = 1 - fieldSize;
			expTable[0] = 1;
			for (int i = 1; i < fieldSize; i++)
			{
				// Each step multiplies by the generator 2 and reduces by XOR with the primitive
				// once the value reaches fieldSize.
				expTable[i] = expTable[i - 1] * 2;
				if (expTable[i] >= fieldSize)
				{
					expTable[i] = expTable[i] ^ primitive;
				}
				logTable[expTable[i]] = i;
			}
			int[] generatorPolynomial = new int[eccCount + 1];
			generatorPolynomial[0] = 1;
			for (int i = 1; i <= eccCount; i++)
			{
				generatorPolynomial[i] = 0;
			}
			// Builds the generator polynomial as the product of (x - 2^i) for i = 1..eccCount,
			// updating coefficients in place from high to low so each uses the previous round's
			// value.
			for (int i = 1; i <= eccCount; i++)
			{
				generatorPolynomial[i] = generatorPolynomial[i - 1];
				for (int j = i - 1; j >= 1; j--)
				{
					generatorPolynomial[j] = generatorPolynomial[j - 1] ^ Multiply(generatorPolynomial[j], expTable[i], logTable, expTable, fieldSize);
				}
				generatorPolynomial[0] = Multiply(generatorPolynomial[0], expTable[i], logTable, expTable, fieldSize);
			}
			// One slot longer than eccCount so that reading index j + 1 during the shift stays
			// inside the array; the last slot stays zero.
			byte[] errorCodeBlock = new byte[eccCount + 1];
			for (int i = 0; i < dataLength; i++)
			{
				// Polynomial long division: the leading remainder term combined with the next data
				// byte is the factor fed back through the generator.
				int value = errorCodeBlock[0] ^ data[i];
				for (int j = 0; j < eccCount; j++)
				{
					errorCodeBlock[j] = (byte)(errorCodeBlock[j + 1] ^ Multiply(value, generatorPolynomial[eccCount - j - 1], logTable, expTable, fieldSize));
				}
			}
			return errorCodeBlock;
		}

		/// <summary>
		/// Calculates the error correction code C16 by the given data block.
		/// </summary>
		/// <param name="data">The data block array.</param>
		/// <param name="dataLength">The length of the data block.</param>
		/// <param name="eccCount">The number of error correction codewords used for error checking and correction.</param>
		/// <param name="fieldSize">The field size.</param>
		/// <param name="primitive">The primitive polynomial of the field.</param>
		/// <returns>Returns an array containing the error code block.</returns>
		public static short[] ComputeErrorCode(short[] data, int dataLength, int eccCount, int fieldSize, int primitive)
		{
			int[] logTable = new int[fieldSize];
			int[] expTable = new int[fieldSize];
			logTable[0] = 1 - fieldSize;
			expTable[0] = 1;
			for (int i = 1; i < fieldSize; i++)
			{
				expTable[i] = expTable[i - 1] * 2;
				if (expTable[i] >= fieldSize)
				{
					expTable[i] = expTable[i] ^ primitive;
				}
				logTable[expTable[i]] = i;
			}
			int[] generatorPolynomial = new int[eccCount + 1];
			generatorPolynomial[0] = 1;
			for (int i = 1; i <= eccCount; i++)
			{
				generatorPolynomial[i] = 0;
			}
			for (int i = 1; i <= eccCount; i++)
			{
				generatorPolynomial[i] = generatorPolynomial[i - 1];
				for (int j = i - 1; j >= 1; j--)
				{
					generatorPolynomial[j] = generatorPolynomial[j - 1] ^ Multiply(generatorPolynomial[j], expTable[i], logTable, expTable, fieldSize);
				}
				generatorPolynomial[0] = Multiply(generatorPolynomial[0], expTable[i], logTable, expTable, fieldSize);
			}
			// Same division as the byte version, but codewords may exceed 255, so shorts hold
			// them.
			short[] errorCodeBlock = new short[eccCount + 1];
			for (int i = 0; i < dataLength; i++)
			{
				int value = errorCodeBlock[0] ^ data[i];
				for (int j = 0; j < eccCount; j++)
				{
					errorCodeBlock[j] = (short)(errorCodeBlock[j + 1] ^ Multiply(value, generatorPolynomial[eccCount - j - 1], logTable, expTable, fieldSize));
				}
			}
			return errorCodeBlock;
		}
	}
}
