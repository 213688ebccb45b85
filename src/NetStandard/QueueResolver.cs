using System.IO;
using Mivoza.Pdf.Core.Cos;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard{
    internal class QueueResolver
    {
        private ConfigFactory globalContext;

        internal QueueResolver(PdfCosDictionary decodeParms)
        {
            this.globalContext = null;
            if (decodeParms != null)
            {
                PdfCosStream stream = decodeParms[PdfNames.JBIG2Globals] as PdfCosStream;
                if (stream != null)
                {
                    byte[] globals = (stream.DecodedStream as PdfBlockStream).ToArray();

                    this.globalContext = PageOptions.BatchBuildGroup(PcitureType.currentUrl, null);

                    PageOptions.ProcessQueue(this.globalContext, globals);
                }
            }
        }

        internal void BatchBuildStream(Stream source, PdfBlockStream output)
        {
            byte[] input = new byte[source.Length];

            int bytesRead = source.Read(input, 0, input.Length);

            ConfigFactory context = PageOptions.BatchBuildGroup(PcitureType.currentUrl, this.globalContext);

            int result = PageOptions.ProcessQueue(context, input);

            int size = ResourceSet.ReduceAction(context);

            ClientConverter encoded = ResourceSet.OpenComponent(context);

            // invert the bits.
            for (int i = 0; i < encoded.windowDisposed.Length; i++)
            {
                encoded.windowDisposed[i] = (byte)(encoded.windowDisposed[i] ^ 0xFF);
            }

            output.Write(encoded.windowDisposed, 0, encoded.windowDisposed.Length);
        }
    }
}
