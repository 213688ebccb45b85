/*
 * Builds or wraps an object-reference dictionary used as structure element content, keeping the
 * page in a field alongside its Pg entry and the referenced object under Obj.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfObjectReference : IPdfStructureElementContent
	{
		private PdfCosDictionary objrDictionary;
		/// <summary>
		/// Only the Page setter assigns this field, so a wrapped dictionary reports a null Page
		/// even when Pg is present.
		/// </summary>
		private PdfPage page;

		public PdfObjectReference()
		{
			objrDictionary = new PdfCosDictionaryContainer();
			// Only the public constructor sets Type; the internal one uses the dictionary as
			// given.
			objrDictionary[PdfNames.Type] = PdfNames.OBJR;
		}

		internal PdfObjectReference(PdfCosDictionary dictionary)
		{
			objrDictionary = dictionary;
		}

		public PdfCosObject CosContent
		{
			get
			{
				return objrDictionary;
			}
		}

		public PdfPage Page
		{
			get
			{
				return page;
			}
			set
			{
				page = value;
				// A null page stores null under Pg.
				objrDictionary[PdfNames.Pg] = (page == null) ? null : page.CosDictionary;
			}
		}

		public PdfCosDictionaryContainer Stream
		{
			get
			{
				// The "as" cast yields null when Obj holds any other object type.
				return objrDictionary[PdfNames.Obj] as PdfCosDictionaryContainer;
			}
			set
			{
				objrDictionary[PdfNames.Obj] = value;
			}
		}
	}
}
