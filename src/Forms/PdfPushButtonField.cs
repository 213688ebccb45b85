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
			EditAddin(name);
			// set field type
			Type = PdfFieldType.PushButton;
			ReplacePackage[PdfNames.FT] = PdfNames.Btn;
			// Bit 17 of the field flags (1 << 16) marks the button as a push button, not a check
			// box or radio button.
			ReplacePackage[PdfNames.Ff] = new PdfCosNumber(1 << 16);
			ReplacePackage[PdfNames.Type] = PdfNames.Annot;
			ReplacePackage[PdfNames.Subtype] = PdfNames.Widget;
			ReplacePackage[PdfNames.H] = PdfNames.I;
			ReplacePackage[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			// Annotation flag 4 is the Print flag, so the button is printed.
			ReplacePackage[PdfNames.F] = new PdfCosNumber(4);
			ReplacePackage[PdfNames.T] = new PdfCosString(name);

			// Create border style dictionary
			PdfCosDictionary bsDictionary = new PdfCosDictionary();
			bsDictionary[PdfNames.S] = PdfNames.S; //this means solid line border
			bsDictionary[PdfNames.W] = new PdfCosNumber(1);
			ReplacePackage[PdfNames.BS] = bsDictionary;

			OpenComponent = VectorToken.ReduceTemplate(ReplacePackage);
			SplitLine();
			// Widgets[0] only exists after SplitLine, so these settings must follow that call.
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
			ReplacePackage = fieldDictionary;
			if (isNamed)
			{
				name = fieldName;
				OpenComponent = VectorToken.ReduceTemplate(ReplacePackage);
			}

			SplitLine();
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
