using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

// Makes a document of two pages, each with a title in a standard font, a line of text and a
// rectangle, and saves it to the path given as the first argument.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project examples/HelloPdf -- output.pdf");
            return 1;
        }

        PdfFixedDocument document = new PdfFixedDocument();
        PdfStandardFont titleFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 24);
        PdfStandardFont textFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
        PdfBrush blackBrush = new PdfBrush(new PdfRgbColor(0, 0, 0));
        PdfPen bluePen = new PdfPen(new PdfRgbColor(0, 0, 192), 2);

        for (int i = 1; i <= 2; i++)
        {
            PdfPage page = document.Pages.Add();
            // Page coordinates start at the top left corner, in points.
            page.Graphics.DrawString("Hello PDF", titleFont, blackBrush, 72, 72);
            page.Graphics.DrawString("This is page " + i + " of a document made with Mivoza.Pdf.", textFont, blackBrush, 72, 120);
            page.Graphics.DrawRectangle(bluePen, 72, 150, 300, 100);
        }

        document.Save(args[0]);
        Console.WriteLine("Saved " + args[0]);
        return 0;
    }
}
