/*
 * Wraps a 3D animation style dictionary, reading and writing its /Subtype, /PC and /TM entries
 * directly on each property access. The public constructor builds a new dictionary with a type, a
 * /None subtype and a time multiplier of 1. The internal constructor adopts an existing dictionary
 * unchanged.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DAnimation
  {
    private PdfCosDictionary cosAnimation;

    public Pdf3DAnimation()
    {
      AnimationCosDictionary = new PdfCosDictionaryContainer();
      AnimationCosDictionary[PdfNames.Type] = PdfNames._3DAnimationStyle;
      AnimationCosDictionary[PdfNames.Subtype] = PdfNames.None;
      AnimationCosDictionary[PdfNames.TM] = new PdfCosNumber( 1.0 );
    }

    internal Pdf3DAnimation(PdfCosDictionary currentUrl) => AnimationCosDictionary = currentUrl;

    internal PdfCosDictionary AnimationCosDictionary
    {
      get => cosAnimation;
      set => cosAnimation = value;
    }

    public Pdf3DAnimationStyle Style
    {
      get
      {
        var style = Pdf3DAnimationStyle.None;
        // A missing /Subtype and any unrecognized subtype both read as None.
        switch(AnimationCosDictionary.GetKeyValueAsString("/Subtype", "/None" ))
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
      // Writes the enum member name with a leading slash, so Linear becomes "/Linear", which the
      // getter maps back.
      set => AnimationCosDictionary[PdfNames.Subtype] = new PdfCosName( "/" + value );
    }

    public int PlayCount
    {
      // A missing /PC reads as 0.
      get => AnimationCosDictionary.GetKeyValueAsInt("/PC", 0 );
      set => AnimationCosDictionary[PdfNames.PC] = new PdfCosNumber( value );
    }

    public double TimeMultiplier
    {
      get => AnimationCosDictionary.GetKeyValueAsNumber("/TM", 1.0 );
      set
      {
        // Zero and negative multipliers are replaced, so 0 or -2 is stored as 1.0.
        if (value <= 0.0)
          value = 1.0;
        AnimationCosDictionary[PdfNames.TM] = new PdfCosNumber( value );
      }
    }
  }
}
