/*
 * Wraps one 3D cross-section dictionary. Each property reads its entry on demand and converts it
 * between PDF arrays and .NET values. The public constructor starts a new dictionary with opacity
 * 0.5 and visible intersection off. The internal constructor adopts an existing dictionary. Array
 * setters enforce fixed lengths and remove the entry when given null. The opacity setter clamps to
 * the 0–1 range. The two color properties use a four-element layout: a color-space name followed
 * by three 0–1 components.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DCrossSection
  {
    private PdfCosDictionary cosCrossSection;

    public Pdf3DCrossSection()
    {
      CrossSectionCosDictionary = new PdfCosDictionaryContainer();
      CrossSectionCosDictionary[PdfNames.PO] = new PdfCosNumber( 0.5 );
      CrossSectionCosDictionary[PdfNames.IV] = new PdfCosBoolean( false );
    }

    internal Pdf3DCrossSection(PdfCosDictionary currentUrl) => CrossSectionCosDictionary = currentUrl;

    internal PdfCosDictionary CrossSectionCosDictionary
    {
      get => cosCrossSection;
      set => cosCrossSection = value;
    }

    public double[] CenterOfRotation
    {
      get
      {
        double[] numArray = null;
        if (CrossSectionCosDictionary[PdfNames.C] is PdfCosArray pdfCosArray)
          numArray = pdfCosArray.ToDoubleArray();
        return numArray;
      }
      set
      {
        if (value != null)
        {
          // Only exactly three numbers are accepted, and null removes the entry.
          if (value.Length != 3)
            throw new ArgumentOutOfRangeException("Center", "Center array must have 3 elements.");
          PdfCosArray element = new PdfCosArray(value);
          CrossSectionCosDictionary[PdfNames.C] = element;
        }
        else
          CrossSectionCosDictionary[PdfNames.C] = null;
      }
    }

    /// <summary>
    /// Uses object[] so that an element can be null. A null element is stored as a PDF null instead
    /// of a number.
    /// </summary>
    public object[] Orientation
    {
      get
      {
        object[] objArray = null;
        if (CrossSectionCosDictionary[PdfNames.O] is PdfCosArray pdfCosArray)
        {
          objArray = new object[pdfCosArray.Length];
          for (var index = 0; index < objArray.Length; ++index)
          {
            // A PDF null element becomes a null slot, and every other element is read as a number.
            if (pdfCosArray.GetElement(index) is PdfCosNull)
              objArray[index] = null;
            else
              objArray[index] = pdfCosArray.GetElementAsNumber(index);
          }
        }
        return objArray;
      }
      set
      {
        if (value != null)
        {
          // As with CenterOfRotation, exactly three elements are required, and null removes /O.
          if (value.Length != 3)
            throw new ArgumentOutOfRangeException("Orientation", "Orientation array must have 3 elements.");
          PdfCosArray element = new PdfCosArray();
          for (var index = 0;  index < value.Length;  ++index)
          {
            if (value[index] == null)
              element.Add(new PdfCosNull());
            else
              element.Add(new PdfCosNumber( (double) value[index] ));
          }
          CrossSectionCosDictionary[PdfNames.O] = element;
        }
        else
          CrossSectionCosDictionary[PdfNames.O] = null;
      }
    }

    public double Opacity
    {
      // A missing /PO reads as 0.5, which matches the constructor default.
      get => CrossSectionCosDictionary.GetKeyValueAsNumber("/PO", 0.5 );
      set
      {
        // Values are clamped into 0–1, so -0.2 is stored as 0.0 and 1.3 as 1.0.
        if (value < 0.0)
          value = 0.0;
        if (value > 1.0)
          value = 1.0;
        CrossSectionCosDictionary[PdfNames.PO] = new PdfCosNumber( value );
      }
    }

    public PdfRgbColor Color
    {
      get
      {
        PdfRgbColor pdfRgbColor = null;
        // Requires four elements because element 0 holds the color-space name written by the
        // setter. The components are read from indexes 1 to 3 and rounded as in the background
        // color, so 0.5 gives 128.
        if (CrossSectionCosDictionary[PdfNames.PC] is PdfCosArray pdfCosArray && pdfCosArray.Length == 4)
        {
          var r = (byte) (pdfCosArray.GetElementAsNumber(1) * byte.MaxValue + 0.5);
          var g = (byte) (pdfCosArray.GetElementAsNumber(2) * byte.MaxValue + 0.5);
          var b = (byte) (pdfCosArray.GetElementAsNumber(3) * byte.MaxValue + 0.5);
          pdfRgbColor = new PdfRgbColor( r, g, b );
        }
        return pdfRgbColor;
      }
      set
      {
        if (value != null)
        {
          PdfCosArray element = new PdfCosArray();
          // The color-space name goes first, which keeps the R, G and B components at the indexes
          // the getter reads.
          element.Add(new PdfCosName( "/DeviceRGB" ));
          element.Add(new PdfCosNumber( value.R / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.G / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.B / (double) byte.MaxValue ));
          CrossSectionCosDictionary[PdfNames.PC] = element;
        }
        else
          CrossSectionCosDictionary[PdfNames.PC] = null;
      }
    }

    public bool VisibleIntersection
    {
      // A missing /IV reads as false.
      get => CrossSectionCosDictionary.GetKeyValueAsBool("/IV", false );
      set => CrossSectionCosDictionary[PdfNames.IV] = new PdfCosBoolean( value );
    }

    public PdfRgbColor IntersectionColor
    {
      get
      {
        PdfRgbColor pdfRgbColor = null;
        if (CrossSectionCosDictionary[PdfNames.IC] is PdfCosArray pdfCosArray)
        {
          // Uses the same four-element layout as Color. Any other length returns null.
          if (pdfCosArray.Length == 4)
          {
            var r = (byte) (pdfCosArray.GetElementAsNumber(1) * byte.MaxValue + 0.5);
            var g = (byte) (pdfCosArray.GetElementAsNumber(2) * byte.MaxValue + 0.5);
            var b = (byte) (pdfCosArray.GetElementAsNumber(3) * byte.MaxValue + 0.5);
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
          element.Add(new PdfCosName( "/DeviceRGB" ));
          element.Add(new PdfCosNumber( value.R / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.G / (double) byte.MaxValue ));
          element.Add(new PdfCosNumber( value.B / (double) byte.MaxValue ));
          CrossSectionCosDictionary[PdfNames.IC] = element;
        }
        else
          CrossSectionCosDictionary[PdfNames.IC] = null;
      }
    }
  }
}
