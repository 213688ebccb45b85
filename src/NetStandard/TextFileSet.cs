using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// JPXDecode filter. The library has no JPEG 2000 codec (the one of the first commit belongs to
	/// another product and is kept out), so decoding fails with NotSupportedException and the
	/// filter pipeline leaves the decoded data empty.
	/// </summary>
	internal class TextFileSet
	{
		internal void BatchBuildGroup(Stream source, Stream destination, ref int bitsPerComponent, ref int colorSpace)
		{
			throw new NotSupportedException("JPEG 2000 (JPXDecode) data cannot be decoded.");
		}
	}
}
