/*
 * Walks a content stream and lists every image it paints: image XObjects drawn with Do and inline
 * BI images, each with its page-space corners and pixel size. A graphics-state stack follows q, Q
 * and cm, so the CTM is known at each image. Form XObjects are parsed by a child instance built
 * from the current state, with the form's /Matrix applied to a copy when present. The child's
 * images are appended to this list. The shared activeForms set stops a form from being entered
 * while it is already being parsed. ProcessTextFile chooses between fully decoding XObject images
 * and recording only their properties.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;


namespace Mivoza.Pdf.NetStandard
{
    class FileTable : PdfContentParser
    {
        /// <summary>
        /// When true, XObject images go through PdfImageDecoder. The same flag is passed to
        /// HandleInlineImage and to child parsers.
        /// </summary>
        private bool decodeImages;
        private List<PdfVisualImage> images;
        /// <summary>
        /// Shared by reference with child parsers. It holds only the forms on the current call
        /// chain, because each form is removed again in a finally block.
        /// </summary>
        private HashSet<PdfCosStream> activeForms = new HashSet<PdfCosStream>();
        internal FileTable()
        {
            images = new List<PdfVisualImage>();
        }

        /// <summary>
        /// Starts from a given graphics state. Forms use this so their images are placed with the
        /// invoking CTM.
        /// </summary>
        internal FileTable(PdfGraphicsState gfxState)
            : base(gfxState)
        {
            images = new List<PdfVisualImage>();
        }

        internal bool ProcessTextFile
        {
            get
            {
                return decodeImages;
            }
            set
            {
                decodeImages = value;
            }
        }

        internal List<PdfVisualImage> ResolveSelection
        {
            get
            {
                return images;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a copy, so changes made after it can be undone by Q without touching
                // the saved state.
                PdfGraphicsState current = graphicsState.Peek();
                graphicsState.Push(new PdfGraphicsState(current));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                graphicsState.Pop();
            }

            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                // The six cm matrix values are read from operand indices 1 to 6 and multiplied
                // into the CTM of the top state only.
                PdfMatrix concatMatrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                graphicsState.Peek().CTM.Multiply(concatMatrix);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName xObjectName = objectOperands[0] as PdfCosName;
                PdfCosStream xObject = FindXObjectInResources(context as PdfCosDictionary, xObjectName);
                if (xObject != null)
                {
                    PdfGraphicsState current = graphicsState.Peek();
                    string subtype = xObject.GetKeyValueAsString("/Subtype", "");
                    if (subtype == "/Image")
                    {
                        PdfVisualImage image = null;
                        // Decoding yields the pixel data. Otherwise only bits per component, color
                        // space, mask flag and the stream itself are recorded, and the image data
                        // is not decoded.
                        if (decodeImages)
                        {
                            image = PdfImageDecoder.Decode(xObject, false, true, null);
                        }
                        else
                        {
                            image = new PdfVisualImage();
                            image.BitsPerComponent = xObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
                            PdfCosObject colorSpace = xObject[PdfNames.ColorSpace];
                            if (colorSpace != null)
                            {
                                image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpace);
                            }
                            image.IsImageMask = xObject.GetKeyValueAsBool(PdfNames.ImageMask, false);
                            image.ImageXObjectStream = xObject;
                        }
                        // XObject images are identified by their resource name. Inline images get
                        // a null ImageID.
                        image.ImageID = xObjectName.Value;
                        // Images are painted into the unit square, so mapping its four corners
                        // through the CTM gives the placement. For example, a CTM of [200 0 0 100
                        // 50 50] maps them to (50,50), (250,50), (250,150) and (50,150).
                        PdfPoint[] imageCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                        current.CTM.TransformPoints(imageCorners);
                        image.ImageCorners = imageCorners;
                        image.Width = xObject.GetKeyValueAsInt("/Width", 0);
                        image.Height = xObject.GetKeyValueAsInt("/Height", 0);
                        // DPI is pixels per 72 points. For example, 300 pixels over a display
                        // width of 144 gives 300*72/144 = 150. A zero display size leaves the DPI
                        // unset, which avoids division by zero.
                        if (image.DisplayWidth != 0)
                        {
                            image.DpiX = image.Width * 72 / image.DisplayWidth;
                        }
                        if (image.DisplayHeight != 0)
                        {
                            image.DpiY = image.Height * 72 / image.DisplayHeight;
                        }
                        images.Add(image);
                    }

                    else if (subtype == "/Form" && activeForms.Add(xObject))
                    {
                        try
                        {
                            // The /Matrix is applied to a new copy of the state, so the caller's
                            // CTM is not changed.
                            PdfCosArray matrixArray = xObject[PdfNames.Matrix] as PdfCosArray;
                            if (matrixArray != null)
                            {
                                PdfMatrix matrix = new PdfMatrix(matrixArray.ToDoubleArray());
                                current = new PdfGraphicsState(current);
                                current.CTM.Multiply(matrix);
                            }
                            FileTable formParser = new FileTable(current);
                            formParser.activeForms = activeForms;
                            xObject[PdfNames.Parent] = context as PdfCosDictionary;
                            formParser.Context = xObject;
                            formParser.ProcessTextFile = decodeImages;
                            formParser.ParseContent(xObject.DecodedStream, false, true);
                            xObject[PdfNames.Parent] = null;
                            // Child images are appended at the point of the Do, which keeps
                            // painting order.
                            for (int i = 0; i < formParser.ResolveSelection.Count; i++)
                            {
                                images.Add(formParser.ResolveSelection[i]);
                            }
                        }
                        finally
                        {
                            // Removing the form in finally allows it to be visited again from
                            // another Do, even if the child parse throws.
                            activeForms.Remove(xObject);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // For an inline image, the BI dictionary is read, and it may use abbreviated keys.
                PdfCosDictionary imageDictionary = scanner.ReadDictionary(workBuffer, 0, 0);
                PdfVisualImage image = new PdfVisualImage();
                image.ImageID = null;
                PdfPoint[] imageCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                graphicsState.Peek().CTM.TransformPoints(imageCorners);
                image.ImageCorners = imageCorners;
                image.Width = imageDictionary.GetKeyValueAsInt("/Width", 0);
                // A missing /Width reads as 0, so the abbreviated /W is tried next. An explicit 0
                // also falls back to /W.
                if(image.Width ==0)
                {
                    image.Width = imageDictionary.GetKeyValueAsInt("/W", 0);
                }

                image.Height = imageDictionary.GetKeyValueAsInt("/Height", 0);
                if (image.Height == 0)
                {
                    image.Height = imageDictionary.GetKeyValueAsInt("/H", 0);
                }

                if (image.DisplayWidth != 0)
                {
                    image.DpiX = image.Width * 72 / image.DisplayWidth;
                }
                if (image.DisplayHeight != 0)
                {
                    image.DpiY = image.Height * 72 / image.DisplayHeight;
                }

                // Consumes the single whitespace after ID, treating CR LF as one unit, so the
                // stream sits at the first data byte when HandleInlineImage is called.
                int current = scanner.InputStream.ReadByte();
                if (current == (int)'\r')
                {
                    if (scanner.InputStream.Peek() == '\n')
                    {
                        current = scanner.InputStream.ReadByte();
                    }
                }


                PdfVisualImage inlineImage = HandleInlineImage(new PdfContentStreamContainer(context as PdfCosDictionaryContainer), imageDictionary, decodeImages);
                if (inlineImage != null)
                {
                    image.ImageStream = inlineImage.ImageStream;
                    image.ColorSpace = inlineImage.ColorSpace;
                    image.BitsPerComponent = inlineImage.BitsPerComponent;
                }

                else
                {
                    // When no inline image is returned, color space and bits per component come
                    // from the dictionary instead, with the full keys tried before /CS and /BPC.
                    PdfCosObject colorSpace = imageDictionary[PdfNames.ColorSpace];
                    if (colorSpace == null)
                    {
                        colorSpace = imageDictionary["/CS"];
                    }
                    if (colorSpace != null)
                    {
                        image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpace);
                    }
                    image.BitsPerComponent = imageDictionary.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
                    if (image.BitsPerComponent == 0)
                    {
                        image.BitsPerComponent = imageDictionary.GetKeyValueAsInt("/BPC", 0);
                    }
                }

                // Every inline image is added, whether or not its data was obtained.
                images.Add(image);
            }
        }
    }
}
