using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF push button field.
	/// </summary>
	public class PdfPushButtonField : PdfField
	{
		/// <summary>
		/// Creates new instance of the <see cref="PdfPushButtonField"/> class.
		/// </summary>
		/// <param name="name">Name of the field.</param>
		public PdfPushButtonField(string name)
			: base(name)
		{
			ValidateFieldName(name);
			// set field type
			Type = PdfFieldType.PushButton;
			FieldDictionary[PdfNames.FT] = PdfNames.Btn;
			// Bit 17 of the field flags (1 << 16) marks the button as a push button, not a check
			// box or radio button.
			FieldDictionary[PdfNames.Ff] = new PdfCosNumber(1 << 16);
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.H] = PdfNames.I;
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			// Annotation flag 4 is the Print flag, so the button is printed.
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			FieldDictionary[PdfNames.T] = new PdfCosString(name);

			// Create border style dictionary
			PdfCosDictionary bsDictionary = new PdfCosDictionary();
			bsDictionary[PdfNames.S] = PdfNames.S; //this means solid line border
			bsDictionary[PdfNames.W] = new PdfCosNumber(1);
			FieldDictionary[PdfNames.BS] = bsDictionary;

			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			LoadWidgets();
			// Widgets[0] only exists after LoadWidgets, so these settings must follow that call.
			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		/// <summary>
		/// Creates push button field from an existing field dictionary.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="fieldDictionary"></param>
		/// <param name="isNamed"></param>
		internal PdfPushButtonField(string fieldName, PdfCosDictionary fieldDictionary, bool isNamed)
			: base(fieldName)
		{
			// set field type
			Type = PdfFieldType.PushButton;
			FieldDictionary = fieldDictionary;
			if (isNamed)
			{
				name = fieldName;
				TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);
			}

			LoadWidgets();
		}

		/// <summary>
		/// Gets or sets caption of the push button.
		/// </summary>
		public string Caption
		{
			// Assumes the first widget is a PdfPushButtonWidget; any other widget type gives a
			// null reference.
			get { return (this.Widgets[0] as PdfPushButtonWidget).Caption; }
			set { (this.Widgets[0] as PdfPushButtonWidget).Caption = value; }
		}

		public override string AlternateName
		{
			get
			{
				string alt = base.AlternateName;
				// Falls back to the caption only for an empty string; a null alternate name is
				// returned as null.
				if (alt == "")
				{
					alt = this.Caption;
				}
				return alt;
			}
			set
			{
				base.AlternateName = value;
			}
		}
	}
}
