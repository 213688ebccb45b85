/*
 * Turns a PDF image XObject stream into a PdfVisualImage with pixel bytes, size, bit depth, color
 * space and masks. Decode reads the image dictionary and, when rendering a plain JPEG, goes
 * straight to an ARGB stream. Otherwise DecodeStreamData runs the filter chain and reports whether
 * the bytes stay encoded as JPEG or JPEG 2000 or were decoded to raw samples. Raw samples are then
 * resized, inverted for stencil masks, and remapped by ApplyIndexedDecode or ApplyDecode using the
 * ranges from GetDecodeValues. Masks given by /Mask or /SMask are decoded by a recursive call. An
 * alpha channel split out of JPEG 2000 data becomes an 8-bit gray mask.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging
{
  /// <summary>
  /// Represents method of decoding pdf image stream.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class PdfImageDecoder
  {


    /// <summary>
    /// Decodes without following /Mask or /SMask and without a context, so there is no buffer reuse
    /// and no direct ARGB path; dataMap is passed on as the forceJpegDecoding flag.
    /// </summary>
    internal static PdfVisualImage DecodeImage(PdfCosStream currentUrl, bool dataMap)
    {
      return Decode(currentUrl, dataMap, false, null);
    }

    /// <summary>
    /// Decodes pdf image stream.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static PdfVisualImage Decode(PdfCosStream imageObject, bool forceJpegDecoding, bool decodeMask, PdfImageDecoderContext context)
    {
      // Missing Width or Height reads as 0, which gives an empty image; BitsPerComponent defaults
      // to 8 and the component count defaults to 1 until a color space is read.
      var unitColumn = imageObject.GetKeyValueAsInt(PdfNames.Width, 0);
      var destHeight = imageObject.GetKeyValueAsInt(PdfNames.Height, 0);
      var execution = imageObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 8);
      int multipleUnevaluatedPage = 1;
      bool releasedownToEnd = imageObject.GetKeyValueAsBool(PdfNames.ImageMask, false);

      // A stencil mask (/ImageMask true) is always one bit per sample, and its /ColorSpace is
      // ignored below, so it keeps one component and a null color space.
      if (releasedownToEnd)
      {
        execution = 1;
      }

      PdfColorSpace colorspace = null;
      if (imageObject[PdfNames.ColorSpace] != null && !releasedownToEnd)
      {
        colorspace = PdfColorSpace.CreateFromCosColorSpace(imageObject[PdfNames.ColorSpace]);
        multipleUnevaluatedPage = colorspace.ColorComponentCount;
      }
      // Decode ranges are computed from the declared color space here and computed again after
      // JPEG 2000 handling, in case that step replaces the color space.
      var disposedDuring = GetDecodeValues(imageObject, colorspace, multipleUnevaluatedPage, execution);
      var activeConfig = GetColorKeyMask(imageObject, multipleUnevaluatedPage);
      PdfVisualImageFormat busyHandler = PdfVisualImageFormat.Raw;
      PdfBlockStream puncturedBesideWindow = null;
      PdfArgbStream storageGroup = null;
      PdfBlockStream columnCommit = null;
      // Bytes per row, rounded up to whole bytes: width 10 with 3 components at 8 bits gives
      // (240+7)/8 = 30, and width 10 at 1 bit gives (10+7)/8 = 2.
      int initInterval = (unitColumn * multipleUnevaluatedPage * execution + 7) / 8;
      // The size test uses long arithmetic so a huge width or height cannot wrap around. If any
      // value is negative or the total reaches int.MaxValue, nothing is decoded and the image
      // comes back with no ImageStream.
      if (unitColumn >= 0 && destHeight >= 0 && execution >= 0 &&
          ((long)unitColumn * multipleUnevaluatedPage * execution + 7) / 8 * destHeight < int.MaxValue)
      {
        bool renderedDirectly = false;
        // When decoding for rendering, a plain DCT image as defined by IsSimpleJpeg skips the
        // filter pipeline and is decoded straight to ARGB; its result replaces the stream and
        // color space near the end.
        if (context != null && context.DecodeForRendering)
        {
          if (IsSimpleJpeg(imageObject))
          {
            storageGroup = DecodeJpegToArgb(imageObject, unitColumn, destHeight);
            renderedDirectly = true;
          }
        }

        if (!renderedDirectly)
        {
          // Width and height go by ref, so the filter chain can update them to the size it
          // actually decoded, and every later size calculation uses those values.
          puncturedBesideWindow = DecodeStreamData(imageObject, forceJpegDecoding, ref busyHandler, ref unitColumn, ref destHeight);
          if (puncturedBesideWindow != null)
          {
            // An empty result is treated the same as no data, which skips all raw processing and
            // leaves ImageStream unset.
            if (puncturedBesideWindow.Length == 0)
            {
              puncturedBesideWindow = null;
            }
          }
          if (puncturedBesideWindow != null)
          {
            // For JPEG 2000, the number of decoded bytes decides the color space: a 10x10 image
            // giving 300 bytes becomes RGB, and 400 bytes becomes CMYK. A missing or Indexed color
            // space is replaced this way.
            if (imageObject.GetKeyValueAsString("/Filter", "").IndexOf("/JPX") != -1)
            {
              if (colorspace == null)
              {
                if (puncturedBesideWindow.Length == (unitColumn * destHeight * 3))
                {
                  colorspace = new PdfRgbColorSpace();
                }
                if (puncturedBesideWindow.Length == (unitColumn * destHeight * 4))
                {
                  colorspace = new PdfCmykColorSpace();
                }
              }
              else if (colorspace.Type == PdfColorSpaceType.Indexed)
              {
                if (puncturedBesideWindow.Length == (unitColumn * destHeight * 3))
                {
                  colorspace = new PdfRgbColorSpace();
                }
                if (puncturedBesideWindow.Length == (unitColumn * destHeight * 4))
                {
                  colorspace = new PdfCmykColorSpace();
                }
              }
              else if (colorspace.Type == PdfColorSpaceType.DeviceN)
              {
                var deviceNColorSpace = colorspace as PdfDeviceNColorSpace;
                // Builds a 256-entry table mapping a one-component DeviceN tint to gray by
                // averaging the converted RGB and rounding; an RGB result of (255, 0, 0) gives 85.
                byte[] buffer = new byte[256];
                byte[] rgb = new byte[3];
                double[] component = new double[1];
                {
                  for (int i = 0; i < buffer.Length; i++)
                  {
                    component[0] = i / 255.0;
                    deviceNColorSpace.ConvertToRgb(component, 0, rgb, 0);
                    buffer[i] = (byte)((rgb[0] + rgb[1] + rgb[2]) / 3.0 + 0.5);
                  }
                }
                // Rewinds the stream, then remaps it through the table one byte per iteration,
                // using Peek to take the current value and WriteByte to store the mapped one.
                puncturedBesideWindow.Position = 0;
                for (int i = 0; i < puncturedBesideWindow.Length; i++)
                {
                  puncturedBesideWindow.WriteByte(buffer[puncturedBesideWindow.Peek()]);
                }
                colorspace = new PdfGrayColorSpace();
              }
              else if (colorspace.Type == PdfColorSpaceType.IccBased || colorspace.Type == PdfColorSpaceType.Rgb)
              {
                bool releaseProgressUpdate = true;
                var traceDown = colorspace as PdfIccColorSpace;
                if (traceDown != null)
                {
                  // An ICC space is split into color and alpha only when its alternate space is
                  // RGB; a plain RGB space always qualifies.
                  releaseProgressUpdate = traceDown.AlternateColorSpace.Type == PdfColorSpaceType.Rgb;
                }

                if (releaseProgressUpdate)
                {
                  // Four bytes per pixel means RGB plus alpha. For a 10x10 image, 400 bytes split
                  // into a 300-byte color stream and a 100-byte alpha stream, and both are rewound
                  // before use.
                  int activeDuring = unitColumn * destHeight * 4;
                  if (puncturedBesideWindow.Length == activeDuring)
                  {
                    var thumb = new PdfBlockStream();
                    columnCommit = new PdfBlockStream();
                    byte[] committedSlot = new byte[4];
                    for (int traceUser = 0; traceUser < activeDuring; traceUser += 4)
                    {
                      puncturedBesideWindow.Read(committedSlot, 0, 4);
                      thumb.Write(committedSlot, 0, 3);
                      columnCommit.WriteByte(committedSlot[3]);
                    }
                    columnCommit.Position = 0;
                    thumb.Position = 0;
                    puncturedBesideWindow = thumb;

                    // The alpha bytes are kept as a soft mask only when /SMaskInData is 1;
                    // otherwise the alpha is dropped and only the color bytes stay.
                    if (imageObject.GetKeyValueAsInt("/SMaskInData", 0) != 1)
                    {
                      columnCommit = null;
                    }
                  }
                }
              }
              disposedDuring = GetDecodeValues(imageObject, colorspace, multipleUnevaluatedPage, execution);
            }
          }

          if (busyHandler == PdfVisualImageFormat.Raw && puncturedBesideWindow != null)
          {
            // If the result still shares its data blocks with the object's own stream, the filter
            // chain returned the source data unchanged. Copying exactly height times row bytes
            // keeps the later in-place edits off the source. The whole buffer is written even when
            // fewer bytes were read, so short data ends in zeros.
            if (puncturedBesideWindow.DataBlocks == ((imageObject.InternalStream as PdfBlockStream)).DataBlocks)
            {
              PdfBlockStream minByteQueue;
              byte[] batchBuilderAnimation = new byte[destHeight * initInterval];
              int networkLayout = puncturedBesideWindow.Read(batchBuilderAnimation, 0, batchBuilderAnimation.Length);
              minByteQueue = new PdfBlockStream();
              minByteQueue.Write(batchBuilderAnimation, 0, batchBuilderAnimation.Length);
              puncturedBesideWindow = minByteQueue;
              puncturedBesideWindow.Position = 0;
            }

            // Three bytes per expected byte under a Gray space means RGB data was delivered. Each
            // triple is averaged with integer division, so (30, 60, 90) becomes 60.
            if (puncturedBesideWindow.Length == ((destHeight * initInterval * 3)) && colorspace != null)
            {
              if (colorspace.Type == PdfColorSpaceType.Gray)
              {
                puncturedBesideWindow.Position = 0;
                var currentRefreshBackup = new PdfBlockStream();
                byte[] condition = new byte[3];
                while (puncturedBesideWindow.Read(condition, 0, condition.Length) == condition.Length)
                {
                  currentRefreshBackup.WriteByte((byte)((condition[0] + condition[1] + condition[2]) / 3));
                }
                puncturedBesideWindow = currentRefreshBackup;
                puncturedBesideWindow.Position = 0;
              }
            }
            // Short data is padded to the full expected size so readers can index every row.
            if (puncturedBesideWindow.Length < (destHeight * initInterval))
            {
              puncturedBesideWindow.SetLength(destHeight * initInterval);
            }

            if (releasedownToEnd)
            {
              // Each byte in every block is bitwise inverted, including any padding added above.
              for (int thumbnailCount = 0; thumbnailCount < puncturedBesideWindow.DataBlocks.Count; thumbnailCount++)
              {
                for (int byteIndex = 0; byteIndex < puncturedBesideWindow.DataBlocks[thumbnailCount].Length; byteIndex++)
                {
                  puncturedBesideWindow.DataBlocks[thumbnailCount][byteIndex] = (byte)~puncturedBesideWindow.DataBlocks[thumbnailCount][byteIndex];
                }
              }
            }
            if (colorspace != null && colorspace.Type == PdfColorSpaceType.Indexed)
            {
              // The last argument is the largest palette index: 255 at 8 bits, 15 at 4 bits.
              ApplyIndexedDecode(puncturedBesideWindow, disposedDuring, (1 << execution) - 1);
            }
            else
            {
              ApplyDecode(puncturedBesideWindow, disposedDuring, multipleUnevaluatedPage);
            }
          }
        }
      }

      var imageResource = new PdfVisualImage();
      imageResource.ImageXObjectStream = imageObject;
      imageResource.ImageFormat = busyHandler;

      if (puncturedBesideWindow != null)
      {
        if (puncturedBesideWindow.Length < int.MaxValue)
        {
          bool userDeleting = false;

          if (context != null)
          {
            userDeleting = context.UseBuffer;
          }

          // With UseBuffer set, the caller's buffer is reused to avoid a new allocation. When it
          // is too small, a fresh array is made and stored back into the context for later calls.
          // A reused buffer may be longer than the pixel data, and the stream wraps the whole
          // buffer.
          byte[] bufferDelegate;
          if (userDeleting)
          {
            bufferDelegate = context.Buffer;
          }
          else
          {
            bufferDelegate = puncturedBesideWindow.ToArray();
          }

          if (bufferDelegate.Length < puncturedBesideWindow.Length)
          {
            bufferDelegate = puncturedBesideWindow.ToArray();
            context.Buffer = bufferDelegate;
          }
          else if (userDeleting)
          {
            puncturedBesideWindow.CopyToBuffer(bufferDelegate);
          }

          imageResource.ImageStream = new PdfMemoryStream(bufferDelegate);
        }
      }

      imageResource.BitsPerComponent = execution;
      imageResource.ColorSpace = colorspace;
      imageResource.Width = unitColumn;
      imageResource.Height = destHeight;
      imageResource.IsImageMask = releasedownToEnd;
      imageResource.ChromaKeyMask = activeConfig;

      // A direct ARGB result overrides the stream set above and is always labeled RGB.
      if (storageGroup != null)
      {
        imageResource.ImageStream = storageGroup;
        imageResource.ColorSpace = new PdfRgbColorSpace();
      }
      if (decodeMask)
      {
        // An explicit /Mask stream wins over /SMask. The mask is decoded recursively with forced
        // raw decoding and without following its own masks or using the context.
        PdfCosStream disconnectTraceDown = imageObject[PdfNames.Mask] as PdfCosStream;
        if (disconnectTraceDown == null)
        {
          disconnectTraceDown = imageObject[PdfNames.SMask] as PdfCosStream;
        }

        if (disconnectTraceDown != null)
        {
          imageResource.Mask = Decode(disconnectTraceDown, true, false, null);
        }
      }
      // Alpha split from JPEG 2000 data becomes an 8-bit gray mask of the same size and replaces
      // any mask decoded just above.
      if (columnCommit != null)
      {
        var activeHandler = new PdfVisualImage();
        activeHandler.ImageXObjectStream = imageObject;
        activeHandler.ImageStream = columnCommit;
        activeHandler.BitsPerComponent = 8;
        activeHandler.ColorSpace = new PdfGrayColorSpace();
        activeHandler.Width = unitColumn;
        activeHandler.Height = destHeight;
        imageResource.Mask = activeHandler;
      }
      return imageResource;
    }

    /// <summary>
    /// Works on a clone of the internal stream. The position is reset to the start unless the
    /// object decodes from its current position, and in that case the final position is written
    /// back afterwards so the next read continues from there.
    /// </summary>
    private static PdfBlockStream DecodeStreamData(PdfCosStream currentUrl, bool dataMap, ref PdfVisualImageFormat addressPosition, ref int windowDisposed, ref int namesInstance)
    {
      PdfStream windowPatternCenter = currentUrl.InternalStream.Clone();
      if (!currentUrl.DecodeFromCurrentPosition)
      {
        windowPatternCenter.Position = 0;
      }

      // A single /Filter name is wrapped in a one-item array so that chained and single filters
      // are handled the same way; with no filter the array is empty.
      var filters = currentUrl[PdfNames.Filter] as PdfCosArray;
      if (filters == null)
      {
        filters = new PdfCosArray();
        var filter = currentUrl[PdfNames.Filter] as PdfCosName;
        if (filter != null)
        {
          filters.Add(filter);
        }
      }

      var decodeParams = currentUrl[PdfNames.DecodeParms] as PdfCosArray;
      PdfCosDictionary decodeParam;
      if (decodeParams == null)
      {
        decodeParam = currentUrl[PdfNames.DecodeParms] as PdfCosDictionary;
        if (decodeParam != null)
        {
          decodeParams = new PdfCosArray();
          decodeParams.Add(decodeParam);
        }
      }
      else
      {
        // An array of parameters is copied into a new array so the nulls appended below do not
        // change the object's own /DecodeParms.
        var arr = new PdfCosArray();
        for (int i = 0; i < decodeParams.Length; i++)
        {
          arr.Add(decodeParams[i]);
        }
        decodeParams = arr;
      }
      if (decodeParams == null)
      {
        decodeParams = new PdfCosArray();
      }

      // One null is appended per filter so that decodeParams[i] is always in range for each filter
      // index, whatever the number of parameters given.
      for (int i = 0; i < filters.Length; i++)
      {
        decodeParams.Add(PdfCosNull.SharedInstance);
      }

      for (int i = 0; i < filters.Length; i++)
      {
        string value = (filters[i] as PdfCosName).Value;
        if (value == "/DCTDecode" || value == "/DCT")
        {
          // The DCT slot is given the image stream itself instead of its parameters. The format is
          // reported as Jpeg, so the bytes stay encoded, unless raw decoding is forced.
          decodeParams[i] = currentUrl;
          addressPosition = (dataMap == false) ? PdfVisualImageFormat.Jpeg : PdfVisualImageFormat.Raw;
          continue;
        }
        else if (value == "/JPXDecode" || value == "/JPX")
        {
          addressPosition = (dataMap == false) ? PdfVisualImageFormat.Jpeg2000 : PdfVisualImageFormat.Raw;
          continue;
        }
        else if (value == "/CCITTFaxDecode" || value == "/CCF")
        {
          // CCITT parameters get the image's /Height written into them before decoding.
          var zapFocusAfterUserNone = decodeParams[i] as PdfCosDictionary;
          if (zapFocusAfterUserNone != null)
          {
            zapFocusAfterUserNone[PdfNames.Height] = currentUrl[PdfNames.Height];
          }
        }
      }

      if (currentUrl.DecodeFromCurrentPosition)
      {
        windowPatternCenter.Position = currentUrl.InternalStream.Position;
      }

      var retina = new PdfBlockStream();
      // The decoded output is collected in the block stream passed by ref, and the filters may
      // update the width and height.
      PluginHelper.DecodeFilters(windowPatternCenter, filters, decodeParams, dataMap, currentUrl.DecodeFromCurrentPosition, ref retina, ref windowDisposed, ref namesInstance);
      if (currentUrl.DecodeFromCurrentPosition)
      {
        currentUrl.InternalStream.Position = windowPatternCenter.Position;
      }
      return retina;
    }

    /// <summary>
    /// Returns min/max pairs per component in an array of at least 64 entries, so callers can read
    /// pairs beyond the component count safely. An explicit /Decode array is copied up to two
    /// entries per component. By default each pair is 0 to 1, or 0 to the largest index for
    /// Indexed, so three components give {0,1,0,1,0,1} and a 4-bit palette gives {0,15}.
    /// </summary>
    private static double[] GetDecodeValues(PdfCosStream currentUrl, PdfColorSpace dataMap, int addressPosition, int windowDisposed)
    {
      double[] self = new double[System.Math.Max(64, addressPosition * 2)];
      PdfCosArray cosArray = currentUrl[PdfNames.Decode] as PdfCosArray;
      if (cosArray != null)
      {
        var pdfArray = cosArray.ToDoubleArray();
        int pdfLength = System.Math.Min(addressPosition * 2, pdfArray.Length);
        for (int i = 0; i < pdfLength; i++)
        {
          self[i] = pdfArray[i];
        }
      }
      else
      {
        int maxValue;
        if (dataMap == null || dataMap.Type != PdfColorSpaceType.Indexed)
        {
          maxValue = 1;
        }
        else
        {
          maxValue = (1 << windowDisposed) - 1;
        }
        double floatDuring = maxValue;
        for (int i = 0; i < addressPosition * 2; i++)
        {
          self[i] = ((i & 1) == 1) ? floatDuring : 0;
        }
      }
      return self;
    }

    /// <summary>
    /// Returns null unless /Mask is an array, which covers both an absent key and a mask stream.
    /// Otherwise the result holds two ints per component, with entries missing from the array left
    /// as 0.
    /// </summary>
    private static int[] GetColorKeyMask(PdfCosStream currentUrl, int dataMap)
    {
      int[] refreshIndexDuring = null;
      PdfCosArray disposedThread = currentUrl[PdfNames.Mask] as PdfCosArray;
      if (disposedThread != null)
      {
        int[] optionPassword = disposedThread.ToIntArray();
        int sizeAddNetwork = System.Math.Min(optionPassword.Length, dataMap * 2);
        refreshIndexDuring = new int[dataMap * 2];
        for (int i = 0; i < sizeAddNetwork; i++)
        {
          refreshIndexDuring[i] = optionPassword[i];
        }
      }
      return refreshIndexDuring;
    }

    /// <summary>
    /// Works in fixed point with 8 fractional bits, and the decode values are cast to int before
    /// scaling by 256. With Decode [15 0] and max 15, the start is 3840 and the step is -256, so
    /// index 3 becomes (3840 + (768 * -256 &gt;&gt; 8)) &gt;&gt; 8 = 12. The default [0 max] leaves
    /// the data unchanged.
    /// </summary>
    private static void ApplyIndexedDecode(PdfBlockStream currentUrl, double[] dataMap, int addressPosition)
    {
      int effectiveUpdateTrace = 0, typeDockingPane = 0;
      {
        int commitDuring = (int)dataMap[0] * 0x100;
        int removeWindows = (int)dataMap[1] * 0x100;
        effectiveUpdateTrace = commitDuring;
        typeDockingPane = (removeWindows - commitDuring) / addressPosition;
        if (commitDuring != 0 || removeWindows != (addressPosition * 0x100))
        {
          for (int i = 0; i < currentUrl.DataBlocks.Count; i++)
          {
            for (int commitTraceUrl = 0; commitTraceUrl < currentUrl.DataBlocks[i].Length; commitTraceUrl++)
            {
              currentUrl.DataBlocks[i][commitTraceUrl] = (byte)((effectiveUpdateTrace + ((currentUrl.DataBlocks[i][commitTraceUrl] << 8) * typeDockingPane >> 8)) >> 8);
            }
          }
        }

      }
    }

    /// <summary>
    /// Converts each component's decode pair to a 0–255 base and span. When every pair is the
    /// default 0 to 255, the stream is left unchanged.
    /// </summary>
    private static void ApplyDecode(PdfBlockStream currentUrl, double[] dataMap, int addressPosition)
    {
      int[] _initializerDown = new int[System.Math.Max(32, addressPosition)];
      int[] _initializerUp = new int[System.Math.Max(32, addressPosition)];
      bool _addConfigAcceptance = false;
      for (int i = 0; i < addressPosition; i++)
      {
        int renderDataMap = (int)(dataMap[i * 2] * 0xFF);
        int instanceLink = (int)(dataMap[i * 2 + 1] * 0xFF);
        _initializerDown[i] = renderDataMap;
        _initializerUp[i] = instanceLink - renderDataMap;
        _addConfigAcceptance = _addConfigAcceptance || (renderDataMap != 0 || instanceLink != 0xFF);
      }

      if (_addConfigAcceptance)
      {
        int targetIndex = 0;
        long maxTarget = currentUrl.Position;
        while (true)
        {
          if (currentUrl.Peek() == -1)
          {
            break;
          }
          // Assumes interleaved 8-bit samples: each pass maps one pixel, component by component,
          // clamping values above 255. The start position is restored afterwards.
          for (int i = 0; i < addressPosition; i++)
          {
            targetIndex = currentUrl.Peek();
            targetIndex = _initializerDown[i] + ConnectionStream.MultiplyDiv255(targetIndex, _initializerUp[i]);
            if (targetIndex > 255)
            {
              targetIndex = 255;
            }
            currentUrl.WriteByte((byte)targetIndex);
          }
        }
        currentUrl.Position = maxTarget;
      }
    }

    /// <summary>
    /// Sizes the ARGB output as width times height pixels and rewinds the object's own internal
    /// stream before handing it to the JPEG decoder.
    /// </summary>
    private static PdfArgbStream DecodeJpegToArgb(PdfCosStream currentUrl, int dataMap, int addressPosition)
    {
      var activeGroup = new PdfArgbStream(dataMap * addressPosition);
      currentUrl.InternalStream.Position = 0;
      new GroupStream(currentUrl) { AlternateDecode = false }.DecodeJpeg(currentUrl.InternalStream, activeGroup, true, false);
      return activeGroup;
    }

    /// <summary>
    /// True only for 8-bit data whose /ColorSpace is the name DeviceRGB or DeviceCMYK, with exactly
    /// one filter that is /DCTDecode and with no /Decode array. Abbreviated filter names, extra
    /// filters and color spaces given as arrays all return false.
    /// </summary>
    private static bool IsSimpleJpeg(PdfCosStream currentUrl)
    {
      int effectiveUpdateTrace = currentUrl.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
      string typeDockingPane = currentUrl.GetKeyValueAsString(PdfNames.ColorSpace, "");
      var removeWindows = currentUrl[PdfNames.Filter] as PdfCosArray;
      var disposeValue = currentUrl[PdfNames.Decode] as PdfCosArray;
      bool batchInstance = false;
      if (removeWindows == null)
      {
        var filter = currentUrl[PdfNames.Filter] as PdfCosName;
        if (filter != null)
        {
          removeWindows = new PdfCosArray();
          removeWindows.Add(filter);
        }
      }
      if (removeWindows != null)
      {
        if (removeWindows.Length == 1)
        {
          batchInstance = (removeWindows[0] as PdfCosName).Value == "/DCTDecode";
        }
      }
      bool hasRaw = disposeValue == null;
      return (effectiveUpdateTrace == 8 && (typeDockingPane == "/DeviceRGB" || typeDockingPane == "/DeviceCMYK")) && batchInstance && hasRaw;
    }
  }
}
