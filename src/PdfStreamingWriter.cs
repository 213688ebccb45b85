using System.IO;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Save context of a streaming save: pages write their objects through it as they are done,
    /// and the document writes the rest when the save ends.
    /// </summary>
    internal partial class PdfStreamingWriter : XmlFileResolver
    {
        /// <summary>
        /// The stream the document is written to.
        /// </summary>
        internal Stream realTrueStream;

        private long nextObjectNumber = 1;

        internal PdfStreamingWriter(int contextId, Stream stream, PdfSecurityHandler securityHandler)
            : base(contextId, stream, securityHandler ?? new ContextProvider(), false)
        {
            realTrueStream = stream;
            SecurityHandler = securityHandler;
            Start = stream.Position;
        }

        /// <summary>
        /// The encryption settings, null for none.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler { get; private set; }

        /// <summary>
        /// Position of the file start in the stream.
        /// </summary>
        internal long Start { get; private set; }

        /// <summary>
        /// The next free object number.
        /// </summary>
        internal long ReduceAction
        {
            get { return nextObjectNumber; }
            set { nextObjectNumber = value; }
        }

        /// <summary>
        /// Takes the object numbers up to lastObjectNumber as used.
        /// </summary>
        internal void ReplacePackage(long lastObjectNumber)
        {
            if (nextObjectNumber <= lastObjectNumber)
            {
                nextObjectNumber = lastObjectNumber + 1;
            }
        }
    }
}
