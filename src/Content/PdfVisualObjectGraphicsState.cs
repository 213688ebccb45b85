/*
 * Carries graphics-state values for a visual object: fill and stroke alpha, a clipping path, and
 * an ExtGState resource name. Only code in the same assembly can assign them. The alpha values and
 * clipping path are public to read, while the resource name stays internal.
 */
namespace Mivoza.Pdf.Content
{
    public class PdfVisualObjectGraphicsState
    {
    private double fillAlphaValue;
    private double strokeAlphaValue;
    private PdfPathVisualObject clippingPath;
    private string extGStateResourceName;

    internal PdfVisualObjectGraphicsState()
    {
    }

    public double FillAlpha
    {
      get => fillAlphaValue;
      internal set => fillAlphaValue = value;
    }

    public double StrokeAlpha
    {
      get => strokeAlphaValue;
      internal set => strokeAlphaValue = value;
    }

    public PdfPathVisualObject ClippingPath
    {
      get => clippingPath;
      internal set => clippingPath = value;
    }

    internal string ExtGStateResourceName {
      get => extGStateResourceName;
      set => extGStateResourceName = value;
    }
        
    }
}
