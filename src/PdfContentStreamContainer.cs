/*
 * Wraps the COS dictionary of something that owns a content stream and manages its resource
 * dictionary, so that drawing code can refer to fonts, images, color spaces, graphics states,
 * patterns and shadings by name. Each Add method follows one route: GetInheritedResources finds
 * the nearest /Resources up the /Parent chain, or a new one is put on this container; a
 * subdictionary for the category is fetched or created; and a name is reused if the object is
 * already listed, or the first free prefix-plus-number name is allocated. The Get methods go the
 * other way, resolving a name through FindResource. The class also reads the structure-parent key
 * and records links from marked-content identifiers to structure elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Class that represents PDF content stream object container.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfContentStreamContainer
	{

		#region Protected

		/// <summary>
		/// The dictionary that every read and write in this class goes to; the constructor and
		/// setter store it without checking for null.
		/// </summary>
		protected PdfCosDictionaryContainer contentStreamContainer;

		#endregion //Protected

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfContentStreamContainer(PdfCosDictionaryContainer contentStreamContainer)
		{
			this.contentStreamContainer = contentStreamContainer;
		}

		#region Public

		/// <summary>
		/// Get content stream container.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionaryContainer ContentStreamContainer
		{
			get { return contentStreamContainer; }
			set { contentStreamContainer = value; }
		}

		#endregion //Public

		#region Internal

		private PdfContentStreamContainer linkedContainer;

		/// <summary>
		/// Plain get and set over linkedContainer; nothing in this class reads it.
		/// </summary>
		internal PdfContentStreamContainer Owner
		{
			get { return linkedContainer; }
			set { linkedContainer = value; }
		}

		/// <summary>
		/// Gets structure tree content item identifier.
		/// </summary>
		internal int StructParentID
		{
			// Tries /StructParent first and falls back to /StructParents, so a container with both
			// yields the /StructParent value; -1 means neither key is present.
			get
			{
				int markedContentIdentifier = -1;
				markedContentIdentifier = contentStreamContainer.GetKeyValueAsInt(PdfNames.StructParent, -1);
				if (markedContentIdentifier == -1)
				{
					markedContentIdentifier = contentStreamContainer.GetKeyValueAsInt(PdfNames.StructParents, -1);
				}
				return markedContentIdentifier;
			}
		}

		/// <summary>
		/// The base implementations of these two hooks do nothing.
		/// </summary>
		internal virtual void ResetToPdfCoordinates() { }

		internal virtual void SetUpVisualCoordinates() { }

		internal string AddXObjectResource(PdfCosDictionary xObjectDictionary)
		{
			// The nearest /Resources may belong to an ancestor, such as a page tree node, so the
			// new entry lands in a dictionary that other containers under that ancestor also use.
			PdfCosDictionary cosResource = this.GetInheritedResources();
			if (cosResource == null)
			{
				cosResource = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = cosResource;
			}

			PdfCosDictionary xObject = cosResource[PdfNames.XObject] as PdfCosDictionary;
			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				cosResource[PdfNames.XObject] = xObject;
			}

			string xObjectName = "";
			// Matching with == against existing values keeps one object from being registered
			// under two names when it is drawn more than once.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in xObject.BackingDictionary)
			{
				if (pair.Value == xObjectDictionary)
				{
					xObjectName = pair.Key.Value;
					break;
				}
			}

			// Takes the first unused number, not one past the highest: with /XO0 and /XO2 taken,
			// the new entry gets /XO1.
			if (xObjectName.Length == 0)
			{
				int index = 0;
				xObjectName = String.Format("/XO{0}", index);
				while (xObject[xObjectName] != null)
				{
					index++;
					xObjectName = String.Format("/XO{0}", index);
				}
				xObject[xObjectName] = xObjectDictionary;
			}
			return xObjectName;
		}

		/// <summary>
		/// Unlike GetInheritedResources, this keeps climbing the /Parent chain when a nearer
		/// /Resources exists but lacks the category or the name, and it returns null once the chain
		/// ends.
		/// </summary>
		private Mivoza.Pdf.Core.Cos.PdfCosObject FindResource(PdfCosName resourceType, PdfCosName resourceName)
		{
			PdfCosObject resource = null;
			PdfCosDictionary cosResource = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosDictionary currentContainer = contentStreamContainer;
			while (resource == null)
			{
				if (cosResource != null)
				{
					PdfCosDictionary resourceDictionary = cosResource[resourceType] as PdfCosDictionary;
					if (resourceDictionary != null)
					{
						resource = resourceDictionary[resourceName];
					}
				}
				if (resource == null)
				{
					currentContainer = currentContainer[PdfNames.Parent] as PdfCosDictionary;
					if (currentContainer == null)
					{
						break;
					}
					cosResource = currentContainer[PdfNames.Resources] as PdfCosDictionary;
				}
			}
			return resource;
		}

		internal string AddColorSpaceResource(PdfColorSpace colorSpace)
		{
			// Device RGB, CMYK and gray spaces are returned by their own name and never added to
			// the resource dictionary.
			if (colorSpace.Type == PdfColorSpaceType.Rgb || colorSpace.Type == PdfColorSpaceType.Cmyk ||
					colorSpace.Type == PdfColorSpaceType.Gray)
			{
				return colorSpace.ColorSpaceName;
			}

			PdfCosDictionary cosResource = this.GetInheritedResources();
			if (cosResource == null)
			{
				cosResource = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = cosResource;
			}

			PdfCosDictionary xObject = cosResource[PdfNames.ColorSpace] as PdfCosDictionary;
			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				cosResource[PdfNames.ColorSpace] = xObject;
			}

			// Same reuse-or-allocate scheme as AddXObjectResource, with the prefix /CS and the
			// color space's COS object as the value.
			string xObjectName = "";
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in xObject.BackingDictionary)
			{
				if (pair.Value == colorSpace.ColorSpaceCosObject)
				{
					xObjectName = pair.Key.Value;
					break;
				}
			}

			if (xObjectName.Length == 0)
			{
				int index = 0;
				xObjectName = String.Format("/CS{0}", index);
				while (xObject[xObjectName] != null)
				{
					index++;
					xObjectName = String.Format("/CS{0}", index);
				}
				xObject[xObjectName] = colorSpace.ColorSpaceCosObject;
			}
			return xObjectName;
		}

		internal string AddFontResource(PdfFont font)
		{
			PdfCosDictionary cosResource = this.GetInheritedResources();
			if (cosResource == null)
			{
				cosResource = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = cosResource;
			}

			PdfCosDictionary xObject = cosResource[PdfNames.Font] as PdfCosDictionary;
			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				cosResource[PdfNames.Font] = xObject;
			}

			// Same reuse-or-allocate scheme, with the prefix /F and the font dictionary as the
			// value.
			string xObjectName = "";
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in xObject.BackingDictionary)
			{
				if (pair.Value == font.FontCosDictionary)
				{
					xObjectName = pair.Key.Value;
					break;
				}
			}

			if (xObjectName.Length == 0)
			{
				int index = 0;
				xObjectName = String.Format("/F{0}", index);
				while (xObject[xObjectName] != null)
				{
					index++;
					xObjectName = String.Format("/F{0}", index);
				}
				xObject[xObjectName] = font.FontCosDictionary;

			}
			return xObjectName;
		}

		internal string AddExtGStateResource(PdfExtendedGraphicState graphicState)
		{
			PdfCosDictionary cosResource = this.GetInheritedResources();
			if (cosResource == null)
			{
				cosResource = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = cosResource;
			}

			PdfCosDictionary xObject = cosResource[PdfNames.ExtGState] as PdfCosDictionary;
			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				cosResource[PdfNames.ExtGState] = xObject;
			}

			// Same reuse-or-allocate scheme, with the prefix /GS and the graphics state dictionary
			// as the value.
			string xObjectName = "";
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in xObject.BackingDictionary)
			{
				if (pair.Value == graphicState.ExtGStateDictionary)
				{
					xObjectName = pair.Key.Value;
					break;
				}
			}

			if (xObjectName.Length == 0)
			{
				int index = 0;
				xObjectName = String.Format("/GS{0}", index);
				while (xObject[xObjectName] != null)
				{
					index++;
					xObjectName = String.Format("/GS{0}", index);
				}
				xObject[xObjectName] = graphicState.ExtGStateDictionary;
			}
			return xObjectName;
		}

		/// <summary>
		/// Registers the pattern under a unique /PATn name, reusing the name if this object is
		/// already present. ctm is the transform the graphics added to the frame, if known.
		/// </summary>
		internal string AddPatternResource(PdfPattern pattern, PdfMatrix ctm = null)
		{
			// Resources are found or created exactly as in the other Add methods, and the name
			// uses the prefix /PAT.
			PdfCosDictionary cosResource = this.GetInheritedResources();
			if (cosResource == null)
			{
				cosResource = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = cosResource;
			}

			PdfCosDictionary xObject = cosResource[PdfNames.Pattern] as PdfCosDictionary;
			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				cosResource[PdfNames.Pattern] = xObject;
			}

			string xObjectName = "";
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in xObject.BackingDictionary)
			{
				if (pair.Value == pattern.PatternDictionary)
				{
					xObjectName = pair.Key.Value;
					break;
				}
			}

			if (xObjectName.Length == 0)
			{
				int index = 0;
				xObjectName = String.Format("/PAT{0}", index);
				while (xObject[xObjectName] != null)
				{
					index++;
					xObjectName = String.Format("/PAT{0}", index);
				}
				xObject[xObjectName] = pattern.PatternDictionary;
			}

			// Pattern space is this container's default space, so the pattern gets the y-down frame
			// the graphics start in and the transform drawn with; a tiling cell, itself drawn y-down
			// in its box, is flipped back first so that it stands upright with its corner at the
			// origin. A pattern used under several transforms keeps the last.
			PdfMatrix frame = this.PatternFrame;
			// Without a ctm the pattern gets only the container's frame.
			if (ctm != null)
				frame.Multiply(ctm);
			if (pattern is PdfTilingPattern)
				frame.Multiply(new PdfMatrix(1, 0, 0, -1, 0, ((PdfTilingPattern)pattern).Height));
			// /Matrix is rewritten on every call, even when the name was reused, with the six
			// entries in PDF order a b c d e f.
			pattern.PatternDictionary["/Matrix"] = new PdfCosArray(new double[] { frame.M11, frame.M12, frame.M21, frame.M22, frame.TX, frame.TY });
			return xObjectName;
		}

		/// <summary>
		/// The y-down frame the graphics of a form, glyph or pattern cell start in: the top-left
		/// corner of its BBox.
		/// </summary>
		internal virtual PdfMatrix PatternFrame
		{
			get
			{
				// With no /BBox array the default PdfMatrix is returned.
				PdfCosArray box = contentStreamContainer[PdfNames.BBox] as PdfCosArray;
				if (box == null)
					return new PdfMatrix();
				PdfStandardRectangle rectangle = new PdfStandardRectangle(box);
				// Puts the origin at the box's top-left corner with y pointing down; for a BBox of
				// [0 0 100 50] this is (1, 0, 0, -1, 0, 50), which maps y = 0 to 50 and y = 50 to
				// 0.
				return new PdfMatrix(1, 0, 0, -1, rectangle.LLX, rectangle.URY);
			}
		}

		internal string AddShadingResource(PdfShading shading)
		{
			// Same reuse-or-allocate scheme, with the prefix /SH and the shading dictionary as the
			// value.
			PdfCosDictionary cosResource = this.GetInheritedResources();
			if (cosResource == null)
			{
				cosResource = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = cosResource;
			}

			PdfCosDictionary xObject = cosResource[PdfNames.Shading] as PdfCosDictionary;
			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				cosResource[PdfNames.Shading] = xObject;
			}

			string xObjectName = "";
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in xObject.BackingDictionary)
			{
				if (pair.Value == shading.ShadingDictionary)
				{
					xObjectName = pair.Key.Value;
					break;
				}
			}

			if (xObjectName.Length == 0)
			{
				int index = 0;
				xObjectName = String.Format("/SH{0}", index);
				while (xObject[xObjectName] != null)
				{
					index++;
					xObjectName = String.Format("/SH{0}", index);
				}
				xObject[xObjectName] = shading.ShadingDictionary;
			}
			return xObjectName;
		}

		#endregion //Internal

		#region Private

		/// <summary>
		/// Returns the first /Resources dictionary found on this container or its /Parent
		/// ancestors, or null if none has one; unlike FindResource it stops at that first
		/// dictionary.
		/// </summary>
		internal PdfCosDictionary GetInheritedResources()
		{
			PdfCosDictionary currentResource = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosDictionary currentContainer = contentStreamContainer;
			while (currentResource == null)
			{
				currentContainer = currentContainer[PdfNames.Parent] as PdfCosDictionary;
				if (currentContainer == null)
				{
					break;
				}
				currentResource = currentContainer[PdfNames.Resources] as PdfCosDictionary;
			}
			return currentResource;
		}

		#endregion //Private

		/// <summary>
		/// Each lookup casts the found entry, so an entry of another COS type comes back as null,
		/// the same as a missing name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetGraphicsStateResource(PdfCosName gsID)
		{
			return FindResource(PdfNames.ExtGState, gsID) as PdfCosDictionary;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosStream GetXObjectResource(PdfCosName xObjectID)
		{
			// The result is cast to a stream, which is what an XObject entry has to be.
			return FindResource(PdfNames.XObject, xObjectID) as PdfCosStream;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetFontResource(PdfCosName fontID)
		{
			return FindResource(PdfNames.Font, fontID) as PdfCosDictionary;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Mivoza.Pdf.Core.Cos.PdfCosObject GetColorSpaceResource(PdfCosName colorSpaceID)
		{
			// Returned without a cast, since a color space entry may be a name, an array or
			// another COS type.
			return FindResource(PdfNames.ColorSpace, colorSpaceID);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetPatternResource(PdfCosName patternID)
		{
			return FindResource(PdfNames.Pattern, patternID) as PdfCosDictionary;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetShadingResource(PdfCosName shadingID)
		{
			return FindResource(PdfNames.Shading, shadingID) as PdfCosDictionary;
		}

		public void MapMarkedContentIdentifierToStructureElement(int markedContentIdentifier, PdfStructureElement structureElement)
		{
			// A negative identifier is rejected. This also rules out -1, which StructParentID
			// returns to mean no identifier.
			if (markedContentIdentifier < 0)
			{
				throw new System.ArgumentOutOfRangeException("markedContentIdentifier cannot be negative.");
			}

			if (structureElement == null)
			{
				throw new System.ArgumentNullException("structureElement");
			}

			// The array is stored under a custom key on the container and holds flat pairs: an
			// identifier number followed by that element's dictionary.
			PdfCosArray resource = contentStreamContainer[PdfCustomNames.structureElementsName] as PdfCosArray;
			if (resource == null)
			{
				resource = new PdfCosArray();
				contentStreamContainer[PdfCustomNames.structureElementsName] = resource;
			}

			// Pairs are only appended, never checked for duplicates, so mapping one identifier
			// twice leaves two pairs in the array.
			resource.Add(new PdfCosNumber(markedContentIdentifier));
			resource.Add(structureElement.CosDictionary);
		}
	}
}
