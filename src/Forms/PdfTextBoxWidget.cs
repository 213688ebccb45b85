/*
 * Generates the normal appearance stream of a text field widget. Align resolves the Q entry from
 * the widget or its parent chain; its setter writes Q on the widget and rebuilds the appearance.
 * CreateAppearanceStream draws the background and border, clips to the area inside the border and
 * optionally draws comb dividers. It then registers fonts in the widget's DR and in the appearance
 * resources, writes DA, and emits text between BT and ET with Td and Tj, either as aligned lines
 * or one character per comb cell. A font of size 0 is sized for drawing and then reset.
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
    /// Widget of a text box field; CreateAppearanceStream rebuilds its normal appearance stream from the field
    /// value, font, colour, alignment and comb settings.
    /// </summary>
    public class PdfTextBoxWidget : PdfFieldWidget
    {
        public PdfTextBoxWidget()
        {
        }

        internal PdfTextBoxWidget(PdfCosDictionary d) : base(d)
        {
        }

        /// <summary>
        /// Null when the widget's field is not a PdfTextBoxField.
        /// </summary>
        internal PdfTextBoxField TextBoxField
        {
            get
            {
                return Field as PdfTextBoxField;
            }
        }

        public PdfStringHorizontalAlign Align
        {
            get
            {
                // A Q value of -1 means absent, and the loop climbs Parent links until some
                // dictionary supplies it. A widget without Q whose parent has Q 2 returns the enum
                // value numbered 2; with no Q anywhere, the result is the enum value 0.
                PdfCosDictionary dictionaryParent = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
                int value = AnnotationDictionary.GetKeyValueAsInt(PdfNames.Q, -1);
                while (value == -1 && dictionaryParent != null)
                {
                    value = dictionaryParent.GetKeyValueAsInt(PdfNames.Q, -1);
                    dictionaryParent = dictionaryParent[PdfNames.Parent] as PdfCosDictionary;

                }
                if (value == -1)
                {
                    value = 0;
                }
                
                return (PdfStringHorizontalAlign)value;
            }
            set
            {
                // The comparison uses the resolved value, so setting the alignment already
                // inherited from a parent writes nothing and rebuilds nothing.
                if (value != Align)
                {
                    // Q is written on the widget's own dictionary and so takes precedence over any
                    // parent's value in the getter.
                    AnnotationDictionary[PdfNames.Q] = new PdfCosNumber((double)(int)value);
                    CreateAppearanceStream();
                }
            }
        }

        internal override void CreateAppearanceStream()
        {
            // With an empty rectangle no appearance is built, and the existing one is left as it
            // was.
            if (RawRectangle.IsEmpty)
            {
                return;
            }
            PdfStandardRectangle rectangle_ = this.RawRectangle;
            int rotate = Rotation;
            double width = rectangle_.Width;
            double height = rectangle_.Height;
            // For quarter-turn rotations the box is built with width and height swapped, and the
            // matrix from CreateRotationMatrix is stored as the appearance's Matrix.
            if (rotate == 90 || rotate == 270 || rotate == -90 || rotate == -270)
            {
                double swap = width;
                width = height;
                height = swap;
            }
            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.ResetContent();
            PdfCosArray matrix_ = this.CreateRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix_;
            DrawWidgetBackground(appearance);
            // The returned array holds the border insets: entries 0 and 2 are taken from the width
            // and entries 1 and 3 from the height, so the clip below covers only the area inside
            // the border.
            double[] swap2 = DrawWidgetBorder(appearance, false);
            WindowScope.WriteRotatedRectangle(appearance.Graphics.CurrentStream.InternalStream, swap2[0], swap2[1], width - swap2[0] - swap2[2], height - swap2[1] - swap2[3], 0.0);
            WindowScope.WriteClip(appearance.Graphics.CurrentStream.InternalStream);
            double unit_ = 0.0;
            // Comb cells divide the full width evenly: width 100 and MaxLength 5 give cells of 20.
            if (TextBoxField.Comb)
            {
                unit_ = width / TextBoxField.MaxLength;
                // Divider lines are drawn only when the field dictionary has an /XFld entry and
                // the border has a left inset; MaxLength - 1 lines separate the cells.
                if ((TextBoxField.FieldDictionary["/XFld"] != null) && (swap2[0] > 0.0))
                {
                    PdfPen recordItem_ = new PdfPen(this.BorderColor, 1.0);
                    for (int i = 1; i < TextBoxField.MaxLength; i++)
                    {
                        appearance.Graphics.DrawLine(recordItem_, (double)i * unit_, 0.0, (double)i * unit_, height);
                    }
                }
            }
            // Without a font, the appearance ends after background, border and comb lines, with no
            // DR, DA or text written.
            if (Font == null)
            {
                return;
            }
            PdfCosDictionary DR_ = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
            if (DR_ == null)
            {
                DR_ = new PdfCosDictionary();
                AnnotationDictionary[PdfNames.DR] = DR_;
            }
            // DR gets a fresh font dictionary holding only Font, replacing any fonts listed there
            // before.
            PdfCosDictionary font_ = new PdfCosDictionary();
            DR_[PdfNames.Font] = font_;
            font_[Font.BaseFontNameWithoutSubset] = Font.FontCosDictionary;
            // DA is built from Font before any auto-sizing, so an auto-size font keeps size 0 in
            // DA even though the text is drawn at a computed size.
            string cosstr_ = this.BuildDefaultAppearance(Font, TextColor);
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(cosstr_);
            string txt_ = TextBoxField.Text ?? "";
            // An appearance font set on the widget is used as it is; it only registers the glyphs
            // of the text.
            PdfFont fontTemp_ = this.appearanceFont;
            if (fontTemp_ == null)
            {
                fontTemp_ = Font;
                PdfTrueTypeFont trueType_ = fontTemp_ as PdfTrueTypeFont;
                if (trueType_ != null)
                {
                    // Any character above 255, or text the TrueType font reports it cannot encode,
                    // moves drawing to the font from CreateParsedFont.
                    bool chnFlag_ = false;
                    for (int i = 0; i < txt_.Length; i++)
                    {
                        if (txt_[i] > 255)
                        {
                            chnFlag_ = true;
                            break;
                        }
                    }
                    if (chnFlag_ || (!trueType_.FontEncoding.ContainsAllChars(txt_)))
                    {
                        fontTemp_ = trueType_.CreateParsedFont();
                        fontTemp_.RegisterUsedGlyphs(txt_);
                    }
                }

            }
            else
            {
                fontTemp_.RegisterUsedGlyphs(txt_);
            }
            // Unlike DR, the appearance's font dictionary is reused if present, so the drawing
            // font is added beside existing entries; ProcSet is then replaced outright.
            PdfCosDictionary resources_ = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources_ == null)
            {
                resources_ = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resources_;
            }
            PdfCosDictionary resFont_ = resources_[PdfNames.Font] as PdfCosDictionary;
            if (resFont_ == null)
            {
                resFont_ = new PdfCosDictionary();
                resources_[PdfNames.Font] = resFont_;
            }
            resFont_[fontTemp_.BaseFontNameWithoutSubset] = fontTemp_.FontCosDictionary;
            PdfCosArray procSet_ = new PdfCosArray();
            procSet_.Add(PdfNames.PDF);
            procSet_.Add(PdfNames.Text);
            procSet_.Add(PdfNames.ImageC);
            procSet_.Add(PdfNames.ImageB);
            procSet_.Add(PdfNames.ImageI);
            resources_[PdfNames.ProcSet] = procSet_;

            // The text sits inside a /Tx marked-content section, the sequence PDF uses for
            // variable text in field appearances.
            FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "/Tx BMC\nBT\n");
            string cosstrTemp_ = this.BuildDefaultAppearance(fontTemp_, TextColor);
            // Font size 0 means auto size. The drawing font is set to 10, and single-line
            // non-empty text is scaled to span width minus 4: text 50 wide at size 10 in a box 104
            // wide gives size 20. Sizes below 4 are raised to 4. If the bounding-box height then
            // reaches the box height, it is scaled to 80 percent of the box: a 1000-unit box at
            // size 20 is 20 high, and a box of 15 gives size 12.
            bool fitFlag_ = Font.Size == 0.0;
            if (fitFlag_)
            {
                fontTemp_.Size = 10.0;
                if ((!TextBoxField.Multiline) && (txt_ != ""))
                {
                    double textlength_ = fontTemp_.GetTextWidth(txt_);
                    double fitSize_ = (width - 4.0) / textlength_;// 宽度自适应
                    fontTemp_.Size = fontTemp_.Size * fitSize_;
                    if (fontTemp_.Size < 4.0)
                    {
                        fontTemp_.Size = 4.0;
                    }
                    double fontHeight_ = (fontTemp_.Metrics.BoundingBox.URY - fontTemp_.Metrics.BoundingBox.LLY) * fontTemp_.Size / 1000.0;
                    if (fontHeight_ >= height)
                    {
                        fontTemp_.Size = fontTemp_.Size * (0.8 * height) / fontHeight_;
                    }
                }
                // The stream's own appearance string is rebuilt so it carries the computed size.
                cosstrTemp_ = this.BuildDefaultAppearance(fontTemp_, TextColor);
            }
            FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, cosstrTemp_);
            FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "\n");
            // In XFA forms the first multiline baseline is placed by the font's scaled ascent
            // instead of by the line pitch.
            bool isXFA_ = (Field.Form != null) && (Field.Form.CosObject[PdfNames.XFA] != null);
            System.Collections.Generic.List<string> textlist_ = null;
            double textheight_ = 0.0;
            // Lines advance by 1.2 times the font size.
            double lineSpaceFactor_ = 1.2f;
            // Multiline text is wrapped to width minus 4, with long words broken. Outside XFA, the
            // first baseline is 2 below the top less one line pitch: height 50 at size 10 gives
            // 36.
            if (TextBoxField.Multiline)
            {
                PdfStringLayoutOptions layout_ = new PdfStringLayoutOptions();
                layout_.Width = width - 4.0;
                layout_.ForceLongWordsWrap = true;
                textlist_ = SolutionEventArgs.DeployIcon(txt_, fontTemp_, layout_);
                if (!isXFA_)
                    textheight_ = height - 2.0 - fontTemp_.Size * lineSpaceFactor_;
                else
                    textheight_ = height - 1.0 - fontTemp_.ScaledAscent;
            }
            else
            {
                textlist_ = new System.Collections.Generic.List<string>(); ;
                textlist_.Add(txt_);
                // Single-line text is centred vertically by its ascent: height 20 and scaled
                // ascent 8 give a baseline of 6.
                textheight_ = (height - fontTemp_.ScaledAscent) / 2.0;

                double lastHeight = 0;
                // With a negative Descent, lastHeight is the descender depth. If it exceeds the
                // centred baseline, the baseline is raised to it; if ascent and descent together
                // exceed the box, the baseline becomes the descender's share of the height.
                if (fontTemp_.Metrics != null && (lastHeight = -fontTemp_.Size * fontTemp_.Metrics.Descent / 1000.0) > textheight_)
                {
                    textheight_ = lastHeight;

                    double capHeight = fontTemp_.Size * fontTemp_.Metrics.Ascent / 1000.0;
                    if (capHeight + lastHeight > height)
                    {
                        textheight_ = height * lastHeight / (capHeight + lastHeight);
                    }

                }
            }

            // A negative baseline, from a box shorter than the text, is replaced by 1.
            if (textheight_ < 0.0)
            {
                textheight_ = 1.0;
            }

            // Td moves are relative to the previous line start. The first move carries the
            // baseline and later ones the negative line pitch, and x is written as the difference
            // from the previous line's x.
            double offsetY_ = textheight_;
            double currentPw = swap2[0] * 2.0;
            double prevPw = 0.0;
            if (!TextBoxField.Comb)
            {
                for (int i = 0; i < textlist_.Count; i++)
                {
                    PdfStringHorizontalAlign align_ = this.Align;
                    switch (align_)
                    {
                        case PdfStringHorizontalAlign.Left:
                        case PdfStringHorizontalAlign.Justified:
                            currentPw = Math.Max(swap2[0] * 2.0, 2.0);
                            break;
                        case PdfStringHorizontalAlign.Center:
                            currentPw = (width - fontTemp_.GetTextWidth(textlist_[i])) / 2.0;
                            break;
                        case PdfStringHorizontalAlign.Right:
                            currentPw = width - (swap2[2] + 2.0) - fontTemp_.GetTextWidth(textlist_[i]);
                            break;
                    }
                    FileHelper.WriteDoubles(appearance.Graphics.CurrentStream.InternalStream, new double[] { currentPw - prevPw, offsetY_ });
                    FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "Td\n");
                    // Trailing CR and LF are dropped from each line before encoding.
                    byte[] dataBuf_ = fontTemp_.EncodeStringOperand(textlist_[i].TrimEnd(new char[] { '\r', '\n' }), false);
                    appearance.Graphics.CurrentStream.InternalStream.Write(dataBuf_, 0, dataBuf_.Length);
                    FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, " Tj\n");
                    prevPw = currentPw;
                    offsetY_ = -fontTemp_.Size * lineSpaceFactor_;
                }
            }
            else
            {// 梳子状文本框
                // Right alignment shifts the characters into the last cells, so MaxLength 8 with 3
                // characters starts at cell 5. Every other alignment starts at cell 0.
                int begInx_ = 0;
                PdfStringHorizontalAlign align_ = this.Align;
                switch (align_)
                {
                    case PdfStringHorizontalAlign.Left:
                        begInx_ = 0;
                        break;
                    case PdfStringHorizontalAlign.Right:
                        begInx_ = TextBoxField.MaxLength - txt_.Length;
                        break;
                }

                currentPw = 0.0;
                for (int i = 0; i < txt_.Length; i++)
                {
                    string char_ = TextBoxField.Text.Substring(i, 1);
                    double textlenth_ = fontTemp_.GetTextWidth(char_);

                    // Each character is centred in its cell: cells of 20, a character 8 wide and
                    // index 2 give x 46. Td receives the difference from the previous character's
                    // x, and a vertical move only for the first character.
                    double x_ = (begInx_ + i) * unit_ + (unit_ - textlenth_) / 2.0;
                    double offx_ = x_ - currentPw;

                    FileHelper.WriteDoubles(appearance.Graphics.CurrentStream.InternalStream, new double[] { offx_, offsetY_ });
                    FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "Td\n");
                    byte[] dataBuf_ = fontTemp_.EncodeStringOperand(txt_.Substring(i, 1), false);
                    appearance.Graphics.CurrentStream.InternalStream.Write(dataBuf_, 0, dataBuf_.Length);
                    FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, " Tj\n");
                    currentPw = x_;
                    offsetY_ = 0.0;
                }
            }
            // Only when the drawing font is Font itself is its size put back to 0, so the next
            // rebuild still auto-sizes; a parsed or appearance font keeps the computed size.
            if (fitFlag_)
            {
                if (Font == fontTemp_)
                {
                    this.Font.Size = 0.0;
                }
            }


            FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "ET\nEMC\n");
            this.appearance.Graphics.CompressAndClose();
        }
    }
}
