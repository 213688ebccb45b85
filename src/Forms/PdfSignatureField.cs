using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents signature field.
	/// </summary>
	public class PdfSignatureField : PdfField
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSignatureField"/> class.
		/// </summary>
		/// <param name="name">The name of the signature field.</param>
		public PdfSignatureField(string name): base(name)
		{
			ValidateFieldName(name);
			Type = PdfFieldType.Signature;

			// set necessary non default elements
			FieldDictionary[PdfNames.FT] = PdfNames.Sig;
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			FieldDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);

            PdfCosDictionary borderDictionary = new PdfCosDictionary();
            borderDictionary[PdfNames.S] = PdfNames.S;
            borderDictionary[PdfNames.W] = new PdfCosNumber(1);
            FieldDictionary[PdfNames.BS] = borderDictionary;

			// The widget dictionary is built from the field dictionary only after every key above
			// is set, so it carries the same rectangle, flags and border.
			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);

			LoadWidgets();
		}

		internal PdfSignatureField(string name, PdfCosDictionary dictionary, bool deepClone)
			: base(name)
		{
			Type = PdfFieldType.Signature;
            FieldDictionary = dictionary;

			PdfCosDictionary signatureDictionary;

			// An existing lock dictionary is wrapped so that LockFieldAction reflects what the
			// document already holds.
			PdfCosDictionary signatureLockDictionary = FieldDictionary[PdfNames.Lock] as PdfCosDictionary;
			if (signatureLockDictionary != null)
			{
				lockFieldAction = new PdfSignatureLockFieldAction(signatureLockDictionary);
			}

			// Shallow copies keep the widget they already have.
			if (deepClone)
			{
				TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary); // it's only on deep clones
			}
			
			signatureDictionary = FieldDictionary[PdfNames.V] as PdfCosDictionary;

			// Only the listed sub-filters become a computed signature. Any other signature value
			// leaves Signature null, while V stays in the dictionary.
			if (signatureDictionary != null)
			{
				string subFilter = signatureDictionary.GetKeyValueAsString(PdfNames.SubFilter, "");
				if ((subFilter == "/adbe.pkcs7.detached") | (subFilter == "/adbe.pkcs7.sha1") | (subFilter == "/ETSI.CAdES.detached"))
				{
					signature = new PdfComputedDigitalSignature(signatureDictionary);
				}
			}

			LoadWidgets();
		}

		/// <summary>
		/// Gets or sets PKCS signature, which is added to the document when signed.
		/// </summary>
		public PdfBaseDigitalSignature Signature
		{
			get
			{
				return signature;
			}
			// Null removes V. Either way the appearance is rebuilt so the stamp matches the
			// current signature.
			set
			{
				signature = value;

				if (signature == null)
				{
					FieldDictionary[PdfNames.V] = null;
				}
				else
				{
					FieldDictionary[PdfNames.V] = signature.CosDictionary;
				}

				CreateAppearance();
			}
		}
		private PdfBaseDigitalSignature signature;

		PdfSignatureLockFieldAction lockFieldAction;
		/// <summary>
		/// Gets or sets the fields that are locked when this field is signed.
		/// </summary>
		public PdfSignatureLockFieldAction LockFieldAction
		{
			get { return lockFieldAction; }
			// Null removes the Lock entry. Otherwise the action's own dictionary is stored, so
			// later changes to the action show up in the field.
			set
			{
				lockFieldAction = value;
				if (lockFieldAction == null)
				{
					FieldDictionary[PdfNames.Lock] = null;
				}
				else
				{
					FieldDictionary[PdfNames.Lock] = lockFieldAction.SignatureLockCosDictionary;
				}
			}
		}

		/// <summary>
		/// Creates appearance of this signature field.
		/// </summary>
		protected internal override void CreateAppearance()
		{
			// Only the first widget carries the stamp. With no signature its normal appearance is
			// cleared rather than left stale.
			PdfSignatureWidget widget = Widgets[0] as PdfSignatureWidget;
			if (signature == null)
			{
				widget.NormalAppearance = null;
				return;
			}

			widget.CreateAppearanceStream();
		}
	}
}
