/*
 * Builds, and rebuilds on each change, the appearance of an ellipse annotation drawn inside the
 * annotation rectangle. Colors and border width live in the annotation dictionary (keys C, IC and
 * BS), and each property reads them back from there rather than from fields. After a change, the
 * setters of BorderColor, BorderWidth and RawRectangle, and the InteriorColor setter when the
 * color differs, call CreateAppearanceStream. That method writes a compressed Form XObject under
 * the dictionary's AP entry and refreshes the cached appearance.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations;

/// <summary>
/// Represents a circle (or an ellipse) annotation.
/// </summary>
public class PdfCircleAnnotation : PdfMarkupAnnotation
{
    /// <summary>
    /// Initializes a new instance of the <seealso cref="PdfCircleAnnotation"/> class.
    /// </summary>
    public PdfCircleAnnotation()
    {
      // A new annotation starts as a 1-by-1 rectangle at the origin, with a three-component C
      // array that BorderColor reads back as PdfRgbColor(255, 0, 0).
      this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Circle;
      this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

      this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });

      this.annotationType = PdfAnnotationType.Circle;
      // Runs after the dictionary entries are set, because the appearance is built from them.
      this.CreateAppearanceStream();
    }

    /// <summary>
    /// Initializes a newly created instance of the <seealso cref="PdfCircleAnnotation"/> class with the specified <seealso cref="PdfCosDictionary"/>.
    /// </summary>
    /// <param name="currentUrl">An <seealso cref="PdfCosDictionary"/> that represents the circle annotation dictionary.</param>
    internal PdfCircleAnnotation(PdfCosDictionary currentUrl)
      : base(currentUrl)
    {
      // An annotation loaded from an existing dictionary keeps its stored appearance, since no new
      // one is generated here.
      this.annotationType = PdfAnnotationType.Circle;
    }

    /// <summary>
    /// Gets or sets the interior color of the circle annotation.
    /// </summary>
    public PdfColor InteriorColor
    {
      get
      {
        PdfColor color = null;

        // A missing IC entry, or an array of a length other than 1, 3 or 4, makes the getter
        // return null.
        var array = this.AnnotationDictionary[PdfNames.IC] as PdfCosArray;
        if (array != null)
        {
          double[] values = array.ToDoubleArray();
          switch (values.Length)
          {
            case 1:
              color = new PdfGrayColor(values[0]);
              break;
            case 3:
              // RGB components are scaled from 0..1 to bytes and rounded, so 0.5 gives 255.0 * 0.5
              // + 0.5 = 128.0, which becomes 128.
              color = new PdfRgbColor((byte)(255.0 * values[0] + 0.5), (byte)(255.0 * values[1] + 0.5), (byte)(255.0 * values[2] + 0.5));
              break;
            case 4:
              color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
              break;
          }
        }

        return color;
      }

      set
      {
        // The appearance is rebuilt only when the new value differs from the stored one;
        // BorderColor has no such check and always rebuilds.
        if (this.InteriorColor != value)
        {
          if (value != null)
          {
            // Only Gray, RGB and CMYK are accepted, matching the 1-, 3- and 4-component arrays the
            // getter can decode.
            if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
            {
              throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
            }

            double[] values = value.ComponentArray;
            AnnotationDictionary[PdfNames.IC] = new PdfCosArray(values);
          }
          else
          {
            // Null removes the interior fill, so the appearance is drawn with no fill operator for
            // it.
            AnnotationDictionary[PdfNames.IC] = null;
          }

          this.CreateAppearanceStream();
        }
      }

    }

    /// <summary>
    /// Gets or sets the border color of the shape annotation.
    /// </summary>
    public PdfColor BorderColor
    {
      get
      {
        PdfColor color = null;

        var array = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
        if (array != null)
        {
          double[] values = array.ToDoubleArray();
          switch (values.Length)
          {
            case 1:
              color = new PdfGrayColor(values[0]);
              break;
            case 3:
              color = new PdfRgbColor((byte)(255.0 * values[0] + 0.5), (byte)(255.0 * values[1] + 0.5), (byte)(255.0 * values[2] + 0.5));
              break;
            case 4:
              color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
              break;
          }
        }

        return color;
      }

      set
      {
        // Null clears C, and the next appearance then has no stroke.
        if (value != null)
        {
          if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
          {
            throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
          }

          double[] values = value.ComponentArray;
          AnnotationDictionary[PdfNames.C] = new PdfCosArray(values);
        }
        else
        {
          AnnotationDictionary[PdfNames.C] = null;
        }

        this.CreateAppearanceStream();
      }
    }

    /// <summary>
    /// Gets or sets the border width.
    /// </summary>
    public double BorderWidth
    {
      get
      {
        // A BS dictionary with no W entry, or no BS dictionary at all, gives a width of 1.
        double result = 1;

        var dictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

        if (dictionary != null)
        {
          result = dictionary.GetKeyValueAsNumber("/W", 1);
        }

        return result;
      }

      set
      {
        // Zero is allowed and turns the stroke off in CreateAppearanceStream.
        if (value < 0)
        {
          throw new ArgumentOutOfRangeException("BorderWidth");
        }

        // Equal values leave BS untouched and skip the rebuild.
        if (value != this.BorderWidth)
        {
          var dictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

          if (dictionary == null)
          {
            // BS is created only when it is missing, so an existing BS dictionary keeps its other
            // entries and only W is overwritten.
            dictionary = new PdfCosDictionary();
            this.AnnotationDictionary[PdfNames.BS] = dictionary;

            dictionary[PdfNames.S] = PdfNames.S;
          }

          dictionary[PdfNames.W] = new PdfCosNumber(value);

          this.CreateAppearanceStream();
        }
      }
    }

    /// <summary>
    /// Gets or sets the dimensions of the annotation.
    /// </summary>
    internal override PdfStandardRectangle RawRectangle
    {
      get
      {
        return base.RawRectangle;
      }
      set
      {
        base.RawRectangle = value;
        // The BBox and the curve points depend on the rectangle size, so a size change needs a
        // fresh appearance.
        this.CreateAppearanceStream();
      }
    }

    /// <summary>
    /// Create the annotation with the current infomation.
    /// </summary>
    internal override void CreateAppearanceStream()
    {

      PdfCosStream stream = new PdfCosStream();

      stream[PdfNames.Type] = PdfNames.XObject;
      stream[PdfNames.Subtype] = PdfNames.Form;
      stream[PdfNames.FormType] = new PdfCosNumber(1);

      ///Resources
      PdfCosArray procSetArray = new PdfCosArray();
      procSetArray.Add(PdfNames.PDF);

      PdfCosDictionary resources = new PdfCosDictionary();
      resources[PdfNames.ProcSet] = procSetArray;

      // Stays empty unless an opacity below 1 is set, so fully opaque annotations get no
      // graphics-state operator.
      string opacitytemplate = "";

      if (Opacity < 1 && Opacity >= 0)
      {
        PdfCosDictionaryContainer opacity = new PdfCosDictionaryContainer();
        opacity[Mivoza.Pdf.Core.PdfNames.Type] = Mivoza.Pdf.Core.PdfNames.ExtGState;
        opacity[Mivoza.Pdf.Core.PdfNames.CA] = new PdfCosNumber(Opacity);
        opacity[Mivoza.Pdf.Core.PdfNames.ca] = new PdfCosNumber(Opacity);

        PdfCosDictionary gstate = new PdfCosDictionary();
        gstate["/Opacity"] = opacity;

        resources[Mivoza.Pdf.Core.PdfNames.ExtGState] = gstate;
        // The name given to gs must match the key "/Opacity" under which the state was stored in
        // the ExtGState resources.
        opacitytemplate = "/Opacity gs\r\n";
      }

      stream[Mivoza.Pdf.Core.PdfNames.Resources] = resources;

      ////BBOX
      PdfStandardRectangle rectangle = this.RawRectangle;
      double width = rectangle.Width;
      double height = rectangle.Height;

      int rotation = this.Rotation;
      // For a quarter turn, width and height swap, so the BBox is built in the unrotated
      // orientation and the matrix turns it onto the rectangle.
      if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
      {
        width = rectangle.Height;
        height = rectangle.Width;
      }

      double[] bboxnum = new double[4] { 0, 0, width, height };
      stream[PdfNames.BBox] = new PdfCosArray(bboxnum);

      ///Matrix
      double[] matrix = WindowScope.GetRotationOffsetMatrix(bboxnum, rotation);
      // The matrix comes from the BBox and the rotation, so both must be final before this point.
      stream[PdfNames.Matrix] = new PdfCosArray(matrix);

      stream.InternalStream = new PdfBlockStream();

      FileHelper.BatchBuildStream(stream.InternalStream, opacitytemplate);

      double bw = BorderWidth;
      // Indexed by filled: 0 paints nothing, 1 fills ("f"), 2 strokes ("S"), 3 fills and strokes
      // ("B").
      string[] fillmethod = new string[] { "", "f", "S", "B" };
      int filled = 0;
      int length;

      // A border color with zero width sets no stroke color and leaves filled at 0.
      if (BorderColor != null && bw > 0)
      {

        length = BorderColor.WriteComponents(doubleBuffer, 0);
        FileHelper.WriteColorOperator(stream.InternalStream, doubleBuffer, 0, length, true);
        // The stroke counts for 2, so the later increment for the interior yields 3 when both are
        // present.
        filled = 2;            
      }

      if (InteriorColor != null)
      {
        length = InteriorColor.WriteComponents(doubleBuffer, 0);
        FileHelper.WriteColorOperator(stream.InternalStream, doubleBuffer, 0, length, false);
        // With no border this gives 1, the fill-only operator.
        filled++;
      }

      // The w operator is written only for a positive width; otherwise the viewer's default line
      // width applies.
      if (bw > 0)
      {
        FileHelper.WriteDoubles(stream.InternalStream, bw);
        FileHelper.BatchBuildStream(stream.InternalStream, "w\n");
      }

      //This magic number is a good approximation. A circle is approximated by four cubic curves.
      double magic = 0.5522999763488770;

      double pw = width / 2;
      double ph = height / 2;

      // The radii are shrunk by half the border width plus one unit, so the stroke stays inside
      // the BBox; for a 100 by 50 box with width 2, gx = 98 / 2 - 1 = 48 and gy = 48 / 2 - 1 = 23.
      double gx = (width - bw) / 2 - 1;
      double gy = (height - bw) / 2 - 1;

      // With that example the path starts at the right end of the horizontal axis, (98, 25),
      // around the center (50, 25).
      FileHelper.WriteDoubles(stream.InternalStream, pw + gx, ph);
      FileHelper.BatchBuildStream(stream.InternalStream, "m\n");

      // Each curve covers one quarter, going counterclockwise: right to top, top to left, left to
      // bottom, then bottom back to the start.
      FileHelper.WriteDoubles(stream.InternalStream, pw + gx, ph + gy * magic, pw + gx * magic, ph + gy, pw, ph + gy);
      FileHelper.BatchBuildStream(stream.InternalStream, "c\n");
      FileHelper.WriteDoubles(stream.InternalStream, pw - gx * magic, ph + gy, pw - gx, ph + gy * magic, pw - gx, ph);
      FileHelper.BatchBuildStream(stream.InternalStream, "c\n");
      FileHelper.WriteDoubles(stream.InternalStream, pw - gx, ph - gy * magic, pw - gx * magic, ph - gy, pw, ph - gy);
      FileHelper.BatchBuildStream(stream.InternalStream, "c\n");
      FileHelper.WriteDoubles(stream.InternalStream, pw + gx * magic, ph - gy, pw + gx, ph - gy * magic, pw + gx, ph);
      FileHelper.BatchBuildStream(stream.InternalStream, "c\n");

      // The closing paint operator comes after the whole path, so one fill or stroke covers all
      // four curves.
      FileHelper.BatchBuildStream(stream.InternalStream, (fillmethod[filled]) + "\n");

      // Compression runs only after every operator is written, because later writes would not be
      // deflated.
      stream.InternalStream = PluginHelper.DeflateData(stream.InternalStream);

      // The filter entry must name the compression that was just applied, or readers would treat
      // the bytes as raw operators.
      stream[PdfNames.Filter] = PdfNames.FlateDecode;

      PdfCosDictionary ap = new PdfCosDictionary();
      ap[PdfNames.N] = stream;

      // A new AP dictionary holding only the normal appearance replaces any earlier one.
      AnnotationDictionary[PdfNames.AP] = ap;
      this.appearance = new PdfAnnotationAppearance(stream);
    }
}
