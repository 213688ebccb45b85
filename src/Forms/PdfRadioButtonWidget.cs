using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents the radio button widget.
	/// </summary>
	public class PdfRadioButtonWidget : PdfCheckWidget
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRadioButtonWidget"/> class.
		/// </summary>
		public PdfRadioButtonWidget()
		{
			// set default values
			AnnotationDictionary[PdfNames.Type] = PdfNames.Annot;
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;
			AnnotationDictionary[PdfNames.H] = PdfNames.I;
			AnnotationDictionary[PdfNames.AS] = PdfNames.Off;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);

			PdfCosDictionary onAppearanceDictionary = new PdfCosDictionary();
			// The Yes state is registered under /N with a null value, so the on-state name exists
			// before any appearance stream is built.
			onAppearanceDictionary[PdfNames.Yes] = PdfCosNull.SharedInstance;
			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = onAppearanceDictionary;
			AnnotationDictionary[PdfNames.AP] = appearanceDictionary;

			Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1);
			TextColor = new PdfRgbColor(0, 0, 0);

			CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
			UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
		}

		internal PdfRadioButtonWidget(PdfCosDictionary dictionary)
			:base(dictionary)
		{
		}

		internal override void DrawWidgetBackground(PdfAnnotationAppearance appearance)
		{
			PdfColor backgroundColor = BackgroundColor;
			if (backgroundColor != null)
			{				
				PdfBrush brush = new PdfBrush(backgroundColor);
				if (CheckStyle == PdfCheckStyle.Circle)
				{
					appearance.Graphics.DrawEllipse(brush, 0, 0, appearance.Width, appearance.Height);
				}
				else
				{
					appearance.Graphics.DrawRectangle(brush, 0, 0, appearance.Width, appearance.Height);
				}
			}
		}

		internal override double[] DrawWidgetBorder(PdfAnnotationAppearance appearance, bool isOn)
		{
			PdfColor borderColor = BorderColor;

			double borderWidth = BorderWidth;
			// Width and color fill in each other: a color with no width gets width 1, and a width
			// with no color gets black. So a border is drawn unless the width is 0 and no color is
			// set; in that case all paddings stay 0.
			if (borderWidth == 0)
			{
				if (borderColor != null)
				{
					borderWidth = 1;
				}
			}
			if ((borderWidth != 0) && (borderColor == null))
			{
				borderColor = new PdfRgbColor(0, 0, 0);
			}

			double padding = 0;
			double paddingFromLeft = 0;
			double paddingFromBottom = 0;
			double paddingFromRight = 0;

			if (borderColor != null)
			{
				PdfPen pen = new PdfPen(borderColor, borderWidth);
				if (CheckStyle == PdfCheckStyle.Circle)
				{
					// The stroke is centered on the path, so the shape is inset by half the width
					// to keep it inside the box. For a 20x20 appearance with width 2, the ellipse
					// sits at (1,1) with size 18x18.
					appearance.Graphics.DrawEllipse(pen, borderWidth / 2, borderWidth / 2, appearance.Width - borderWidth, appearance.Height - borderWidth);
				}
				else
				{
					appearance.Graphics.DrawRectangle(pen, borderWidth / 2, borderWidth / 2, appearance.Width - borderWidth, appearance.Height - borderWidth);
				}

				padding = borderWidth;
				paddingFromLeft = paddingFromRight = paddingFromBottom = padding;
			}
			
			// Order is padding, bottom, left, right; when a border is drawn, all four equal its
			// width.
			return new double[] { padding, paddingFromBottom, paddingFromLeft, paddingFromRight };
		}
	}
}
