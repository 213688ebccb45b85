using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF launch action.
	/// </summary>
	public class PdfLaunchAction : PdfAction
	{
		/// <summary>
		/// Initialize new instanse of <see cref="PdfLaunchAction"/> class.
		/// </summary>
		public PdfLaunchAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.Launch;
		}

		internal PdfLaunchAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{

		}

		/// <summary>
		/// gets or sets the file name.
		/// </summary>
		public string FileName
		{
			get
			{
				string fileName = "";

				// The Windows-specific /Win dictionary wins; the file specification dictionary and
				// then a plain /F string are only read when it yields no name.
				PdfCosDictionary winDic = this.CosAction[PdfNames.Win] as PdfCosDictionary;
				if (winDic != null)
				{
					fileName = winDic.GetKeyValueAsString("/F", "");
				}

				if (fileName == "")
				{
					PdfCosDictionary fDic = this.CosAction[PdfNames.F] as PdfCosDictionary;
					if (fDic != null)
					{
						fileName = fDic.GetKeyValueAsString("/F", "");
					}
					else
					{
						fileName = CosAction.GetKeyValueAsString("/F", "");
					}
				}

				return fileName;
			}
			set
			{
				PdfCosDictionary fDic = this.CosAction[PdfNames.F] as PdfCosDictionary;

				if (fDic == null)
				{
					fDic = new PdfCosDictionary();
					fDic[PdfNames.Type] = PdfNames.Filespec;
					this.CosAction[PdfNames.F] = fDic;
				}

				// The setter writes the name to both the file specification and /Win so either
				// lookup finds the same value.
				fDic[PdfNames.F] = new PdfCosString(value);

				PdfCosDictionary winDic = this.CosAction[PdfNames.Win] as PdfCosDictionary;

				if (winDic == null)
				{
					winDic = new PdfCosDictionary();
					this.CosAction[PdfNames.Win] = winDic;
				}

				winDic[PdfNames.F] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// gets or sets the parameter.
		/// </summary>
		public string Parameters
		{
			get
			{
				string parameters = "";

				PdfCosDictionary winDic = this.CosAction[PdfNames.Win] as PdfCosDictionary;
				if (winDic != null)
				{
					// Parameters live only in /Win; without it the getter returns an empty string.
					parameters = winDic.GetKeyValueAsString("/P", "");
				}

				return parameters;
			}
			set
			{
				PdfCosDictionary winDic = this.CosAction[PdfNames.Win] as PdfCosDictionary;

				if (winDic == null)
				{
					winDic = new PdfCosDictionary();
					this.CosAction[PdfNames.Win] = winDic;
				}

				winDic[PdfNames.P] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// gets or sets a value indicating whether a new window or tab should be opened.
		/// </summary>
		public bool NewWindow
		{
			get
			{
				// A missing /NewWindow entry reads as false.
				return CosAction.GetKeyValueAsBool("/NewWindow", false);
			}
			set
			{
				CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value);
			}
		}
	}
}
