namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Plain holder for alpha and clipping values; setters are internal, so only library code fills
    /// them in.
    /// </summary>
    public class PdfVisualObjectGraphicsState
    {
    private double currentUrl;
    private double dataMap;
    private PdfPathVisualObject addressPosition;
    private string windowDisposed;

    internal PdfVisualObjectGraphicsState()
    {
    }

    /// <summary>
    /// Stored as given with no clamping, so any range check belongs to the caller.
    /// </summary>
    public double FillAlpha
    {
      get => currentUrl;
      internal set => currentUrl = value;
    }

    public double StrokeAlpha
    {
      get => dataMap;
      internal set => dataMap = value;
    }

    public PdfPathVisualObject ClippingPath
    {
      get => addressPosition;
      internal set => addressPosition = value;
    }

    internal string DeployIcon {
      get => windowDisposed;
      set => windowDisposed = value;
    }
        
    }
}
