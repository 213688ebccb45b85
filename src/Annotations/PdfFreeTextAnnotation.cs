/*
 * Builds a free-text markup annotation, keeps its border, interior colour, font and text colour in
 * the annotation dictionary, and redraws its normal appearance stream whenever one of these
 * changes. Each setter writes its value into the dictionary and then calls CreateAppearanceStream,
 * which reads the values back through the getters. Border values go into the BS sub-dictionary,
 * and the font and text colour go into the DA string and the DR resources. The appearance is drawn
 * in a fixed order: optional opacity state, the border from DrawBorder, a clip to the inset
 * rectangle, the interior fill from FillInterior, then the wrapped text lines. An annotation
 * loaded from an existing dictionary runs LoadAppearance, which parses the DA tokens to restore
 * the font and its size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	public class PdfFreeTextAnnotation  : PdfMarkupAnnotation
	{
		/// <summary>
		/// DA has to be written before the Font assignment, because the Font setter rebuilds DA
		/// using TextColor, and TextColor is parsed from the current DA. Without that string the
		/// text colour would come back null and be dropped. The setters called here do not draw
		/// anything yet, because CreateAppearanceStream returns at once while the rectangle is
		/// empty.
		/// </summary>
		public PdfFreeTextAnnotation() : base()
		{
			this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.FreeText;
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString("/Courier 12 Tf 0 0 0 rg");
			this.BorderColor = new PdfRgbColor(0, 0, 0);
			this.BorderWidth = 1;
			this.Font = new PdfStandardFont(PdfStandardFontFace.Courier, 12);
			this.annotationType = PdfAnnotationType.FreeText;
		}

		/// <summary>
		/// The font is taken from DA through LoadAppearance, so a loaded annotation keeps its font and
		/// size.
		/// </summary>
		internal PdfFreeTextAnnotation(PdfCosDictionary dictionary) : base(dictionary)
		{
			this.annotationType = PdfAnnotationType.FreeText;
			this.LoadAppearance();
		}

		public override string Contents
		{
			get { return base.Contents; }
			set
			{
				// Assigning the text it already has skips the redraw. Null removes the Contents
				// entry rather than storing an empty string.
				if (value != this.Contents)
				{
					if (value != null)
					{
						this.AnnotationDictionary[PdfNames.Contents] = new PdfCosString(value);
					}
					else
					{
						this.AnnotationDictionary[PdfNames.Contents] = null;
					}

					this.CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// When this is set, CreateAppearanceStream draws the text with it as it stands and only
		/// registers glyphs. When it is null, the drawing font is Font, which may be swapped for a
		/// parsed font.
		/// </summary>
		protected PdfFont appearanceFont;
		public PdfFont AppearanceFont 
		{ 
			get { return this.appearanceFont; }
			set { this.appearanceFont = value; }
		}

		public PdfColor InteriorColor
		{
			get
			{
				PdfColor result = null;

				// The colour is rebuilt from the C array, and its length alone picks the space: 1
				// is gray, 3 is RGB and 4 is CMYK. Any other length, or a missing array, gives
				// null.
				PdfCosArray cArray = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (cArray != null)
				{
					double[] cArr = cArray.ToDoubleArray();
					switch (cArr.Length)
					{
						case 1:
							result = new PdfGrayColor(cArr[0]);
							break;
						case 3:
							// Components in the range 0 to 1 are scaled to bytes and rounded by
							// adding 0.5 before the cast. For example, 0.5 becomes 255 × 0.5 + 0.5
							// = 128.0, which gives 128.
							result = new PdfRgbColor((byte)((255 * cArr[0]) + 0.5), (byte)((255 * cArr[1]) + 0.5), (byte)((255 * cArr[2]) + 0.5));
							break;
						case 4:
							result = new PdfCmykColor(cArr[0], cArr[1], cArr[2], cArr[3]);
							break;
					}
				}

				return result;
			}

			set
			{
                if (value != null)
                {
                    // Only gray, RGB and CMYK are accepted, because the getter tells the space
                    // apart by component count alone.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException(nameof(InteriorColor), "InteriorColor must be Gray, RGB or CMYK.");
                    }

                    double[] components = value.ComponentArray;
					this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
				}
				else
				{
					this.AnnotationDictionary[PdfNames.C] = null;
				}

				// Unlike BorderWidth, this redraws even when the value is unchanged.
				this.CreateAppearanceStream();
			}
		}

		public PdfColor BorderColor
		{
			get
			{
				PdfColor result = null;

				// The border colour lives in BC inside BS. With no BS dictionary the getter
				// returns null, and DrawBorder then draws no border.
				PdfCosDictionary bsDict = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (bsDict != null)
				{
					PdfCosArray cArray = bsDict[PdfNames.BC] as PdfCosArray;
					if (cArray != null)
					{
						double[] cArr = cArray.ToDoubleArray();
						switch (cArr.Length)
						{
							case 1:
								result = new PdfGrayColor(cArr[0]);
								break;
							case 3:
								result = new PdfRgbColor((byte)((255 * cArr[0]) + 0.5), (byte)((255 * cArr[1]) + 0.5), (byte)((255 * cArr[2]) + 0.5));
								break;
							case 4:
								result = new PdfCmykColor(cArr[0], cArr[1], cArr[2], cArr[3]);
								break;
						}
					}
				}

				return result;
			}

			set
			{
				PdfCosDictionary bsDict = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				// BS is created on demand. BorderWidth shares it, so whichever setter runs first
				// creates it.
				if (bsDict == null)
				{
					bsDict = new PdfCosDictionary();
					this.AnnotationDictionary[PdfNames.BS] = bsDict;
					bsDict[PdfNames.S] = PdfNames.S;
				}

                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException(nameof(BorderColor), "BorderColor must be Gray, RGB or CMYK.");
                    }

                    double[] components = value.ComponentArray;
					bsDict[PdfNames.BC] = new PdfCosArray(components);
				}
				else
				{
					bsDict[PdfNames.BC] = null;
				}

				this.CreateAppearanceStream();
			}
		}

		public double BorderWidth
		{
			get
			{
				// The width defaults to 1 when there is no BS dictionary or when the W entry is
				// missing.
				double result = 1;

				PdfCosDictionary bsDict = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (bsDict != null)
				{
					result = bsDict.GetKeyValueAsNumber("/W", 1.0);
				}

				return result;
			}

			set
			{
				// Zero is allowed. DrawBorder then strokes nothing and returns zero insets.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException(nameof(this.BorderWidth));
				}

				// Assigning the current width skips both the dictionary write and the redraw.
				if (value != this.BorderWidth)
				{
					PdfCosDictionary bsDict = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (bsDict == null)
					{
						bsDict = new PdfCosDictionary();
						this.AnnotationDictionary[PdfNames.BS] = bsDict;
						bsDict[PdfNames.S] = PdfNames.S;
					}

					bsDict[PdfNames.W] = new PdfCosNumber(value);
					this.CreateAppearanceStream();
				}
			}
		}

		private PdfFont textFont;

		public PdfFont Font
		{
			get { return this.textFont; }
			set
			{
				// The field is set first so that SetDefaultAppearance writes the new font. The
				// colour is still parsed from the old DA, so the text colour carries over.
				this.textFont = value;
				this.SetDefaultAppearance(this.textFont, this.TextColor);
				this.CreateAppearanceStream();
			}
		}

		public PdfColor TextColor
		{
			get
			{
				PdfColor result = null;

				// The tokens are scanned from the end, so the last colour operator wins. For a
				// string such as "/Courier 12 Tf 0 0 0 rg", "rg" is met first and the three
				// preceding tokens are read as blue, green and red, giving black.
				string content = VectorToken.ReduceStream(this.AnnotationDictionary);
				if (content != "")
				{
					string[] tokens = content.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = tokens.Length - 1; i >= 0; i--)
					{
						string token = tokens[i];
						switch (token)
						{
							case "g":
								double gray;
								// A token that fails to parse leaves the component at 0.
								double.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out gray);

								result = new PdfGrayColor(gray);
                                break;
							case "rg":
								double blue;
								double.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out blue);
								double green;
								double.TryParse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out green);
								double red;
								double.TryParse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out red);

								result = new PdfRgbColor((byte)((red * 255) + 0.5), (byte)((green * 255) + 0.5), (byte)((blue * 255) + 0.5));
                                break;
							case "k":
								double black;
								double.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out black);
								double yellow;
								double.TryParse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out yellow);
								double magenta;
								double.TryParse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out magenta);
								double cyan;
								double.TryParse(tokens[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture, out cyan);

								result = new PdfCmykColor(cyan, magenta, yellow, black);
                                break;
							// For "sc", numeric tokens are collected backwards until the first
							// non-number. Inserting each at the front keeps them in their written
							// order. A count other than 1, 3 or 4 leaves the result null, and
							// scanning goes on.
							case "sc":
								List<double> cmps = new List<double>();
								for (int n = i - 1; n >= 0; n--)
								{
									double cmp = 0;
									if (!double.TryParse(tokens[n], NumberStyles.Float, CultureInfo.InvariantCulture, out cmp))
									{
										break;
									}

									cmps.Insert(0, cmp);
								}

								switch (cmps.Count)
								{
									case 1:
										result = new PdfGrayColor(cmps[0]);
										break;
									case 3:
										result = new PdfRgbColor((byte)((cmps[0] * 255) + 0.5), (byte)((cmps[1] * 255) + 0.5), (byte)((cmps[2] * 255) + 0.5));
										break;
									case 4:
										result = new PdfCmykColor(cmps[0], cmps[1], cmps[2], cmps[3]);
										break;
								}

                                break;
						}

						// Scanning stops at the first operator that yields a colour.
						if (result != null)
						{
							break;
						}
					}
				}

				return result;
			}

			set
			{
                // Null is allowed. DA then holds only the font part, and the getter will return
                // null.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException(nameof(this.TextColor), "TextColor must be Gray, RGB or CMYK.");
                    }
                }

                this.SetDefaultAppearance(this.textFont, value);
				this.CreateAppearanceStream();
			}
		}

		internal override PdfStandardRectangle RawRectangle
		{
			get { return base.RawRectangle; }
			set
			{
				// Moving or resizing the annotation redraws its appearance against the new frame.
				base.RawRectangle = value;
				this.CreateAppearanceStream();
			}
		}

		internal override void LoadAppearance()
		{
			base.LoadAppearance();

			string fontResName = "";
			double size = 0;
			string content = VectorToken.ReduceStream(this.AnnotationDictionary);
			if (content != "")
			{
				// The tokens are also split on '/', which strips the slash from the font resource
				// name; it is added back below.
				string[] tokens = content.Split(new char[] { ' ', '/', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = tokens.Length - 1; i >= 0; i--)
				{
					// The loop never breaks, so the earliest Tf in the string is the one kept. For
					// example, "/Helv 10 Tf" gives the name "/Helv" and size 10. If the size fails
					// to parse, it becomes 0.
					if (tokens[i] == "Tf")
					{
						if (i - 2 >= 0)
						{
							fontResName = "/" + tokens[i - 2];
						}

						double.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out size);
					}
				}
			}

			if (fontResName != "")
			{
				// The font is rebuilt only if the named resource resolves to a dictionary.
				// Otherwise textFont stays unset, and CreateAppearanceStream stops after the
				// border and fill.
				PdfCosDictionary fontDict = VectorToken.ProcessQueue(this.AnnotationDictionary, fontResName);
				if (fontDict != null)
				{
					this.textFont = PdfFont.CreateFont(fontDict);
					if (this.textFont != null)
					{
						this.textFont.Size = size;
					}
				}
			}
		}

		/// <summary>
		/// The DR Font dictionary is replaced by one holding only this font, keyed by its base
		/// name, so any earlier font entries are dropped.
		/// </summary>
		private void SetDefaultAppearance(PdfFont font, PdfColor color)
		{
			string content = this.FormatDefaultAppearance(font, color);
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(content);

			if (font != null)
			{
				PdfCosDictionary drDict = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
				if (drDict == null)
				{
					drDict = new PdfCosDictionary();
					this.AnnotationDictionary[PdfNames.DR] = drDict;
				}

				PdfCosDictionary fontDict = new PdfCosDictionary();
				fontDict[font.BaseFontNameWithoutSubset] = font.FontCosDictionary;
				drDict[PdfNames.Font] = fontDict;
			}
		}

		/// <summary>
		/// The result is the font part "name size Tf " followed by a colour part chosen by
		/// component count. For example, components (1, 0.5, 0) give "1 0.5 0 rg ". The format
		/// keeps at most six decimals and drops trailing zeros. A null font or colour leaves its
		/// part empty.
		/// </summary>
		private string FormatDefaultAppearance(PdfFont font, PdfColor color)
		{
			string fontContent = "";

			if (font != null)
			{
				fontContent = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.BaseFontNameWithoutSubset, font.Size);
			}

			string colorContent = "";

			if (color != null)
			{
				double[] components = color.ComponentArray;
				switch (components.Length)
				{
					case 1:
						colorContent = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", components[0]);
						break;
					case 3:
						colorContent = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", components[0], components[1], components[2]);
						break;
					case 4:
						colorContent = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", components[0], components[1], components[2], components[3]);
						break;
				}
			}

			return fontContent + colorContent;
		}

		internal override void CreateAppearanceStream()
		{
			// Nothing is drawn when RawRectangle.IsEmpty is true.
			if (this.RawRectangle.IsEmpty)
			{
				return;
			}

			PdfStandardRectangle frame = this.RawRectangle;
			int rotation = this.Rotation;
			double width = frame.Width;
			double height = frame.Height;
			// A quarter-turn swaps the box's sides. For example, a 200 × 50 frame rotated by 90
			// gets a 50 × 200 appearance box.
			switch (rotation)
			{
				case 90:
				case 270:
				case -90:
				case -270:
					double temp = width;
					width = height;
					height = temp;
					break;
			}
			this.NormalAppearance = new PdfAnnotationAppearance(width, height);
			// The appearance is rebuilt from scratch on every call.
			this.NormalAppearance.Graphics.ResetContent();

			PdfCosArray matrix = this.CreateRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

			PdfCosDictionary resDict = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resDict == null)
			{
				resDict = new PdfCosDictionary();
				appearance.ContentStreamContainer[PdfNames.Resources] = resDict;
			}

			PdfCosArray procSetsArray = new PdfCosArray();
			procSetsArray.Add(PdfNames.PDF);
			procSetsArray.Add(PdfNames.Text);
			procSetsArray.Add(PdfNames.ImageC);
			procSetsArray.Add(PdfNames.ImageB);
			procSetsArray.Add(PdfNames.ImageI);
			resDict[PdfNames.ProcSet] = procSetsArray;
            
            // An opacity from 0 up to, but not including, 1 adds an ExtGState named Opacity that
            // sets both stroke and fill alpha, and invokes it before anything is drawn. A value of
            // 1 writes no graphics state.
            if (this.Opacity < 1 && this.Opacity >= 0)
			{
				PdfCosDictionaryContainer aDict = new PdfCosDictionaryContainer();
				aDict[PdfNames.Type] = PdfNames.ExtGState;
				aDict[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				aDict[PdfNames.ca] = new PdfCosNumber(this.Opacity);

				PdfCosDictionary gsDict = new PdfCosDictionary();
				gsDict["/Opacity"] = aDict;
				resDict[PdfNames.ExtGState] = gsDict;
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "/Opacity gs\r\n");
			}

			double[] boundary = this.DrawBorder(appearance, false);

			// The clip is the box minus the border insets. For example, a 200 × 50 box with a
			// 2-point border clips to a 196 × 46 rectangle at (2, 2), so the fill and the text
			// stay inside the stroke.
			WindowScope.WriteRotatedRectangle(appearance.Graphics.CurrentStream.InternalStream, boundary[0], boundary[1],
				width - boundary[0] - boundary[2],
				height - boundary[1] - boundary[3], 0);
			WindowScope.WriteClip(appearance.Graphics.CurrentStream.InternalStream);

			PdfColor interiorColor = this.InteriorColor;
			if (interiorColor != null)
			{
				this.FillInterior(appearance, interiorColor);
			}

			// Without a font, the appearance has only the border and the fill, and DA is left as
			// it was.
			if (this.Font == null)
			{
				return;
			}

			PdfCosDictionary drDict = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
			if (drDict == null)
			{
				drDict = new PdfCosDictionary();
				this.AnnotationDictionary[PdfNames.DR] = drDict;
			}

			// DR is reset to a single font entry each time, matching what SetDefaultAppearance
			// writes.
			PdfCosDictionary fontDict = new PdfCosDictionary();
			drDict[PdfNames.Font] = fontDict;
			fontDict[this.Font.BaseFontNameWithoutSubset] = this.Font.FontCosDictionary;

			string fontContent = this.FormatDefaultAppearance(this.Font, this.TextColor);
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(fontContent);

			string usageText = this.Contents ?? "";
			PdfFont font = this.appearanceFont;
			if (font == null)
			{
				font = this.Font;

				PdfTrueTypeFont ttFont = font as PdfTrueTypeFont;
				if (ttFont != null)
				{
					bool unicodeText = false;
					for (int i = 0; i < usageText.Length; i++)
					{
						// Any character above 0xFF cannot be held in a single-byte encoding. In
						// that case, or when the font cannot take the text, the font is swapped
						// for the one CreateParsedFont returns before the text is encoded.
						if (usageText[i] > 0xFF)
						{
							unicodeText = true;
							break;
						}
					}

					// Text that needs characters outside the font's current encoding is drawn with
					// the font CreateParsedFont returns. Its glyphs are then registered so that
					// they are available when the text is encoded.
					if (unicodeText || ttFont.FontEncoding.ContainsAllChars(usageText) == false)
					{
						font = ttFont.CreateParsedFont();
					}

					font.RegisterUsedGlyphs(usageText);
				}
			}
			else
			{
				font.RegisterUsedGlyphs(usageText);
			}

			PdfCosDictionary resourceFontsDict = resDict[PdfNames.Font] as PdfCosDictionary;
			if (resourceFontsDict == null)
			{
				resourceFontsDict = new PdfCosDictionary();
				resDict[PdfNames.Font] = resourceFontsDict;
			}
			resourceFontsDict[font.BaseFontNameWithoutSubset] = font.FontCosDictionary;

			double y = 0;
			List<string> lines = null;

			// The text goes inside a Tx marked-content sequence and a BT/ET text object.
			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "/Tx BMC\nBT\n");

			// This is built from the drawing font, which may differ from Font, so the Tf operator
			// names the font just added to the stream's resources.
			string colorContent = this.FormatDefaultAppearance(font, this.TextColor);
			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, colorContent);
			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "\n");

			// The line spacing is 1.2 times the font size.
			double lineWrap = 1.2f;
			PdfStringLayoutOptions options = new PdfStringLayoutOptions();
			options.Width = width;
			// The text is split into lines that fit the appearance width.
			lines = SolutionEventArgs.DeployIcon(usageText, font, options);

			// The first baseline sits one font size below the top. For example, a height of 50
			// with a 12-point font gives 38. If the font is taller than the box, the baseline
			// falls back to 1.
			y = height - font.Size;
			if (y < 0)
			{
				y = 1;
			}

			double yOff = y;
			double xoff = boundary[0] * 2;
			double px = 0;

			for (int num = 0; num < lines.Count; num++)
			{
				// The left margin is twice the border width, with a minimum of 2. For example, a
				// 1-point border gives 2 and a 3-point border gives 6.
				xoff = Math.Max(boundary[0] * 2, 2);
				// Td moves relative to the previous line's start. The first line moves to (xoff,
				// y). Each later line moves by (0, -size × 1.2), which is -14.4 for a 12-point
				// font.
				FileHelper.WriteDoubles(appearance.Graphics.CurrentStream.InternalStream, new double[] { xoff - px, yOff });
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "Td\n");
				// Line breaks left at the end of a wrapped line are trimmed so they are not
				// encoded as glyphs.
				byte[] lineBuffer = font.EncodeStringOperand(lines[num].TrimEnd('\r', '\n'), false);
				appearance.Graphics.CurrentStream.InternalStream.Write(lineBuffer, 0, lineBuffer.Length);
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, " Tj\n");
				px = xoff;
				yOff = -font.Size * lineWrap;
			}

			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "ET\nEMC\n");
			// This finishes the appearance stream. No drawing may follow.
			appearance.Graphics.CompressAndClose();
		}

		/// <summary>
		/// The path is inset by half the width, so the full stroke stays within the box. The insets
		/// it returns set where the clip and the text margin go.
		/// </summary>
		private double[] DrawBorder(PdfAnnotationAppearance annotationAppearance, bool option)
		{
			PdfColor borderColor = this.BorderColor;
			double borderWidth = this.BorderWidth;
			double left;
			double bottom;
			double right;
			double top;

			if (borderColor != null && borderWidth > 0)
			{
				double width = annotationAppearance.Width;
				double height = annotationAppearance.Height;

				WindowScope.WriteMoveTo(annotationAppearance.Graphics.CurrentStream.InternalStream, borderWidth / 2, borderWidth / 2);
				WindowScope.WriteLineTo(annotationAppearance.Graphics.CurrentStream.InternalStream, width - (borderWidth / 2), borderWidth / 2);
				WindowScope.WriteLineTo(annotationAppearance.Graphics.CurrentStream.InternalStream, width - (borderWidth / 2), height - (borderWidth / 2));
				WindowScope.WriteLineTo(annotationAppearance.Graphics.CurrentStream.InternalStream, borderWidth / 2, height - (borderWidth / 2));
				WindowScope.WriteClosePath(annotationAppearance.Graphics.CurrentStream.InternalStream);

				WindowScope.WriteStrokeColorSpace(annotationAppearance.Graphics.CurrentStream.InternalStream, borderColor.ColorSpace.ColorSpaceName);
				// The components pass through the shared doubleBuffer, and the count written tells
				// the stroke-colour writer how many to emit.
				int componentCount = borderColor.WriteComponents(this.doubleBuffer, 0);
				WindowScope.WriteStrokeColor(annotationAppearance.Graphics.CurrentStream.InternalStream, borderColor.ColorSpace, this.doubleBuffer, 0, componentCount);
				WindowScope.WriteLineWidth(annotationAppearance.Graphics.CurrentStream.InternalStream, borderWidth);
				WindowScope.WriteStroke(annotationAppearance.Graphics.CurrentStream.InternalStream);

				// The insets returned here are left, bottom, right and top. CreateAppearanceStream uses them
				// to clip and to place the text.
				right = top = bottom = left = borderWidth;
			}
			else
			{
				right = top = bottom = left = 0;
			}

			return new double[] { left, bottom, right, top };
		}

		/// <summary>
		/// The whole box is filled, but because the clip is already set, only the area inside the
		/// border is painted.
		/// </summary>
		private void FillInterior(PdfAnnotationAppearance annotationAppearance, PdfColor color)
		{
			double width = annotationAppearance.Width;
			double height = annotationAppearance.Height;

			WindowScope.WriteMoveTo(annotationAppearance.Graphics.CurrentStream.InternalStream, 0, 0);
			WindowScope.WriteLineTo(annotationAppearance.Graphics.CurrentStream.InternalStream, width, 0);
			WindowScope.WriteLineTo(annotationAppearance.Graphics.CurrentStream.InternalStream, width, height);
			WindowScope.WriteLineTo(annotationAppearance.Graphics.CurrentStream.InternalStream, 0, height);
			WindowScope.WriteClosePath(annotationAppearance.Graphics.CurrentStream.InternalStream);

			WindowScope.WriteFillColorSpace(annotationAppearance.Graphics.CurrentStream.InternalStream, color.ColorSpace.ColorSpaceName);
			int componentCount = color.WriteComponents(this.doubleBuffer, 0);
			WindowScope.WriteFillColor(annotationAppearance.Graphics.CurrentStream.InternalStream, color.ColorSpace, this.doubleBuffer, 0, componentCount);
			WindowScope.WriteFill(annotationAppearance.Graphics.CurrentStream.InternalStream);
		}
	}
}
