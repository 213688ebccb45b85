/*
 * Holds the metadata and the extracted sample data of one image placed on a page. It can write
 * that data out as native, raw, TIFF or PNG output, or zero out parts of it. Extraction code fills
 * the properties through internal setters, and Save then passes the samples to WriteTiff or
 * WritePng, which choose how to encode them from the colour space. Colour spaces that these
 * methods do not handle directly are converted to RGB one pixel at a time. The clear methods edit
 * the bytes of the extracted PdfMemoryStream in place. Stream positions are shared state: Save
 * rewinds the extracted stream when it finishes, and WritePng rewinds the mask's stream.
 */
using System;
using System.IO;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// One image found in page content, with its size in samples, its placement on the page and its
    /// decoded data.
    /// </summary>
    public class PdfVisualImage
    {
        /// <summary>
        /// The image XObject stream from the PDF. Interpolate and WriteTiff read its dictionary
        /// entries, and Save decodes it again for JPEG formats.
        /// </summary>
        private PdfCosStream m_baseStream;
        private bool m_isImageMask;
        private PdfVisualImageFormat m_imageFormat;
        private int m_width;
        private int m_height;
        private double m_displayWidth;
        private double m_displayHeight;
        private double m_dpiX;
        private double m_dpiY;
        private string m_imageID;
        /// <summary>
        /// The four corners of the unit square after the current transformation. Setting them
        /// through the property also recomputes the display size.
        /// </summary>
        private PdfPoint[] m_imageCorners;
        /// <summary>
        /// Decoded sample bytes. Save throws while this is null, and the clear methods zero its
        /// buffer in place.
        /// </summary>
        private PdfStream m_extractedImage;
        private PdfVisualImage m_mask;
        /// <summary>
        /// Holds minimum and maximum pairs per colour component. WritePng reads the first six
        /// entries as inclusive ranges for red, green and blue.
        /// </summary>
        private int[] m_chromaKeyMask;
        private int m_bitsPerComponent;
        private PdfColorSpace m_colorSpace;

        internal PdfVisualImage()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfVisualImage(PdfVisualImage source)
        {
            m_baseStream = source.m_baseStream;
            m_isImageMask = source.m_isImageMask;
            m_imageFormat = source.m_imageFormat;
            m_width = source.m_width;
            m_height = source.m_height;
            m_displayWidth = source.m_displayWidth;
            m_displayHeight = source.m_displayHeight;
            m_dpiX = source.m_dpiX;
            m_dpiY = source.m_dpiY;
            m_imageID = source.m_imageID;
            m_imageCorners = source.m_imageCorners;
            m_extractedImage = source.m_extractedImage.Clone();
            m_bitsPerComponent = source.m_bitsPerComponent;
            m_colorSpace = source.m_colorSpace; //copy by ref
            m_chromaKeyMask = source.m_chromaKeyMask;
            if (source.m_mask != null)
            {
                m_mask = new PdfVisualImage(source.m_mask);
            }
        }

        internal PdfCosStream ImageXObjectStream
        {
            get
            {
                return m_baseStream;
            }
            set
            {
                m_baseStream = value;
            }
        }
        public bool IsImageMask
        {
            get
            {
                return m_isImageMask;
            }
            internal set
            {
                m_isImageMask = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Interpolate
        {
            get
            {
                bool interpolate = false;
                // A missing /Interpolate entry, or one that is not a boolean, gives false.
                PdfCosBoolean interpolateValue = m_baseStream[PdfNames.Interpolate] as PdfCosBoolean;
                if (interpolateValue != null)
                {
                    interpolate = interpolateValue.Value;
                }
                return interpolate;
            }
        }

        public PdfVisualImageFormat ImageFormat
        {
            get
            {
                return m_imageFormat;
            }
            internal set
            {
                m_imageFormat = value;
            }
        }

        public int Width
        {
            get
            {
                return m_width;
            }
            internal set
            {
                m_width = value;
            }
        }

        public int Height
        {
            get
            {
                return m_height;
            }
            internal set
            {
                m_height = value;
            }
        }

        public double DisplayWidth
        {
            get
            {
                return m_displayWidth;
            }
            internal set
            {
                m_displayWidth = value;
            }
        }
        public double DisplayHeight
        {
            get
            {
                return m_displayHeight;
            }
            internal set
            {
                m_displayHeight = value;
            }
        }
        public double DpiX
        {
            get
            {
                return m_dpiX;
            }
            internal set
            {
                m_dpiX = value;
            }
        }
        public double DpiY
        {
            get
            {
                return m_dpiY;
            }
            internal set
            {
                m_dpiY = value;
            }
        }

        public String ImageID
        {
            get
            {
                return m_imageID;
            }
            internal set
            {
                m_imageID = value;
            }
        }

        public PdfPoint[] ImageCorners
        {
            get
            {
                return m_imageCorners;
            }
            internal set
            {
                m_imageCorners = value;
                // The display width is the distance from corner 0 to corner 1, and the height is
                // the distance from corner 0 to corner 3. For example, corners (50,700),
                // (250,700), (250,800), (50,800) give 200 by 100, and a rotated placement still
                // gives the true edge lengths. This setter reads indices 0, 1 and 3, so the array
                // must hold at least four points.
                m_displayWidth = Math.Sqrt((((m_imageCorners[0].X - m_imageCorners[1].X) * (m_imageCorners[0].X - m_imageCorners[1].X)) + ((m_imageCorners[0].Y - m_imageCorners[1].Y) * (m_imageCorners[0].Y - m_imageCorners[1].Y))));
                m_displayHeight = Math.Sqrt((((m_imageCorners[0].X - m_imageCorners[3].X) * (m_imageCorners[0].X - m_imageCorners[3].X)) + ((m_imageCorners[0].Y - m_imageCorners[3].Y) * (m_imageCorners[0].Y - m_imageCorners[3].Y))));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream ImageStream
        {
            get
            {
                return m_extractedImage;
            }
            set
            {
                m_extractedImage = value;
            }
        }

        public PdfVisualImage Mask
        {
            get
            {
                return m_mask;
            }
            internal set
            {
                m_mask = value;
            }
        }
        public int[] ChromaKeyMask
        {
            get
            {
                return m_chromaKeyMask;
            }
            internal set
            {
                m_chromaKeyMask = value;
            }
        }

        public int BitsPerComponent
        {
            get
            {
                return m_bitsPerComponent;
            }
            internal set
            {
                m_bitsPerComponent = value;
            }
        }

        public PdfColorSpace ColorSpace
        {
            get
            {
                return m_colorSpace;
            }
            internal set
            {
                m_colorSpace = value;
            }
        }

        /// <summary>
        /// Native writes the extracted bytes unchanged. Every other format works from decoded
        /// samples: for JPEG and JPEG 2000 those come from decoding the base stream again, and for
        /// all other formats the extracted stream is used as it is.
        /// </summary>
        public void Save(Stream stream, PdfVisualImageSaveFormat imageSaveFormat)
        {
            if (m_extractedImage == null)
            {
                throw new InvalidOperationException("Image data has not been extracted for this image.");
            }
            if (imageSaveFormat == PdfVisualImageSaveFormat.Native)
            {
                m_extractedImage.WriteTo(stream);
            }
            else
            {
                PdfStream imageStream = m_extractedImage;
                if (m_imageFormat == PdfVisualImageFormat.Jpeg || m_imageFormat == PdfVisualImageFormat.Jpeg2000)
                {
                    imageStream = PdfImageDecoder.DecodeImage(m_baseStream, true).ImageStream;
                }
                switch (imageSaveFormat)
                {
                    case PdfVisualImageSaveFormat.Raw:
                        imageStream.WriteTo(stream);
                        break;
                    case PdfVisualImageSaveFormat.Tiff:
                    case PdfVisualImageSaveFormat.TiffZipCompressed:
                    case PdfVisualImageSaveFormat.TiffLzwCompressed:
                        // The three TIFF choices reach the encoder only as the integer value of
                        // the save format, which WriteTiff passes on to EncodeFrame.
                        WriteTiff(imageStream, stream, (int)imageSaveFormat);
                        break;
                    case PdfVisualImageSaveFormat.Png:
                        WritePng(imageStream, stream);
                        break;
                }
            }
            // Rewinding puts the extracted stream back at its start, so the next Save reads all of
            // it again. A stream decoded for JPEG output is not rewound.
            m_extractedImage.Position = 0;
        }

        private void WriteTiff(PdfStream imageStream, Stream destStream, int imageSaveFormat)
        {
            // A missing colour space counts as gray, and an ICC-based space is replaced by the
            // type of its alternate space, but only for the 1-bit gray check below.
            PdfColorSpaceType colorSpace = PdfColorSpaceType.Gray;
            if (m_colorSpace != null)
            {
                colorSpace = m_colorSpace.Type;
            }
            if (colorSpace == PdfColorSpaceType.IccBased)
            {
                colorSpace = (m_colorSpace as PdfIccColorSpace).AlternateColorSpace.Type;
            }
            // One-bit gray data is CCITT-encoded before it is wrapped in TIFF. The TIFF
            // photometric value defaults to 1 (black is zero). If /ImageMask is present, a true
            // value gives 0; otherwise a /DecodeParms dictionary with /BlackIs1 true gives 0.
            if (m_bitsPerComponent == 1 && colorSpace == PdfColorSpaceType.Gray)
            {
                CcittEncoder ccittEncoder = new CcittEncoder(m_width, m_height, imageStream);
                PdfStream ccittEncodeResult = ccittEncoder.Encode();
                short photometricInterpretation = 1;
                if (m_baseStream[PdfNames.ImageMask] != null)
                {
                    photometricInterpretation = (short)(m_baseStream.GetKeyValueAsBool("/ImageMask", false) ? 0 : 1);
                }
                else
                {
                    PdfCosDictionary decodeParameters = m_baseStream[PdfNames.DecodeParms] as PdfCosDictionary;
                    if (decodeParameters != null)
                    {
                        photometricInterpretation = (short)(decodeParameters.GetKeyValueAsBool("/BlackIs1", false) ? 0 : 1);
                    }
                }
                TiffEncoder tiffEncoder = new TiffEncoder(m_width, m_height, ccittEncodeResult)
                {
                    BitsPerComponent = m_bitsPerComponent,
                    PhotometricInterpretation = photometricInterpretation
                };
                tiffEncoder.EncodeFrame(destStream, 3, imageSaveFormat);
            } 
            else
            {
                TiffEncoder tiffEncoder = new TiffEncoder(m_width, m_height, imageStream);
                tiffEncoder.BitsPerComponent = m_bitsPerComponent;
                // This switch reads the stored colour space type, not the resolved alternate, so
                // an ICC-based image falls to the default branch and is converted pixel by pixel.
                PdfColorSpaceType colorSpaceType = m_colorSpace.Type;
                switch (colorSpaceType)
                {
                    case PdfColorSpaceType.CalGray:
                    case PdfColorSpaceType.Gray:
                        tiffEncoder.PhotometricInterpretation = 0;
                        break;
                    case PdfColorSpaceType.CalRgb:
                    case PdfColorSpaceType.Rgb:
                        tiffEncoder.PhotometricInterpretation = 2;
                        break;
                    case PdfColorSpaceType.Indexed:
                        // Indexed images use TIFF palette mode. Init is called before
                        // RgbColorTable is read, and the table becomes the TIFF palette.
                        tiffEncoder.PhotometricInterpretation = 3;
                        (m_colorSpace as PdfIndexedColorSpace).Init();
                        tiffEncoder.Palette = (m_colorSpace as PdfIndexedColorSpace).RgbColorTable;
                        break;
                    case PdfColorSpaceType.Cmyk:
                        tiffEncoder.PhotometricInterpretation = 5;
                        break;
                    case PdfColorSpaceType.Separation:
                    default:
                        // For each pixel the loop reads one byte per colour component and scales
                        // it to the 0 to 1 range (for example, 128 becomes about 0.502). The
                        // colour space then converts it to three RGB bytes. The resulting RGB
                        // stream replaces the encoder input, and the photometric value is set to
                        // RGB.
                        PdfBlockStream rgbImageStream = new PdfBlockStream();
                        byte[] rgbBuffer = new byte[3];
                        byte[] buffer = new byte[m_colorSpace.ColorComponentCount];
                        double[] dBuffer = new double[m_colorSpace.ColorComponentCount];
                        for (int j = 0; j < m_height; j++)
                        {
                            for (int i = 0; i < m_width; i++)
                            {
                                int num = imageStream.Read(buffer, 0, buffer.Length);
                                for (int k = 0; k < dBuffer.Length; k++)
                                {
                                    dBuffer[k] = buffer[k] / 255.0;
                                }
                                m_colorSpace.ConvertToRgb(dBuffer, 0, rgbBuffer, 0);
                                rgbImageStream.Write(rgbBuffer, 0, 3);
                            }
                        }
                        rgbImageStream.Position = 0;
                        tiffEncoder.Input = rgbImageStream;
                        tiffEncoder.PhotometricInterpretation = 2;
                        break;
                }
                tiffEncoder.EncodeFrame(destStream, 3, imageSaveFormat);
            }
        }

        private void WritePng(PdfStream imageStream, Stream destStream)
        {
            // A mask is used as the alpha source only when its width and height match this image
            // and it has 8 bits per component. A chroma-key array with at least six entries also
            // turns alpha on, but without a mask stream.
            bool useAlpha = false;
            PdfStream alphaStream = null;
            if (m_mask != null)
            {
                if (m_mask.Width == m_width)
                {
                    if (m_mask.Height == m_height)
                    {
                        if (m_mask.BitsPerComponent == 8)
                        {
                            alphaStream = m_mask.m_extractedImage;
                            alphaStream.Position = 0;
                            useAlpha = true;
                        }
                    }
                }
            }
            if (m_chromaKeyMask != null && m_chromaKeyMask.Length >= 6)
            {
                useAlpha = true;
            }
            PdfColorSpaceType colorSpace = PdfColorSpaceType.Gray;
            if (m_colorSpace != null)
            {
                colorSpace = m_colorSpace.Type;
            }
            if (colorSpace == PdfColorSpaceType.IccBased)
            {
                
                colorSpace = 
                    (m_colorSpace as PdfIccColorSpace).AlternateColorSpace.Type;
            }
            switch (colorSpace)
            {
                case PdfColorSpaceType.CalGray:
                case PdfColorSpaceType.Gray:
                case PdfColorSpaceType.Indexed:
                case PdfColorSpaceType.CalRgb:
                case PdfColorSpaceType.Rgb:
                    // Alpha is interleaved only when the stored colour space type itself is RGB or
                    // CalRgb; an ICC space with an RGB alternate is not included. Each output
                    // pixel is three colour bytes followed by one alpha byte. When a mask stream
                    // is available it takes priority over the chroma key.
                    if (m_colorSpace != null && useAlpha)
                    {
                        if (m_colorSpace.Type == PdfColorSpaceType.Rgb || m_colorSpace.Type == PdfColorSpaceType.CalRgb)
                        {
                            byte[] rgb = new byte[4];
                            imageStream.Position = 0;
                            PdfBlockStream rgbaStream = new PdfBlockStream();
                            for (int i = 0; i < m_width * m_height; i++)
                            {
                                imageStream.Read(rgb, 0, 3);
                                if (alphaStream != null)
                                {
                                    rgb[3] = (byte)alphaStream.ReadByte();
                                }
                                else
                                {
                                    byte a = 255;
                                    // A pixel becomes fully transparent only if all three channels
                                    // fall inside their ranges. For example, the key
                                    // [250,255,0,5,250,255] makes (252,3,255) transparent but
                                    // leaves (252,10,255) opaque.
                                    if (rgb[0] >= m_chromaKeyMask[0] && rgb[0] <= m_chromaKeyMask[1] &&
                                        rgb[1] >= m_chromaKeyMask[2] && rgb[1] <= m_chromaKeyMask[3] &&
                                        rgb[2] >= m_chromaKeyMask[4] && rgb[2] <= m_chromaKeyMask[5])
                                    {
                                        a = 0;
                                    }
                                    rgb[3] = a;
                                }
                                rgbaStream.Write(rgb, 0, rgb.Length);
                            }
                            rgbaStream.Position = 0;
                            imageStream = rgbaStream;
                        }
                    }
                    // The encoder receives the stored colour space type, so an ICC-based image
                    // keeps IccBased here. With no colour space the type is set to Gray.
                    PngEncoder pngEncoder = new PngEncoder(m_width, m_height, imageStream);
                    pngEncoder.BitsPerComponent = m_bitsPerComponent;
                    if (m_colorSpace == null)
                    {
                        pngEncoder.ColorSpaceType = PdfColorSpaceType.Gray;
                    }
                    else
                    {
                        pngEncoder.ColorSpaceType = m_colorSpace.Type;
                        if (m_colorSpace.Type == PdfColorSpaceType.Indexed)
                        {
                            (m_colorSpace as PdfIndexedColorSpace).Init();
                            pngEncoder.PaletteData = (m_colorSpace as PdfIndexedColorSpace).RgbColorTable;
                        }
                    }
                    pngEncoder.Encode(destStream);
                    break;
                default:
                    // Other colour spaces are converted to RGB one pixel at a time, with the same
                    // byte scaling as in WriteTiff. When a mask stream is in use, its next byte is
                    // appended to each pixel as alpha. The chroma key is not applied on this path,
                    // and no colour space type is set on this encoder.
                    PdfBlockStream rgbImageStream = new PdfBlockStream();
                    int rgbLen = 3;
                    if (alphaStream != null)
                    {
                        rgbLen = rgbLen + 1;
                    }
                    byte[] rgbBuffer = new byte[rgbLen];
                    byte[] buffer = new byte[m_colorSpace.ColorComponentCount];
                    double[] dBuffer = new double[m_colorSpace.ColorComponentCount];
                    for (int j = 0; j < m_height; j++)
                    {
                        for (int i = 0; i < m_width; i++)
                        {
                            imageStream.Read(buffer, 0, buffer.Length);
                            for (int k = 0; k < dBuffer.Length; k++)
                            {
                                dBuffer[k] = buffer[k] / 255.0;
                            }
                            m_colorSpace.ConvertToRgb(dBuffer, 0, rgbBuffer, 0);
                            if (alphaStream != null)
                            {
                                rgbBuffer[3] = (byte)alphaStream.ReadByte();
                            }
                            rgbImageStream.Write(rgbBuffer, 0, rgbBuffer.Length);
                        }
                    }
                    rgbImageStream.Position = 0;
                    PngEncoder rgbPngEncoder = new PngEncoder(m_width, m_height, rgbImageStream);
                    rgbPngEncoder.BitsPerComponent = m_bitsPerComponent;
                    rgbPngEncoder.Encode(destStream);
                    break;
            }
            // The alpha stream is the mask's own extracted stream, so it is rewound here for later
            // reads of the mask, such as saving it.
            if (alphaStream != null)
            {
                alphaStream.Position = 0;
            }
        }

        /// <summary>
        /// Zeroes every byte of the memory stream's backing buffer, without looking at the image
        /// dimensions.
        /// </summary>
        internal void ClearAllPixels()
        {
            PdfMemoryStream ms = m_extractedImage as PdfMemoryStream;
            Array.Clear(ms.Buffer, 0, ms.Buffer.Length);
        }
        /// <summary>
        /// Both bounds are inclusive. Each row goes to ClearRowRun, which clips the run to the
        /// image.
        /// </summary>
        internal void ClearRectangle(int startX, int startY, int endX, int endY)
        {
            for (int i = startY; i <= endY; i++)
            {
                ClearRowRun(startX, endX, i);
            }
        }

        /// <summary>
        /// An endX of -1 means there is nothing to clear on the row. Reversed bounds are swapped,
        /// rows outside the image are ignored, and x is clamped to the image width. For example,
        /// with width 100, the run -5 to 120 becomes 0 to 99. When clamping leaves nothing, the
        /// method returns.
        /// </summary>
        internal void ClearRowRun(int startX, int endX, int row)
        {
            if (endX == -1)
            {
                return;
            }
            if (endX < startX)
            {
                int temp = endX;
                endX = startX;
                startX = temp;
            }
            if (row < 0 || row >= m_height || m_width <= 0)
            {
                return;
            }
            if (startX < 0)
            {
                startX = 0;
            }
            if (endX >= m_width)
            {
                endX = m_width - 1;
            }
            if (startX > endX)
            {
                return;
            }
            // Bits per pixel is bits per component times the number of components. For example,
            // 8-bit RGB gives 24, and a missing colour space counts as one component.
            int bitsPerPixel = m_bitsPerComponent * (m_colorSpace != null ? m_colorSpace.ColorComponentCount : 1);
            PdfMemoryStream imageBuffer = m_extractedImage as PdfMemoryStream;
            if (imageBuffer != null)
            {
                // The stride is bytes per row, rounded up. For example, width 10 at 1 bit per
                // pixel gives (10 + 7) / 8 = 2 bytes, so row 3 needs at least 8 bytes. Long
                // arithmetic keeps large images from overflowing before the comparison. The check
                // runs only when the data is a PdfMemoryStream.
                long stride = ((long)m_width * bitsPerPixel + 7) / 8;
                if (bitsPerPixel <= 0 || (row + 1L) * stride > imageBuffer.Buffer.Length)
                {
                    throw new PdfUnsupportedDataException("Image data is shorter than the image dimensions.");
                }
            }
            // Only packed layouts of 1, 8, 24 or 32 bits per pixel can be cleared; any other
            // layout throws.
            switch (bitsPerPixel)
            {
                case 1:
                    ClearRun1Bit(startX, endX, row);
                    break;
                case 8:
                    ClearRun8Bit(startX, endX, row);
                    break;
                case 24:
                    ClearRun24Bit(startX, endX, row);
                    break;
                case 32:
                    ClearRun32Bit(startX, endX, row);
                    break;
                default:
                    throw new PdfUnsupportedDataException("Image format not supported for redaction.");
            }
        }

        /// <summary>
        /// Pixels are packed with the most significant bit first. First the partial leading byte is
        /// masked, then whole bytes are zeroed, then the high bits of the trailing byte are masked.
        /// For example, clearing x = 3 to 12 gives brn 3 and n 5: mask 0x1F clears pixels 3 to 7,
        /// and the remaining 5 pixels are cleared in the next byte with mask 0x07, which keeps only
        /// its low three bits.
        /// </summary>
        private void ClearRun1Bit(int startX, int endX, int row)
        {
            PdfMemoryStream ms = m_extractedImage as PdfMemoryStream;
            int len = endX - startX + 1;
            int pos = ((m_width + 7) / 8 * row) + (startX / 8);
            int brn = startX % 8;
            byte test = ms.Buffer[pos];
            int n = Math.Min(len, 8 - brn);
            int mask = 0xFF >> brn;
            mask &= 0xFF << (8 - (brn + n));
            mask = ~mask;
            ms.Buffer[pos] = (byte)(test & mask);
            pos++;
            len -= n;
            while (len >= 8)
            {
                ms.Buffer[pos] = 0;
                pos++;
                len -= 8;
            }
            if (len > 0)
            {
                test = ms.Buffer[pos];
                mask = ~(0xFF << (8 - len));
                test = (byte)(test & mask);
                ms.Buffer[pos] = test;
            }
        }
        
        /// <summary>
        /// One byte per pixel, so a row starts at width times row and the run is zeroed byte by
        /// byte.
        /// </summary>
        private void ClearRun8Bit(int startX, int endX, int row)
        {
            PdfMemoryStream ms = m_extractedImage as PdfMemoryStream;
            int pos = m_width * row + startX;
            for (int i = startX; i <= endX; i++)
            {
                ms.Buffer[pos++] = 0;
            }
        }

        /// <summary>
        /// Three bytes per pixel, and all three bytes of every pixel in the run are set to zero.
        /// </summary>
        private void ClearRun24Bit(int startX, int endX, int row)
        {
            PdfMemoryStream ms = m_extractedImage as PdfMemoryStream;
            int pos = m_width * 3 * row + 3 * startX;
            for (int i = startX; i <= endX; i++)
            {
                ms.Buffer[pos++] = 0;
                ms.Buffer[pos++] = 0;
                ms.Buffer[pos++] = 0;
            }
        }

        /// <summary>
        /// Four bytes per pixel, so the row offset and the starting column are each multiplied by
        /// 4.
        /// </summary>
        private void ClearRun32Bit(int startX, int endX, int row)
        {
            PdfMemoryStream ms = m_extractedImage as PdfMemoryStream;
            int pos = m_width * 4 * row + 4 * startX;
            for (int i = startX; i <= endX; i++)
            {
                ms.Buffer[pos++] = 0;
                ms.Buffer[pos++] = 0;
                ms.Buffer[pos++] = 0;
                ms.Buffer[pos++] = 0;
            }
        }
    }
}
