using System;
using System.Text;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF URI action.
	/// </summary>
	public class PdfUriAction : PdfAction
	{
		/// <summary>
		/// Initialize new instanse of <see cref="PdfUriAction"/> class.
		/// </summary>
		public PdfUriAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.URI;
		}

		/// <summary>
		/// Initialize new instanse of <see cref="PdfUriAction"/> class.
		/// </summary>
		/// <param name="uri">specifying the unicode bit URI strings.</param>
		public PdfUriAction(string uri)
			:
			this()
		{
			// Goes through the URI setter, so a null argument throws ArgumentNullException.
			this.URI = uri;
		}

		internal PdfUriAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{

		}

		/// <summary>
		/// gets or sets the uri.
		/// </summary>
		public string URI
		{
			get
			{
				string uri = "";
				// Binary string content is decoded as UTF-8; otherwise the text value is returned.
				PdfCosString cosString = this.CosAction[PdfNames.URI] as PdfCosString;
				if (cosString != null)
				{
					if (cosString.BinaryValue != null)
					{
						uri = Encoding.UTF8.GetString(cosString.BinaryValue, 0, cosString.BinaryValue.Length);
					}
					else
					{
						uri = cosString.Value;
					}
				}
				return uri;
			}
			set
			{
				// Null is rejected; an empty string is accepted and stored.
				if (value == null)
				{
					throw new ArgumentNullException("URI");
				}

				CosAction[PdfNames.URI] = new PdfCosString(value);
			}
		}
	}
}
