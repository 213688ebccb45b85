/*
 * Walks a content stream and records a PdfVisualImage for each image XObject and inline image it
 * paints, with corners mapped through the current transformation matrix. A stack of graphics
 * states follows q, Q and cm so that each image uses the matrix in force when it is drawn. A form
 * XObject is parsed by a nested instance that starts from the current state, multiplied by the
 * form's /Matrix, and its images are appended to this list. DeleteActivity decides whether image
 * XObjects are fully decoded or only their dictionary metadata is read. It must be set before
 * ParseContent, and results are read from ReduceNode afterwards.
 */
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Content;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.NetStandard
{
    internal class OutlineOptions : PdfContentParser
    {
        /// <summary>
        /// When true, image XObjects are decoded by PdfImageDecoder. The flag is also passed to
        /// nested form parsers and to inline-image handling.
        /// </summary>
        private bool preserveImageStreams;

        /// <summary>
        /// Images in the order they are painted, including those found inside nested forms.
        /// </summary>
        private List<PdfVisualImage> reducedImages;

        internal OutlineOptions()
        {
            reducedImages = new List<PdfVisualImage>();
        }

        /// <summary>
        /// Used for forms, so that the nested parse starts from the caller's graphics state instead
        /// of a fresh one.
        /// </summary>
        internal OutlineOptions(PdfGraphicsState state) : base(state)
        {
            reducedImages = new List<PdfVisualImage>();
        }

        internal bool DeleteActivity
        {
            get
            {
                return preserveImageStreams;
            }
            set
            {
                preserveImageStreams = value;
            }
        }

        internal List<PdfVisualImage> ReduceNode
        {
            get
            {
                return reducedImages;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // q pushes a copy of the top state, so later cm changes do not alter the state that Q
            // will return to.
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                PdfGraphicsState state = graphicsState.Peek();
                graphicsState.Push(new PdfGraphicsState(state));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Q never removes the last state, so Peek keeps working even on content with more
                // Q than q.
                if (graphicsState.Count > 1)
                {
                    graphicsState.Pop();
                }
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                // The top state's CTM is multiplied in place, so the change holds until a Q pops
                // that state.
                PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                graphicsState.Peek().CTM.Multiply(matrix);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName xObjectName = objectOperands[0] as PdfCosName;

                // When the name is not found, FindXObjectInResources returns null and the operator
                // is skipped.
                PdfCosStream xObject = FindXObjectInResources(context as PdfCosDictionary, xObjectName);

                if (xObject != null)
                {
                    PdfGraphicsState state = graphicsState.Peek();
                    string subType = xObject.GetKeyValueAsString("/Subtype", "");
                    if (subType == "/Image")
                    {
                        PdfVisualImage image = null;
                        // Without the flag, only bits per component, colour space and the
                        // image-mask flag are read, and the XObject stream is kept on the image
                        // for later decoding.
                        if (preserveImageStreams)
                        {
                            image = PdfImageDecoder.Decode(xObject, false, true, null);
                        }
                        else
                        {
                            image = new PdfVisualImage();
                            image.BitsPerComponent = xObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
                            PdfCosObject colorSpaceItem = xObject[PdfNames.ColorSpace];
                            if (colorSpaceItem != null)
                            {
                                image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceItem);
                            }
                            image.IsImageMask = xObject.GetKeyValueAsBool(PdfNames.ImageMask, false);
                            image.ImageXObjectStream = xObject;
                        }
                        image.ImageID = xObjectName.Value;
                        // These are the corners of the unit square that image space is drawn into.
                        // For example, a CTM of [200 0 0 100 50 700] maps them to (50,700),
                        // (250,700), (250,800), (50,800).
                        PdfPoint[] coords = new PdfPoint[4]
                        {
                            new PdfPoint(0.0, 0.0),
                            new PdfPoint(1.0, 0.0),
                            new PdfPoint(1.0, 1.0),
                            new PdfPoint(0.0, 1.0)
                        };

                        state.CTM.TransformPoints(coords);

                        // The ImageCorners setter computes DisplayWidth and DisplayHeight, so this
                        // assignment must come before the DPI calculation below.
                        image.ImageCorners = coords;

                        image.Width = xObject.GetKeyValueAsInt("/Width", 0);
                        image.Height = xObject.GetKeyValueAsInt("/Height", 0);

                        if (image.DisplayWidth != 0.0)
                        {
                            // DPI is pixels per inch of placed size, at 72 points per inch. For
                            // example, 800 pixels over 200 points gives 288. A zero size, from a
                            // collapsed matrix, leaves DPI at 0 instead of dividing by zero.
                            image.DpiX = image.Width * 72 / image.DisplayWidth;
                        }

                        if (image.DisplayHeight != 0.0)
                        {
                            image.DpiY = image.Height * 72 / image.DisplayHeight;
                        }

                        reducedImages.Add(image);
                    }
                    else if (subType == "/Form")
                    {
                        // The form's /Matrix is applied to a copy of the state, so the caller's
                        // top state is not changed.
                        PdfCosArray matrixArray = xObject[PdfNames.Matrix] as PdfCosArray;
                        if (matrixArray != null)
                        {
                            var m = new PdfMatrix(matrixArray.ToDoubleArray());
                            state = new PdfGraphicsState(state);
                            state.CTM.Multiply(m);
                        }

                        OutlineOptions formRenderer = new OutlineOptions(state);
                        // The form's /Parent entry points to the current context only while the
                        // nested parse runs, and it is removed afterwards.
                        xObject[PdfNames.Parent] = context as PdfCosDictionary;
                        formRenderer.Context = xObject;
                        formRenderer.DeleteActivity = preserveImageStreams;
                        formRenderer.ParseContent(xObject.DecodedStream, false, true);
                        xObject[PdfNames.Parent] = null;

                        // Images from the form are appended after any already collected, which
                        // keeps them in painting order.
                        for (int i = 0; i < formRenderer.ReduceNode.Count; i++)
                        {
                            reducedImages.Add(formRenderer.ReduceNode[i]);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Reads the inline image's dictionary from the scanner's work buffer.
                PdfCosDictionary imageDictionary = scanner.ReadDictionary(workBuffer, 0, 0);

                PdfVisualImage image = new PdfVisualImage();
                image.ImageID = null;
                PdfPoint[] coords = new PdfPoint[4]
                {
                    new PdfPoint(0.0, 0.0),
                    new PdfPoint(1.0, 0.0),
                    new PdfPoint(1.0, 1.0),
                    new PdfPoint(0.0, 1.0)
                };


                graphicsState.Peek().CTM.TransformPoints(coords);
                image.ImageCorners = coords;

                // Inline images may use abbreviated keys, so /W, /H, /CS and /BPC are tried when
                // the full key is missing or 0.
                image.Width = imageDictionary.GetKeyValueAsInt("/Width", 0);
                if (image.Width == 0)
                {
                    image.Width = imageDictionary.GetKeyValueAsInt("/W", 0);
                }

                image.Height = imageDictionary.GetKeyValueAsInt("/Height", 0);
                if (image.Height == 0)
                {
                    image.Height = imageDictionary.GetKeyValueAsInt("/H", 0);
                }

                if (image.DisplayWidth != 0.0)
                {
                    image.DpiX = image.Width * 72 / image.DisplayWidth;
                }

                if (image.DisplayHeight != 0.0)
                {
                    image.DpiY = image.Height * 72 / image.DisplayHeight;
                }

                // When HandleInlineImage returns an image, its stream, colour space and bit depth
                // are used. Otherwise they are taken from the dictionary. Inline images have no
                // resource name, so their ImageID stays null.
                PdfVisualImage img = HandleInlineImage(new PdfContentStreamContainer(context as PdfCosDictionaryContainer), imageDictionary, preserveImageStreams);
                if (img != null)
                {
                    image.ImageStream = img.ImageStream;
                    image.ColorSpace = img.ColorSpace;
                    image.BitsPerComponent = img.BitsPerComponent;
                }
                else
                {
                    PdfCosObject colorSpaceItem = imageDictionary[PdfNames.ColorSpace];
                    if (colorSpaceItem == null)
                    {
                        colorSpaceItem = imageDictionary["/CS"];
                    }
                    if (colorSpaceItem != null)
                    {
                        image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceItem);
                    }
                    image.BitsPerComponent = imageDictionary.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
                    if (image.BitsPerComponent == 0)
                    {
                        image.BitsPerComponent = imageDictionary.GetKeyValueAsInt("/BPC", 0);
                    }
                }

                reducedImages.Add(image);
            }
        }

    }
}
