/*
 * Models a PDF square annotation whose look is regenerated from its own properties. The border
 * color lives in /C, the interior color in /IC and the border width in the /W entry of /BS. Each
 * of these setters, and the rectangle setter, calls CreateAppearanceStream. That method writes a
 * Flate-compressed Form XObject drawing a single rectangle inset by half the border width. It
 * chooses the paint operator from which colors are present and installs the result as the only /N
 * entry of /AP.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a square annotation.
	/// </summary>
	public class PdfSquareAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Create a new instance of the PdfSquareAnnotation class.
		/// </summary>
		public PdfSquareAnnotation()
		{
			// The defaults are a 1 by 1 rectangle and a red border in /C; with no /IC the interior
			// is not filled.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Square;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			annotationType = PdfAnnotationType.Square;

			CreateAppearanceStream();
		}

		/// <summary>
		/// No appearance is built here, so a parsed /AP stays in use until a property change
		/// rebuilds it.
		/// </summary>
		internal PdfSquareAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.Square;
		}

		#region "Public Properties"
		/// <summary>
		/// Gets or sets the color of the annotation's interior.
		/// </summary>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor value = null;
				// Only 1, 3 or 4 components map to gray, RGB or CMYK; a missing /IC or any other
				// count means no interior fill.
				PdfCosArray colorArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
				if (colorArray != null)
				{
					double[] colorComponents = colorArray.ToDoubleArray();
					switch (colorComponents.Length)
					{
						case 1:
							value = new PdfGrayColor(colorComponents[0]);
							break;
						case 3:
							value = new PdfRgbColor((byte)(colorComponents[0] * 255 + .5), (byte)(colorComponents[1] * 255 + .5), (byte)(colorComponents[2] * 255 + .5));
							break;
						case 4:
							value = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
							break;
					}
				}

				return value;
			}
			set
			{
				// An unchanged value skips both the write and the rebuild, e.g. null when /IC is
				// already absent.
				if (InteriorColor != value)
				{
					if (value != null)
					{
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
							value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
							value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
						}
						double[] colorComponents = value.ComponentArray;
						AnnotationDictionary[PdfNames.IC] = new PdfCosArray(colorComponents);
					}
					else
					{
						AnnotationDictionary[PdfNames.IC] = null;
					}
					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the annotation's border.
		/// </summary>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor value = null;
				PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (colorArray != null)
				{
					double[] colorComponents = colorArray.ToDoubleArray();
					switch (colorComponents.Length)
					{
						case 1:
							value = new PdfGrayColor(colorComponents[0]);
							break;
						case 3:
							value = new PdfRgbColor((byte)(colorComponents[0] * 255 + .5), (byte)(colorComponents[1] * 255 + .5), (byte)(colorComponents[2] * 255 + .5));
							break;
						case 4:
							value = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
							break;
					}
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}
					double[] colorComponents = value.ComponentArray;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(colorComponents);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the annotation's border width.
		/// Default is 1.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				// The width is 1 when /BS or its /W entry is missing.
				double value = 1;
				PdfCosDictionary borderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (borderStyleDictionary != null)
				{
					value = borderStyleDictionary.GetKeyValueAsNumber("/W", 1);
				}

				return value;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}
				else if (value != this.BorderWidth)
				{
					PdfCosDictionary borderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (borderStyleDictionary == null)
					{
						// A newly created /BS also gets its /S style entry set to the S name.
						borderStyleDictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = borderStyleDictionary;
						borderStyleDictionary[PdfNames.S] = PdfNames.S;
					}
					borderStyleDictionary[PdfNames.W] = new PdfCosNumber(value);
					CreateAppearanceStream();
				}
			}
		}
		#endregion

		/// <summary>
		/// Every rectangle change rebuilds the appearance so that /BBox and the drawn rectangle
		/// follow the new size.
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
				CreateAppearanceStream();
			}
		}

		internal override void CreateAppearanceStream()
		{
			PdfCosStream stream = new PdfCosStream();
			stream[PdfNames.Type] = PdfNames.XObject;
			stream[PdfNames.Subtype] = PdfNames.Form;
			stream[PdfNames.FormType] = new PdfCosNumber(1);
			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);
			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			string opacityState = "";
			// Opacity in [0, 1) adds an ExtGState resource named /Opacity that sets both stroke
			// (CA) and fill (ca) alpha; the content then begins with "/Opacity gs". At 1 nothing
			// is added.
			if (this.Opacity < 1 && this.Opacity >= 0)
			{
				PdfCosDictionaryContainer opacityDictionary = new PdfCosDictionaryContainer();
				opacityDictionary[PdfNames.Type] = PdfNames.ExtGState;
				opacityDictionary[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				opacityDictionary[PdfNames.ca] = new PdfCosNumber(this.Opacity);
				PdfCosDictionary extGStateResource = new PdfCosDictionary();
				extGStateResource["/Opacity"] = opacityDictionary;
				resources[PdfNames.ExtGState] = extGStateResource;
				opacityState = "/Opacity gs\r\n";
			}

			stream[PdfNames.Resources] = resources;

			PdfStandardRectangle rectangle = this.RawRectangle;
			double width = rectangle.Width;
			double height = rectangle.Height;
			int rotation = this.Rotation;
			// At a quarter turn either way, width and height swap, e.g. a 100 by 50 rectangle gets
			// a 50 by 100 box before the rotation matrix is applied.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = rectangle.Height;
				height = rectangle.Width;
			}

			double[] boundingBox = new double[] {0, 0, width, height};
			stream[PdfNames.BBox] = new PdfCosArray(boundingBox);
			double[] matrix = WindowScope.GetRotationOffsetMatrix(boundingBox, rotation);
			stream[PdfNames.Matrix] = new PdfCosArray(matrix);

			stream.InternalStream = new PdfBlockStream();
            FileHelper.BatchBuildStream(stream.InternalStream, opacityState);

			double borderWidth = this.BorderWidth;
			// The index picks the paint operator: 0 writes no operator, 1 fill (f), 2 stroke (S)
			// and 3 fill and stroke (B).
			string[] commandSet = new string[] { "", "f", "S", "B" };
			int commandSetIndex = 0;

			// A border counts only with a positive width; for example a border plus an interior
			// gives 2+1 = 3 (B), while an interior alone or with a zero-width border gives 1 (f).
			if (this.BorderColor != null && borderWidth > 0)
			{
                // WriteComponents returns how many components it put into doubleBuffer, which
                // tells WriteColorOperator how many to emit.
                int colorBytes = this.BorderColor.WriteComponents(doubleBuffer, 0);
                FileHelper.WriteColorOperator(stream.InternalStream, doubleBuffer, 0, colorBytes, true);
				commandSetIndex = 2;
			}
			if (this.InteriorColor != null)
			{
                int colorBytes = this.InteriorColor.WriteComponents(doubleBuffer, 0);
                FileHelper.WriteColorOperator(stream.InternalStream, doubleBuffer, 0, colorBytes, false);
				commandSetIndex++;
			}

			// The line-width operator is written only for a positive width; at 0 the default line
			// width stays in effect.
			if (borderWidth > 0)
			{
                FileHelper.WriteDoubles(stream.InternalStream, new double[] { borderWidth });
                FileHelper.BatchBuildStream(stream.InternalStream, "w\n");
			}

            // The stroke is centred on the path, so insetting by half the width keeps it inside
            // the box, e.g. 100 by 50 with width 2 gives "1 1 98 48 re", whose stroke spans 0 to
            // 100.
            FileHelper.WriteDoubles(stream.InternalStream, new double[] { borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth });
            FileHelper.BatchBuildStream(stream.InternalStream, "re\n");
            FileHelper.BatchBuildStream(stream.InternalStream, commandSet[commandSetIndex] + "\n");

			// The whole content is compressed only after it is complete, and /Filter tells readers
			// to inflate it.
			stream.InternalStream = PluginHelper.DeflateData(stream.InternalStream);
			stream[PdfNames.Filter] = PdfNames.FlateDecode;

			// A fresh /AP holding only /N replaces any previous appearance, and the appearance
			// field is updated to wrap the same stream.
			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = stream;
			AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
			appearance = new PdfAnnotationAppearance(stream);
		}
	}
}
