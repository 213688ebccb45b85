/*
 * Represents a 3D annotation and keeps its 3D stream and activation wrappers in fields while also
 * linking their dictionaries into the annotation dictionary under /3DD and /3DA. When an existing
 * dictionary is loaded, a wrapper is created only for an entry that is a dictionary. Otherwise the
 * property stays null. Both setters update the field and the dictionary entry together, so the two
 * stay in step.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DAnnotation : PdfAnnotation
  {
    private Pdf3DStream stream3D;
    private Pdf3DActivation activation3D;

    public Pdf3DAnnotation()
    {
      this.AnnotationDictionary[PdfNames.Subtype] = PdfNames._3D;
      this.annotationType = PdfAnnotationType._3D;
    }

    internal Pdf3DAnnotation(PdfCosDictionary currentUrl)
      : base( currentUrl )
    {
      if (this.AnnotationDictionary[PdfNames._3DD] is PdfCosDictionary streamDictionary)
        this.stream3D = new Pdf3DStream(streamDictionary);
      if (this.AnnotationDictionary[PdfNames._3DA] is PdfCosDictionary activationDictionary)
        this.activation3D = new Pdf3DActivation(activationDictionary);
      this.annotationType = PdfAnnotationType._3D;
    }

    public Pdf3DStream Stream
    {
      get => this.stream3D;
      set
      {
        this.stream3D = value;
        if (this.stream3D != null)
        {
          this.AnnotationDictionary[PdfNames._3DD] = this.stream3D.Stream3DCosDictionary;
        }
        else
        {
          // Writing null for the key unlinks the stream dictionary from the annotation.
          this.AnnotationDictionary[PdfNames._3DD] = null;
        }
      }
    }

    public Pdf3DActivation Activation
    {
      get => this.activation3D;
      set
      {
        this.activation3D = value;
        if (this.activation3D != null)
        {
          this.AnnotationDictionary[PdfNames._3DA] = this.activation3D.EntityCosDictionary;
        }
        else
        {
          this.AnnotationDictionary[PdfNames._3DA] = null;
        }
      }
    }
  }
}
