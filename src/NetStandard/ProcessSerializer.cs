/*
 * Presents two byte ranges of a seekable stream as one continuous sequence. The ranges array holds
 * {start1, length1, start2, length2}. Read moves through the first range and then the second;
 * ReadAll copies both ranges at once; ResetPosition goes back to the start of the first range.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class ProcessSerializer
	{
		Stream m_stream;
		long[] m_ranges;
		int m_currentRange;

		/// <summary>
		/// Throws when ranges is null or does not have exactly four entries. It also seeks the
		/// stream at once, so the stream must support setting Position.
		/// </summary>
		internal ProcessSerializer(Stream stream, long[] ranges)
		{
			if (ranges == null)
				throw new ArgumentNullException("Stream ranges cannot be null.");

			if (ranges.Length != 4)
				throw new ArgumentOutOfRangeException("Only streams with 2 signed ranges are supported.");

			m_stream = stream;
			m_ranges = ranges;
			m_currentRange = 0;

			//reset position
			m_stream.Position = m_ranges[m_currentRange];
		}

		internal void ResetPosition()
		{
			m_currentRange = 0;
			//reset position
			m_stream.Position = m_ranges[m_currentRange];
		}

		internal long Length
		{
			get
			{
				return m_ranges[1] + m_ranges[3];
			}
		}

		internal int Read(byte[] buffer, int offset, int count)
		{
			// Returns 0 once both ranges are used up.
			if (m_currentRange >= m_ranges.Length / 2)
				return 0;

			// Limits the read to what is left in the current range. Example: with ranges
			// {0,100,300,50}, position 90 and a count of 20, the first read takes 10 bytes.
			int bytesRemaining = (int)Math.Min((m_ranges[2 * m_currentRange] + m_ranges[2 * m_currentRange + 1]) - m_stream.Position, count);
			int readResult = ReadFully(buffer, offset, bytesRemaining);
			offset = offset + readResult;
			int bytesRead = readResult;
			// When the current range cannot fill the request, the reader switches to the next
			// range. In the example it seeks to 300 and reads the remaining 10 bytes, for 20 in
			// total.
			if (bytesRemaining < count)
			{
				//Move to next byte range
				m_currentRange++;
				if (m_currentRange < m_ranges.Length / 2)
				{
					m_stream.Position = m_ranges[2 * m_currentRange];
					bytesRemaining = (int)Math.Min((m_ranges[2 * m_currentRange] + m_ranges[2 * m_currentRange + 1]) - m_stream.Position, count - bytesRemaining);
					bytesRead += ReadFully(buffer, offset, bytesRemaining);
				}
			}

			return bytesRead;
		}

		internal byte[] ReadAll()
		{
			// Reads length1 bytes from the very start of the stream, then length2 bytes from
			// start2, into one array sized to their sum.
			var bytes = new byte[m_ranges[1] + m_ranges[3]];
			var newPos = m_stream.Seek(0L, SeekOrigin.Begin);
			int readResult = ReadFully(bytes, 0, (int)m_ranges[1]);
			var newPos2 = m_stream.Seek(m_ranges[2], SeekOrigin.Begin);
			int readResult2 = ReadFully(bytes, (int)m_ranges[1], (int)m_ranges[3]);
			return bytes;
		}

		private int ReadFully(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int n = m_stream.Read(buffer, offset + total, count - total);
				if (n <= 0)
					break;
				total += n;
			}
			return total;
		}

	}
}
