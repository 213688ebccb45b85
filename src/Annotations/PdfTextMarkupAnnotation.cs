/*
 * Builds a text markup annotation (highlight, underline, strike-out or squiggly) and regenerates
 * its normal appearance stream whenever the subtype, rectangle or colour changes. Each setter
 * writes the annotation dictionary first and then calls CreateAppearanceStream. That method reads
 * those values back through the getters, draws a Form XObject sized to the rectangle and stores it
 * under /AP /N.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents pdf text markup annotation.
	/// </summary>
	public class PdfTextMarkupAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Creates new PdfTextMarkupAnnotation object.
		/// </summary>
		public PdfTextMarkupAnnotation()
		{
			// A new annotation starts as a highlight over a 1x1 rectangle in yellow (RGB 1,1,0).
			// These keys must be set before CreateAppearanceStream, which reads the subtype, colour and
			// rectangle.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Highlight;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 0 });

			// CreateAppearanceStream runs last so the first appearance stream matches the defaults set above.
			annotationType = PdfAnnotationType.TextMarkup;
			CreateAppearanceStream();
		}

		/// <summary>
		/// Creates Pdf text markup annotation form Pdf Cos dictionary.
		/// </summary>
		/// <param name="element">Pdf Cos dictionary.</param>
		internal PdfTextMarkupAnnotation(PdfCosDictionary element) : base(element)
		{
			// Loaded annotations keep their existing appearance, and no stream is generated here.
			annotationType = PdfAnnotationType.TextMarkup;
		}

		/// <summary>
		/// Gets or sets pdf text markup annotation style.
		/// </summary>
		public PdfTextMarkupAnnotationType TextMarkupType
		{
			get
			{
				PdfTextMarkupAnnotationType markupType = PdfTextMarkupAnnotationType.Highlight;

				// A missing or unrecognised /Subtype reads as Highlight, since markupType starts
				// there.
				string type = AnnotationDictionary.GetKeyValueAsString("/Subtype", "");

				if (type == "/Highlight")
				{
					markupType = PdfTextMarkupAnnotationType.Highlight;
				}
				else if (type == "/Squiggly")
				{
					markupType = PdfTextMarkupAnnotationType.Squiggly;
				}
				else if (type == "/StrikeOut")
				{
					markupType = PdfTextMarkupAnnotationType.StrikeOut;
				}
				else if (type == "/Underline")
				{
					markupType = PdfTextMarkupAnnotationType.Underline;
				}

				return markupType;
			}

			set
			{
				// The comparison skips rebuilding when nothing changes. The new name is the enum
				// name with a slash, so StrikeOut becomes /StrikeOut, which matches the strings
				// the getter tests.
				if (value != TextMarkupType)
				{
					AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
					CreateAppearanceStream();
				}
			}
		}

		internal override PdfStandardRectangle RawRectangle
		{
			get
			{
				return base.RawRectangle;
			}

			set
			{
				base.RawRectangle = value;

				// QuadPoints lists the corners upper-left, upper-right, lower-left, lower-right,
				// so a rectangle 10 20 110 40 writes 10 40 110 40 10 20 110 20.
				AnnotationDictionary[PdfNames.QuadPoints] = new PdfCosArray(new double[] { value.LLX, value.URY, value.URX, value.URY, value.LLX, value.LLY, value.URX, value.LLY });
				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets marker color.
		/// </summary>
		public PdfColor TextMarkupColor
		{
			get
			{
				PdfColor textMarkupColor = null;
				PdfCosArray c = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (c != null)
				{
					double[] components = c.ToDoubleArray();

					// The component count picks the colour space: 1 is gray, 3 is RGB and 4 is
					// CMYK, and any other count, including an empty array, yields null.
					switch (components.Length)
					{
						case 1:
							textMarkupColor = new PdfGrayColor(components[0]);
							break;
						case 3:
							// RGB components are scaled to 0..255 and rounded, so 0.5 gives
							// 255*0.5+0.5 = 128.
							textMarkupColor = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
							break;
						case 4:
							textMarkupColor = new PdfCmykColor(components[0], components[1], components[2], components[3]);
							break;
					}
				}

				return textMarkupColor;
			}

			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("TextMarkupColor", "TextMarkupColor must be Gray, RGB or CMYK.");
					}

					double[] components = value.ComponentArray;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
				}
				else
				{
					// With no colour, the rebuilt appearance has resources and a box but no
					// drawing operators.
					AnnotationDictionary[PdfNames.C] = null;
				}

				CreateAppearanceStream();
			}
		}

		internal override void CreateAppearanceStream()
		{
			PdfCosStream form = new PdfCosStream();
			form[PdfNames.Type] = PdfNames.XObject;
			form[PdfNames.Subtype] = PdfNames.Form;
			form[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);
			PdfCosDictionary resource = new PdfCosDictionary();
			resource[PdfNames.ProcSet] = procSet;

			string gsDictionaryName = "";

			// Highlight always uses the Multiply blend mode and ignores Opacity. The other types
			// get an opacity state only when Opacity is at least 0 and below 1.
			if (TextMarkupType == PdfTextMarkupAnnotationType.Highlight)
			{
				PdfCosDictionaryContainer markupGs = new PdfCosDictionaryContainer();
				markupGs[PdfNames.Type] = PdfNames.ExtGState;
				markupGs[PdfNames.BM] = PdfNames.Multiply;
				PdfCosDictionary gs = new PdfCosDictionary();
				gs["/MultiplyBlendMode"] = markupGs;
				resource[PdfNames.ExtGState] = gs;

				gsDictionaryName = "/MultiplyBlendMode gs\r\n";
			}
			else if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer opacityGs = new PdfCosDictionaryContainer();
				opacityGs[PdfNames.Type] = PdfNames.ExtGState;
				opacityGs[PdfNames.CA] = new PdfCosNumber(Opacity);
				opacityGs[PdfNames.ca] = new PdfCosNumber(Opacity);
				opacityGs[PdfNames.BM] = PdfNames.Multiply;
				PdfCosDictionary gs = new PdfCosDictionary();
				gs["/Opacity"] = opacityGs;
				resource[PdfNames.ExtGState] = gs;

				gsDictionaryName = "/Opacity gs\r\n";
			}

			form[PdfNames.Resources] = resource;

			PdfStandardRectangle rectangle = RawRectangle;

			double width = rectangle.Width;
			double height = rectangle.Height;

			int rotation = Rotation;

			// For quarter-turn rotations the box dimensions swap, so a 100 by 20 rectangle at 90
			// degrees gets BBox 0 0 20 100. The matrix is then derived from this box and the
			// rotation.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = rectangle.Height;
				height = rectangle.Width;
			}

			double[] streamBound = new double[] { 0, 0, width, height };

			form[PdfNames.BBox] = new PdfCosArray(streamBound);

			double[] matrix = WindowScope.GetRotationOffsetMatrix(streamBound, rotation);

			form[PdfNames.Matrix] = new PdfCosArray(matrix);

			form.InternalStream = new PdfBlockStream();

			FileHelper.BatchBuildStream(form.InternalStream, gsDictionaryName);

			PdfColor markerColor = TextMarkupColor;

			if (markerColor != null)
			{
				// The colour components are written into doubleBuffer, and the returned count
				// tells WriteColorOperator how many to read. Its last argument is false for the
				// filled highlight and true for the stroked types.
				int markerComponentsLength = markerColor.WriteComponents(doubleBuffer, 0);

				switch (TextMarkupType)
				{
					case PdfTextMarkupAnnotationType.Highlight:
						FileHelper.WriteColorOperator(form.InternalStream, doubleBuffer, 0, markerComponentsLength, false);
						// Highlight fills the whole box with a rectangle from 0 0 to width by
						// height.
						FileHelper.BatchBuildStream(form.InternalStream, "0 0 ");
						FileHelper.WriteDoubles(form.InternalStream, new double[] { width, height });
						FileHelper.BatchBuildStream(form.InternalStream, "re f");
						break;

					case PdfTextMarkupAnnotationType.Underline:
						// Underline is a 1-unit stroke at y = 0.5 across the full width.
						FileHelper.BatchBuildStream(form.InternalStream, "1 w ");
						FileHelper.WriteColorOperator(form.InternalStream, doubleBuffer, 0, markerComponentsLength, true);
						FileHelper.BatchBuildStream(form.InternalStream, "0 0.5 m ");
						FileHelper.WriteDoubles(form.InternalStream, new double[] { width });
						FileHelper.BatchBuildStream(form.InternalStream, "0.5 l S");
						break;

					case PdfTextMarkupAnnotationType.StrikeOut:
						FileHelper.WriteColorOperator(form.InternalStream, doubleBuffer, 0, markerComponentsLength, true);
						FileHelper.BatchBuildStream(form.InternalStream, "0 ");
						// Strike-out is a line at half height, for example y = 10 for a box 20
						// high.
						FileHelper.WriteDoubles(form.InternalStream, new double[] { height / 2 });
						FileHelper.BatchBuildStream(form.InternalStream, "m ");
						FileHelper.WriteDoubles(form.InternalStream, new double[] { width, height / 2 });
						FileHelper.BatchBuildStream(form.InternalStream, " l S");
						break;

					case PdfTextMarkupAnnotationType.Squiggly:
						FileHelper.WriteColorOperator(form.InternalStream, doubleBuffer, 0, markerComponentsLength, true);
						FileHelper.BatchBuildStream(form.InternalStream, "0 0 m ");

						bool upHeight = true;
						double w = 2;

						// Squiggly draws a zigzag of 2-unit steps between y = 2 and y = 0,
						// stopping before width. A width of 7 gives points 2 2, 4 0 and 6 2, and a
						// width of 2 or less gives only the starting move.
						for (double i = w; i < width; i = i + w)
						{
							FileHelper.WriteDoubles(form.InternalStream, new double[] { i, upHeight ? w : 0 });
							FileHelper.BatchBuildStream(form.InternalStream, "l ");

							upHeight = !upHeight;
						}

						FileHelper.BatchBuildStream(form.InternalStream, "S");
						break;
				}
			}

			// The content is deflated and /Filter is set to FlateDecode so readers decode it, and
			// the two must stay paired.
			form.InternalStream = PluginHelper.DeflateData(form.InternalStream);

			form[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary normal = new PdfCosDictionary();
			normal[PdfNames.N] = form;
			// The form becomes the normal appearance, replacing any previous /AP entry, and the
			// appearance field is set to the same form.
			AnnotationDictionary[PdfNames.AP] = normal;

			appearance = new PdfAnnotationAppearance(form);
		}
	}
}
