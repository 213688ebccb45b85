using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// A new background is white in DeviceRGB with /EA false.
    /// </summary>
    public class Pdf3DBackground
  {
    private PdfCosDictionary currentUrl;

    public Pdf3DBackground()
    {
      BatchBuildStream = new PdfCosDictionaryContainer();
      BatchBuildStream[PdfNames.Subtype] = PdfNames.SC;
      BatchBuildStream[PdfNames.Type] = PdfNames._3DBG;
      BatchBuildStream[PdfNames.CS] = PdfNames.DeviceRGB;
      BatchBuildStream[PdfNames.EA] = new PdfCosBoolean( false );
      BatchBuildStream[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 1 });
    }

    internal Pdf3DBackground(PdfCosDictionary currentUrl) => BatchBuildStream = currentUrl;

    internal PdfCosDictionary BatchBuildStream
    {
      get => currentUrl;
      set => currentUrl = value;
    }

    public PdfRgbColor Color
    {
      get
      {
        PdfRgbColor pdfRgbColor = null;
        if (BatchBuildStream[PdfNames.C] is PdfCosArray pdfCosArray)
        {
          if (pdfCosArray.Length == 3)
          {
            // Components are scaled from 0..1 to bytes with rounding, e.g. 0.5 * 255 + 0.5 = 128.
            var r = (byte) (pdfCosArray.GetElementAsNumber(0) * byte.MaxValue + 0.5);
            var g = (byte) (pdfCosArray.GetElementAsNumber(1) * byte.MaxValue + 0.5);
            var b = (byte) (pdfCosArray.GetElementAsNumber(2) * byte.MaxValue + 0.5);
            pdfRgbColor = new PdfRgbColor( r, g, b );
          }
        }
        return pdfRgbColor;
      }
      set
      {
        if (value != null)
        {
          // Writes only three numbers, unlike the cross section colours, which put a colour space
          // name first.
          PdfCosArray element = new PdfCosArray();
          element.Add(new PdfCosNumber( value.R / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.G / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.B / (double) byte.MaxValue ));
          BatchBuildStream[PdfNames.C] = element;
        }
        else
          BatchBuildStream[PdfNames.C] = null;
      }
    }

    public bool Extend
    {
      // A missing /EA reads as false.
      get => BatchBuildStream.GetKeyValueAsBool("/EA", false );
      set => BatchBuildStream[PdfNames.EA] = new PdfCosBoolean( value );
    }
  }
}
