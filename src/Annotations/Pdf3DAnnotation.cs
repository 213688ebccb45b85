using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Keeps the wrappers and the annotation dictionary in step: each setter updates both the field
    /// and the /3DD or /3DA entry.
    /// </summary>
    public class Pdf3DAnnotation : PdfAnnotation
  {
    private Pdf3DStream timer;
    private Pdf3DActivation currentAddress;

    public Pdf3DAnnotation()
    {
      this.AnnotationDictionary[PdfNames.Subtype] = PdfNames._3D;
      this.annotationType = PdfAnnotationType._3D;
    }

    internal Pdf3DAnnotation(PdfCosDictionary currentUrl)
      : base( currentUrl )
    {
      // Only dictionary values are wrapped; any other kind of entry leaves the field null.
      if (this.AnnotationDictionary[PdfNames._3DD] is PdfCosDictionary streamDictionary)
        this.timer = new Pdf3DStream(streamDictionary);
      if (this.AnnotationDictionary[PdfNames._3DA] is PdfCosDictionary activationDictionary)
        this.currentAddress = new Pdf3DActivation(activationDictionary);
      this.annotationType = PdfAnnotationType._3D;
    }

    public Pdf3DStream Stream
    {
      get => this.timer;
      set
      {
        this.timer = value;
        if (this.timer != null)
        {
          this.AnnotationDictionary[PdfNames._3DD] = this.timer.SaveIcon;
        }
        else
        {
          // Assigning null clears the entry so the dictionary does not keep a stream the property
          // no longer reports.
          this.AnnotationDictionary[PdfNames._3DD] = null;
        }
      }
    }

    public Pdf3DActivation Activation
    {
      get => this.currentAddress;
      set
      {
        this.currentAddress = value;
        if (this.currentAddress != null)
        {
          this.AnnotationDictionary[PdfNames._3DA] = this.currentAddress.BatchBuildStream;
        }
        else
        {
          this.AnnotationDictionary[PdfNames._3DA] = null;
        }
      }
    }
  }
}
