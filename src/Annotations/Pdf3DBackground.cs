/*
 * Wraps a 3D background dictionary and converts its /C color between a three-element array of 0–1
 * components and a PdfRgbColor with 0–255 byte channels. The public constructor writes a complete
 * default: a solid-color subtype in DeviceRGB, white as (1, 1, 1), and no extension. The internal
 * constructor adopts an existing dictionary as it is.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DBackground
  {
    private PdfCosDictionary cosBackground;

    public Pdf3DBackground()
    {
      BackgroundCosDictionary = new PdfCosDictionaryContainer();
      BackgroundCosDictionary[PdfNames.Subtype] = PdfNames.SC;
      BackgroundCosDictionary[PdfNames.Type] = PdfNames._3DBG;
      BackgroundCosDictionary[PdfNames.CS] = PdfNames.DeviceRGB;
      BackgroundCosDictionary[PdfNames.EA] = new PdfCosBoolean( false );
      BackgroundCosDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 1 });
    }

    internal Pdf3DBackground(PdfCosDictionary currentUrl) => BackgroundCosDictionary = currentUrl;

    internal PdfCosDictionary BackgroundCosDictionary
    {
      get => cosBackground;
      set => cosBackground = value;
    }

    public PdfRgbColor Color
    {
      get
      {
        PdfRgbColor pdfRgbColor = null;
        if (BackgroundCosDictionary[PdfNames.C] is PdfCosArray pdfCosArray)
        {
          // An array of any length other than three yields null, just as a missing /C does.
          if (pdfCosArray.Length == 3)
          {
            // Scales each component to 0–255 and rounds it by adding 0.5 before truncation. For
            // example, 0.5 × 255 + 0.5 = 128.0 gives 128.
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
          PdfCosArray element = new PdfCosArray();
          // Divides each byte by 255, so 128 is stored as about 0.502, which the getter rounds
          // back to 128.
          element.Add(new PdfCosNumber( value.R / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.G / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.B / (double) byte.MaxValue ));
          BackgroundCosDictionary[PdfNames.C] = element;
        }
        else
          BackgroundCosDictionary[PdfNames.C] = null;
      }
    }

    public bool Extend
    {
      // A missing /EA reads as false.
      get => BackgroundCosDictionary.GetKeyValueAsBool("/EA", false );
      set => BackgroundCosDictionary[PdfNames.EA] = new PdfCosBoolean( value );
    }
  }
}
