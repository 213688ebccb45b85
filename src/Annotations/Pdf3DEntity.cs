using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Base for 3D objects backed by a single dictionary; the public constructor starts with an
    /// empty one.
    /// </summary>
    public abstract class Pdf3DEntity
  {
    private PdfCosDictionary currentUrl;

    public Pdf3DEntity() => this.BatchBuildStream = new PdfCosDictionaryContainer();

    internal Pdf3DEntity(PdfCosDictionary currentUrl) => this.BatchBuildStream = currentUrl;

    internal PdfCosDictionary BatchBuildStream
    {
      get => this.currentUrl;
      set => this.currentUrl = value;
    }
  }
}
