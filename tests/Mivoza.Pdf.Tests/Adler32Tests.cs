/*
 * Checks that Adler32.Update, given 1 and the ASCII bytes of "Wikipedia", returns the well-known
 * checksum 0x11E60398.
 */
using System.Text;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class Adler32Tests
    {
        [Fact]
        public void ChecksumOfAsciiTextMatchesRfc1950()
        {
            byte[] data = Encoding.ASCII.GetBytes("Wikipedia");
            Assert.Equal(0x11E60398L, new Adler32().Update(1, data, 0, data.Length));
        }
    }
}
