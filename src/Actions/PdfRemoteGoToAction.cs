using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF remote go to action.
	/// </summary>
	public class PdfRemoteGoToAction : PdfAction
	{
		string remoteDestinationName = null;

		PdfPageNumberDestination remoteDestination;

		/// <summary>
		/// Initialize new instanse of <see cref="PdfRemoteGoToAction"/> class.
		/// </summary>
		public PdfRemoteGoToAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.GoToR;
		}

		internal PdfRemoteGoToAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			// /D may be an explicit destination array or a named destination string; only one of
			// the two fields is filled.
			PdfCosArray array = this.CosAction[PdfNames.D] as PdfCosArray;

			if (array != null)
			{
				this.remoteDestination = new PdfPageNumberDestination(array);
			}
			else
			{
				PdfCosString cosString = this.CosAction[PdfNames.D] as PdfCosString;
				if (cosString != null)
				{
					// A named destination is kept only for reading and is not exposed through
					// Destination.
					this.remoteDestinationName = cosString.Value;
				}
			}
		}

		internal string RemoteDestinationName
		{
			get
			{
				return this.remoteDestinationName;
			}
		}

		/// <summary>
		/// gets or sets the remote destination.
		/// </summary>
		public PdfPageNumberDestination Destination
		{
			get
			{
				return this.remoteDestination;
			}
			set
			{
				// Assigning the same instance again skips rewriting /D.
				if (this.remoteDestination != value)
				{
					this.remoteDestination = value;

					if (this.remoteDestination == null)
					{
						// Clearing the destination removes /D entirely, including a named
						// destination string.
						CosAction[PdfNames.D] = null;
						return;
					}

					CosAction[PdfNames.D] = this.remoteDestination.CosArray;
				}
			}
		}

		/// <summary>
		/// gets or sets the file name.
		/// </summary>
		public string FileName
		{
			get
			{
				string filename = "";

				PdfCosDictionary fDic = this.CosAction[PdfNames.F] as PdfCosDictionary;
				if (fDic != null)
				{
					// The Unicode /UF name is preferred over /F inside the file specification.
					filename = fDic.GetKeyValueAsString(PdfNames.UF, "");

					if (filename == "")
					{
						filename = fDic.GetKeyValueAsString(PdfNames.F, "");
					}
				}
				else
				{
					// Without a file specification dictionary a direct /UF entry is read first, then
					// a direct /F.
					filename = this.CosAction.GetKeyValueAsString(PdfNames.UF, "");

					if (filename == "")
					{
						filename = this.CosAction.GetKeyValueAsString(PdfNames.F, "");
					}
				}

				return filename;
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

				// Both /F and /UF get the same value so readers preferring either key agree.
				fDic[PdfNames.F] = new PdfCosString(value);
				fDic[PdfNames.UF] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// gets or sets a value indicating whether a new window or tab should be opened.
		/// </summary>
		public bool NewWindow
		{
			get
			{
				return CosAction.GetKeyValueAsBool("/NewWindow", false);
			}
			set
			{
				CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value);
			}
		}
	}
}
