/*
 * Models the Do operator for a form XObject: it holds the resource name it draws and resolves that
 * name to a PdfFormXObject on demand. Resolution starts at the operator's container and climbs
 * Parent links until it finds a Resources dictionary whose XObject entry holds a stream under that
 * name.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfDisplayFormXObjectOperator : PdfContentStreamOperator
	{
		private PdfCosName formXObjectID;
		private PdfFormXObject formXObject;

		public PdfDisplayFormXObjectOperator()
			: base(PdfContentStreamOperatorType.DisplayXObject)
		{
		}

		public PdfDisplayFormXObjectOperator(PdfCosName formXObjectID)
			: base(PdfContentStreamOperatorType.DisplayXObject)
		{
			this.formXObjectID = formXObjectID;
		}

		/// <summary>
		/// Gets or sets form XObject ID.
		/// </summary>
		public PdfCosName FormXObjectID
		{
			get
			{
				return formXObjectID;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("FormXObjectID");
				}
				formXObjectID = value;
			}
		}

		public PdfFormXObject FormXObject
		{
			get
			{
				// The lookup runs only while nothing is cached, so a miss returns null and the
				// search runs again on the next read.
				if (formXObject == null)
				{
					bool searching = true;
					PdfCosDictionary container = Context.ContentStreamContainer;
					while (searching)
					{
						PdfCosDictionary resources = container[PdfNames.Resources] as PdfCosDictionary;
						// Climbs Parent links from a container that lacks Resources; reaching a
						// container with no Parent ends the whole search.
						while (searching && resources == null)
						{
							container = container[PdfNames.Parent] as PdfCosDictionary;
							if (container == null)
							{
								searching = false;
							}
							else
							{
								resources = container[PdfNames.Resources] as PdfCosDictionary;
							}
						}
						if (resources != null)
						{
							PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
							if (xObjects != null)
							{
								// A name that maps to something other than a stream counts as a
								// miss, and the search moves on to the parent.
								PdfCosStream formStream = xObjects[formXObjectID] as PdfCosStream;
								if (formStream != null)
								{
									formXObject = new PdfFormXObject(formStream);
									searching = false;
								}
							}
						}
						if (formXObject == null && container != null)
						{
							container = container[PdfNames.Parent] as PdfCosDictionary;
							searching = container != null;
						}
					}
				}
				return formXObject;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("FormXObject");
				}
				formXObject = value;
			}
		}

		/// <summary>
		/// Writes the operator, and its operands to the specified stream.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		internal override void WriteOperatorTo(Stream stream)
		{
			// When no ID is set, nothing is written at all, not even Do.
			if (formXObjectID != null)
			{
				FileHelper.BatchBuildStream(stream, formXObjectID.Value);
				stream.WriteByte(32);
				base.WriteOperatorTo(stream);
			}
		}
	}
}
