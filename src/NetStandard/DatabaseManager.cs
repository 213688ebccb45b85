/*
 * Gives a PDF image a soft mask with one uniform opacity. With no /SMask on the image, a new 8-bit
 * DeviceGray mask of Width × Height bytes, each set to the opacity byte, is built,
 * Flate-compressed and attached to the image. With an existing mask, its decoded bytes are
 * rewritten so that bytes Peek reports as nonzero take the opacity byte and zero bytes stay zero,
 * and the result is recompressed into the same mask.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class DatabaseManager
    {
        internal static void BatchBuildAddin(PdfCosStream image, double opacity)
        {
            // A missing /Width or /Height reads as 0, which gives an empty mask buffer.
            int width = image.GetKeyValueAsInt("/Width", 0);
            int height = image.GetKeyValueAsInt("/Height", 0);
            PdfCosStream sMask = image[PdfNames.SMask] as PdfCosStream;
            PdfBlockStream buffer;
            int i;
            if (sMask == null)
            {
                buffer = new PdfBlockStream();
                // The byte is the opacity scaled to 0–255, with 0.5 added so the cast to byte
                // rounds instead of truncating: opacity 0.5 gives 128 and opacity 1 gives 255.
                for (i = 0; i < width * height; i++)
                    buffer.WriteByte((byte)((255 * opacity) + 0.5));

                sMask = new PdfCosStream();
                sMask[PdfNames.Width] = new PdfCosNumber(width);
                sMask[PdfNames.Height] = new PdfCosNumber(height);
                sMask[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
                sMask[PdfNames.Filter] = PdfNames.FlateDecode;
                sMask[PdfNames.Subtype] = PdfNames.Image;
                sMask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                sMask.InternalStream = PluginHelper.DeflateData(buffer);
                // /Length is taken from the compressed stream, not from the raw byte count.
                sMask[PdfNames.Length] = new PdfCosNumber(sMask.Stream.Length);

                image[PdfNames.SMask] = sMask;
            }
            else
            {
                PdfStream stream = sMask.DecodedStream;
                byte value = (byte)((255 * opacity) + 0.5);
                for (i = 0; i < stream.Length; i++)
                {
                    if (stream.Peek() != 0)
                        stream.WriteByte(value);
                    else
                        stream.WriteByte(0);
                }

                sMask.InternalStream = PluginHelper.DeflateData(stream);
                sMask[PdfNames.Length] = new PdfCosNumber(sMask.Stream.Length);
            }
        }
    }
}
