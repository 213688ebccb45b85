/*
 * Draws the normal appearance of a signature widget from its field's signature, as text lines for
 * contact info, reason, location and signing time. These lines go into a form XObject, which is
 * nested with an empty form in a 100x100 form and stretched over the widget rectangle. Nothing is
 * drawn when the field has no signature.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents the widget of a signature field.
	/// </summary>
	public class PdfSignatureWidget : PdfFieldWidget
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSignatureWidget"/> class.
		/// </summary>
		public PdfSignatureWidget()
			: base()
		{
		}

		internal PdfSignatureWidget(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		/// <summary>
		/// The as-cast gives null when the owning field is not a PdfSignatureField.
		/// </summary>
		internal PdfSignatureField SignatureField
		{
			get
			{
				return Field as PdfSignatureField;
			}
		}

		internal override void CreateAppearanceStream()
		{
			// With no signature the existing appearance is left untouched;
			// PdfSignatureField.CreateAppearance clears it itself in that case.
			if (SignatureField.Signature == null)
			{
				return;
			}

			PdfStandardRectangle rect = RawRectangle;

			int rotation = Rotation;

			double formWidth = rect.Width;
			double formHeight = rect.Height;

			// Quarter turns swap the sides: a 200x50 rectangle rotated 90 gives a 50x200
			// appearance.
			if ((rotation == 90) || (rotation == 270) || (rotation == -90) || (rotation == -270))
			{
				double t = formWidth;
				formWidth = formHeight;
				formHeight = t;
			}

			NormalAppearance = new PdfAnnotationAppearance(formWidth, formHeight);
			
			// A zero-sized rectangle keeps the new, empty appearance.
			if ((formWidth == 0) || (formHeight == 0))
			{
				return;
			}

			// The rotation matrix becomes the stream's /Matrix, turning the unrotated drawing to
			// the widget's rotation.
			PdfCosArray m = this.CreateRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = m;
	
			// draw txt content

			PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

			PdfBrush brush = new PdfBrush(TextColor != null ? TextColor : new PdfRgbColor(0, 0, 0));

			// Absent parts give empty lines, which are skipped below without leaving gaps.
			string line1 = string.IsNullOrEmpty(SignatureField.Signature.ContactInfo) ? "" : "Digitally signed by " + SignatureField.Signature.ContactInfo;
			string line2 = string.IsNullOrEmpty(SignatureField.Signature.Reason) ? "" : "Reason: " + SignatureField.Signature.Reason;
			string line3 = string.IsNullOrEmpty(SignatureField.Signature.Location) ? "" : "Location: " + SignatureField.Signature.Location;
			string line4 = "";

			PdfCosString modDate = SignatureField.Signature.CosDictionary[PdfNames.M] as PdfCosString;
			if (modDate != null)
			{
				line4 = string.Format(CultureInfo.InvariantCulture, "{0}", QueueOptions.ParsePdfDate(modDate.Value));
			}

			double width1 = font.GetTextWidth(line1);
			double width2 = font.GetTextWidth(line2);
			double width3 = font.GetTextWidth(line3);
			double width4 = font.GetTextWidth(line4);

			// Text is drawn at x=1, so 2 adds one unit on each side; for widest lines of 80 and 60
			// the form is 82 wide.
			double width = Math.Max(Math.Max(Math.Max(width1, width2), width3), width4) + 2;

			PdfFormXObject nText = new PdfFormXObject(width, 40);
			nText.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n2");

			// Each present line moves down 10, the font size; the fixed height of 40 fits all
			// four. With only reason and location set, they land at y=1 and y=11.
			double y = 1;

			if (line1 != "")
			{
				nText.Graphics.DrawString(line1, font, brush, 1, y);
				y += 10;
			}

			if (line2 != "")
			{
				nText.Graphics.DrawString(line2, font, brush, 1, y);
				y += 10;
			}

			if (line3 != "")
			{
				nText.Graphics.DrawString(line3, font, brush, 1, y);
				y += 10;
			}

			if (line4 != "")
			{
				nText.Graphics.DrawString(line4, font, brush, 1, y);
				y += 10;
			}

			// This form holds no content and is drawn beneath the text form.
			PdfFormXObject nForm = new PdfFormXObject(width, 40);
			nForm.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n0");

			// Both forms are drawn into a 100x100 box, and that box is drawn at the widget size,
			// so the text is stretched to fill the widget.
			PdfFormXObject n = new PdfFormXObject(100, 100);
			n.Graphics.DrawFormXObject(nForm, 0, 0, n.Width, n.Height);
			n.Graphics.DrawFormXObject(nText, 0, 0, n.Width, n.Height);

			appearance.Graphics.DrawFormXObject(n, 0, 0, formWidth, formHeight);
		}
	}
}
