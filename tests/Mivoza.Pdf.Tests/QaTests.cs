using System.Text;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Utilities;
using Xunit;

namespace Mivoza.Pdf.Tests
{
    public class QaTests
    {
        private static MemoryStream DocumentWithNames(string tag)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            document.NamedDestinations.Add(new PdfNamedDestination { Name = tag + "-dest", Destination = new PdfPageDirectDestination { Page = page } });
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.alert('" + tag + "');") { Name = tag + "-js" });
            document.FileAttachments.Add(new PdfDocumentFileAttachment(tag + ".txt", Encoding.ASCII.GetBytes(tag)));
            MemoryStream output = new MemoryStream();
            document.Save(output);
            output.Position = 0;
            return output;
        }

        [Fact]
        public void MergedFileKeepsNamedDestinationsScriptsAndAttachmentsOfBoth()
        {
            MemoryStream output = new MemoryStream();
            PdfMerger.MergeFiles(output, DocumentWithNames("a"), DocumentWithNames("b"));

            PdfFixedDocument merged = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(2, merged.Pages.Count);
            Assert.Equal(new[] { "a-dest", "b-dest" }, merged.NamedDestinations.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a-js", "b-js" }, merged.JavaScriptBlocks.Select(j => j.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a.txt", "b.txt" }, merged.FileAttachments.Select(f => f.FileName).OrderBy(n => n));
        }
    }
}
