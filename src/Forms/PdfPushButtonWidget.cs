/*
 * Models a push-button widget by keeping its looks and settings in the widget's annotation
 * dictionary, under /AP, /MK, /H and /Q. Setters for caption, icon, icon size, icon layout and
 * alignment write their entry and then rebuild the normal appearance. The rollover and down
 * setters only update /AP. LoadAppearance does the reverse: it rebuilds the cached appearance and
 * icon objects from an existing dictionary. CreateAppearanceStream sizes a fresh normal appearance
 * from the widget rectangle and attaches a rotation matrix. It then calls DrawAppearance, which
 * writes the background, border, clip, icon and caption into the content stream.
 */
using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents push button form field widget.
	/// </summary>
	public class PdfPushButtonWidget : PdfFieldWidget
	{
		/// <summary>
		/// The rollover and down looks are cached here, and each setter keeps a matching /R or /D
		/// entry in the /AP dictionary in step with the cache. LoadAppearance fills the cache again
		/// from a loaded dictionary.
		/// </summary>
		PdfAnnotationAppearance rolloverAppearance;
		PdfAnnotationAppearance downAppearance;
		/// <summary>
		/// The icon form XObject, kept in step with the /I entry of /MK.
		/// </summary>
		PdfFormXObject icon;
		/// <summary>
		/// Stays null until an icon is set or loaded, or until IconSize is assigned. It is filled
		/// from the icon's own Width and Height only when it is null or 0 by 0, so a nonzero size
		/// chosen by the caller is kept.
		/// </summary>
		PdfSize iconSize;


		/// <summary>
		/// Initializes new instance of PdfPushButtonWidget class.
		/// </summary>
		public PdfPushButtonWidget()
		{
		}


		/// <summary>
		/// Wraps an existing widget dictionary instead of building a new one, so its entries are
		/// read by the getters and by LoadAppearance.
		/// </summary>
		internal PdfPushButtonWidget(PdfCosDictionary widgetDictionary)
			: base(widgetDictionary)
		{
		}


		/// <summary>
		/// Gets PdfPushButtonField field object.
		/// </summary>
		internal PdfPushButtonField PushButtonField
		{
			get
			{
				// The as cast yields null when the owning field is not a push-button field.
				return Field as PdfPushButtonField;
			}
		}


		/// <summary>
		/// Gets or set an appearance, the appearance to use when the user rolls the cursor into the annotation's active area without pressing the mouse button.
		/// </summary>
		public PdfAnnotationAppearance RolloverAppearance
		{
			get
			{
				return rolloverAppearance;
			}
			set
			{
				// This is a reference comparison, so assigning the same instance again writes
				// nothing.
				if (rolloverAppearance != value)
				{
					rolloverAppearance = value;

					if (rolloverAppearance != null)
					{
						// An /AP value that is not a dictionary is treated as absent and replaced
						// by a new dictionary.
						PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.AP]) as PdfCosDictionary;

						if (dictionary == null)
						{
							dictionary = new PdfCosDictionary();
							AnnotationDictionary[PdfNames.AP] = dictionary;
						}

						// /R holds the appearance's own stream container, so the cached object and
						// the dictionary entry share one stream.
						dictionary[PdfNames.R] = rolloverAppearance.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.AP]) as PdfCosDictionary;

						if (dictionary != null)
						{
							// If clearing /R leaves /AP with no entries, /AP is cleared from the
							// annotation as well.
							dictionary[PdfNames.R] = null;

							if (dictionary.Count == 0)
							{
								AnnotationDictionary[PdfNames.AP] = null;
							}
						}
					}

				}
			}
		}


		/// <summary>
		/// Gets or set an appearance, the appearance to use when the user press the mouse button.
		/// </summary>
		public PdfAnnotationAppearance DownAppearance
		{
			get
			{
				return downAppearance;
			}
			set
			{
				// Mirrors RolloverAppearance, but uses the /D entry.
				if (downAppearance != value)
				{
					downAppearance = value;

					if (downAppearance != null)
					{
						PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.AP]) as PdfCosDictionary;

						if (dictionary == null)
						{
							dictionary = new PdfCosDictionary();
							AnnotationDictionary[PdfNames.AP] = dictionary;
						}

						dictionary[PdfNames.D] = downAppearance.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.AP]) as PdfCosDictionary;

						if (dictionary != null)
						{
							dictionary[PdfNames.D] = null;

							if (dictionary.Count == 0)
							{
								AnnotationDictionary[PdfNames.AP] = null;
							}
						}
					}

				}
			}
		}


		/// <summary>
		/// Gets or sets the annotation's highlighting mode, the visual effect to be used when the mouse button is pressed while the tool is inside the annotation's active area.
		/// </summary>
		public PdfPushButtonHighlightMode HighlightMode
		{
			get
			{
				PdfPushButtonHighlightMode mode = PdfPushButtonHighlightMode.None;

				// The name is compared with its leading slash. A missing /H, or any value other
				// than /I, /O or /P, reads as None.
				string highlight = AnnotationDictionary.GetKeyValueAsString("/H", "");

				if (highlight == "/I")
				{
					mode = PdfPushButtonHighlightMode.Invert;
				}
				else if (highlight == "/O")
				{
					mode = PdfPushButtonHighlightMode.Outline;
				}
				else if (highlight == "/P")
				{
					mode = PdfPushButtonHighlightMode.Push;
				}

				return mode;
			}
			set
			{
				// Writes a slash plus the first letter of the enum name: Invert gives /I, Outline
				// /O, Push /P and None /N. The appearance is not redrawn here.
				AnnotationDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
			}
		}


		/// <summary>
		/// Gets or set the text that shall be displayed when the push button's parent is a  drop-down.
		/// </summary>
		public string Caption
		{
			get
			{
				string caption = "";

				PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

				if (dictionary != null)
				{
					// The caption is read from /CA inside the /MK dictionary. A missing /MK or /CA
					// gives an empty string.
					caption = dictionary.GetKeyValueAsString("/CA", "");
				}

				return caption;
			}
			set
			{
				// A null or empty caption removes /CA, and /MK is cleared too if that leaves it
				// empty.
				if (!string.IsNullOrEmpty(value))
				{
					PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

					if (dictionary == null)
					{
						dictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.MK] = dictionary;
					}

					dictionary[PdfNames.CA] = new PdfCosString(value);
				}
				else
				{
					PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

					if (dictionary != null)
					{
						dictionary[PdfNames.CA] = null;

						if (dictionary.Count == 0)
						{
							AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}

				// The redraw runs on every assignment, even when the caption is unchanged.
				CreateAppearanceStream();
			}
		}


		/// <summary>
		/// Gets or sets the icon that shall be displayed when the push button's parent is a  drop-down.
		/// </summary>
		public PdfFormXObject Icon
		{
			get
			{
				return icon;
			}
			set
			{
				if (icon != value)
				{
					icon = value;

					if (icon != null)
					{
						// For example, if IconSize was first set to 16 by 16, a later 100 by 50
						// icon is still drawn at 16 by 16.
						if (iconSize == null || (iconSize.Height == 0 && iconSize.Width == 0))
						{
							iconSize = new PdfSize(icon.Width, icon.Height);
						}

						PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

						if (dictionary == null)
						{
							dictionary = new PdfCosDictionary();
							AnnotationDictionary[PdfNames.MK] = dictionary;
						}

						dictionary[PdfNames.I] = value.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

						if (dictionary != null)
						{
							dictionary[PdfNames.I] = null;

							if (dictionary.Count == 0)
							{
								AnnotationDictionary[PdfNames.MK] = null;
							}
						}
					}
					// Unlike Caption, the redraw happens only when a different icon instance is
					// assigned.
					CreateAppearanceStream();
				}
			}
		}


		/// <summary>
		/// Gets or sets the size in points of icon that shall be displayed when the push button's parent is a  drop-down.
		/// </summary>
		public PdfSize IconSize
		{
			get
			{
				return iconSize;
			}
			set
			{
				// The appearance is rebuilt only when the new size compares unequal to the old
				// one.
				if (iconSize != value)
				{
					iconSize = value;
					CreateAppearanceStream();
				}
			}
		}


		/// <summary>
		/// Gets or sets the layout mode of icon that shall be displayed when the push button's parent is a  drop-down.
		/// </summary>
		public PdfPushButtonIconLayout IconLayout
		{
			get
			{
				PdfPushButtonIconLayout mode = PdfPushButtonIconLayout.NoIcon;

				PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

				if (dictionary != null)
				{
					// /TP is cast straight to the enum. A missing /TP reads as 0, and a missing
					// /MK reads as NoIcon.
					mode = (PdfPushButtonIconLayout)dictionary.GetKeyValueAsInt("/TP", 0);
				}

				return mode;
			}
			set
			{
				// The comparison goes through the getter, so assigning the current layout touches
				// neither /MK nor the appearance.
				if (IconLayout != value)
				{
					PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

					if (dictionary == null)
					{
						dictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.MK] = dictionary;
					}

					dictionary[PdfNames.TP] = new PdfCosNumber((int)value);
					CreateAppearanceStream();
				}

			}
		}


		/// <summary>
		/// Gets or sets the horizontal alignment of the field value. 
		/// </summary>
		public PdfStringHorizontalAlign Align
		{
			get
			{
				// When /Q is absent, the value reads as the enum member numbered 1.
				return (PdfStringHorizontalAlign)AnnotationDictionary.GetKeyValueAsInt("/Q", 1);
			}
			set
			{
				if (value != Align)
				{
					AnnotationDictionary[PdfNames.Q] = new PdfCosNumber((int)value);
					CreateAppearanceStream();
				}
			}
		}


		internal override void LoadAppearance()
		{
			// The base class loads first, and then its appearance is replaced below by a wrapper
			// over the /N stream.
			base.LoadAppearance();

			PdfCosDictionary dictionary = (AnnotationDictionary[PdfNames.AP]) as PdfCosDictionary;

			if (dictionary != null)
			{
				PdfCosStream normalStream = (dictionary[PdfNames.N]) as PdfCosStream;

				if (normalStream != null)
				{
					appearance = new PdfAnnotationAppearance(normalStream);
				}

				PdfCosStream rolloverStream = (dictionary[PdfNames.R]) as PdfCosStream;

				if (rolloverStream != null)
				{
					// The fields are assigned directly instead of through the setters, so loading
					// does not rewrite /AP.
					rolloverAppearance = new PdfAnnotationAppearance(rolloverStream);
				}

				PdfCosStream downStream = (dictionary[PdfNames.D]) as PdfCosStream;

				if (downStream != null)
				{
					downAppearance = new PdfAnnotationAppearance(downStream);
				}
			}

			PdfCosDictionary characteristics = (AnnotationDictionary[PdfNames.MK]) as PdfCosDictionary;

			if (characteristics != null)
			{
				PdfCosStream iconStream = (characteristics[PdfNames.I]) as PdfCosStream;

				if (iconStream != null)
				{
					// The icon field is assigned directly, so loading neither rewrites /MK nor
					// triggers CreateAppearanceStream.
					icon = new PdfFormXObject(iconStream);

					if (iconSize == null || (iconSize.Height == 0 && iconSize.Width == 0))
					{
						iconSize = new PdfSize(icon.Width, icon.Height);
					}
				}
			}
		}


		internal override void CreateAppearanceStream()
		{
			// With an empty rectangle no appearance is built, and the current one is left as it
			// was.
			if (RawRectangle.IsEmpty)
			{
				return;
			}

			var rectangle = RawRectangle;
			int rotation = this.Rotation;
			double width = rectangle.Width;
			double height = rectangle.Height;

			// Quarter-turn rotations swap the box, so a 100 by 20 rectangle at rotation 90 gets a
			// 20 by 100 appearance.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double temp = width;
				width = height;
				height = temp;
			}

			PdfAnnotationAppearance normalAppearance = new PdfAnnotationAppearance(width, height);
			NormalAppearance = normalAppearance;
			NormalAppearance.Graphics.ResetContent();
			PdfCosArray matrix = CreateRotationMatrix();
			// The rotation matrix is stored as /Matrix on the appearance stream before anything is
			// drawn.
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

			// Passing "/N" means DrawWidgetBorder gets false for its pressed flag, since only "/D"
			// selects the down border.
			DrawAppearance(appearance, "/N");

		}


		/// <summary>
		/// This draws the background and border first and then clips to the inner area, so that the
		/// caption and icon cannot paint over the border. When there is no font or no caption,
		/// only the icon is drawn, centred, before the graphics are closed.
		/// </summary>
		void DrawAppearance(PdfAnnotationAppearance buttonAppearance, string appearanceState)
		{
			double width = buttonAppearance.Width;
			double height = buttonAppearance.Height;

			DrawWidgetBackground(buttonAppearance);

			// From their use below, the edge widths read as left, bottom, right and top. For a 100
			// by 20 box with all edges 2, the clip rectangle sits at (2,2) and is 96 by 16.
			double[] edgeWidths = DrawWidgetBorder(buttonAppearance, appearanceState == "/D");
			WindowScope.WriteRotatedRectangle(buttonAppearance.Graphics.CurrentStream.InternalStream, edgeWidths[0], edgeWidths[1], width - edgeWidths[0] - edgeWidths[2], height - edgeWidths[1] - edgeWidths[3], 0);
			WindowScope.WriteClip(buttonAppearance.Graphics.CurrentStream.InternalStream);

			// content
			string caption = Caption;

			if (Font == null || string.IsNullOrEmpty(caption))
			{
				// The icon needs a positive size and a layout other than NoIcon. A 16 by 16 icon
				// in a 40 by 30 box lands at (12,7).
				if (icon != null && iconSize.Width > 0 && iconSize.Height > 0 && IconLayout != PdfPushButtonIconLayout.NoIcon)
				{
					buttonAppearance.Graphics.DrawFormXObject(icon, (width - iconSize.Width) / 2, (height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
				}

				buttonAppearance.Graphics.CompressAndClose();
				return;
			}

			// When appearanceFont is set it takes precedence over Font. The chosen font is the one
			// registered, put in the resources and used to encode the caption.
			PdfFont font = appearanceFont != null ? appearanceFont : Font;

			// The caption's glyphs are registered with the font before the caption is encoded
			// further down.
			font.RegisterUsedGlyphs(caption);

			PdfCosDictionary resources = buttonAppearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				buttonAppearance.ContentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary fonts = (resources[PdfNames.Font]) as PdfCosDictionary;

			if (fonts == null)
			{
				fonts = new PdfCosDictionary();
				resources[PdfNames.Font] = fonts;
			}

			// The font resource is keyed by the base font name without its subset prefix.
			fonts[font.BaseFontNameWithoutSubset] = font.FontCosDictionary;

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);
			procSet.Add(PdfNames.Text);
			procSet.Add(PdfNames.ImageC);
			procSet.Add(PdfNames.ImageB);
			procSet.Add(PdfNames.ImageI);
			// The /ProcSet array is rebuilt and replaced on every draw.
			resources[PdfNames.ProcSet] = procSet;

			// BT opens the text object, which the ET near the end closes.
			FileHelper.BatchBuildStream(buttonAppearance.Graphics.CurrentStream.InternalStream, "BT\n");

			string fontOperator = BuildDefaultAppearance(font, TextColor);

			// A size of 0 is replaced by 10 on the font object itself, and the operator is built
			// again with that size.
			if (font.Size == 0)
			{
				font.Size = 10;

				fontOperator = BuildDefaultAppearance(font, TextColor);
			}

			FileHelper.BatchBuildStream(buttonAppearance.Graphics.CurrentStream.InternalStream, fontOperator);
			FileHelper.BatchBuildStream(buttonAppearance.Graphics.CurrentStream.InternalStream, "\n");

			// The baseline is centred on the ascent: height 20 and ascent 8 give 6. A negative
			// result is clamped to 1.
			double textY = (height - this.Font.ScaledAscent) / 2;

			if (textY < 0)
			{
				textY = 1;
			}

			// This starting value survives only for alignments that the switch below does not
			// list.
			double textX = (width - (edgeWidths[0] + 2) - (edgeWidths[1] + 2) - Font.GetTextWidth(caption)) / 2;

			switch (Align)
			{
				case PdfStringHorizontalAlign.Left:
				case PdfStringHorizontalAlign.Justified:
					// The text is indented twice the left edge, with at least 2: an edge of 1
					// gives 2, and an edge of 3 gives 6.
					textX = Math.Max(edgeWidths[0] * 2, 2);
					break;

				case PdfStringHorizontalAlign.Center:
					// Centring uses the whole width and ignores the borders: width 100 and text 40
					// give 30.
					textX = (width - Font.GetTextWidth(caption)) / 2;
					break;

				case PdfStringHorizontalAlign.Right:
					// The text is right-aligned inside the right edge plus 2: width 100, edge 2
					// and text 40 give 56.
					textX = width - (edgeWidths[2] + 2) - Font.GetTextWidth(caption);
					break;
			}

			// icon
			if (icon != null && iconSize.Width > 0)
			{
				if (iconSize.Height > 0)
				{
					switch (IconLayout)
					{
						case PdfPushButtonIconLayout.NoIcon:
							break;

						case PdfPushButtonIconLayout.IconTop:
							// The icon and one ascent line are centred as a pair. Height 60,
							// ascent 8 and icon 20 put the icon at y 16 and the text at y 45.
							var topIconY = (height - Font.ScaledAscent - iconSize.Height) / 2;
							buttonAppearance.Graphics.DrawFormXObject(icon, (buttonAppearance.Width - iconSize.Width) / 2, topIconY, iconSize.Width, iconSize.Height);
							textY = topIconY + iconSize.Height + this.Font.ScaledAscent + 1;
							break;

						case PdfPushButtonIconLayout.IconBottom:
							// With the same numbers, the icon goes to y 25 and the text to y 17.
							var bottomIconY = (height - Font.ScaledAscent - iconSize.Height) / 2 + Font.ScaledAscent + 1;
							buttonAppearance.Graphics.DrawFormXObject(icon, (buttonAppearance.Width - iconSize.Width) / 2, bottomIconY, iconSize.Width, iconSize.Height);
							textY = bottomIconY - Font.ScaledAscent;
							break;

						case PdfPushButtonIconLayout.IconLeft:
							// In the left and right layouts the icon is centred vertically, and
							// its horizontal place depends on Align.
							var leftIconY = (height - iconSize.Height) / 2;

							switch (Align)
							{
								case PdfStringHorizontalAlign.Left:
								case PdfStringHorizontalAlign.Justified:
									buttonAppearance.Graphics.DrawFormXObject(icon, textX, leftIconY, iconSize.Width, iconSize.Height);
									// The text moves past the icon plus 1 point: a textX of 2 with
									// a 16-wide icon gives 19.
									textX = textX + iconSize.Width + 1;
									break;

								case PdfStringHorizontalAlign.Center:
									// The icon straddles the centred start, and the text then
									// moves right by half the icon width plus 1.
									buttonAppearance.Graphics.DrawFormXObject(icon, textX - iconSize.Width / 2, leftIconY, iconSize.Width, iconSize.Height);
									textX = textX + iconSize.Width / 2 + 1;
									break;

								case PdfStringHorizontalAlign.Right:
									// The icon goes just left of the right-aligned text, and textX
									// is left unchanged.
									buttonAppearance.Graphics.DrawFormXObject(icon, textX - iconSize.Width - 1, leftIconY, iconSize.Width, iconSize.Height);
									break;
							}

							break;

						case PdfPushButtonIconLayout.IconRight:
							var rightIconY = (height - iconSize.Height) / 2;

							switch (Align)
							{
								case PdfStringHorizontalAlign.Left:
								case PdfStringHorizontalAlign.Justified:
									// The icon is drawn 1 point after the end of the caption.
									buttonAppearance.Graphics.DrawFormXObject(icon, textX + Font.GetTextWidth(caption) + 1, rightIconY, iconSize.Width, iconSize.Height);
									break;

								case PdfStringHorizontalAlign.Center:
									// The text moves left by half the icon width, so the caption
									// and icon stay roughly centred together.
									textX -= iconSize.Width / 2;
									buttonAppearance.Graphics.DrawFormXObject(icon, textX + Font.GetTextWidth(caption) + 1, rightIconY, iconSize.Width, iconSize.Height);
									break;

								case PdfStringHorizontalAlign.Right:
									// The text moves left by the full icon width, making room for
									// the icon at the right.
									textX -= iconSize.Width;
									buttonAppearance.Graphics.DrawFormXObject(icon, textX + Font.GetTextWidth(caption) + 1, rightIconY, iconSize.Width, iconSize.Height);
									break;
							}

							break;

						case PdfPushButtonIconLayout.IconOnly:
						case PdfPushButtonIconLayout.IconOverlay:
							// Both layouts centre the icon in the full box. For IconOverlay the
							// caption is still drawn below, on top of the icon.
							buttonAppearance.Graphics.DrawFormXObject(icon, (buttonAppearance.Width - iconSize.Width) / 2, (buttonAppearance.Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
							break;

					}
				}

			}

			// In the IconOnly layout the text object is opened with BT but gets no Td or Tj.
			if (IconLayout != PdfPushButtonIconLayout.IconOnly)
			{
				// Td moves the text origin to (textX, textY), and the encoded caption is then
				// shown with Tj.
				FileHelper.WriteDoubles(buttonAppearance.Graphics.CurrentStream.InternalStream, new double[] { textX, textY });

				FileHelper.BatchBuildStream(buttonAppearance.Graphics.CurrentStream.InternalStream, "Td\n");

				byte[] encodedCaption = font.EncodeStringOperand(caption, false);
				buttonAppearance.Graphics.CurrentStream.InternalStream.Write(encodedCaption, 0, encodedCaption.Length);

				FileHelper.BatchBuildStream(buttonAppearance.Graphics.CurrentStream.InternalStream, " Tj\n");
			}

			// ET closes the text object, and CompressAndClose then finishes the appearance stream.
			FileHelper.BatchBuildStream(buttonAppearance.Graphics.CurrentStream.InternalStream, "ET\n");

			buttonAppearance.Graphics.CompressAndClose();
		}
	}
}
