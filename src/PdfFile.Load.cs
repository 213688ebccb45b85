using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;
using PdfNames = Mivoza.Pdf.Core.PdfNames;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The reading side of a PDF file: the parser and what is taken out of a loaded file.
    /// </summary>
    public partial class PdfFile
    {
        private EditorInfo parser;

        /// <summary>
        /// Opens a file whose objects are read only when asked for, to take pages, outlines,
        /// named destinations, scripts and attachments out of it.
        /// </summary>
        /// <param name="stream">Stream that contains the PDF file.</param>
        internal PdfFile(Stream stream)
        {
            this.parser = Open(stream, null);
        }

        /// <summary>
        /// Loads the whole file: every object is read and every indirect reference is replaced
        /// by the object it points to.
        /// </summary>
        /// <param name="stream">Stream that contains the PDF file.</param>
        /// <param name="password">User or owner password, null when the file is not encrypted.</param>
        /// <param name="documentFeatures">The parts of the document to load; the file itself is read whole and the document builds the enabled parts from it.</param>
        internal PdfFile(Stream stream, string password, PdfDocumentFeatures documentFeatures)
        {
            this.parser = Open(stream, password);

            this.parser.ReadInfo();
            this.parser.ResolveAllObjects();
            this.parser.RegisterBuilder();

            this.PdfCatalog = this.parser.Root;
            this.SecurityHandler = this.parser.SecurityHandler;
            this.Trailer = new PdfCosDictionary();
            this.Trailer[PdfNames.Info] = this.parser.DocumentInfo;
            this.Trailer[PdfNames.ID] = this.parser.Trailer[PdfNames.ID];
        }

        private static EditorInfo Open(Stream stream, string password)
        {
            EditorInfo fileParser = new EditorInfo(stream);

            // A damaged cross-reference section is rebuilt from the objects found in the file.
            if (!fileParser.ReadCrossReferences())
            {
                fileParser.RebuildXrefEntries(0);
            }

            fileParser.InitializeSecurityHandler(password);
            fileParser.ReadRootCatalog();
            fileParser.ReadPagesRoot();
            fileParser.ReadPageTree();
            fileParser.ReadOptionalContentProperties();

            return fileParser;
        }

        internal EditorInfo Parser
        {
            get { return this.parser; }
            set { this.parser = value; }
        }

        /// <summary>
        /// Saves a loaded file. Every page of it is loaded, so the whole file is written.
        /// </summary>
        internal void SaveLoadedPages(Stream stream, byte[] id, PdfSecurityHandler securityHandler, long totalPageCount)
        {
            this.Save(stream, id, securityHandler, false);
        }

        /// <summary>
        /// Gets the number of pages in the file.
        /// </summary>
        public int PageCount
        {
            get { return this.parser.TotalPageCount; }
        }

        /// <summary>
        /// Reads the object with the given number from the file.
        /// </summary>
        internal PdfCosObject GetCosObjectByNumber(uint objectNumber, bool loadStreamContent)
        {
            return this.parser.ResolveReference(new PdfCosIndirectReference((int)objectNumber, 0), this.parser.SecurityHandler, loadStreamContent);
        }
    }
}
