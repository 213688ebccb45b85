/*
 * Wraps a 3D node dictionary and exposes its name, opacity, visibility and 12-number matrix. Each
 * entry is read or written directly on access. The public constructor creates a new dictionary and
 * sets opacity through the clamping setter. The internal constructor adopts an existing
 * dictionary.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DNode
  {
    private PdfCosDictionary cosNode;

    public Pdf3DNode()
    {
      NodeCosDictionary = new PdfCosDictionaryContainer();
      Opacity = 100.0;
    }

    internal Pdf3DNode(PdfCosDictionary currentUrl) => NodeCosDictionary = currentUrl;

    internal PdfCosDictionary NodeCosDictionary
    {
      get => cosNode;
      set => cosNode = value;
    }

    public string Name
    {
      // A node without /N returns null, even though the setter refuses null and empty names.
      get => NodeCosDictionary.GetKeyValueAsString("/N", null);
      set
      {
        // Null and empty names throw, so a name, once set, can be replaced but not removed.
        if (string.IsNullOrEmpty(value))
          throw new ArgumentNullException("Name", "Name cannot be null or empty.");
        NodeCosDictionary[PdfNames.N] = new PdfCosString( value );
      }
    }

    public double Opacity
    {
      // A missing /O reads as fully opaque, 1.0.
      get => NodeCosDictionary.GetKeyValueAsNumber("/O", 1.0 );
      set
      {
        // Clamped into 0–1, so values above 1, such as 100.0, are stored as 1.0.
        if (value < 0.0)
          value = 0.0;
        if (value > 1.0)
          value = 1.0;
        NodeCosDictionary[PdfNames.O] = new PdfCosNumber( value );
      }
    }

    public bool Visible
    {
      // A missing /V reads as visible.
      get => NodeCosDictionary.GetKeyValueAsBool("/V", true );
      set => NodeCosDictionary[PdfNames.V] = new PdfCosBoolean( value );
    }

    public double[] Matrix
    {
      get
      {
        double[] numArray = null;
        if (NodeCosDictionary[PdfNames.M] is PdfCosArray pdfCosArray)
          numArray = pdfCosArray.ToDoubleArray();
        return numArray;
      }
      set
      {
        if (value != null)
        {
          // Exactly twelve numbers are accepted, and null removes /M.
          if (value.Length != 12)
            throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 12 elements.");
          PdfCosArray element = new PdfCosArray(value);
          NodeCosDictionary[PdfNames.M] = element;
        }
        else
          NodeCosDictionary[PdfNames.M] = null;
      }
    }
  }
}
