using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF reset form action.
	/// </summary>
	public class PdfResetFormAction : PdfAction
	{
		protected List<string> fields;

		/// <summary>
		/// Initialize new instanse of <see cref="PdfResetFormAction"/> class.
		/// </summary>
		public PdfResetFormAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.ResetForm;

			this.fields = new List<string>();
		}

		internal PdfResetFormAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			this.fields = new List<string>();

			// Only string entries of /Fields are kept; other kinds, such as references to field
			// dictionaries, are skipped.
			PdfCosArray reFields = dictionary.GetKeyValueAsArray("/Fields", null);
			
			if (reFields != null)
			{
				string fieldName;
				PdfCosString cosField;

				for (int i = 0; i < reFields.Length; i++)
				{
					cosField = reFields.GetElement(i) as PdfCosString;

					if (cosField != null)
					{
						fieldName = cosField.Value;
						fields.Add(fieldName);
					}
				}
			}
		}

		/// <summary>
		/// gets or sets names of form fields to be reset.
		/// </summary>
		public List<string> Fields
		{
			get
			{
				return fields;
			}
			set
			{
				// Null removes /Fields and clears the cached list.
				if (value == null)
				{
					CosAction[PdfNames.Fields] = null;
					this.fields = new List<string>();
					return;
				}

				this.fields = value;

				PdfCosArray cFields = this.CosAction[PdfNames.Fields] as PdfCosArray;
				// A missing /Fields array is created.
				if (cFields == null)
				{
					cFields = new PdfCosArray();
					this.CosAction[PdfNames.Fields] = cFields;
				}
				cFields.Clear();

				string fieldName;
				for (int i = 0; i < fields.Count; i++)
				{
					fieldName = fields[i];
					PdfCosString cosField = new PdfCosString(fieldName);
					cFields.Add(cosField);
				}
			}
		}

		/// <summary>
		/// gets or sets false to reset all the fields
		///  true to exclude the fields listed.
		/// </summary>
		public bool ResetFields
		{
			get
			{
				// Bit 1 of /Flags means the listed fields are excluded, so the property is true
				// when that bit is clear.
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 1) != 1);
			}
			set
			{
				// The whole /Flags value is overwritten, so any other bits are dropped.
				int flag = value ? 0 : 1;
				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}
	}
}
