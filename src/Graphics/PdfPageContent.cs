/*
 * Turns a page dictionary into a form XObject so the page's drawing can be placed elsewhere as a
 * graphic. The constructor gives the form its own name, then LoadPageContent copies the page's
 * content, crop box, group and resources onto it. The page's /Rotate value is folded into the
 * form's /Matrix, and the rotated size goes under custom keys that the Width and Height overrides
 * read back.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfPageContent : PdfFormXObject
    {
        internal PdfPageContent(PdfCosDictionary cosPage)
            : base(new PdfCosStream())
        {
            // The N format gives 32 hex digits with no hyphens, so each instance gets its own
            // /Name.
            Guid guid = Guid.NewGuid();
            string guidString = guid.ToString("N").ToUpper();

            // Set subtype.
            this.ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

            // Set name.
            this.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/PageContent_" + guidString);

            // Load page content.
            this.LoadPageContent(cosPage);
        }


        private void LoadPageContent(PdfCosDictionary cosPage)
        {
            PdfCosArray contents = null;

            // /Contents may hold one stream or an array of streams; both shapes become an array
            // here, and a missing entry becomes an empty array.
            PdfCosStream contentStream = cosPage[PdfNames.Contents] as PdfCosStream;

            if (contentStream == null)
            {
                contents = cosPage[PdfNames.Contents] as PdfCosArray;

                if (contents == null)
                {
                    contents = new PdfCosArray();
                }
            }
            else
            {
                contents = new PdfCosArray();
                contents.Add(contentStream);
            }


            // MediaBox.
            PdfCosArray mediaBox = cosPage[PdfNames.MediaBox] as PdfCosArray;

            // CropBox.
            PdfCosArray cropBox = cosPage[PdfNames.CropBox] as PdfCosArray;

            // Without a CropBox the MediaBox bounds the form.
            if (cropBox == null)
            {
                cropBox = mediaBox;
            }



            PdfCosStream contentStreamContainer = this.ContentStreamContainer as PdfCosStream;


            // Type.
            contentStreamContainer[PdfNames.Type] = PdfNames.XObject;

            // Subtype.
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

            // BBox.
            contentStreamContainer[PdfNames.BBox] = cropBox;

            // Group.
            contentStreamContainer[PdfNames.Group] = cosPage[PdfNames.Group];

            int i;

            // Stream.
            if (contents.Length > 1)
            {
                contentStreamContainer.InternalStream = new PdfBlockStream();

                // Append all contains.
                for (i = 0; i < contents.Length; i++)
                {
                    contentStream = contents[i] as PdfCosStream;

                    // Each part is decoded before joining because the parts may use different
                    // filters; the space byte after each keeps the last token of one part from
                    // running into the first token of the next.
                    contentStream.DecodedStream.WriteTo(contentStreamContainer.InternalStream);
                    contentStreamContainer.InternalStream.WriteByte(32);
                }

                // The joined bytes are compressed again and marked FlateDecode so the stored data
                // matches its filter.
                contentStreamContainer.InternalStream = PluginHelper.DeflateData(contentStreamContainer.InternalStream);

                contentStreamContainer[PdfNames.Filter] = PdfNames.FlateDecode;
            }
            else if (contents.Length == 1)
            {
                // With exactly one stream its raw bytes and filter are reused, so no decode and
                // re-encode takes place.
                contentStreamContainer.InternalStream = (contents[0] as PdfCosStream).InternalStream;
                contentStreamContainer[PdfNames.Filter] = (contents[0] as PdfCosStream)[PdfNames.Filter];
            }
            else
            {
                // An empty contents array gives an empty form.
                contentStreamContainer.InternalStream = new PdfBlockStream();
            }

            // Resources.
            PdfCosDictionary resources = cosPage[PdfNames.Resources] as PdfCosDictionary;

            if (resources != null)
            {
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            double llx = cropBox.GetElementAsNumber(0);
            double lly = cropBox.GetElementAsNumber(1);
            double urx = cropBox.GetElementAsNumber(2);
            double ury = cropBox.GetElementAsNumber(3);


            // The BBox keeps the crop box's own coordinates; moving it to the origin and rotating
            // it are left to the matrix chosen below.
            double[] llmatrix = new double[4];
            double[] matrix = null;

            llmatrix[0] = llx;
            llmatrix[1] = lly;
            llmatrix[2] = urx;
            llmatrix[3] = ury;

            // Rotate.
            int rotate = cosPage.GetKeyValueAsInt("/Rotate", 0);
            // The C# remainder keeps the sign, so 450 becomes 90 and -90 stays -90, which is why
            // the switch lists negative twins.
            rotate %= 360;

            switch (rotate)
            {
                // 0.
                case 0:
                    // No rotation: the sizes are the crop box's extents, and the matrix only moves
                    // its lower-left corner to the origin.
                    contentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(urx - llx));
                    contentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(ury - lly));
                    matrix = new double[6] { 1.0D, 0.0D, 0.0D, 1.0D, -llx, -lly };
                    break;

                // 90 and -270.
                case 90:
                case -270:
                    contentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(ury - lly));
                    contentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(urx - llx));
                    // Maps (x, y) to (y - lly, urx - x); for a crop box of 0 0 612 792 the corner
                    // (612, 792) lands on (792, 0), giving a 792 by 612 form.
                    matrix = new double[6] { 0.0D, -1.0D, 1.0D, 0.0D, -lly, urx };
                    break;

                // 180 and -180.
                case 180:
                case -180:
                    contentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(urx - llx));
                    contentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(ury - lly));
                    // Maps (x, y) to (urx - x, ury - y), turning the page upside down within the
                    // same width and height.
                    matrix = new double[6] { -1.0D, 0.0D, 0.0D, -1.0D, urx, ury };
                    break;

                // 270 and -90.
                case 270:
                case -90:
                    contentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(ury - lly));
                    contentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(urx - llx));
                    // Maps (x, y) to (ury - y, x - llx), the quarter turn the other way, again
                    // swapping width and height.
                    matrix = new double[6] { 0.0D, 1.0D, -1.0D, 0.0D, ury, -llx };
                    break;
            }

            // BBox.
            contentStreamContainer[PdfNames.BBox] = new PdfCosArray(llmatrix);

            // Matrix.
            contentStreamContainer[PdfNames.Matrix] = new PdfCosArray(matrix);
        }


        // Gets the logical width of the stream in the default coordinate system.
        public override double Width
        {
            get
            {
                // Reads the size stored at load time, already swapped for quarter turns, instead
                // of measuring the unrotated BBox as the base class does; gives 0 if the key is
                // missing.
                return this.contentStreamContainer.GetKeyValueAsNumber("/XFSPDF:SourceWidth", 0.0D);
            }
        }


        // Gets the logical height of the stream in the default coordinate system.
        public override double Height
        {
            get
            {
                return this.contentStreamContainer.GetKeyValueAsNumber("/XFSPDF:SourceHeight", 0.0D);
            }
        }
    }
}
