/*
 * Wraps a PDF group dictionary, either a new one typed as a group or an existing one held by
 * reference; CreateGroup reads the /S entry and returns a transparency group for /Transparency and
 * a plain group for anything else.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Encapsulates a PDF group XObject.
	/// </summary>
	public class PdfGroupXObject
	{
		internal PdfGroupXObject()
		{
			this.cosGroup = new PdfCosDictionaryContainer();
			this.cosGroup[PdfNames.Type] = PdfNames.Group;
		}


		internal PdfGroupXObject(PdfCosDictionary cosGroup)
		{
			this.cosGroup = cosGroup;
		}




		internal PdfCosDictionary CosGroup
		{
			get
			{
				return this.cosGroup;
			}
		}





		internal static PdfGroupXObject CreateGroup(PdfCosDictionary cosGroup)
		{
			PdfGroupXObject rval = null;

			if (cosGroup.GetKeyValueAsString(PdfNames.S, "") == "/Transparency")
			{
				rval = new PdfTransparencyGroup(cosGroup);
			}
			else
			{
				rval = new PdfGroupXObject(cosGroup);
			}

			return rval;
		}


		protected PdfCosDictionary cosGroup; 
	}
}
