/// <summary>
/// Computes Adler32 checksum for a stream of data. An Adler32 
/// checksum is not as reliable as a CRC32 checksum, but a lot faster to 
/// compute.
/// 
/// The specification for Adler32 may be found in RFC 1950.
/// ZLIB Compressed Data Format Specification version 3.3)
/// 
/// 
/// From that document:
///    
///        "ADLER32 (Adler-32 checksum)
///        This contains a checksum value of the uncompressed data
///        (excluding any dictionary data) computed according to Adler-32
///        algorithm. This algorithm is a 32-bit extension and improvement
///        of the Fletcher algorithm, used in the ITU-T X.224 / ISO 8073
///        standard.
/// 
///        Adler-32 is composed of two sums accumulated per byte: s1 is
///        the sum of all bytes, s2 is the sum of all s1 values. Both sums
///        are done modulo 65521. s1 is initialized to 1, s2 to zero.  The
///        Adler-32 checksum is stored as s2*65536 + s1 in most-
///        significant-byte first (network) order."
///
///  "8.2. The Adler-32 algorithm
///
///  The Adler-32 algorithm is much faster than the CRC32 algorithm yet
///  still provides an extremely low probability of undetected errors.
///
///  The modulo on unsigned long accumulators can be delayed for 5552
///  bytes, so the modulo operation time is negligible.  If the bytes
///  are a, b, c, the second sum is 3a + 2b + c + 3, and so is position
///  and order sensitive, unlike the first sum, which is just a
///  checksum.  That 65521 is prime is important to avoid a possible
///  large class of two-byte errors that leave the check unchanged.
///  (The Fletcher checksum uses 255, which is not prime and which also
///  makes the Fletcher check insensitive to single byte changes 0 &lt;-&gt;
///  255.)
///
///  The sum s1 is initialized to 1 instead of zero to make the length
///  of the sequence part of s2, so that the length does not have to be
///  checked separately. (Any sequence of zeroes has a Fletcher
///  checksum of zero.)"
/// </summary>
internal sealed class Adler32 {
	private const int BASE = 65521; // largest prime smaller than 65536
	private const int NMAX = 5552;
	// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1

	internal long Update(long adler, byte[] buf, int index, int len) {
		// A null buffer returns 1, the initial Adler-32 value, whatever adler was passed in.
		if (buf == null) {
			return 1L;
		}

		// The running checksum packs s2 in the high 16 bits and s1 in the low 16 bits; pass 1 to
		// start a new checksum.
		long s1 = adler & 0xffff;
		long s2 = (adler >> 16) & 0xffff;

		while (len > 0) {
			// At most NMAX bytes are summed before reducing, so the sums stay within 32 bits
			// before each modulo.
			int k = len < NMAX ? len : NMAX;
			len -= k;
			// Sixteen bytes per pass, unrolled; the remainder is handled byte by byte below.
			while (k >= 16) {
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				s1 += buf[index++] & 0xff; s2 += s1;
				k -= 16;
			}
			if (k != 0) {
				do {
					s1 += buf[index++] & 255; s2 += s1;
				}
				while (--k != 0);
			}
			// Reducing after every block keeps both sums below BASE; for bytes 1, 2, 3 from 1 the
			// result is s1 = 7, s2 = 16.
			s1 %= BASE;
			s2 %= BASE;
		}
		return (s2 << 16) | s1;
	}
}
