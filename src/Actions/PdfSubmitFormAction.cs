using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF submit form action.
	/// </summary>
	public class PdfSubmitFormAction : PdfAction
	{
		protected List<string> fields;

		/// <summary>
		/// Initialize new instanse of <see cref="PdfSubmitFormAction"/> class.
		/// </summary>
		public PdfSubmitFormAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.SubmitForm;
			this.fields = new List<string>();
			// SubmitFields false sets bit 1, so a new action starts with /Flags = 1 before the
			// format is applied.
			this.SubmitFields = false;
			this.DataFormat = PdfSubmitDataFormat.FDF;
		}

		internal PdfSubmitFormAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			this.fields = new List<string>();

			// Only string entries of /Fields are read; other kinds are skipped.
			PdfCosArray subFields = dictionary.GetKeyValueAsArray("/Fields", null);

			if (subFields != null)
			{
				string fieldName;
				PdfCosString cosField;

				for (int i = 0; i < subFields.Length; i++)
				{
					cosField = subFields.GetElement(i) as PdfCosString;

					if (cosField != null)
					{
						fieldName = cosField.Value;
						fields.Add(fieldName);
					}
				}
			}
		}

		/// <summary>
		/// gets or sets Url.
		/// </summary>
		public string Url
		{
			get
			{
				string url = "";

				PdfCosDictionary urlDic = this.CosAction[PdfNames.F] as PdfCosDictionary;
				if (urlDic != null)
				{
					// A URL file specification dictionary is preferred; otherwise /F is read as a
					// plain string.
					url = urlDic.GetKeyValueAsString("/F", "");
				}
				else
				{
					url = this.CosAction.GetKeyValueAsString("/F", "");
				}

				return url;
			}
			set
			{
				PdfCosDictionary urlDic = this.CosAction[PdfNames.F] as PdfCosDictionary;

				if (urlDic == null)
				{
					urlDic = new PdfCosDictionary();
					// New URL file specifications are marked with /FS /URL.
					urlDic[PdfNames.FS] = PdfNames.URL;
					this.CosAction[PdfNames.F] = urlDic;
				}

				urlDic[PdfNames.F] = new PdfCosString(value);
			}
		}

		
		public PdfSubmitDataFormat DataFormat
		{
			get
			{
				PdfSubmitDataFormat result = PdfSubmitDataFormat.FDF;

				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				// Format bits are tested in priority order: 0x100 PDF, then 0x20 XFDF, then 0x4
				// HTML; none set means FDF.
				if ((flag & 0x100) == 0x100)
				{
					result = PdfSubmitDataFormat.Pdf;
				}
				else if ((flag & 0x20) == 0x20)
				{
					result = PdfSubmitDataFormat.XFDF;
				}
				else if ((flag & 0x4) == 0x4)
				{
					result = PdfSubmitDataFormat.HTML;
				}
				else
				{
					result = PdfSubmitDataFormat.FDF;
				}

				return result;
			}
			set
			{
				// Starts from the current flags so unrelated bits survive; the three format bits
				// are made mutually exclusive.
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				switch (value)
				{
					case PdfSubmitDataFormat.FDF:
					{
						flag &= ~0x4;
						flag &= ~0x20;
						flag &= ~0x100;
						break;
					}
					case PdfSubmitDataFormat.HTML:
					{
						flag |= 0x4;
						flag &= ~0x20;
						flag &= ~0x100;
						break;
					}
					case PdfSubmitDataFormat.Pdf:
					{
						flag &= ~0x4;
						flag &= ~0x20;
						flag |= 0x100;
						break;
					}
					case PdfSubmitDataFormat.XFDF:
					{
						flag &= ~0x4;
						flag |= 0x20;
						flag &= ~0x100;
						break;
					}
				}

				this.CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets the fields.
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

				for (int i = 0; i < fields.Count; i++)
				{
					PdfCosString cosField = new PdfCosString(fields[i]);
					cFields.Add(cosField);
				}
			}
		}

		/// <summary>
		/// gets or sets false to submit all the fields
		/// true to exclude the fields listed.
		/// </summary>
		public bool SubmitFields
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 1) != 1);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					// Masking with 0xFFFE also clears every bit above 16, unlike the other setters
					// that clear a single bit.
					flag &= 0xFFFE;
				}
				else
				{
					flag |= 1;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets false to exclude fields without value.
		/// </summary>
		public bool IncludeNoValueFields
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 2) == 2);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 2;
				}
				else
				{
					flag &= ~2;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets send HTTP GET request rather then HTTP Post.
		/// </summary>
		public bool UseHttpGet
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 8) == 8);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 8;
				}
				else
				{
					flag &= ~8;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets false for X and Y coordinates.
		/// </summary>
		public bool SubmitCoordinates
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 0x10) == 0x10);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 0x10;
				}
				else
				{
					flag &= ~0x10;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets append the incremental update to the end of the PDF file.
		/// </summary>
		public bool IncludeAppendSaves
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 0x40) == 0x40);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 0x40;
				}
				else
				{
					flag &= ~0x40;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets include all markup landmarks.
		/// </summary>
		public bool IncludeAnnotations
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 0x80) == 0x80);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 0x80;
				}
				else
				{
					flag &= ~0x80;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets submit date values as standardized.
		/// </summary>
		public bool UseCanonicalDateTimeFormat
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 0x200) == 0x200);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 0x200;
				}
				else
				{
					flag &= ~0x200;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets exclude if the value property is not modified by the user.
		/// </summary>
		public bool ExcludeNonUserAnnotations
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 0x400) == 0x400);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 0x400;
				}
				else
				{
					flag &= ~0x400;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}

		/// <summary>
		/// gets or sets include document in which the action is located with other data.
		/// </summary>
		public bool EmbedForm
		{
			get
			{
				return ((CosAction.GetKeyValueAsInt("/Flags", 0) & 0x2000) == 0x2000);
			}
			set
			{
				int flag = CosAction.GetKeyValueAsInt("/Flags", 0);

				if (value)
				{
					flag |= 0x2000;
				}
				else
				{
					flag &= ~0x2000;
				}

				CosAction[PdfNames.Flags] = new PdfCosNumber(flag);
			}
		}
	}
}
