/*
 * Rewrites a page's content stream one operator at a time so that everything it paints comes out
 * in gray. Two stacks hold the current fill and stroke color spaces, pushed on save and popped on
 * restore, and a per-context cache maps color-space names to resolved spaces. A color-space
 * operator updates the top of its stack and is swapped for DeviceGray unless it selects a pattern.
 * Later color operators are read through the tracked space and reduced to one gray value with the
 * weights 0.21, 0.72 and 0.07. Inline and resource images are rebuilt through
 * ConvertImageStreamToGray and CreateGrayImageStream, which share the colorTransform buffer with
 * the operator conversions.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Converts any operator that paints with RGB, CMYK or indexed color to an equivalent operator that paints with DeviceGray.
    /// </summary>
    public class PdfConvertToGrayTransform : PdfPageTransform
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfConvertToGrayTransform"/> class.
        /// </summary>
        public PdfConvertToGrayTransform()
            : base()
        {
            // Stack of fill color spaces with one entry per saved graphics state; the last entry
            // is the current one. It starts with a single DeviceGray entry, which matches the PDF
            // default color space.
            currentColorFillingList = new List<PdfColorSpace>();
            currentColorFillingList.Add(new PdfGrayColorSpace());

            // Stroke counterpart of the fill stack. The two stacks are pushed and popped together,
            // so they always have the same depth.
            currentColorStrokingList = new List<PdfColorSpace>();
            currentColorStrokingList.Add(new PdfGrayColorSpace());

            // Cache of resolved color spaces for each Context, keyed by the name used in the
            // content stream. A name is looked up in the resources only the first time it appears
            // in a given context.
            colorSpaceListStack = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

            // A shared scratch buffer that every ConvertToRgbComponents call overwrites. Because of this,
            // one instance must handle one operator at a time. CMYK reads four entries and RGB
            // reads three.
            colorTransform = new double[8];
        }

        /// <summary>
        /// Transforms the input operator to equivalent sequence of operators.
        /// </summary>
        /// <param name="input">The input operator.</param>
        /// <param name="output">The output.</param>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // Save duplicates the top entry of each stack. A color space set inside the saved
            // state therefore overwrites only the copy, and the outer value comes back on restore.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                currentColorFillingList.Add(currentColorFillingList[currentColorFillingList.Count - 1]);
                currentColorStrokingList.Add(currentColorStrokingList[currentColorStrokingList.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // The bottom entry is never popped. An unbalanced restore keeps the initial
                // DeviceGray entry instead of emptying the list, which would make the later [Count
                // - 1] reads throw.
                if (currentColorFillingList.Count > 1)
                {
                    currentColorFillingList.RemoveAt(currentColorFillingList.Count - 1);
                }
                if (currentColorStrokingList.Count > 1)
                {
                    currentColorStrokingList.RemoveAt(currentColorStrokingList.Count - 1);
                }
            }
            else if ((input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace) || (input.Type == PdfContentStreamOperatorType.SetFillColorSpace))
            {
                // Stays null when the name cannot be resolved. In that case the operator is
                // written out unchanged and neither stack changes.
                PdfColorSpace currentColorSpace = null;

                PdfCosName colorSpaceID = null;
                PdfSetStrokeColorSpaceOperator setStrokeColorSpaceOperator = input as PdfSetStrokeColorSpaceOperator;
                if (setStrokeColorSpaceOperator != null)
                {
                    colorSpaceID = setStrokeColorSpaceOperator.ColorSpaceID;
                }
                else
                {
                    PdfSetFillColorSpaceOperator setFillColorSpaceOperator = input as PdfSetFillColorSpaceOperator;
                    colorSpaceID = setFillColorSpaceOperator.ColorSpaceID;
                }

                // The cache entry for this context is created on first use, so the lookup below
                // can always index it.
                if (!this.colorSpaceListStack.ContainsKey(this.Context))
                {
                    this.colorSpaceListStack[this.Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }

                Dictionary<PdfCosName, PdfColorSpace> colorSpaceList = this.colorSpaceListStack[this.Context];

                if (colorSpaceList.ContainsKey(colorSpaceID))
                {
                    currentColorSpace = colorSpaceList[colorSpaceID];
                }
                else if ((colorSpaceID.Value == "/DeviceRGB") || (colorSpaceID.Value == "/DeviceCMYK") || (colorSpaceID.Value == "/DeviceGray") || (colorSpaceID.Value == "/Pattern"))
                {
                    currentColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceID);
                }
                else
                {
                    PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                    if (resources != null)
                    {
                        PdfCosDictionary colorSpace = resources[PdfNames.ColorSpace] as PdfCosDictionary;

                        if (colorSpace != null)
                        {
                            PdfCosObject colorSpaceDefinition = colorSpace[colorSpaceID];

                            if (colorSpaceDefinition != null)
                            {
                                currentColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceDefinition);
                            }
                        }
                    }
                }

                if (currentColorSpace != null)
                {
                    // Init runs each time an indexed space is selected, including when it comes
                    // from the cache, so its color table is ready before a later color operator
                    // converts through it.
                    if (currentColorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        currentColorSpace.Init();
                    }

                    // The original space is stored on the stack so later color operators can
                    // convert their components from it. A Pattern space keeps its original
                    // operator so that pattern names given to SCN or scn still resolve. Any other
                    // space is rewritten to DeviceGray, which matches the single-component
                    // operators produced below.
                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {

                        currentColorStrokingList[currentColorStrokingList.Count - 1] = currentColorSpace;
                        if (currentColorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }
                    else
                    {
                        currentColorFillingList[currentColorFillingList.Count - 1] = currentColorSpace;
                        if (currentColorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }

                    // A newly resolved space is cached under its name for later operators in the
                    // same context.
                    colorSpaceList[colorSpaceID] = currentColorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                PdfSetStrokeColorOperator setStrokeColorOperator = input as PdfSetStrokeColorOperator;
                PdfColorSpace colorSpace = currentColorStrokingList[currentColorStrokingList.Count - 1];

                // The source values are passed through ConvertToRgbComponents, and colorTransform is then
                // read as RGB, CMYK or gray according to SpaceType. If SpaceType is none
                // of these, the gray value stays 0.
                colorSpace.ConvertToRgbComponents(setStrokeColorOperator.ColorComponents, 0, colorTransform, 0);

                double[] grayColorComponents = new double[1];

                // The weights add up to 1, so white stays 1 and black stays 0. For example, pure
                // red (1, 0, 0) gives 0.21, and a mid gray (0.5, 0.5, 0.5) gives 0.5.
                if (colorSpace.SpaceType == PdfColorSpaceType.Rgb)
                {
                    grayColorComponents[0] = 0.21 * colorTransform[0] + 0.72 * colorTransform[1] + 0.07 * colorTransform[2];
                }
                else if (colorSpace.SpaceType == PdfColorSpaceType.Cmyk)
                {
                    // CMYK output in colorTransform is turned into RGB before weighting. For
                    // example, C=0, M=0, Y=0, K=1 is expected to give black, which is 0.
                    double R = 0, G = 0, B = 0;
                    PdfColorUtility.ConvertCmykToRgb(colorTransform, 0, ref R, ref G, ref B);
                    grayColorComponents[0] = 0.21 * R + 0.72 * G + 0.07 * B;
                }
                else if (colorSpace.SpaceType == PdfColorSpaceType.Gray)
                {
                    grayColorComponents[0] = colorTransform[0];
                }

                // The replacement always carries a single component, matching the DeviceGray space
                // that the earlier color-space operator was rewritten to.
                input = new PdfSetStrokeColorOperator(grayColorComponents);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // Same conversion as the stroke branch, but read through the fill stack.
                PdfSetFillColorOperator setFillColorOperator = input as PdfSetFillColorOperator;
                PdfColorSpace colorSpace = currentColorFillingList[currentColorFillingList.Count - 1];

                colorSpace.ConvertToRgbComponents(setFillColorOperator.ColorComponents, 0, colorTransform, 0);

                double[] grayColorComponents = new double[1];

                if (colorSpace.SpaceType == PdfColorSpaceType.Rgb)
                {
                    grayColorComponents[0] = 0.21 * colorTransform[0] + 0.72 * colorTransform[1] + 0.07 * colorTransform[2];
                }
                else if (colorSpace.SpaceType == PdfColorSpaceType.Cmyk)
                {
                    double R = 0, G = 0, B = 0;
                    PdfColorUtility.ConvertCmykToRgb(colorTransform, 0, ref R, ref G, ref B);
                    grayColorComponents[0] = 0.21 * R + 0.72 * G + 0.07 * B;
                }
                else if (colorSpace.SpaceType == PdfColorSpaceType.Gray)
                {
                    grayColorComponents[0] = colorTransform[0];
                }

                input = new PdfSetFillColorOperator(grayColorComponents);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                PdfSetStrokeColorNOperator setStrokeColorNOperator = input as PdfSetStrokeColorNOperator;
                PdfColorSpace colorSpace = currentColorStrokingList[currentColorStrokingList.Count - 1];

                // Under a Pattern space the operator names a pattern, so it is passed through
                // unchanged. Otherwise it becomes a plain single-component SC, since the space has
                // been rewritten to DeviceGray.
                if (colorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    colorSpace.ConvertToRgbComponents(setStrokeColorNOperator.ColorComponents, 0, colorTransform, 0);

                    double[] grayColorComponents = new double[1];

                    if (colorSpace.SpaceType == PdfColorSpaceType.Rgb)
                    {
                        grayColorComponents[0] = 0.21 * colorTransform[0] + 0.72 * colorTransform[1] + 0.07 * colorTransform[2];
                    }
                    else if (colorSpace.SpaceType == PdfColorSpaceType.Cmyk)
                    {
                        double R = 0, G = 0, B = 0;
                        PdfColorUtility.ConvertCmykToRgb(colorTransform, 0, ref R, ref G, ref B);
                        grayColorComponents[0] = 0.21 * R + 0.72 * G + 0.07 * B;
                    }
                    else if (colorSpace.SpaceType == PdfColorSpaceType.Gray)
                    {
                        grayColorComponents[0] = colorTransform[0];
                    }

                    input = new PdfSetStrokeColorOperator(grayColorComponents);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                PdfSetFillColorNOperator setFillColorNOperator = input as PdfSetFillColorNOperator;
                PdfColorSpace colorSpace = currentColorFillingList[currentColorFillingList.Count - 1];

                // The fill counterpart of the SCN branch: a pattern selection is kept, and
                // everything else becomes a one-component sc.
                if (colorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    colorSpace.ConvertToRgbComponents(setFillColorNOperator.ColorComponents, 0, colorTransform, 0);

                    double[] grayColorComponents = new double[1];

                    if (colorSpace.SpaceType == PdfColorSpaceType.Rgb)
                    {
                        grayColorComponents[0] = 0.21 * colorTransform[0] + 0.72 * colorTransform[1] + 0.07 * colorTransform[2];
                    }
                    else if (colorSpace.SpaceType == PdfColorSpaceType.Cmyk)
                    {
                        double R = 0, G = 0, B = 0;
                        PdfColorUtility.ConvertCmykToRgb(colorTransform, 0, ref R, ref G, ref B);
                        grayColorComponents[0] = 0.21 * R + 0.72 * G + 0.07 * B;
                    }
                    else if (colorSpace.SpaceType == PdfColorSpaceType.Gray)
                    {
                        grayColorComponents[0] = colorTransform[0];
                    }

                    input = new PdfSetFillColorOperator(grayColorComponents);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                PdfSetCmykStrokeOperator setCmykStrokeOperator = input as PdfSetCmykStrokeOperator;

                // The direct CMYK operators carry their own components, so the tracked stack is
                // not consulted. The result is emitted as G, which also sets the stroke space to
                // DeviceGray.
                double[] colorComponents = new double[] { setCmykStrokeOperator.C, setCmykStrokeOperator.M, setCmykStrokeOperator.Y, setCmykStrokeOperator.K };
                double R = 0, G = 0, B = 0;
                PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref R, ref G, ref B);

                input = new PdfSetGrayStrokeOperator(0.21 * R + 0.72 * G + 0.07 * B);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                PdfSetCmykFillOperator setCmykFillOperator = input as PdfSetCmykFillOperator;

                // Same as the stroke case. The gray result is emitted as g, which also sets the
                // fill space to DeviceGray.
                double[] colorComponents = new double[] { setCmykFillOperator.C, setCmykFillOperator.M, setCmykFillOperator.Y, setCmykFillOperator.K };
                double R = 0, G = 0, B = 0;
                PdfColorUtility.ConvertCmykToRgb(colorComponents, 0, ref R, ref G, ref B);

                input = new PdfSetGrayFillOperator(0.21 * R + 0.72 * G + 0.07 * B);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                PdfSetRgbStrokeOperator setRgbStrokeOperator = input as PdfSetRgbStrokeOperator;
                // The RGB components are weighted directly. For example, R=0.2, G=0.4, B=0.6 gives
                // 0.042 + 0.288 + 0.042 = 0.372.
                input = new PdfSetGrayStrokeOperator(0.21 * setRgbStrokeOperator.R + 0.72 * setRgbStrokeOperator.G + 0.07 * setRgbStrokeOperator.B);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator setRgbFillOperator = input as PdfSetRgbFillOperator;
                input = new PdfSetGrayFillOperator(0.21 * setRgbFillOperator.R + 0.72 * setRgbFillOperator.G + 0.07 * setRgbFillOperator.B);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                // The inline image's /ColorSpace entry is resolved on its own. When it yields no
                // space, or a gray one, the operator is emitted unchanged.
                PdfBeginImageDataOperator beginImageDataOperator = input as PdfBeginImageDataOperator;

                PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(beginImageDataOperator.ImageDictionary[PdfNames.ColorSpace]);
                if (colorSpace != null)
                {
                    if (colorSpace.Type != PdfColorSpaceType.Gray)
                    {
                        if (beginImageDataOperator.ImageData != null)
                        {
                            // The inline bytes are wrapped in a stream built from the inline
                            // dictionary so they can go through the same decoding path as a
                            // resource image.
                            PdfCosStream imageStream = new PdfCosStream(beginImageDataOperator.ImageDictionary.BackingDictionary);
                            imageStream.InternalStream = new PdfBlockStream();
                            imageStream.InternalStream.Write(beginImageDataOperator.ImageData, 0, beginImageDataOperator.ImageData.Length);

                            // Passing false keeps the rebuilt samples unfiltered, because they are
                            // copied straight back into the inline operator as raw bytes.
                            PdfCosStream newImageStream = ConvertImageStreamToGray(imageStream, colorSpace, false);

                            beginImageDataOperator.ImageData = (newImageStream.DecodedStream as PdfBlockStream).ToArray();
                            // The decode array follows the new image, as the gray samples are
                            // already decoded.
                            beginImageDataOperator.ImageDictionary[PdfNames.Decode] = newImageStream[PdfNames.Decode];
                            // The color space entry is replaced together with the data, and the
                            // filter dropped, so the inline dictionary describes the new bytes.
                            beginImageDataOperator.ImageDictionary[PdfNames.ColorSpace] = newImageStream[PdfNames.ColorSpace];
                            beginImageDataOperator.ImageDictionary[PdfNames.Filter] = null;
                            beginImageDataOperator.ImageDictionary[PdfNames.DecodeParms] = null;
                        }
                    }
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Only image XObject operators get this cast. For any other Do the cast yields
                // null and the operator passes through unchanged.
                PdfDisplayImageXObjectOperator displayImageXObjectOperator = input as PdfDisplayImageXObjectOperator;
                if (displayImageXObjectOperator != null)
                {
                    PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xObject != null)
                        {
                            // The image is looked up in the current container's /XObject resources
                            // under the operator's name. Any missing level along that path leaves
                            // the operator as it is.
                            PdfCosStream cosStream = xObject[displayImageXObjectOperator.ImageID] as PdfCosStream;
                            if (cosStream != null)
                            {
                                PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosStream[PdfNames.ColorSpace]);
                                if (colorSpace != null)
                                {
                                    if (colorSpace.Type != PdfColorSpaceType.Gray)
                                    {
                                        // The resource entry is replaced in place. A later Do for
                                        // the same name then finds a DeviceGray image and skips
                                        // the conversion.
                                        PdfCosStream newCosStream = ConvertImageStreamToGray(cosStream, colorSpace, true);
                                        xObject[displayImageXObjectOperator.ImageID] = newCosStream;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each input operator produces exactly one output operator, either itself or its
            // replacement, so the order and count of the stream are kept.
            output.Add(input);
        }

        /// <summary>
        /// Generates valid content stream after the transformation.
        /// </summary>
        protected override void CleanUp()
        {
            PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Gives back a stream whose image paints in gray. An indexed image keeps its index data:
        /// only its color table is rewritten, and the same inputStream object is returned. Any
        /// other color space at 8 bits per component is decoded and rebuilt as an 8-bit DeviceGray
        /// image; at any other depth inputStream is returned unchanged.
        /// </summary>
        private PdfCosStream ConvertImageStreamToGray(PdfCosStream inputStream, PdfColorSpace inputColorSpace, bool saveAsResourceCommand)
        {
            // For an indexed image only the palette changes, so the index samples and bits per
            // component stay valid.
            if (inputColorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedColorSpace = inputColorSpace as PdfIndexedColorSpace;

                if (indexedColorSpace.BaseColorSpace.SpaceType != PdfColorSpaceType.Gray)
                {
                    // RgbColorTable holds three bytes per palette entry, and each entry is reduced
                    // to one gray byte. For example, the entry (255, 0, 0) gives 53.55 + 0.5,
                    // which truncates to 54.
                    indexedColorSpace.Init();
                    byte[] intermediateColorTable = indexedColorSpace.RgbColorTable;
                    int colorComponentCount = intermediateColorTable.Length / 3;
                    byte[] grayColorTable = new byte[colorComponentCount];

                    for (int i = 0; i < colorComponentCount; i++)
                    {
                        grayColorTable[i] = (byte)(0.21 * intermediateColorTable[3 * i] + 0.72 * intermediateColorTable[3 * i + 1] + 0.07 * intermediateColorTable[3 * i + 2] + 0.5);
                    }

                    // The base space and the table are swapped together, so the table is one byte
                    // per entry under a gray base.
                    indexedColorSpace.BaseColorSpace = new PdfGrayColorSpace();
                    indexedColorSpace.ColorTable = grayColorTable;
                }
            }
            else
            {
                // The image is decoded into raw samples. The converted result is a new stream that
                // replaces inputStream.
                PdfVisualImage intermediateImage = PdfImageDecoder.DecodeImage(inputStream, true);
                // Only 8-bit samples are converted; an image at any other depth is left as it is.
                if (intermediateImage.BitsPerComponent == 8)
                {
                    // The new stream does not carry the old entries, so the soft mask is set again.
                    PdfCosObject smask = inputStream[PdfNames.SMask];
                    // With saveAsResourceCommand false the samples stay uncompressed, which the
                    // inline path needs because it copies the bytes back directly.
                    inputStream = CreateGrayImageStream(intermediateImage, saveAsResourceCommand);
                    inputStream[PdfNames.SMask] = smask;
                }
            }

            return inputStream;
        }

        /// <summary>
        /// Only called for 8 bits per component. Width, height and an 8-bit DeviceGray color
        /// space are always written to the new dictionary. When saveAsResourceCommand is true, the
        /// data is routed through DeflateData and tagged FlateDecode. When it is false, the
        /// raw bytes are kept, as inline image data is copied out directly.
        /// </summary>
        private PdfCosStream CreateGrayImageStream(PdfVisualImage intermediateImage, bool saveAsResourceCommand)
        {
            // Gray output gets one byte per pixel, written row by row with no padding, because the
            // samples are 8 bits.
            PdfBlockStream intermediateImageStream = new PdfBlockStream();
            int colorComponentCount = intermediateImage.ColorSpace.ColorComponentCount;
            int width = intermediateImage.Width;
            int height = intermediateImage.Height;
            // This test uses Type. The per-pixel branch below uses SpaceType, so a space whose
            // SpaceType is RGB but whose Type is not goes through ConvertToRgbComponents.
            bool isRgbColorSpace = (intermediateImage.ColorSpace.Type == PdfColorSpaceType.Rgb);

            if (intermediateImage.BitsPerComponent == 8)
            {
                double[] colorComponents = new double[colorComponentCount];
                double R = 0, G = 0, B = 0, gray = 0;
                // One row of decoded samples is read into this buffer per iteration, with width
                // times the component count bytes.
                byte[] intermediateLine = new byte[intermediateImage.Width * colorComponentCount];

                for (int row = 0; row < height; row++)
                {
                    int readed = intermediateImage.ImageStream.Read(intermediateLine, 0, intermediateLine.Length);
                    for (int col = 0; col < width; col++)
                    {
                        if (isRgbColorSpace)
                        {
                            // RGB bytes are weighted in the 0..255 range directly, with no
                            // scaling. For example, (200, 100, 50) gives 42 + 72 + 3.5 = 117.5,
                            // and adding 0.5 makes it 118.
                            gray = 0.21 * intermediateLine[col * 3 + 0] + 0.72 * intermediateLine[col * 3 + 1] + 0.07 * intermediateLine[col * 3 + 2];
                            intermediateImageStream.WriteByte((byte)(gray + 0.5));
                        }
                        else
                        {
                            for (int i = 0; i < colorComponentCount; i++)
                            {
                                // The other spaces are scaled to 0..1 before ConvertToRgbComponents, so the
                                // resulting gray is multiplied by 255 again when written. For
                                // example, a gray of 0.5 gives 128.
                                colorComponents[i] = intermediateLine[col * colorComponentCount + i] / 255d;
                            }
                            // This writes into the shared colorTransform buffer, so it must not
                            // run while an operator conversion is using that buffer.
                            intermediateImage.ColorSpace.ConvertToRgbComponents(colorComponents, 0, colorTransform, 0);

                            if (intermediateImage.ColorSpace.SpaceType == PdfColorSpaceType.Rgb)
                            {
                                gray = 0.21 * colorTransform[0] + 0.72 * colorTransform[1] + 0.07 * colorTransform[2];
                            }
                            else if (intermediateImage.ColorSpace.SpaceType == PdfColorSpaceType.Cmyk)
                            {
                                PdfColorUtility.ConvertCmykToRgb(colorTransform, 0, ref R, ref G, ref B);
                                gray = 0.21 * R + 0.72 * G + 0.07 * B;
                            }
                            else if (intermediateImage.ColorSpace.SpaceType == PdfColorSpaceType.Gray)
                            {
                                gray = colorTransform[0];
                            }
                            intermediateImageStream.WriteByte((byte)(gray * 255 + 0.5));
                        }
                    }
                }
            }

            // The stream is rewound so that DeflateData, or whatever reads the inline data later,
            // starts at the first gray byte.
            intermediateImageStream.Position = 0;
            PdfCosStream cosStream = new PdfCosStream();
            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Image;
            cosStream[PdfNames.Width] = new PdfCosNumber(intermediateImage.Width);
            cosStream[PdfNames.Height] = new PdfCosNumber(intermediateImage.Height);
            cosStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            cosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            // A resource image is compressed and tagged FlateDecode. An inline image keeps raw
            // bytes with no Filter entry, which matches the inline branch that clears Filter and
            // DecodeParms.
            if (saveAsResourceCommand)
            {
                cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                cosStream.InternalStream = Mivoza.Pdf.NetStandard.PluginHelper.DeflateData(intermediateImageStream);
            }
            else
            {
                cosStream.InternalStream = intermediateImageStream;
            }

            return cosStream;
        }

        /// <summary>
        /// This field is internally used by the <see cref="PdfConvertToGrayTransform"/>.
        /// <b>It MUST not be used. For internal use only.</b>
        /// </summary>
        private List<PdfColorSpace> currentColorFillingList;

        /// <summary>
        /// This field is internally used by the <see cref="PdfConvertToGrayTransform"/>.
        /// <b>It MUST not be used. For internal use only.</b>
        /// </summary>
        private List<PdfColorSpace> currentColorStrokingList;

        /// <summary>
        /// This field is internally used by the <see cref="PdfConvertToGrayTransform"/>.
        /// <b>It MUST not be used. For internal use only.</b>
        /// </summary>
        private double[] colorTransform;

        /// <summary>
        /// This field is internally used by the <see cref="PdfConvertToGrayTransform"/>.
        /// <b>It MUST not be used. For internal use only.</b>
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceListStack;
    }
}
