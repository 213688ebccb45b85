/*
 * Abstract base that holds the COS dictionary behind a 3D entity. It either creates a fresh
 * dictionary container or wraps an existing dictionary.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public abstract class Pdf3DEntity
  {
    private PdfCosDictionary cosEntity;

    public Pdf3DEntity() => this.EntityCosDictionary = new PdfCosDictionaryContainer();

    internal Pdf3DEntity(PdfCosDictionary currentUrl) => this.EntityCosDictionary = currentUrl;

    internal PdfCosDictionary EntityCosDictionary
    {
      get => this.cosEntity;
      set => this.cosEntity = value;
    }
  }
}
