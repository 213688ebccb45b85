/*
 * Pushes a whole input stream through an OutlineScope codec that writes into the given output,
 * reading 16 KB at a time. Call CompressStream, then EndCompression once to flush, release the
 * codec and rewind the output.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class LineType {
		private Stream output;
		private OutlineScope deflater;
		private byte[] buffer = new byte[0x4000];

		internal LineType(Stream output) {
			this.output = output;
			deflater = new OutlineScope(output, DialogOptions.currentUrl, SelectionSettings.currentColor);
		}
		internal void CompressStream(Stream input)
		{
			int num = input.Read(buffer, 0, buffer.Length);
			while (num > 0)
			{
				deflater.WriteCodecData(buffer, 0, num);
				num = input.Read(buffer, 0, buffer.Length);
			}
		}

		internal void EndCompression()
		{
			deflater.FlushCodec();
			deflater.ReleaseCodec();
			output.Position = 0L;
		}
	}
}
