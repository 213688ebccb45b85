/*
 * Wraps a 3D lighting scheme dictionary whose only mapped entry is /Subtype. The public
 * constructor creates a dictionary and writes the Artwork style through the setter. The internal
 * constructor adopts an existing dictionary. The getter maps twelve known names to enum values and
 * treats a missing or unknown name as Artwork. The setter writes the enum member name with a
 * leading slash.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DLightingScheme
  {
    private PdfCosDictionary cosLightingScheme;

    public Pdf3DLightingScheme()
    {
      LightingSchemeCosDictionary = new PdfCosDictionary();
      Style = Pdf3DLightingStyle.Artwork;
    }

    internal Pdf3DLightingScheme(PdfCosDictionary currentUrl) => LightingSchemeCosDictionary = currentUrl;

    internal PdfCosDictionary LightingSchemeCosDictionary
    {
      get => cosLightingScheme;
      set => cosLightingScheme = value;
    }

    public Pdf3DLightingStyle Style {
      get {
        var style = Pdf3DLightingStyle.Artwork;
        string str = cosLightingScheme.GetKeyValueAsString("/Subtype", "/Artwork" );
        switch(str)
        {
        case "/Artwork":
          style = Pdf3DLightingStyle.Artwork;
          break;
        case "/Blue":
          style = Pdf3DLightingStyle.Blue;
          break;
        case "/CAD":
          style = Pdf3DLightingStyle.CAD;
          break;
        case "/Cube":
          style = Pdf3DLightingStyle.Cube;
          break;
        case "/Day":
          style = Pdf3DLightingStyle.Day;
          break;
        case "/Hard":
          style = Pdf3DLightingStyle.Hard;
          break;
        case "/Headlamp":
          style = Pdf3DLightingStyle.Headlamp;
          break;
        case "/None":
          style = Pdf3DLightingStyle.None;
          break;
        case "/Night":
          style = Pdf3DLightingStyle.Night;
          break;
        case "/Primary":
          style = Pdf3DLightingStyle.Primary;
          break;
        case "/Red":
          style = Pdf3DLightingStyle.Red;
          break;
        case "/White":
          style = Pdf3DLightingStyle.White;
          break;
        }
        return style;
      }
      // Relies on the enum member names matching the names the getter recognizes. For example, CAD
      // is written as "/CAD" and reads back as CAD.
      set => cosLightingScheme[PdfNames.Subtype] = new PdfCosName( "/" + value );
    }
  }
}
