/*
 * Artifact attribute that sets O to Artifact on construction and exposes the Type, Subtype and
 * BBox entries of the inherited dictionary. Enum properties are written as names built from the
 * enum member's text and read back through ParseEnumName with a fallback. The bounding box is read
 * only from a four-element array.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfStandardArtifactAttribute : PdfStructureElementAttribute
	{
		public PdfStandardArtifactAttribute()
		{
			CosDictionary[PdfNames.O] = PdfNames.Artifact;
		}

		public PdfStandardArtifactType Type
		{
			get
			{
				// A missing Type entry gives an empty string to parse, with Layout as the
				// fallback; Subtype falls back to Unknown.
				return AssemblySerializer.ParseEnumName<PdfStandardArtifactType>(CosDictionary.GetKeyValueAsString(PdfNames.Type, ""), PdfStandardArtifactType.Layout);
			}
			set
			{
				// For example, Layout is written as the name "/Layout".
				CosDictionary[PdfNames.Type] = new PdfCosName("/" + value.ToString());
			}
		}

		public PdfStandardArtifactSubtype Subtype
		{
			get
			{
				return AssemblySerializer.ParseEnumName<PdfStandardArtifactSubtype>(CosDictionary.GetKeyValueAsString(PdfNames.Subtype, ""), PdfStandardArtifactSubtype.Unknown);
			}
			set
			{
				CosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
			}
		}

		public PdfStandardRectangle BoundingBox
		{
			get
			{
				PdfStandardRectangle rect = null;

				PdfCosArray cDash = CosDictionary[PdfNames.BBox] as PdfCosArray;

				if (cDash != null)
				{
					// Arrays of any other length give null rather than a rectangle.
					if (cDash.Length == 4)
					{
						rect = new PdfStandardRectangle(cDash.ToDoubleArray());
					}
				}

				return rect;
			}
			set
			{
				// Assigning null stores null under BBox.
				CosDictionary[PdfNames.BBox] = value != null ? value.CosArray : null;
			}
		}
	}
}
