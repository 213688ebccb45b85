using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF named action.
	/// </summary>
	public class PdfNamedAction : PdfAction
	{
		/// <summary>
		/// Initialize new instanse of <see cref="PdfNamedAction"/> class.
		/// </summary>
		public PdfNamedAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.Named;
			// New actions default to NextPage so /N is never left unset.
			this.NamedAction = PdfActionName.NextPage;
		}

		internal PdfNamedAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{

		}

		/// <summary>
		/// gets or sets the action name.
		/// </summary>
		public PdfActionName NamedAction
		{
			get 
			{
				// Missing or unrecognised /N names fall back to FirstPage.
				PdfActionName name = PdfActionName.FirstPage;

				string namedAction = CosAction.GetKeyValueAsString("/N", "");

				if (namedAction == "/FirstPage")
				{
					name = PdfActionName.FirstPage;
				}
				else if (namedAction == "/LastPage")
				{
					name = PdfActionName.LastPage;
				}
				else if (namedAction == "/NextPage")
				{
					name = PdfActionName.NextPage;
				}
				else if (namedAction == "/PrevPage")
				{
					name = PdfActionName.PrevPage;
				}
				else if (namedAction == "/Print")
				{
					name = PdfActionName.Print;
				}

				return name; 
			}
			set 
			{
				// The enum member name becomes the PDF name, so NextPage writes /NextPage;
				// renaming a member changes what is stored.
				CosAction[PdfNames.N] = PdfNames.GetMatchingName("/" + value.ToString());
			}
		}
	}
}
