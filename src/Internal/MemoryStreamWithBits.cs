/*
 * Treats a growable MemoryStream as a sequence of bits, read and written most-significant bit
 * first within each byte. The bit position is the byte position times eight plus m_bitIndex, and
 * SetPosition moves the two together. m_bitLength is the logical length in bits: it covers whole
 * bytes for copied input and grows as single-bit writes pass it. Values can be converted to and
 * from BigInteger, and the bits can be copied into another instance or out to a Stream as bytes.
 */
namespace Mivoza.Pdf.Internal
{
	using System;
	using System.IO;
	using System.Numerics;
	using System.Text;

	internal class MemoryStreamWithBits : IDisposable
	{
		private const int BitsPerByte = 8;
		private const int MaxBitCount = 32;

		private bool m_disposed;
		private MemoryStream m_memoryStream;
		/// <summary>
		/// Bit offset 0–7 inside the current byte, where 0 is the most significant bit.
		/// </summary>
		private int m_bitIndex;
		/// <summary>
		/// Logical length in bits, which may end mid-byte; GetBitLength instead counts every bit of
		/// the underlying bytes.
		/// </summary>
		private int m_bitLength;

		public MemoryStreamWithBits()
		{
			m_memoryStream = new MemoryStream();
		}

		public MemoryStreamWithBits(byte[] buffer)
			: this(buffer, 0, buffer.Length)
		{

		}

		public MemoryStreamWithBits(byte[] buffer, int index, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			// The bytes are copied into an expandable stream, so bits can be written past their end.
			m_memoryStream = new MemoryStream(count);
			m_memoryStream.Write(buffer, index, count);
			m_memoryStream.Position = 0;
			m_bitLength = GetBitLength();
		}

		public MemoryStreamWithBits(MemoryStream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			m_memoryStream = new MemoryStream();
			stream.WriteTo(m_memoryStream);
			m_memoryStream.Position = 0;
			m_bitLength = GetBitLength();
		}

		public long Length
		{
			get
			{
				return m_bitLength;
			}
		}

		public long Position
		{
			get
			{
				return (int)m_memoryStream.Position * BitsPerByte + m_bitIndex;
			}

			set
			{
				Seek(value, SeekOrigin.Begin);
			}
		}

		public static MemoryStreamWithBits FromBigInteger(BigInteger n)
		{
			MemoryStreamWithBits msb = null;

			try
			{
				msb = new MemoryStreamWithBits();
				BigInteger nCopy = n;
				if (nCopy == (BigInteger)0)
				{
					// Zero has no binary digits, so it is stored as a single 0 bit.
					msb.Write(0, 1);
					MemoryStreamWithBits zero = msb;
					msb = null;

					return zero;
				}

				int bitCount = 0;
				// Counts binary digits by halving; for example, 13 (1101) gives 4.
				while (nCopy != (BigInteger)0)
				{
					nCopy = nCopy / (BigInteger)2;
					bitCount++;
				}

				for (int i = 0; i < bitCount; i++)
				{
					byte bit = (byte)(int)(((n << i) >> (bitCount - 1)) & 0xFF);
					if (msb.Write(bit))
					{
						continue;
					}

					break;
				}

				// Setting msb to null hands ownership to the caller, so the finally block disposes
				// the stream only when an exception escapes.
				MemoryStreamWithBits rval = msb;
				msb = null;

				return rval;
			}
			finally
			{
				if (msb != null)
					msb.Dispose();
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
			if (m_disposed)
				return;

			if(m_memoryStream != null)
				m_memoryStream.Dispose();

			m_memoryStream = null;

			m_disposed = true;
			GC.SuppressFinalize(this);
		}
		#endregion IDisposable Members

		public void Flush()
		{
			// Moves to the start of the next byte; a position already on a byte boundary stays
			// where it is.
			if (m_bitIndex != 0)
				Seek(BitsPerByte - m_bitIndex, SeekOrigin.Current);
		}

		public virtual int Read(int bitCount)
		{
			// Bounds are checked against whole bytes, so padding bits past m_bitLength in the last
			// byte can still be read.
			if (Position + bitCount > GetBitLength())
				throw new ArgumentOutOfRangeException("bitCount");
			
			return ReadInternal(bitCount);
		}

		public int Write(int n, int nBits)
		{
			int nr = nBits;
			if (nr == 0)
				return 0;
			
			if(nr > MaxBitCount)
				throw new ArgumentOutOfRangeException("bitCount");
			
			int i = 0;
			while( i < nBits )
			{
				// Takes bits from most to least significant: for n = 5 and nBits = 3, the shifts
				// 29, 30 and 31 yield 1, 0 and 1.
				byte bit = (byte)((uint)(n << (32 - (nBits - i))) >> 31);
				if (Write(bit))
				{
					i++;
					continue;
				}

				return i;
			}

			return nBits;
		}

		public void Write(MemoryStreamWithBits bitStream)
		{
			if (bitStream == null)
				throw new ArgumentNullException("bitStream");
			
			// The source is rewound and read to its end, so its Position is left at its bit
			// length.
			bitStream.Position = 0;
			while (bitStream.Position != bitStream.m_bitLength)
			{
				int bitsCount = Math.Min(BitsPerByte, (int)(bitStream.m_bitLength - bitStream.Position));
				byte data = (byte)bitStream.Read(bitsCount);
				Write(data, bitsCount);

			}
		}

		/// <summary>
		/// Copies this instance's bits out to the given stream as whole bytes, from the stream's
		/// beginning, then restores this instance's bit position.
		/// </summary>
		public void Write(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			
			stream.Position = 0;

			long oldBitPosition = Position;
			Position = 0;
			// Rounds up: 13 bits give 2 bytes, the last holding 3 padding bits.
			int fullBytes = (m_bitLength + 7) / BitsPerByte;

			byte[] buf = new byte[1];
			for (int i = 0; i < fullBytes; i++)
			{
				buf[0] = (byte)Read(BitsPerByte);
				stream.Write(buf, 0, 1);
			}

			Position = oldBitPosition;
		}

		public void Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					SetPosition((int)offset);
					break;
				case SeekOrigin.Current:
					AddPosition((int)offset);
					break;
				case SeekOrigin.End:
					SetPosition((int)(m_bitLength + offset));
					break;
				default:
					break;
			}
		}

		public override string ToString()
		{
			long lOldPosition = Position;
			Seek(0, SeekOrigin.Begin);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < m_bitLength; i++)
			{
				sb.Append((byte)Read(1));
			}
			Seek(lOldPosition, SeekOrigin.Begin);
			return sb.ToString();
		}

		public BigInteger ToBigInteger()
		{
			return ToBigInteger(0, m_bitLength);
		}

		public BigInteger ToBigInteger(int startPosition, int bitsCount)
		{
			if (startPosition < 0 || startPosition >= m_bitLength)
				throw new ArgumentOutOfRangeException("startPosition");

			if (bitsCount <= 0 || bitsCount > m_bitLength)
				throw new ArgumentOutOfRangeException("bitsCount");

			if (bitsCount + startPosition > m_bitLength)
				throw new ArgumentOutOfRangeException("bitsCount");

			Position = startPosition;
			int i = 0;
			BigInteger value = new BigInteger();
			byte[] buf = new byte[1];
			// Uses the same byte-gathering scheme as ReadInternal, but into a BigInteger, so
			// counts above 32 bits fit.
			while (i == 0 || i - m_bitIndex < bitsCount)
			{
				m_memoryStream.Read(buf, 0, 1);
				value <<= BitsPerByte;
				value += (BigInteger)(int)buf[0];
				i += BitsPerByte;
			}

			m_bitIndex = (m_bitIndex + bitsCount) % BitsPerByte;
			if (m_bitIndex != 0)
			{
				value >>= BitsPerByte - m_bitIndex;
				m_memoryStream.Seek(-1, SeekOrigin.Current);
			}

			// As in ReadInternal, the bits before the start offset are masked away.
			value &= (BigInteger.One << bitsCount) - 1;

			return value;
		}

		private int GetBitLength()
		{
			return (int)m_memoryStream.Length * BitsPerByte;
		}

		private int ReadInternal(int bitCount)
		{
			if (bitCount < 0)
				throw new ArgumentOutOfRangeException("bitsCount");

			if (bitCount > MaxBitCount)
				throw new ArgumentOutOfRangeException("bitsCount");

			if (bitCount == 0)
				return 0;

			int i = 0;
			int value = 0;
			byte[] buf = new byte[1];
			// Reads whole bytes until they cover bitCount bits after m_bitIndex. For example, with
			// m_bitIndex 3 and bitCount 7, two bytes form a 16-bit value. The new m_bitIndex is 2,
			// so the value shifts right by 6, and the stream steps back over the partly used
			// second byte. The mask then drops the 3 bits before the start.
			while (i == 0 || i - m_bitIndex < bitCount)
			{
				m_memoryStream.Read(buf, 0, 1);
				value <<= BitsPerByte;
				value += buf[0];
				i += BitsPerByte;
			}

			m_bitIndex = (m_bitIndex + bitCount) % BitsPerByte;
			if (m_bitIndex != 0)
			{
				value >>= BitsPerByte - m_bitIndex;
				m_memoryStream.Seek(-1, SeekOrigin.Current);
			}

			// At 32 bits no mask is applied, because in C# 1 << 32 equals 1 and the mask would
			// clear everything.
			if (bitCount < MaxBitCount)
			{
				int nMask = (1 << bitCount) - 1;
				value &= nMask;
			}

			return value;
		}

		private bool Write(byte bit)
		{
			long pos = m_memoryStream.Position;
			long len = m_memoryStream.Length;
			if(pos == len)
			{
				byte[] buf = new byte[1] { (byte)(bit << 7) };
				m_memoryStream.Write(buf, 0, 1);
				m_memoryStream.Seek(-1, SeekOrigin.Current);
			}
			else
			{
				byte[] buf = new byte[1];
				m_memoryStream.Read(buf, 0, 1);
				m_memoryStream.Seek(-1, SeekOrigin.Current);
				// Gives the bit's slot counted from the top: m_bitIndex 3 gives shift 4, mask
				// 0x10. The bit is ORed in, so a 1 already there stays 1.
				int n = (BitsPerByte - m_bitIndex - 1) % BitsPerByte;
				byte val2 = (byte)(bit << n);
				buf[0] |= val2;

				m_memoryStream.Write(buf, 0, 1);
				m_memoryStream.Seek(-1, SeekOrigin.Current);
			}
			Seek(1, SeekOrigin.Current);

			int i = (int)Position;
			// Writes past the old end extend the logical length, while overwrites inside it leave
			// it unchanged.
			if (i > m_bitLength)
				m_bitLength = i;

			return true;
		}

		private void SetPosition(int pos)
		{
			if (pos < 0)
				throw new ArgumentOutOfRangeException("pos");

			// Splits a bit position into byte and bit offsets: 13 gives byte 1, bit 5.
			int nBytePos = pos / BitsPerByte;
			m_memoryStream.Seek(nBytePos, SeekOrigin.Begin);
			int nBitPos = pos - nBytePos * BitsPerByte;
			m_bitIndex = nBitPos;
		}

		private void AddPosition(int posDelta)
		{
			int newPos = (int)Position + posDelta;
			// The upper bound is the byte length in bits, so moving into padding bits of the last
			// byte is allowed.
			if (newPos < 0 || newPos > GetBitLength())
				throw new ArgumentOutOfRangeException("pos");

			SetPosition(newPos);
		}
	}
}
