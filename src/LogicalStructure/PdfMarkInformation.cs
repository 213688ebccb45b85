/*
 * Wraps a COS dictionary of mark-information flags and exposes three boolean entries as properties
 * that read and write that same dictionary. The public constructor starts with an empty
 * dictionary, while the internal one wraps a dictionary it is given, so the setters change the
 * shared object directly.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfMarkInformation
	{
		private PdfCosDictionary markInfoDictionary;

		public PdfMarkInformation()
		{
			markInfoDictionary = new PdfCosDictionary();
		}

		internal PdfMarkInformation(PdfCosDictionary dictionary)
		{
			this.markInfoDictionary = dictionary;
		}

		internal PdfCosDictionary MarkInfoDictionary
		{
			get
			{
				return markInfoDictionary;
			}
		}

		public bool IsTaggedPdf
		{
			get
			{
				// Reads pass false as the fallback for the key.
				return markInfoDictionary.GetKeyValueAsBool(PdfNames.Marked, false);
			}
			set
			{
				// Writing false stores an explicit boolean object rather than removing the key.
				markInfoDictionary[PdfNames.Marked] = new PdfCosBoolean(value);
			}
		}

		public bool HasUserProperties
		{
			get
			{
				return markInfoDictionary.GetKeyValueAsBool(PdfNames.UserProperties, false);
			}
			set
			{
				markInfoDictionary[PdfNames.UserProperties] = new PdfCosBoolean(value);
			}
		}

		public bool HasTagSuspects
		{
			get
			{
				return markInfoDictionary.GetKeyValueAsBool(PdfNames.Suspects, false);
			}
			set
			{
				markInfoDictionary[PdfNames.Suspects] = new PdfCosBoolean(value);
			}
		}
	}
}
