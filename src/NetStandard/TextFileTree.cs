/*
 * Applies one opacity to an image XObject through its soft mask. It either creates an 8-bit gray
 * mask filled with the opacity value or rewrites the existing mask.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class TextFileTree
    {
        /// <summary>
        /// The mask byte is 255*opacity rounded, so 0.5 gives 128. A new mask has one byte per
        /// pixel of the image's Width and Height and is stored Flate-compressed with its Length
        /// set.
        /// </summary>
        internal static void BatchBuildGroup(Mivoza.Pdf.Core.Cos.PdfCosStream imageStream, double opacity)
        {
            int width = imageStream.GetKeyValueAsInt("/Width", 0);
            int height = imageStream.GetKeyValueAsInt("/Height", 0);

            var smask = imageStream[PdfNames.SMask] as Mivoza.Pdf.Core.Cos.PdfCosStream;

            if (smask == null)
            {
                PdfBlockStream blockStream = new PdfBlockStream();

                for (int i = 0; i < (width * height); ++i)
                    blockStream.WriteByte((byte)(255 * opacity + 0.5));


                smask = new Mivoza.Pdf.Core.Cos.PdfCosStream();


                smask[PdfNames.Width] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(width);
                smask[PdfNames.Height] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(height);
                smask[PdfNames.BitsPerComponent] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(8);
                smask[PdfNames.Filter] = PdfNames.FlateDecode;


                smask[PdfNames.Subtype] = PdfNames.Image;
                smask[PdfNames.ColorSpace] = PdfNames.DeviceGray;

                smask.InternalStream = PluginHelper.DeflateData(blockStream);
                smask[PdfNames.Length] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(smask.Stream.Length);

                imageStream[PdfNames.SMask] = smask;
            }
            else
            {
                // In an existing mask, a zero byte returned by Peek is written back as zero and
                // any other byte as the opacity value, so fully masked pixels stay hidden. The
                // mask is then recompressed and its Length updated.
                PdfStream stream = smask.DecodedStream;

                byte value = (byte)(255 * opacity + 0.5);

                for (int i = 0; i < stream.Length; ++i)
                {
                    byte b = stream.Peek();

                    stream.WriteByte(b != 0 ? value : b);
                }

                smask.InternalStream = PluginHelper.DeflateData(stream);
                smask[PdfNames.Length] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(smask.Stream.Length);
            }
        }
    }
}
