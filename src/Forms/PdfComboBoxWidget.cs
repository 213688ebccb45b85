/*
 * Builds the normal appearance for a combo box widget from its rectangle, rotation, border and
 * owning field. The appearance is sized and rotated first, then background and border are drawn
 * and output is clipped to the inner box. Only when a font is set and the field has a selection
 * does it register the font and write the selected item's name as a single text line.
 */
namespace Mivoza.Pdf.Forms
{
	using Core;
	using Core.Cos;
	using Graphics;
	using NetStandard;
	using System;

	/// <summary>
	/// Represents combo box field widget.
	/// </summary>
	public class PdfComboBoxWidget : PdfFieldWidget
	{
		#region PdfComboBoxWidget()

		/// <summary>
		/// Initializes new instance of PdfComboBoxWidget.
		/// </summary>
		public PdfComboBoxWidget()
		{
		}

		#endregion

		#region PdfComboBoxWidget(PdfCosDictionary widgetDictionary)

		internal PdfComboBoxWidget(PdfCosDictionary widgetDictionary)
			: base(widgetDictionary)
		{ }

		#endregion

		#region FieldBase

		/// <summary>
		/// Returns null when the owning Field is not a PdfComboBoxField.
		/// </summary>
		internal PdfComboBoxField ComboBoxField
		{
			get { return Field as PdfComboBoxField; }
		}

		#endregion

		#region CreateAppearanceStream()

		internal override void CreateAppearanceStream()
		{
			// An empty rectangle produces no appearance at all, and any existing one is left
			// untouched.
			if (RawRectangle.IsEmpty == true)
			{
				return;
			}

			PdfStandardRectangle rect = RawRectangle;
			int rotation = Rotation;

			double width = rect.Width;
			double height = rect.Height;

			// Quarter turns swap the box's sides, so a 100 by 20 widget rotated 90 degrees gets a
			// 20 by 100 appearance.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double temp = width;
				width = height;
				height = temp;
			}

			this.NormalAppearance = new Annotations.PdfAnnotationAppearance(width, height);
			this.NormalAppearance.Graphics.ResetContent();

			PdfCosArray pdfCosNumberArray = CreateRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = pdfCosNumberArray;

			DrawWidgetBackground(appearance);

			double[] contentRect = DrawWidgetBorder(appearance, false);

			// The clip box is inset by the border widths returned above. For example, width 100
			// with insets of 1 on each side gives a 98-wide box starting at x = 1.
			WindowScope.WriteRotatedRectangle(appearance.Graphics.CurrentStream.InternalStream, contentRect[0], contentRect[1], width - contentRect[0] - contentRect[2], height - contentRect[1] - contentRect[3], 0);

			WindowScope.WriteClip(appearance.Graphics.CurrentStream.InternalStream);

			// Without a font or a selection, the stream holds only the background, border and
			// clip.
			if (Font != null && ComboBoxField.SelectedIndex != -1)
			{
				PdfCosDictionary drDict = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
				if (drDict == null)
				{
					drDict = new PdfCosDictionary();
					AnnotationDictionary[PdfNames.DR] = drDict;
				}

				PdfCosDictionary fontDict = new PdfCosDictionary();
				// The /DR font dictionary is replaced with a new one holding just this font, while
				// the appearance's /Resources font dictionary below is reused and extended.
				drDict[PdfNames.Font] = fontDict;
				fontDict[Font.BaseFontNameWithoutSubset] = Font.FontCosDictionary;

				string da = BuildDefaultAppearance(Font, TextColor);
				AnnotationDictionary[PdfNames.DA] = new PdfCosString(da);

				// Create /Resources.
				PdfCosDictionary resDict = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
				if (resDict == null)
				{
					resDict = new PdfCosDictionary();
					appearance.ContentStreamContainer[PdfNames.Resources] = resDict;
				}

				PdfCosDictionary fontDict2 = resDict[PdfNames.Font] as PdfCosDictionary;
				if (fontDict2 == null)
				{
					fontDict2 = new PdfCosDictionary();
					resDict[PdfNames.Font] = fontDict2;
				}

				fontDict2[Font.BaseFontNameWithoutSubset] = Font.FontCosDictionary;

				// Add procedure set.
				PdfCosArray procSetArray = new PdfCosArray();
				procSetArray.Add(PdfNames.PDF);
				procSetArray.Add(PdfNames.Text);
				procSetArray.Add(PdfNames.ImageC);
				procSetArray.Add(PdfNames.ImageB);
				procSetArray.Add(PdfNames.ImageI);

				resDict[PdfNames.ProcSet] = procSetArray;

				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "/Tx BMC\nBT\n");

				// Format font config.
				string daStream = BuildDefaultAppearance(Font, TextColor);
				// A size of 0 is swapped for 10 only while the operator string is built, then
				// restored, so the font object keeps its size.
				if (Font.Size == 0)
				{
					Font.Size = 10;
					daStream = BuildDefaultAppearance(Font, TextColor);
					Font.Size = 0;
				}

				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, daStream);
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "\n");

				// Centers the baseline vertically: height 20 with a scaled ascent of 8 gives 6. A
				// negative result (ascent taller than the box) falls back to 1.
				double txy = (height - Font.ScaledAscent) / 2;
				if (txy < 0)
				{
					txy = 1;
				}

				// Indents the text by twice the left inset, but never less than 2.
				double txx = Math.Max(contentRect[0] * 2, 2);

				FileHelper.WriteDoubles(appearance.Graphics.CurrentStream.InternalStream, new double[] { txx, txy });
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "Td\n");

				byte[] selectedItemText = Font.EncodeStringOperand(ComboBoxField.SelectedItem.Name, false);
				appearance.Graphics.CurrentStream.InternalStream.Write(selectedItemText, 0, selectedItemText.Length);

				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, " Tj\n");
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "ET\nEMC\n");

				appearance.Graphics.CompressAndClose();
			}
		}

		#endregion

	}
}
