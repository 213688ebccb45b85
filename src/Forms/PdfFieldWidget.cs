using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Provides a base class for the field's widgets.
	/// </summary>
	public class PdfFieldWidget : PdfAnnotation
	{
		private PdfField field = null;
		private PdfAction focus = null;
		private PdfAction blur = null;
		private PdfFont font = null;
		protected PdfFont appearanceFont = null;

		/// <summary>
		/// Initializes a new instance of the PdfFieldWidget class.
		/// </summary>
		internal PdfFieldWidget() : base()
		{
			// Marks the dictionary as a widget annotation and starts it with a solid border one
			// unit wide, which matches the BorderWidth getter's default.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;


			PdfCosDictionary dict = new PdfCosDictionary();

			dict[PdfNames.S] = PdfNames.S;
			dict[PdfNames.W] = new PdfCosNumber(1.0);

			AnnotationDictionary[PdfNames.BS] = dict;

			annotationType = PdfAnnotationType.Widget;
		}

		/// <summary>
		/// Initializes a new instance of the PdfFieldWidget class.
		/// </summary>
		/// <param name="dict">A c# representation of the corresponding PDF object from the PDF document.</param>
		internal PdfFieldWidget(PdfCosDictionary dict) : base(dict)
		{
			// Loading from an existing dictionary leaves /BS and /MK untouched, so the border and
			// colours come from the file.
			annotationType = PdfAnnotationType.Widget;

			// Reads the /AA entries so Focus and Blur reflect the actions already stored in the
			// document.
			LoadActions();
		}

		#region Public Properties
		/// <summary>
		/// Gets the field which owns the widget annotation.
		/// </summary>
		public PdfField Field
		{
			get { return this.field; }
			internal set { this.field = value; }
		}

		/// <summary>
		/// Gets or sets an action that is performed when the widget annotation receives the input focus.
		/// </summary>
		public PdfAction Focus
		{
			get { return focus; }
			set
			{
				focus = value;
				// Stores the action under /Fo in the additional-actions dictionary, so the field
				// and the written PDF stay in step.
				SetAdditionalAction("/Fo", focus);
			}
		}

		/// <summary>
		/// Gets or sets an action that is performed when the widget annotation loses the input focus.
		/// </summary>
		public PdfAction Blur
		{
			get { return blur; }
			set
			{
				blur = value;
				// Stores the action under /Bl in the additional-actions dictionary, mirroring
				// Focus.
				SetAdditionalAction("/Bl", blur);
			}
		}

		/// <summary>
		/// Gets or sets the widget annotation's border color.
		/// </summary>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor color = null;

				PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mk != null)
				{
					PdfCosArray bc = mk.GetKeyValueAsArray("/BC", null);
					if (bc != null)
					{
						double[] components = bc.ToDoubleArray();

						// The number of components picks the colour space: 1 is gray, 3 is RGB, 4
						// is CMYK. Any other count gives null.
						switch (components.Length)
						{
							case 1:
							{
								color = new PdfGrayColor(components[0]);
							}
							break;

							case 3:
							{
								// RGB components in 0..1 are scaled to bytes with rounding, so 0.5
								// becomes (byte)128.0 = 128.
								color = new PdfRgbColor((byte)(components[0] * 255.0 + 0.5), (byte)(components[1] * 255.0 + 0.5), (byte)(components[2] * 255.0 + 0.5));
							}
							break;

							case 4:
							{
								color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
							}
							break;
						}
					}
				}

				return color;
            }
			set
			{
				if (value != null)
                {
					// Only device colour spaces are accepted, because /MK /BC can only hold plain
					// component arrays.
					if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
                    {
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

					PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mk == null)
					{
						mk = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.MK] = mk;
					}

					PdfCosArray array = new PdfCosArray(value.ComponentArray);
					mk[PdfNames.BC] = array;
				}
				else
				{
					PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mk != null)
					{
						// Clearing the colour drops /BC. An /MK left empty is removed so no empty
						// dictionary is written.
						mk[PdfNames.BC] = null;
						
						if (mk.Count == 0)
						{
							AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the widget annotation's border width.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				double width = 1.0;

				PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					// A missing /BS or /W means a width of 1.0, the same default the constructor
					// writes.
					width = bs.GetKeyValueAsNumber("/W", 1.0);
				}

				return width;
            }
			set 
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				// Setting the current width is a no-op, so no update is flagged.
				if (value != BorderWidth)
				{
					PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (bs == null)
					{
						bs = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = bs;

						bs[PdfNames.S] = PdfNames.S;
					}

					bs[PdfNames.W] = new PdfCosNumber(value);
						
					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets the widget annotation's background color.
		/// </summary>
		public PdfColor BackgroundColor
		{
			get
			{
				PdfColor color = null;

				PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mk != null)
				{
					PdfCosArray bg = mk.GetKeyValueAsArray("/BG", null);
					if (bg != null)
					{
						double[] components = bg.ToDoubleArray();

						switch (components.Length)
						{
							case 1:
							{
								color = new PdfGrayColor(components[0]);
							}
							break;

							case 3:
							{
								// Same rounding as BorderColor: a component of 1.0 gives 255.
								color = new PdfRgbColor((byte)(components[0] * 255.0 + 0.5), (byte)(components[1] * 255.0 + 0.5), (byte)(components[2] * 255.0 + 0.5));
							}
							break;

							case 4:
							{
								color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
							}
							break;
						}
					}
				}

				return color;
			}
			set
			{
				if (value != null)
				{
					if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
					{
						throw new ArgumentOutOfRangeException("BackgroundColor", "BackgroundColor must be Gray, RGB or CMYK.");
					}

					PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mk == null)
					{
						mk = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.MK] = mk;
					}

					PdfCosArray array = new PdfCosArray(value.ComponentArray);
					mk[PdfNames.BG] = array;
				}
				else
				{
					PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mk != null)
					{
						mk[PdfNames.BG] = null;

						if (mk.Count == 0)
						{
							AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the widget annotation's text color.
		/// </summary>
		public PdfColor TextColor
		{
			get
			{
				PdfColor color = null;

				// Parses the operators of the /DA string from the end, so the last colour operator
				// in it wins.
				string daStream = VectorToken.ReduceStream(AnnotationDictionary);
				if (daStream != "")
				{
					string[] words = daStream.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = words.Length - 1; i >= 0; i--)
					{
						switch (words[i])
						{
							case "g":
							{
								// The operand is assumed to come right before the operator. A
								// leading "g" with no operand throws IndexOutOfRangeException.
								color = new PdfGrayColor(double.Parse(words[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture));
							}
							break;

							case "rg":
							{
								// Operands are read backwards, so for "0 0.5 1 rg", b is 1, g is
								// 0.5 and r is 0.
								double b = double.Parse(words[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								double g = double.Parse(words[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
								double r = double.Parse(words[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);

								color = new PdfRgbColor((byte)(r * 255.0 + 0.5), (byte)(g * 255.0 + 0.5), (byte)(b * 255.0 + 0.5));
							}
							break;

							case "k":
							{
								double k = double.Parse(words[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								double y = double.Parse(words[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
								double m = double.Parse(words[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
								double c = double.Parse(words[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture);

								color = new PdfCmykColor(c, m, y, k);
							}
							break;

							case "sc":
							{
								List<double> components = new List<double>();

								// Collects every number directly before "sc". The count then picks
								// gray, RGB or CMYK, and any other count leaves the colour null so
								// the scan goes on.
								for (int j1 = i - 1; j1 >= 0; j1--)
								{
									double val = 0.0;
									if (!double.TryParse(words[j1], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
									{
										break;
									}

									components.Insert(0, val);
								}

								switch (components.Count)
								{
									case 1:
									{
										color = new PdfGrayColor(components[0]);
									}
									break;

									case 3:
									{
										color = new PdfRgbColor((byte)(components[0] * 255.0 + 0.5), (byte)(components[1] * 255.0 + 0.5), (byte)(components[2] * 255.0 + 0.5));
									}
									break;

									case 4:
									{
										color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
									}
									break;
								}
							}
							break;
						}

						// Stops at the first recognised colour found from the end.
						if (color != null)
						{
							break;
						}
					}
				}

				return color;
			}
			set
			{
				if (value != null)
				{
					if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
					{
						throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
					}
				}

				// Rewrites the whole /DA from the current font and the new colour. A null value
				// removes the colour part.
				SetDefaultAppearance(font, value);

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the number of degrees by which the widget annotation is rotated counterclockwise relative to the page. The value must be a multiple of 90.
		/// </summary>
		public override int Rotation
		{
			get
			{
				int rotation = 0;

				PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (mk != null)
				{
					rotation = mk.GetKeyValueAsInt("/R", 0);
				}

				return rotation;
			}
			set
			{
				// Only right-angle rotations are allowed. Any other value throws before /MK is
				// touched.
				if ((value != 0) && (value != 90) && (value != 180) && (value != 270))
				{
					throw new ArgumentOutOfRangeException("Rotation");
				}

				if (value != Rotation)
				{
					PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (mk == null)
					{
						mk = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.MK] = mk;
					}

					mk[PdfNames.R] = new PdfCosNumber(value);

					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets the font of the widget annotation's form.
		/// </summary>
		public PdfFont Font
		{
			get { return font; }
			set
			{
				font = value;

				PdfTrueTypeFont ttFont = font as PdfTrueTypeFont;
				if (ttFont != null)
				{
					// Turns off subsetting, since form text typed later may use glyphs that are
					// not yet known.
					ttFont.SubsetFont = false;
				}

				// Rebuilds /DA from the new font while keeping the colour parsed from the current
				// /DA.
				SetDefaultAppearance(font, TextColor);
				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the font of the widget annotation's appearance.
		/// </summary>
		public PdfFont AppearanceFont
		{
			get { return appearanceFont; }
			set { appearanceFont = value; }
		}

		/// <summary>
		/// Gets or sets the widget's visibility.
		/// </summary>
		public PdfFieldWidgetVisibility Visibility
		{
			get
			{
				PdfFieldWidgetVisibility visibility = PdfFieldWidgetVisibility.Visible;

				// Maps the flags to a level: 0 is hidden, 1 is hidden but printable, 2 is visible
				// but not printable, 3 is visible. Hidden wins over NoView, and NoView wins over
				// Print.
				int value = 3;
				if (Hidden)
				{
					value = 0;
				}
				else if (NoView)
				{
					value = 1;
				}
				else if (Print)
				{
					value = 3;
				}
				else
				{
					value = 2;
				}

				switch (value)
				{
					case 3:
					{
						visibility = PdfFieldWidgetVisibility.Visible;
					}
					break;

					case 2:
					{
						visibility = PdfFieldWidgetVisibility.VisibleNonPrintable;
					}
					break;

					case 1:
					{
						visibility = PdfFieldWidgetVisibility.HiddenPrintable;
					}
					break;

					case 0:
					{
						visibility = PdfFieldWidgetVisibility.Hidden;
					}
					break;
				}

				return visibility;
			}
			set
            {
				// Only the Invisible, Hidden, Print and NoView bits of /F are replaced; Unspecified
				// leaves /F alone.
				if (value != PdfFieldWidgetVisibility.Unspecified)
				{
					AnnotationDictionary[PdfNames.F] = new PdfCosNumber((AnnotationDictionary.GetKeyValueAsInt("/F", 0) & ~0x27) | (int)value);
				}
            }
		}

		/// <summary>
		/// Gets or sets the widget's index in the Fields.Widgets list. This property is just an abstraction layer above the Widgets list. If this property is set, the widget is moved in the list.
		/// </summary>
		internal int Index
		{
			get
			{
				// Counts only widget annotations up to and including this one, so the first widget
				// on the page is 0. The result is -1 when the widget has no page.
				int index = -1;

				if (page != null)
				{
					for (int j = 0; j < page.Annotations.Count; j++)
					{
						if (page.Annotations[j].Type == PdfAnnotationType.Widget)
						{
							index++;
						}

						if (page.Annotations[j] == this)
						{
							break;
						}
					}
				}

				return index;
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}

				int curIndex = Index;
				if ((curIndex != value) && (page != null))
				{
					// The difference in widget positions is turned into a step over all
					// annotations. Non-widget annotations are counted in the step but do not use
					// up moveIndex.
					int moveIndex = value - curIndex;

					int index = 0;

					int pageIndex = page.Annotations.IndexOf(this);
					if (moveIndex < 0)
					{
						for (int j = pageIndex - 1; j >= 0; j--)
						{
							index--;

							if (page.Annotations[j].Type == PdfAnnotationType.Widget)
							{
								moveIndex++;
							}

							if (moveIndex == 0)
							{
								break;
							}
						}
					}
					else
					{
						for (int j = pageIndex + 1; j < page.Annotations.Count; j++)
						{
							index++;

							if (page.Annotations[j].Type == PdfAnnotationType.Widget)
							{
								moveIndex--;
							}

							if (moveIndex == 0)
							{
								break;
							}
						}
					}

					// The offset is relative to the widget's current place in the page's
					// annotation list.
					bool found = page.Annotations.MoveAnnotation(this, index);
				}
			}
		}
        #endregion Public Properties

        #region Public methods
        /// <summary>
        /// Flattens the annotation.
        /// </summary>
        /// <param name="structureElement">The structure element where the annotation will be placed. You can use null if the document is not tagged.</param>
        public override void Flatten(PdfStructureElement structureElement)
        {
            // Flattening in the base class may clear the page, so it is saved first and restored
            // while the field is detached.
            PdfPage tmpPage = Page;

            base.Flatten(structureElement);

            page = tmpPage;
            // When the field has only this widget, the whole field is removed from the page.
            // Otherwise only this widget is dropped from the field.
            if (Field.Widgets.Count == 1)
            {
                bool found = tmpPage.Fields.Remove(Field);
            }
            else
            {
                bool found = Field.Widgets.Remove(this);
            }
            // After flattening, the widget no longer belongs to any page.
            page = null;
        }

		#endregion Public methods

		#region Internal Methods
		/// <summary>
		/// Parses the annotation's font from the default appearance.
		/// </summary>
		internal override void LoadAppearance()
		{
			base.LoadAppearance();

			string value = "";
			double size = 0;
			string daStream = VectorToken.ReduceStream(AnnotationDictionary);
			if (daStream != "")
			{
				// Splits on spaces and line breaks, like the TextColor getter.
				string[] words = daStream.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = words.Length - 1; i >= 0; i--)
				{
					if (words[i] == "Tf")
					{
						// The font name is taken from two tokens before "Tf" and the size from one
						// token before. Later "Tf" occurrences scanned from the end are
						// overwritten by earlier ones.
						if (i - 2 >= 0)
						{
							value = words[i - 2];
						}

						double.TryParse(words[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out size);
					}
				}
			}

			if (value != "")
			{
				PdfCosDictionary df = VectorToken.ProcessQueue(AnnotationDictionary, value);
				if (df != null)
				{
					font = PdfFont.CreateFont(df);
					if (font != null)
					{
						// A size that failed to parse stays 0.
						font.Size = size;
					}
				}
			}
		}


		/// <summary>
		/// Parses the annotation from the additional actions.
		/// </summary>
		internal override void LoadActions()
		{
			base.LoadActions();

			PdfCosDictionary aa = AnnotationDictionary[PdfNames.AA] as PdfCosDictionary;
			if (aa != null)
			{
				InitAdditionalAction(aa, "/Fo", ref focus);
				InitAdditionalAction(aa, "/Bl", ref blur);
			}
		}

		/// <summary>
		/// Serializes the appearance of the annotation into a string.
		/// </summary>
		/// <returns>The string which the appearance was serialized to.</returns>
		internal virtual string BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
			string daFont = "";
			if (font != null)
            {
				// Produces text such as "/F1 12 Tf ". The format keeps at most six decimals and
				// trims trailing zeros.
				daFont = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.BaseFontNameWithoutSubset, font.Size);
            }

			string daColor = "";
			if (color != null)
			{
				// Only 1, 3 or 4 components produce a colour operator. Any other count writes only
				// the font part.
				switch (color.WriteComponents(doubleBuffer, 0))
				{
					case 1:
					{
						daColor = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", doubleBuffer[0]);
					}
					break;

					case 3:
					{
						daColor = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]);
					}
					break;

					case 4:
					{
						daColor = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]);
					}
					break;
				}
			}

			return daFont + daColor;
		}

		/// <summary>
		/// Serializes the appearance of the annotation.
		/// </summary>
		internal void SetDefaultAppearance(PdfFont font, PdfColor color)
		{
			string a = BuildDefaultAppearance(font, color);
			AnnotationDictionary[PdfNames.DA] = new PdfCosString(a);

		
			if (font != null)
			{
				PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
				if (dr == null)
				{
					dr = new PdfCosDictionary();
					AnnotationDictionary[PdfNames.DR] = dr;
				}

				// Replaces the whole /Font resource dictionary in /DR with one that holds only
				// this font.
				PdfCosDictionary withoutAAPattern = new PdfCosDictionary();
				withoutAAPattern[font.BaseFontNameWithoutSubset] = font.FontCosDictionary;
				dr[PdfNames.Font] = withoutAAPattern;
			}
		}

		
		/// <summary>
		/// Serializes a background of the annotation.
		/// </summary>
		/// <param name="appearance">An appearance of the annotation.</param>
		internal virtual void DrawWidgetBackground(PdfAnnotationAppearance appearance)
		{
			PdfColor color = BackgroundColor;
			if (color != null)
			{
				double width = appearance.Width;
				double height = appearance.Height;


				// Fills the full appearance rectangle from the origin.
				WindowScope.WriteMoveTo(appearance.Graphics.CurrentStream.InternalStream, 0, 0);
				WindowScope.WriteLineTo(appearance.Graphics.CurrentStream.InternalStream, width, 0);
				WindowScope.WriteLineTo(appearance.Graphics.CurrentStream.InternalStream, width, height);
				WindowScope.WriteLineTo(appearance.Graphics.CurrentStream.InternalStream, 0, height);
				WindowScope.WriteClosePath(appearance.Graphics.CurrentStream.InternalStream);


				WindowScope.WriteFillColorSpace(appearance.Graphics.CurrentStream.InternalStream, appearance.AddColorSpaceResource(color.ColorSpace));

				int count = color.WriteComponents(doubleBuffer, 0);
				WindowScope.WriteFillColor(appearance.Graphics.CurrentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, count);

				WindowScope.WriteFill(appearance.Graphics.CurrentStream.InternalStream);
			}
		}

		/// <summary>
		/// Serializes a border of the annotation.
		/// </summary>
		/// <param name="appearance">An appearance of the annotation.</param>
		/// <param name="createFreindlyAppearance">A flag indicating whether this widget's amount of space taken by its border must be computed, assuming that the widget does not already have an appearance stream.</param>
		/// <returns>A collection containing 4 elements with the minimum distances from the widget's borders to the contents.</returns>
		internal virtual double[] DrawWidgetBorder(PdfAnnotationAppearance appearance, bool createFreindlyAppearance)
		{
			PdfColor color = BorderColor;
			double width = BorderWidth;
			double left = 0.0;
			double bottom = 0.0;
			double right = 0.0;
			double top = 0.0;

			if (color != null)
			{
				if (width > 0.0)
				{
					double w = appearance.Width;
					double h = appearance.Height;


					// The stroke path is inset by half the width, so a width of 2 in a 100-wide
					// box runs from 1 to 99 and the line stays inside the box.
					WindowScope.WriteMoveTo(appearance.Graphics.CurrentStream.InternalStream, width / 2.0, width / 2.0);
					WindowScope.WriteLineTo(appearance.Graphics.CurrentStream.InternalStream, w - (width / 2.0), width / 2.0);
					WindowScope.WriteLineTo(appearance.Graphics.CurrentStream.InternalStream, w - (width / 2.0), h - (width / 2.0));
					WindowScope.WriteLineTo(appearance.Graphics.CurrentStream.InternalStream, width / 2.0, h - (width / 2.0));
					WindowScope.WriteClosePath(appearance.Graphics.CurrentStream.InternalStream);


					WindowScope.WriteStrokeColorSpace(appearance.Graphics.CurrentStream.InternalStream, appearance.AddColorSpaceResource(color.ColorSpace));

					int count = color.WriteComponents(doubleBuffer, 0);
					WindowScope.WriteStrokeColor(appearance.Graphics.CurrentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, count);

					WindowScope.WriteLineWidth(appearance.Graphics.CurrentStream.InternalStream, width);
					WindowScope.WriteStroke(appearance.Graphics.CurrentStream.InternalStream);

					// The full border width is reported on every side as the inset for the
					// contents. The inset is zero when there is no colour or the width is 0.
					left = width;
					bottom = width;
					right = width;
					top = width;
				}
			}

			return new double[] { left, bottom, right, top };
		}

		#endregion Internal Methods
	}
}
