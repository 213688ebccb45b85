/*
 * Turns each image drawn on a page into a grayscale image by rewriting its entry in the page's
 * XObject resources, while passing every content-stream operator through unchanged.
 * TransformOperator finds the image stream named by a display-image operator, decodes it with
 * PdfImageDecoder, and hands it to ConvertImageToGray. ConvertImageToGray picks a converter by
 * color space, and that converter returns a new Flate-compressed stream. The new stream replaces
 * the old one under the same resource name, so later draws of that name use the gray version.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Represents page transform that converts images to gray scale images
    /// </summary>
    public class PdfConvertImagesToGrayTransform : PdfPageTransform
    {
        /// <summary>
        /// Create PdfConvertImagesToGrayTransform object
        /// </summary>
        public PdfConvertImagesToGrayTransform()
        {
        }

        /// <summary>
        /// Transform given operator
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            #region Image recolored into gray value

            // Only image-display operators trigger a conversion; every other operator reaches the
            // output untouched.
            var displayImageOperator = input as PdfDisplayImageXObjectOperator;
            if (displayImageOperator != null)
            {
                // The lookup goes through the resources of the current content-stream container,
                // so it only finds images declared on that container; any missing level ends the
                // conversion quietly.
                var resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                if (resources != null)
                {
                    var kvCollection = resources[PdfNames.XObject] as PdfCosDictionary;
                    if (kvCollection != null)
                    {
                        var pdfCosStream = kvCollection[displayImageOperator.ImageID] as PdfCosStream;
                        if (pdfCosStream != null)
                        {
                            // The empty default stands in for a missing or non-string /ColorSpace
                            // value, and such images are left as they are.
                            string info = pdfCosStream.GetKeyValueAsString("/ColorSpace", "");

                            if (info != "")
                            {
                                // Images already in DeviceGray are skipped, so an image drawn
                                // several times is converted only on its first draw.
                                if (info != "/DeviceGray")
                                {
                                    PdfVisualImage theImage = PdfImageDecoder.DecodeImage(pdfCosStream, true);
                                    var result = ConvertImageToGray(theImage);

                                    // Overwriting the resource entry changes what every later
                                    // reference to this name shows, not just this operator.
                                    kvCollection[displayImageOperator.ImageID] = result;
                                }
                            }
                        }
                    }
                }
            }

            #endregion Image recolored into gray value

            output.Add(input);
        }

        #region New manipulate to deal with image

        /// <summary>
        /// Only Rgb and CalRgb, CalGray and Indexed get their own handling; every other color space
        /// goes to ConvertOtherImage.
        /// </summary>
        private PdfCosStream ConvertImageToGray(PdfVisualImage image)
        {
            PdfCosStream result = null;
            if (image.ColorSpace.Type == PdfColorSpaceType.Rgb || image.ColorSpace.Type == PdfColorSpaceType.CalRgb)
            {
                result = ConvertRgbImage(image);
            }
            else if (image.ColorSpace.Type == PdfColorSpaceType.CalGray)
            {
                // CalGray samples are already one gray value per pixel, so the data is deflated
                // unchanged and only relabelled as DeviceGray, keeping the original bits per
                // component.
                result = new PdfCosStream(image.ImageXObjectStream.BackingDictionary)
                {
                    [PdfNames.Filter] = PdfNames.FlateDecode,
                    [PdfNames.ColorSpace] = PdfNames.DeviceGray,
                    InternalStream = PluginHelper.DeflateData(image.ImageStream)
                };
            }
            else if (image.ColorSpace.Type == PdfColorSpaceType.Indexed)
            {
                result = ConvertIndexedImage(image);
            }
            else
            {
                result = ConvertOtherImage(image);
            }
            return result;
        }

        /// <summary>
        /// Write RGB image
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private PdfCosStream ConvertRgbImage(PdfVisualImage image)
        {
            // Gray samples are gathered here one byte per pixel, which is why the result always
            // sets BitsPerComponent to 8.
            PdfBlockStream grayStream = new PdfBlockStream();
            if (image.BitsPerComponent == 8)
            {
                byte[] data = new byte[3];
                // Each pixel is one red, green and blue byte; a trailing partial triple is
                // dropped.
                while (image.ImageStream.Read(data, 0, 3) == 3)
                {
                    // The weights add up to 1.0 and the 0.5 rounds to nearest, so pure red (255,
                    // 0, 0) gives 53.55 + 0.5 = 54, and white gives 255.5, which truncates to 255
                    // without overflow.
                    byte gray = (byte)(0.21 * data[0] + 0.72 * data[1] + 0.07 * data[2] + 0.5);
                    grayStream.WriteByte(gray);
                }
            }
            else if (image.BitsPerComponent == 4)
            {
                // At 4 bits, two pixels share three bytes, so pixels alternate between reading two
                // bytes and one byte, with flag tracking which half of the pair comes next.
                bool flag = true;
                byte b = 0x00;
                byte r, g, bl;
                byte tempB1 = 0x00, tempB2 = 0x00;

                for (int i = 0; i < image.Height; i++)
                {
                    // Each row restarts on the first half of a pair because rows begin on a byte
                    // boundary.
                    flag = true;
                    for (int j = 0; j < image.Width; j++)
                    {
                        if (flag)
                        {
                            tempB1 = (byte)image.ImageStream.ReadByte();
                            b = (byte)image.ImageStream.ReadByte();

                            r = (byte)(tempB1 | 0x0F);
                            g = (byte)(tempB1 << 4 | 0x0F);
                            bl = (byte)(b | 0x0F);
                        }
                        else
                        {
                            tempB2 = (byte)image.ImageStream.ReadByte();

                            r = (byte)(b << 4 | 0x0F);
                            g = (byte)(tempB2 | 0x0F);
                            bl = (byte)(tempB2 << 4 | 0x0F);
                        }

                        byte gray = (byte)(0.21 * r + 0.72 * g + 0.07 * bl + 0.5);
                        grayStream.WriteByte(gray);

                        flag = !flag;
                    }
                }
            }

            // The position is rewound so the deflate step reads the gray samples from the start.
            grayStream.Position = 0;
            return new PdfCosStream(image.ImageXObjectStream.BackingDictionary)
            {
                [PdfNames.Filter] = PdfNames.FlateDecode,
                [PdfNames.ColorSpace] = PdfNames.DeviceGray,
                [PdfNames.BitsPerComponent] = new PdfCosNumber(8),
                InternalStream = PluginHelper.DeflateData(grayStream)
            };
        }

        /// <summary>
        /// Write indexed color
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private PdfCosStream ConvertIndexedImage(PdfVisualImage image)
        {
            (image.ColorSpace as PdfIndexedColorSpace).Init();
            // Init has to run first so that RgbColorTable is filled; the table holds three bytes
            // per entry.
            byte[] colorTable = (image.ColorSpace as PdfIndexedColorSpace).RgbColorTable;
            // A 256-entry palette (768 bytes) yields 256 gray entries, one per index.
            byte[] grayColorTable = new byte[colorTable.Length / 3];
            for (int i = 0; i < grayColorTable.Length; i++)
            {
                grayColorTable[i] = (byte)(0.21 * colorTable[3 * i] + 0.72 * colorTable[3 * i + 1] + 0.07 * colorTable[3 * i + 2] + 0.5);
            }
            PdfIndexedColorSpace grayIndexColorSpace = new PdfIndexedColorSpace();
            grayIndexColorSpace.BaseColorSpace = new PdfGrayColorSpace();
            grayIndexColorSpace.ColorCount = grayColorTable.Length;
            grayIndexColorSpace.ColorTable = grayColorTable;
            // The pixel indices are kept as they are; only the palette changes, so the image data
            // is deflated unchanged.
            return new PdfCosStream(image.ImageXObjectStream.BackingDictionary)
            {
                [PdfNames.Filter] = PdfNames.FlateDecode,
                [PdfNames.ColorSpace] = grayIndexColorSpace.ColorSpaceCosObject,
                InternalStream = PluginHelper.DeflateData(image.ImageStream)
            };
        }

        /// <summary>
        /// Write image of another color space
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private PdfCosStream ConvertOtherImage(PdfVisualImage image)
        {
            PdfBlockStream grayStream = new PdfBlockStream();
            // For example, a four-component space such as CMYK reads four bytes per pixel.
            int colorcount = image.ColorSpace.ColorComponentCount;

            if (image.BitsPerComponent == 8)
            {
                double[] ComponentValues = new double[colorcount];
                while (image.ImageStream.Read(workBuffer, 0, colorcount) == colorcount)
                {
                    for (int i = 0; i < colorcount; i++)
                    {
                        // Components are scaled from 0..255 to 0..1 before ConvertToRgb is called.
                        ComponentValues[i] = workBuffer[i] / 255.0;
                    }
                    // The RGB result is written back into workBuffer, and its first three entries
                    // feed the same weighted sum used for RGB images.
                    image.ColorSpace.ConvertToRgb(ComponentValues, 0, workBuffer, 0);
                    byte gray = (byte)(0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2] + 0.5);
                    grayStream.WriteByte(gray);
                }
            }

            // Rewound for the same reason as in ConvertRgbImage; the result is likewise labelled
            // DeviceGray at 8 bits.
            grayStream.Position = 0;

            return new PdfCosStream(image.ImageXObjectStream.BackingDictionary)
            {
                [PdfNames.Filter] = PdfNames.FlateDecode,
                [PdfNames.ColorSpace] = PdfNames.DeviceGray,
                [PdfNames.BitsPerComponent] = new PdfCosNumber(8),
                InternalStream = PluginHelper.DeflateData(grayStream)
            };
        }

        #endregion New manipulate to deal with image
    }
}
