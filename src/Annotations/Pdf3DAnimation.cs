using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Wraps an animation style dictionary; a new one starts with Subtype None and a time
    /// multiplier of 1.
    /// </summary>
    public class Pdf3DAnimation
  {
    private PdfCosDictionary currentUrl;

    public Pdf3DAnimation()
    {
      BatchBuildStream = new PdfCosDictionaryContainer();
      BatchBuildStream[PdfNames.Type] = PdfNames._3DAnimationStyle;
      BatchBuildStream[PdfNames.Subtype] = PdfNames.None;
      BatchBuildStream[PdfNames.TM] = new PdfCosNumber( 1.0 );
    }

    internal Pdf3DAnimation(PdfCosDictionary currentUrl) => BatchBuildStream = currentUrl;

    internal PdfCosDictionary BatchBuildStream
    {
      get => currentUrl;
      set => currentUrl = value;
    }

    public Pdf3DAnimationStyle Style
    {
      get
      {
        var style = Pdf3DAnimationStyle.None;
        switch(BatchBuildStream.GetKeyValueAsString("/Subtype", "/None" ))
        {
        case "/None":
          style = Pdf3DAnimationStyle.None;
          break;
        case "/Linear":
          style = Pdf3DAnimationStyle.Linear;
          break;
        case "/Oscillating":
          style = Pdf3DAnimationStyle.Oscillating;
          break;
        }
        return style;
      }
      // Writes the enum member name after "/", so the names must stay spelled as the getter's
      // cases, e.g. Linear gives "/Linear".
      set => BatchBuildStream[PdfNames.Subtype] = new PdfCosName( "/" + value );
    }

    public int PlayCount
    {
      // A missing /PC reads as 0.
      get => BatchBuildStream.GetKeyValueAsInt("/PC", 0 );
      set => BatchBuildStream[PdfNames.PC] = new PdfCosNumber( value );
    }

    public double TimeMultiplier
    {
      get => BatchBuildStream.GetKeyValueAsNumber("/TM", 1.0 );
      set
      {
        // Zero or negative multipliers are replaced by 1.0 rather than rejected, e.g. -2 is stored
        // as 1.
        if (value <= 0.0)
          value = 1.0;
        BatchBuildStream[PdfNames.TM] = new PdfCosNumber( value );
      }
    }
  }
}
