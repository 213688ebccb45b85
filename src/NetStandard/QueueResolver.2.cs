using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// JBIG2Decode filter. QueueResolver.cs holds the first commit's version, whose JBIG2 decoder
	/// (PageOptions and the classes it calls) is incomplete, so it stays out of the build and this
	/// copy is built: decoding fails with NotSupportedException, which the filter pipeline turns
	/// into empty decoded data.
	/// </summary>
	internal class QueueResolver
	{
		internal QueueResolver(PdfCosDictionary decodeParms)
		{
		}

		internal void BatchBuildStream(Stream source, PdfBlockStream output)
		{
			throw new NotSupportedException("JBIG2 (JBIG2Decode) data cannot be decoded.");
		}
	}
}
