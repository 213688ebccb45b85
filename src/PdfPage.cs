using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents a page in a PDF document.
	/// </summary>
	public class PdfPage : PdfContentStreamContainer
	{
		private bool m_publish;
		private PdfFixedDocument m_document;
		private PdfAnnotationCollection m_annotations;
		private PdfFieldCollection m_fields;
		private PdfPageGraphics m_graphics;
		private PdfPageGraphics m_underGraphics;
		private PdfPageGraphics m_overGraphics;
		private PdfStandardRectangle m_mediaBox;
		private PdfStandardRectangle m_cropBox;
		private PdfStandardRectangle m_artBox;
		private PdfStandardRectangle m_trimBox;
		private PdfStandardRectangle m_bleedBox;
		private PdfViewportCollection m_viewports;
		private PdfOptionalContentGroupCollection m_optionalContentGroups;
		/// <summary>
		/// The page dictionary the page was loaded from, kept until the document is saved so that
		/// loaded destinations can be matched to their page.
		/// </summary>
		internal PdfCosDictionary m_pageCosDictionary;

		internal PdfPage(PdfCosDictionaryContainer dictionary, bool isNewPageObject, bool hasAnnotations, bool hasFields)
			: base(dictionary)
		{
			m_pageCosDictionary = dictionary;

			// Boxes and rotation must be read before WrapExistingContent below, because it passes
			// CropBox or MediaBox to ClipToPage.
			ReadBoxesAndRotation(this.contentStreamContainer);

			if (isNewPageObject)
				this.WrapExistingContent();

			if (hasAnnotations)
				m_annotations = new PdfAnnotationCollection(this);

			if (hasFields)
			{
				m_fields = new PdfFieldCollection(null);
				m_fields.OwnerPage = this;
			}

			PdfCosArray viewportsArray = dictionary[PdfNames.VP] as PdfCosArray;

			if (viewportsArray != null)
				m_viewports = new PdfViewportCollection(viewportsArray);

			m_optionalContentGroups = new PdfOptionalContentGroupCollection();
		}

		/// <summary>
		/// Initializes a new instance of PdfPage class.
		/// </summary>
		public PdfPage()
			: base(new PdfCosDictionaryContainer())
		{
			// A new page has only over-graphics. Its three streams make up the whole of Contents.
			m_overGraphics = new PdfPageGraphics(this);
			this.contentStreamContainer[PdfNames.Type] = PdfNames.Page;
			this.contentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();

			PdfCosArray contents = new PdfCosArray();
			this.contentStreamContainer[PdfNames.Contents] = contents;
			contents.Add(m_overGraphics.OverlayContent);
			contents.Add(m_overGraphics.CurrentStream);
			contents.Add(m_overGraphics.EndContent);

			// Setting MediaBox before ClipToPage makes sure the graphics get a non-null
			// rectangle.
			this.MediaBox = new PdfStandardRectangle(0, 0, 612, 792);
			m_overGraphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);
			m_graphics = m_overGraphics;

			m_annotations = new PdfAnnotationCollection(this);
			m_fields = new PdfFieldCollection(null);
			m_fields.OwnerPage = this;
			m_optionalContentGroups = new PdfOptionalContentGroupCollection();
		}

		internal bool Publish
		{
			get
			{
				return m_publish;
			}
			set
			{
				m_publish = value;
			}
		}

		private void ReadBoxesAndRotation(PdfCosDictionaryContainer dictionary)
		{
			// A missing MediaBox falls back to US Letter, 612 x 792 points. A MediaBox array of
			// any length other than 4 is rejected, but malformed Art, Trim or Bleed boxes are just
			// ignored.
			PdfCosArray mediaBoxArray = AssemblyOptions.GetInheritedEntry(dictionary, PdfNames.MediaBox) as PdfCosArray;

			if (mediaBoxArray != null)
			{
				if (mediaBoxArray.Length == 4)
				{
					m_mediaBox = new PdfStandardRectangle(mediaBoxArray);
				}
				else
				{
					throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
				}
			}
			else
			{
				this.MediaBox = new PdfStandardRectangle(0, 0, 612, 792);
			}

			PdfCosArray cropBoxArray = AssemblyOptions.GetInheritedEntry(dictionary, PdfNames.CropBox) as PdfCosArray;

			if (cropBoxArray != null)
			{
				if (cropBoxArray.Length == 4)
				{
					m_cropBox = new PdfStandardRectangle(cropBoxArray);

					// The CropBox is clipped to the MediaBox one edge at a time. For example,
					// media 0,0,612,792 with crop -10,0,700,800 gives crop 0,0,612,792.
					if (m_cropBox.LLX < m_mediaBox.LLX)
						m_cropBox.LLX = m_mediaBox.LLX;
					if (m_cropBox.LLY < m_mediaBox.LLY)
						m_cropBox.LLY = m_mediaBox.LLY;

					if (m_cropBox.URX > m_mediaBox.URX)
						m_cropBox.URX = m_mediaBox.URX;
					if (m_cropBox.URY > m_mediaBox.URY)
						m_cropBox.URY = m_mediaBox.URY;
				}
				else
				{
					throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
				}
			}

			PdfCosArray artBoxArray = AssemblyOptions.GetInheritedEntry(dictionary, PdfNames.ArtBox) as PdfCosArray;

			if (artBoxArray != null)
			{
				if (artBoxArray.Length == 4)
				{
					m_artBox = new PdfStandardRectangle(artBoxArray);
				}
			}

			PdfCosArray trimBoxArray = AssemblyOptions.GetInheritedEntry(dictionary, PdfNames.TrimBox) as PdfCosArray;

			if (trimBoxArray != null)
			{
				if (trimBoxArray.Length == 4)
				{
					m_trimBox = new PdfStandardRectangle(trimBoxArray);
				}
			}

			PdfCosArray bleedBoxArray = AssemblyOptions.GetInheritedEntry(dictionary, PdfNames.BleedBox) as PdfCosArray;

			if (bleedBoxArray != null)
			{
				if (bleedBoxArray.Length == 4)
				{
					m_bleedBox = new PdfStandardRectangle(bleedBoxArray);
				}
			}

			PdfCosNumber rotate = AssemblyOptions.GetInheritedEntry(dictionary, PdfNames.Rotate) as PdfCosNumber;

			if (rotate != null)
			{
				int rot = (int)rotate.Value;

				// Normalizes into 0..359: -90 becomes 270 and 450 becomes 90. A value that is not
				// a multiple of 90, such as 45, is overwritten in the dictionary with 0.
				rot %= 360;
				if (rot < 0)
					rot += 360;

				switch (rot)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						break;

					default:
						this.Rotation = 0;
						break;
				}
			}
		}

		/// <summary>
		/// Builds the page's optional content groups from /Properties entries whose Type is /OCG.
		/// Default states come from the D dictionary of the given options. Groups are matched by
		/// original object number only, so direct (non-reference) entries in ON, OFF or Locked
		/// never match.
		/// </summary>
		internal void LoadOptionalContentGroups(PdfCosDictionary options)
		{
			PdfCosArray onOCGs = null;
			PdfCosArray offOCGs = null;
			PdfCosArray lockedOCGs = null;

			if (options != null)
			{
				PdfCosDictionary optionsD = options[PdfNames.D] as PdfCosDictionary;

				if (optionsD != null)
				{
					onOCGs = optionsD[PdfNames.ON] as PdfCosArray;
					offOCGs = optionsD[PdfNames.OFF] as PdfCosArray;
					lockedOCGs = optionsD[PdfNames.Locked] as PdfCosArray;
				}
			}

			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosDictionary properties = null;

			if (resources != null)
				properties = resources[PdfNames.Properties] as PdfCosDictionary;

			if (properties != null)
			{
				// Batch mode stays on while groups are added in bulk and is switched off once the
				// loop ends.
				m_optionalContentGroups.IsInternalAccess = true;

				foreach (string key in properties.Keys)
				{
					PdfCosDictionaryContainer propValue = properties[key] as PdfCosDictionaryContainer;

					if (propValue != null)
					{
						if (propValue.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
						{
							PdfOptionalContentGroup ocg = new PdfOptionalContentGroup(propValue);
							m_optionalContentGroups.Add(ocg);

							if (onOCGs != null)
							{
								for (int i = 0; i < onOCGs.Length; i++)
								{
									PdfCosIndirectReference onOCG = onOCGs[i] as PdfCosIndirectReference;

									if (onOCG != null)
									{
										if (onOCG.ObjectNumber == propValue.OriginalObjectNumber)
											ocg.DefaultState = PdfOptionalContentGroupDefaultState.On;
									}
								}
							}
							else
							{
								ocg.DefaultState = PdfOptionalContentGroupDefaultState.On;
							}

							if (offOCGs != null)
							{
								for (int i = 0; i < offOCGs.Length; i++)
								{
									PdfCosIndirectReference offOCG = offOCGs[i] as PdfCosIndirectReference;

									if (offOCG != null)
									{
										if (offOCG.ObjectNumber == propValue.OriginalObjectNumber)
											ocg.DefaultState = PdfOptionalContentGroupDefaultState.Off;
									}
								}
							}

							if (lockedOCGs != null)
							{
								for (int i = 0; i < lockedOCGs.Length; i++)
								{
									PdfCosIndirectReference lockedOCG = lockedOCGs[i] as PdfCosIndirectReference;

									if (lockedOCG != null)
									{
										if (lockedOCG.ObjectNumber == propValue.OriginalObjectNumber)
											ocg.Locked = true;
									}
								}
							}
						}
					}
				}

				m_optionalContentGroups.IsInternalAccess = false;
			}
		}

		/// <summary>
		/// Contents may be missing, a single stream, a single reference or an array; it is turned
		/// into an array that becomes the page's Contents, and that array is returned.
		/// </summary>
		internal PdfCosArray ContentsArray()
		{
			PdfCosArray contentsArray = null;

			if (this.contentStreamContainer[PdfNames.Contents] == null)
			{
				contentsArray = new PdfCosArray();
				this.contentStreamContainer[PdfNames.Contents] = contentsArray;
			}
			else
			{
				contentsArray = this.contentStreamContainer[PdfNames.Contents] as PdfCosArray;
			}

			if (contentsArray == null)
			{
				contentsArray = new PdfCosArray();
				PdfCosStream contentsStream = this.contentStreamContainer[PdfNames.Contents] as PdfCosStream;

				if (contentsStream != null)
				{
					contentsArray.Add(contentsStream);
				}
				else
				{
					PdfCosIndirectReference reference0 = this.contentStreamContainer[PdfNames.Contents] as PdfCosIndirectReference;

					if (reference0 != null)
					{
						contentsArray.Add(reference0);
					}
				}

				this.contentStreamContainer[PdfNames.Contents] = contentsArray;
			}

			return contentsArray;
		}

		/// <summary>
		/// Wraps the existing page content so that new drawing can go both under and over it.
		/// Contents is first turned into an array. The final order is: under-graphics streams, a
		/// " q" stream, the original content, a " Q" stream, then the over-graphics streams. The
		/// q/Q pair keeps any graphics state the original content leaves behind from leaking into
		/// the over-graphics streams.
		/// </summary>
		internal void WrapExistingContent()
		{
			PdfCosArray contentsArray = ContentsArray();

			m_underGraphics = new PdfPageGraphics(this);
			m_graphics = new PdfPageGraphics(this);
			// Clearing the color spaces makes the over-graphics start without any assumed color
			// space after the original content's Q.
			m_graphics.CurrentGraphicsState.StrokeColorSpace = null;
			m_graphics.CurrentGraphicsState.FillColorSpace = null;

			PdfCosStream endContextStream = new PdfCosStream();
			endContextStream["/MIVOZA.Pdf:Type"] = new PdfCosName("/PageEnvelope");
			endContextStream.InternalStream = new PdfBlockStream();
			FileHelper.BatchBuildStream(endContextStream.InternalStream, " q\n");
			// The envelope " q" goes in at index 0 first. The three under-graphics streams
			// inserted below then push it to index 3, so it still sits directly before the
			// original content.
			contentsArray.Insert(0, endContextStream);
			PdfCosStream startContextStream = new PdfCosStream();
			startContextStream.InternalStream = new PdfBlockStream();
			FileHelper.BatchBuildStream(startContextStream.InternalStream, " Q\n");
			contentsArray.Add(startContextStream);

			contentsArray.Insert(0, m_underGraphics.OverlayContent);
			contentsArray.Insert(1, m_underGraphics.CurrentStream);
			contentsArray.Insert(2, m_underGraphics.EndContent);
			contentsArray.Add(m_graphics.OverlayContent);
			contentsArray.Add(m_graphics.CurrentStream);
			contentsArray.Add(m_graphics.EndContent);

			m_underGraphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);
			m_graphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);
			m_overGraphics = m_graphics;
		}

		/// <summary>
		/// Loads /Annots, which may be an inline array or an indirect reference, into the
		/// annotation collection. Each annotation's /P is set to this page.
		/// </summary>
		internal void LoadAnnotations()
		{
			PdfCosArray annotsArray = this.contentStreamContainer[PdfNames.Annots] as PdfCosArray;

			if (annotsArray == null)
			{
				PdfCosIndirectReference annotsArrayRef = this.contentStreamContainer[PdfNames.Annots] as PdfCosIndirectReference;

				if (annotsArrayRef != null)
				{
					annotsArray = m_document.pdfFile.Parser.ResolveReference(annotsArrayRef, m_document.pdfFile.Parser.SecurityHandler, true) as PdfCosArray;
				}
			}

			if (annotsArray == null)
				return;

			for (int i = 0; i < annotsArray.Length; i++)
			{
				PdfAnnotation annotation = null;
				PdfCosDictionary annotDict = annotsArray[i] as PdfCosDictionary;

				if (annotDict == null)
				{
					PdfCosIndirectReference annotRef = annotsArray[i] as PdfCosIndirectReference;

					if (annotRef != null)
					{
						annotDict = m_document.pdfFile.Parser.ResolveReference(annotRef, m_document.pdfFile.Parser.SecurityHandler, true) as PdfCosDictionary;
					}
				}

				if (annotDict != null)
				{
					// Ensure the annotation has a reference to the page.
					annotDict[PdfNames.P] = this.contentStreamContainer;
					string subtype = annotDict.GetKeyValueAsString(PdfNames.Subtype, "");

					// An entry with neither Subtype nor Type /Annot is treated as a field node and
					// not an annotation. Its direct kid dictionaries are spliced in right after
					// it, the node is removed, and i is decremented so the first kid is visited
					// next. For example, [F(kids A,B), C] at i=0 becomes [F,A,B,C], then [A,B,C],
					// and processing continues at index 0 with A.
					if (subtype == "")
					{
						string type = annotDict.GetKeyValueAsString(PdfNames.Type, "");

						if (type != "/Annot")
						{
							PdfCosArray kidsArray = annotDict[PdfNames.Kids] as PdfCosArray;

							if (kidsArray != null)
							{
								int offset = 0;

								for (int j = 0; j < kidsArray.Length; j++)
								{
									PdfCosDictionary kidDict = kidsArray[j] as PdfCosDictionary;

									if (kidDict != null)
									{
										annotsArray.Insert(i + offset + 1, kidDict);
										offset++;
									}
								}
							}

							annotsArray.RemoveAt(i);
							i--;
							continue;
						}
					}

					if (subtype == "/Widget" && m_fields != null)
					{
						annotation = m_fields.AddAnnotation(annotDict);

						// A null result means the widget belongs to a field. The field's first
						// widget stands in for the annotation.
						if (annotation == null)
						{
							// annotation belongs to a field
							PdfField field = VectorToken.UpdateDockingPane(annotDict, false);

							if (field.Widgets.Count > 0)
								annotation = field.Widgets[0];
						}
					}

					if (annotation == null)
						annotation = PdfAnnotation.CreateAnnotation(annotDict);

					m_annotations.Add(annotation);
					// Cleared once the dictionary is represented by an annotation object.
					annotDict.IsModified = false;
				}
			}
		}

		/// <summary>
		/// Rebinds widget annotations to fields attached to the given AcroForm. Each widget is
		/// replaced in place by the first widget of its field, so the index stays in step with the
		/// collection.
		/// </summary>
		internal void BindWidgetsToFields(PdfCosDictionary acroForm)
		{
			m_fields.LoadInProgress = true;
			for (int i = 0; i < m_annotations.Count; i++)
			{
				if (m_annotations[i].AnnotationDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
				{
					PdfCosDictionary fieldDictionary = VectorToken.DeployIcon(m_annotations[i].AnnotationDictionary);

					if (fieldDictionary != null)
					{
						fieldDictionary[PdfNames.AcroForm] = acroForm;
						PdfField field = VectorToken.UpdateDockingPane(fieldDictionary, true);
						m_annotations[i] = field.Widgets[0];
						m_fields.Add(field);
					}
				}
			}
			m_fields.LoadInProgress = false;
		}

		/// <summary>
		/// Flattens form fields into page content. Visible or unspecified-visibility widgets are
		/// drawn into one marked appending stream, then every widget is removed and the field
		/// collection cleared.
		/// </summary>
		internal void ApplyStamp()
		{
			PdfCosStream appendingStream = null;
			bool newAppendingStream = true;

			if (this.contentStreamContainer != null)
			{
				// A page loaded without page graphics may hold a single content stream, or none;
				// it is put in an array so the flattened fields can be added after it.
				PdfCosArray contentsArray = ContentsArray();

				for (int i = 0; i < contentsArray.Length; i++)
				{
					PdfCosStream contentStream = contentsArray[i] as PdfCosStream;

					// An existing marked stream is reused, so repeated calls do not pile up extra
					// streams. If several are present, the last one found wins.
					if (contentStream != null && contentStream.GetKeyValueAsString(PdfCustomNames.typeName, "") == PdfCustomNames.formFieldsLayerName.Value)
					{
						appendingStream = contentStream;
						newAppendingStream = false;
					}
				}

				if (appendingStream == null)
				{
					appendingStream = new PdfCosStream();
					appendingStream[PdfCustomNames.typeName] = PdfCustomNames.formFieldsLayerName;
					appendingStream.InternalStream = new PdfBlockStream();
				}

				bool anyAppends = false;

				// The index advances only when nothing was removed, because Remove shifts the next
				// item into position i.
				for (int i = 0; i < m_annotations.Count; )
				{
					PdfFieldWidget fieldWidget = m_annotations[i] as PdfFieldWidget;

					if (fieldWidget != null)
					{
						if (fieldWidget.Visibility == PdfFieldWidgetVisibility.Visible || fieldWidget.Visibility == PdfFieldWidgetVisibility.Unspecified)
						{
							fieldWidget.FlattenAppearance(appendingStream.InternalStream);
							anyAppends = true;
						}

						m_annotations.Remove(fieldWidget);
					}
					else
					{
						i++;
					}
				}

				m_fields.Clear();

				// A newly created stream is added to Contents only when something was drawn into
				// it. A reused stream is already there.
				if (anyAppends)
				{
					if (newAppendingStream)
						contentsArray.Add(appendingStream);
				}
			}
		}

		/// <summary>
		/// Clones the page dictionary and rewrites its inner dictionaries through the replacement
		/// map, then asks each annotation to clone its references.
		/// </summary>
		internal void WriteFontSubsets()
		{
			Dictionary<PdfCosDictionary, PdfCosDictionary> replacedDictDict = new Dictionary<PdfCosDictionary, PdfCosDictionary>();

			PdfCosDictionary dictionaryClone = this.GetInheritedResources();

			if (dictionaryClone != null)
			{
				AssemblyOptions.FinishFontSubsets(dictionaryClone, replacedDictDict);
			}

			if (m_annotations != null)
			{
				for (int i = 0; i < m_annotations.Count; i++)
				{
					m_annotations[i].FinishAppearanceFontSubsets();
				}
			}
		}

		internal override void ResetToPdfCoordinates()
		{
			WindowScope.WriteRestoreState(m_graphics.CurrentStream.InternalStream);
		}

		/// <summary>
		/// Fills the over-graphics start stream using the effective page rectangle (CropBox, else
		/// MediaBox) and the rotation, so drawing coordinates follow the visible page.
		/// </summary>
		internal override void SetUpVisualCoordinates()
		{
			WindowScope.WriteSaveState(m_graphics.CurrentStream.InternalStream);
			PdfStandardRectangle cropOrMedia = m_cropBox != null ? m_cropBox : m_mediaBox;
			WindowScope.WritePageRotationTransform(m_graphics.CurrentStream.InternalStream, cropOrMedia.LLX, cropOrMedia.LLY, cropOrMedia.URX, cropOrMedia.URY, this.Rotation);
		}

		/// <summary>
		/// The frame SetUpVisualCoordinates writes, as a matrix: the y-down corner of the visible page for the
		/// rotation.
		/// </summary>
		internal override PdfMatrix PatternFrame
		{
			get
			{
				PdfStandardRectangle box = m_cropBox != null ? m_cropBox : m_mediaBox;
				switch (this.Rotation)
				{
					case 90: return new PdfMatrix(0, 1, 1, 0, box.LLX, box.LLY);
					case 180: return new PdfMatrix(-1, 0, 0, 1, box.URX, box.LLY);
					case 270: return new PdfMatrix(0, -1, -1, 0, box.URX, box.URY);
					default: return new PdfMatrix(1, 0, 0, -1, box.LLX, box.URY);
				}
			}
		}

		/// <summary>
		/// Removes image XObjects from the resources, recursing into the resources of nested
		/// XObjects, so a saved page no longer holds their data.
		/// </summary>
		private void RemoveImageXObjects(PdfCosDictionary resources)
		{
			PdfCosDictionary xobject = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xobject != null)
			{
				foreach (string key in xobject.Keys)
				{
					PdfCosStream xobjectValue = xobject[key] as PdfCosStream;

					if (xobjectValue != null)
					{
						if (xobjectValue.GetKeyValueAsString(PdfNames.Subtype, "") == "/Image")
						{
							xobject[key] = null;
						}

						PdfCosDictionary subResources = xobjectValue[PdfNames.Resources] as PdfCosDictionary;

						if (subResources != null)
						{
							RemoveImageXObjects(subResources);
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the reference to the page dictionary the page was loaded from.
		/// </summary>
		internal void RemovePageCos()
		{
			m_pageCosDictionary = null;
		}

		/// <summary>
		/// Gets the low level dictionary of the page.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return this.contentStreamContainer;
			}
		}

		/// <summary>
		/// Gets a document to which the page is attached.
		/// </summary>
		public PdfFixedDocument Document
		{
			get
			{
				return m_document;
			}
			internal set
			{
				m_document = value;
			}
		}

		/// <summary>
		/// Gets a collection of annotations associated with a page.
		/// </summary>
		public PdfAnnotationCollection Annotations
		{
			get
			{
				return m_annotations;
			}
		}

		/// <summary>
		/// Gets a collection of form fields included in the page.
		/// Call Save method of a field to apply changes to an existing field or
		/// this collection's Add method to add a new field.
		/// </summary>
		public PdfFieldCollection Fields
		{
			get
			{
				return m_fields;
			}
		}

		/// <summary>
		/// Gets the graphics context for the current page.
		/// </summary>
		public PdfPageGraphics Graphics
		{
			get
			{
				return m_graphics;
			}
			internal set
			{
				// Only a null assignment made while the under-graphics is active has any effect.
				// It drops the under-graphics and switches back to the over-graphics.
				if (m_graphics == m_underGraphics && value == null)
				{
					m_graphics = m_overGraphics;
					m_underGraphics = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the page rectangle that defines page media size.
		/// Default value is: X=0, Y= 0, Width= 612, Height= 792.
		/// After MediaBox is set every object included to PdfGraphics
		/// with absolute coordinates must use the coordinate system defined by MediaBox properties. 
		/// By default PdfGraphics allocates its own coordinte sysytem with left bottom corner of
		/// the default media rectandle as a start. 
		/// For example if page rectangle have X = 100, Y = 200, Width = 500 and Height = 600,
		/// to draw a line from point (100, 100) to (500, 200) it is necessary to pass arguments
		/// x1 = 0, y1 = 300, x2 = 200, y2 = 400 to DrawLine method of PdfGraphics.
		/// </summary>
		public PdfStandardRectangle MediaBox
		{
			get
			{
				return m_mediaBox;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("MediaBox", "MediaBox cannot be null.");
				}

				// Reference comparison: assigning the same instance again does not rewrite
				// /MediaBox, but still refreshes the graphics rectangles.
				if (m_mediaBox != value)
				{
					m_mediaBox = value;
					this.contentStreamContainer[PdfNames.MediaBox] = m_mediaBox.CosArray;
				}

				// Graphics follow the MediaBox only while no CropBox is set.
				if (m_cropBox == null)
				{
					if (m_underGraphics != null)
						m_underGraphics.ClipToPage(m_mediaBox);

					if (m_overGraphics != null)
						m_overGraphics.ClipToPage(m_mediaBox);
				}
			}
		}

		/// <summary>
		/// Gets or sets the page rectangle that defines the visible page area.
		/// If not null after page rotation cannot be grater than media box rectangle.
		/// MediaBox rectanlge is placed in a leftn bottom corner of the CropBox rectangle.
		/// Default value of CropBox is null.
		/// After CropBox is set every object included to PdfGraphics
		/// with absolute coordinates must use the coordinate system defined by CropBox properties. 
		/// By default PdfGraphics allocates its own coordinte sysytem with left bottom corner of
		/// the default media rectandle as a start. 
		/// For example if page rectangle have X = 100, Y = 200, Width = 500 and Height = 600,
		/// to draw a line from point (100, 100) to (500, 200) it is necessary to pass arguments
		/// x1 = 0, y1 = 300, x2 = 200, y2 = 400 to DrawLine method of PdfGraphics.
		/// </summary>
		public PdfStandardRectangle CropBox
		{
			get
			{
				return m_cropBox;
			}
			set
			{
				// A null value removes /CropBox, and the graphics fall back to the MediaBox.
				if (value == null)
				{
					this.contentStreamContainer.RemoveKey("/CropBox");
					m_cropBox = value;
				}
				else if (m_cropBox != value)
				{
					m_cropBox = value;
					this.contentStreamContainer[PdfNames.CropBox] = m_cropBox.CosArray;
				}

				if (m_underGraphics != null)
					m_underGraphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);

				if (m_overGraphics != null)
					m_overGraphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);
			}
		}

		/// <summary>
		/// Gets or sets a rectangle bounding a region of a page that should contain only meaningful content from the application generating the PDF document
		/// as intended by the page author.
		/// </summary>
		public PdfStandardRectangle ArtBox
		{
			get
			{
				return m_artBox;
			}
			set
			{
				// A null value removes the key from the page dictionary. Unlike CropBox, no
				// graphics depend on this box.
				if (value == null)
				{
					this.contentStreamContainer.RemoveKey("/ArtBox");
					m_artBox = value;
					return;
				}
				else
				{
					if (m_artBox != value)
					{
						m_artBox = value;
						this.contentStreamContainer[PdfNames.ArtBox] = m_artBox.CosArray;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a rectangle bounding the intended dimensions of the finished page after trimming.
		/// </summary>
		public PdfStandardRectangle TrimBox
		{
			get
			{
				return m_trimBox;
			}
			set
			{
				if (value == null)
				{
					this.contentStreamContainer.RemoveKey("/TrimBox");
					m_trimBox = value;
					return;
				}
				else
				{
					if (m_trimBox != value)
					{
						m_trimBox = value;
						this.contentStreamContainer[PdfNames.TrimBox] = m_trimBox.CosArray;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a rectangle bounding the region beyond the finished page where content must be placed
		/// to accommodate production requirements, such as cutting bleed.
		/// </summary>
		public PdfStandardRectangle BleedBox
		{
			get
			{
				return m_bleedBox;
			}
			set
			{
				if (value == null)
				{
					this.contentStreamContainer.RemoveKey("/BleedBox");
					m_bleedBox = value;
					return;
				}
				else
				{
					if (m_bleedBox != value)
					{
						m_bleedBox = value;
						this.contentStreamContainer[PdfNames.BleedBox] = m_bleedBox.CosArray;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets page width in points.
		/// </summary>
		public double Width
		{
			get
			{
				// Width is the visible width: with rotation 90 or 270 it is the rectangle's
				// height. For example, a 612 x 792 crop rotated 90 reports Width 792.
				int rot = Math.Abs(this.Rotation);
				PdfStandardRectangle pageRectangle = this.CropBox;

				if (pageRectangle == null)
					pageRectangle = this.MediaBox;

				switch (rot)
				{
					case 0:
					case 180:
						return pageRectangle.Width;

					case 90:
					case 270:
					default:
						return pageRectangle.Height;
				}
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}

				int rot = Math.Abs(this.Rotation);
				// Under 90 or 270 rotation the visible width is the stored height, so the height
				// is changed instead.
				bool swapWidthHeight = (rot == 90 || rot == 270);

				PdfStandardRectangle pageRectangle = this.CropBox;

				// With no CropBox, a copy of the MediaBox becomes the new CropBox. The MediaBox
				// itself is resized as well.
				if (pageRectangle == null)
					pageRectangle = new PdfStandardRectangle(m_mediaBox.LLX, m_mediaBox.LLY, m_mediaBox.URX, m_mediaBox.URY);

				if (swapWidthHeight)
				{
					pageRectangle.Height = value;
					m_mediaBox.Height = value;
				}
				else
				{
					pageRectangle.Width = value;
					m_mediaBox.Width = value;
				}

				this.CropBox = pageRectangle;
			}
		}

		/// <summary>
		/// Gets or sets page height in points.
		/// </summary>
		public double Height
		{
			get
			{
				// Mirror of Width: with rotation 90 or 270 the visible height is the rectangle's
				// width.
				int rot = Math.Abs(this.Rotation);
				PdfStandardRectangle pageRectangle = this.CropBox;

				if (pageRectangle == null)
					pageRectangle = this.MediaBox;

				switch (rot)
				{
					case 0:
					case 180:
						return pageRectangle.Height;

					case 90:
					case 270:
					default:
						return pageRectangle.Width;
				}
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height");
				}

				// Under 90 or 270 rotation the visible height is the stored width.
				int rot = Math.Abs(this.Rotation);
				bool swapWidthHeight = (rot == 90 || rot == 270);

				PdfStandardRectangle pageRectangle = this.CropBox;

				if (pageRectangle == null)
					pageRectangle = new PdfStandardRectangle(m_mediaBox.LLX, m_mediaBox.LLY, m_mediaBox.URX, m_mediaBox.URY);

				if (swapWidthHeight)
				{
					pageRectangle.Width = value;
					m_mediaBox.Width = value;
				}
				else
				{
					pageRectangle.Height = value;
					m_mediaBox.Height = value;
				}

				this.CropBox = pageRectangle;
			}
		}

		/// <summary>
		/// Gets or sets page rotation in degrees. The page rotation must be a multiple of 90.
		/// Default value is 0.
		/// </summary>
		public int Rotation
		{
			get
			{
				// The value may be inherited through GetInheritedEntry and is normalized into 0..359.
				// An absent /Rotate reads as 0.
				PdfCosNumber rotate = AssemblyOptions.GetInheritedEntry(this.contentStreamContainer, PdfNames.Rotate) as PdfCosNumber;

				int rot = (rotate != null) ? (int)rotate.Value : 0;

				rot %= 360;
				if (rot < 0)
					rot += 360;

				return rot;
			}
			set
			{
				// Only 0, 90, 180 and 270 are accepted; negatives and 360 throw. The graphics
				// rectangles are refreshed only when the value actually changes.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						if (this.Rotation != value)
						{
							this.contentStreamContainer[PdfNames.Rotate] = new PdfCosNumber(value);

							if (m_underGraphics != null)
								m_underGraphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);

							if (m_overGraphics != null)
								m_overGraphics.ClipToPage(m_cropBox != null ? m_cropBox : m_mediaBox);
						}
						break;

					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// Gets or sets page key points represented as viewports collection.
		/// </summary>
		public PdfViewportCollection Viewports
		{
			get
			{
				return m_viewports;
			}
			set
			{
				m_viewports = value;

				if (m_viewports != null)
				{
					this.CosDictionary[PdfNames.VP] = m_viewports.ViewportsCosArray;
				}
				else
				{
					this.CosDictionary[PdfNames.VP] = null;
				}
			}
		}

		/// <summary>
		/// Gets collection of optional content groups of existing PDF page.
		/// In order to use the collection the underlying Mivoza.Pdf.Graphics.PdfGraphics instance must be created with the same collection instance as constructor argument.
		/// </summary>
		public PdfOptionalContentGroupCollection OptionalContentGroups
		{
			get
			{
				return m_optionalContentGroups;
			}
			internal set
			{
				m_optionalContentGroups = value;
			}
		}

		/// <summary>
		/// Gets or sets tab order.
		/// </summary>
		public PdfPageTabOrder TabOrder
		{
			get
			{
				PdfPageTabOrder order = PdfPageTabOrder.Row;

				// A missing or unknown /Tabs value reads as Row.
				string tabsValue = this.CosDictionary.GetKeyValueAsString(PdfNames.Tabs, "");

				switch (tabsValue)
				{
					case "/R":
						order = PdfPageTabOrder.Row;
						break;
					case "/C":
						order = PdfPageTabOrder.Column;
						break;
					case "/S":
						order = PdfPageTabOrder.Structure;
						break;
					case "/A":
						order = PdfPageTabOrder.Annotations;
						break;
					case "/W":
						order = PdfPageTabOrder.Widgets;
						break;
				}

				return order;
			}
			set
			{
				string tabsValue = null;

				// The uint cast rejects negative values as well as values above 4. Any other value
				// removes /Tabs. The name is the enum member's first letter, for example Column
				// becomes /C.
				if ((uint)(int)value <= 4u)
				{
					tabsValue = "/" + value.ToString().Substring(0, 1);
				}

				this.CosDictionary[PdfNames.Tabs] = tabsValue != null ? new PdfCosName(tabsValue) : null;
			}
		}

		/// <summary>
		/// Setes the position of <see cref="Mivoza.Pdf.PdfPage.Graphics"/> content stream with respect to existing page content.
		/// </summary>
		/// <param name="graphicsPosition">Position of <see cref="Mivoza.Pdf.PdfPage.Graphics"/> content stream with respect to current page content.</param>
		public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
		{
			// Pages created with the public constructor have no under-graphics, so this call does
			// nothing for them.
			if (m_underGraphics != null)
			{
				m_graphics = graphicsPosition != PdfPageGraphicsPosition.OverExistingPageContent ? m_underGraphics : m_overGraphics;
			}
		}

		/// <summary>
		/// Saves the page using a document, to which it is attached.
		/// </summary>
		public void Save()
		{
			if (m_document == null)
				throw new InvalidOperationException("The page must be included in a document before it can be saved.");

			if (m_document.StreamingWriter == null)
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the page.");

			// Writes the page and every object it depends on, then releases the page's content to
			// save memory. BeginSave must have been called first.
			if (m_document.StreamingWriter.standardFormatter != null)
				m_document.StreamingWriter.standardFormatter.ValidateDocument(m_document, false);

			Dictionary<PartitionSite, bool> dependentObjectByteSizes = m_document.pdfFile.PdfCatalog.ExtractEditor(contentStreamContainer);
			long objectNumber = m_document.StreamingWriter.NextObjectNumber;

			// All object numbers are assigned before anything is written, so references between
			// the dependent objects resolve to final numbers.
			foreach (KeyValuePair<PartitionSite, bool> pair in dependentObjectByteSizes)
			{
				objectNumber = pair.Key.AssignObjectNumber(m_document.StreamingWriter, objectNumber);
			}

			// The page tree is written at EndSave, but the page refers to it now.
			objectNumber = ((PartitionSite)contentStreamContainer[PdfNames.Parent]).AssignObjectNumber(m_document.StreamingWriter, objectNumber);

			m_document.StreamingWriter.ReserveObjectNumbers(objectNumber - 1L);

			PdfCosName tn = null;
			PdfCosDictionaryContainer writeableObject = null;

			foreach (KeyValuePair<PartitionSite, bool> pair in dependentObjectByteSizes)
			{
				writeableObject = pair.Key as PdfCosDictionaryContainer;

				if (writeableObject != null)
				{
					tn = writeableObject[PdfNames.Type] as PdfCosName;

					if (tn != null)
					{
						// Fonts and font descriptors are numbered but not written here; the fonts
						// are kept for EndSave, as the annotations that may use them are released.
						if (tn.Value == "/FontDescriptor")
							continue;

						if (tn.Value == "/Font")
						{
							m_document.StreamingWriter.pendingFonts["/F" + pair.Key.Number] = writeableObject;
							continue;
						}
					}
				}

				pair.Key.Write(m_document.StreamingWriter, pair.Key.Number);
			}

			m_document.StreamingWriter.NextObjectNumber = objectNumber;

			// After saving, the page keeps only /Parent, /Resources and /Type. Annotations, fields
			// and graphics are released, so none of them can be used after Save.
			m_annotations = null;
			m_fields = null;
			m_underGraphics = null;
			m_overGraphics = null;

			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosObject parent = this.contentStreamContainer[PdfNames.Parent];
			this.contentStreamContainer.ClearContent();
			this.contentStreamContainer[PdfNames.Parent] = parent;
			this.contentStreamContainer[PdfNames.Resources] = resources;
			this.contentStreamContainer[PdfNames.Type] = PdfNames.Page;
			if (resources != null)
				RemoveImageXObjects(resources);
		}

		/// <summary>
		/// Saves the image encoded by the page using a document, to which it is attached.
		/// </summary>
		public void SaveImages()
		{
			// Writes the objects reachable from the page's XObject resources, then drops their
			// stream data.
			if (m_document == null)
				throw new InvalidOperationException("The page must be included in a document before images can be saved.");

			if (m_document.StreamingWriter == null)
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");

			List<PartitionSite> toSave = new List<PartitionSite>();

			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources != null)
			{
				PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

				if (xObjects != null)
				{
					foreach (string key in xObjects.Keys)
					{
						PdfCosStream xObject = xObjects[key] as PdfCosStream;

						if (xObject != null)
						{
							Dictionary<PartitionSite, bool>.Enumerator referenceEnumerator = m_document.pdfFile.PdfCatalog.ExtractEditor(xObject).GetEnumerator();

							while (referenceEnumerator.MoveNext())
							{
								KeyValuePair<PartitionSite, bool> reference = referenceEnumerator.Current;
								toSave.Add(reference.Key);
							}
						}
					}
				}
			}

			// Numbering is done in a first pass and writing in a second, as in Save.
			long objectNumber = m_document.StreamingWriter.NextObjectNumber;

			for (int i = 0; i < toSave.Count; i++)
			{
				objectNumber = toSave[i].AssignObjectNumber(m_document.StreamingWriter, objectNumber);
			}

			m_document.StreamingWriter.ReserveObjectNumbers(objectNumber - 1L);

			for (int i = 0; i < toSave.Count; i++)
			{
				toSave[i].Write(m_document.StreamingWriter, toSave[i].Number);
			}

			m_document.StreamingWriter.NextObjectNumber = objectNumber;

			for (int i = 0; i < toSave.Count; i++)
			{
				// Releases the in-memory data of each written stream.
				PdfCosStream tsCs = toSave[i] as PdfCosStream;

				if(tsCs != null)
					tsCs.InternalStream = null;
			}
		}

		/// <summary>
		/// Saves the graphics content stream objects encoded by the page using a document, to which it is attached.
		/// </summary>
		public void SaveGraphics()
		{
			if (m_document == null)
				throw new InvalidOperationException("The page must be included in a document before images can be saved.");

			if (m_document.StreamingWriter == null)
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");

			// Each filtered stream takes its object number in the first pass and is written in the
			// second.
			long objectNumber = m_document.StreamingWriter.NextObjectNumber;

			PdfCosArray contentsArray = this.contentStreamContainer[PdfNames.Contents] as PdfCosArray;

			for (int i = 0; i < contentsArray.Length; i++)
			{
				PdfCosStream pdfStream = contentsArray[i] as PdfCosStream;

				if (pdfStream != null)
				{
					if (pdfStream[PdfNames.Filter] != null)
					{
						objectNumber = pdfStream.AssignNumberOnce(m_document.StreamingWriter, objectNumber);
					}
				}
			}

			m_document.StreamingWriter.ReserveObjectNumbers(objectNumber - 1L);

			for (int i = 0; i < contentsArray.Length; i++)
			{
				PdfCosStream pdfStream = contentsArray[i] as PdfCosStream;

				if (pdfStream != null)
				{
					if (pdfStream[PdfNames.Filter] != null)
					{
						pdfStream.Save(m_document.StreamingWriter, pdfStream.AssignedNumber);
						pdfStream.InternalStream = null;
					}
				}
			}

			m_document.StreamingWriter.NextObjectNumber = objectNumber;
		}

		/// <summary>
		/// Converts a point in the current visual page coordinates to the point in the standard PDF page coordinate system.
		/// The standard PDF page coordinate system has axis x and y aligned with the corresponding sides of the media box.
		/// </summary>
		/// <param name="point">The point to convert.</param>
		/// <returns>A point in the transformation.</returns>
		public PdfPoint ConvertVisualPointToStandardPoint(PdfPoint point)
		{
			return AssemblyOptions.VisualToPagePoint(point, this);
		}

		/// <summary>
		/// Converts a point in standard PDF page coordinate system to the point in the visual page coordinates.
		/// The standard PDF page coordinate system has axis x and y aligned with the corresponding sides of the media box.
		/// </summary>
		/// <param name="point">The point to convert.</param>
		/// <returns>A point in the visual page coordinate system taking into account page rotation and crop box.</returns>
		public PdfPoint ConvertStandardPointToVisualPoint(PdfPoint point)
		{
			return AssemblyOptions.PageToVisualPoint(point, this);
		}

		/// <summary>
		/// Converts a rectangle in visual page coordinate system to the rectangle in standard PDF page coordinate system.
		/// The standard PDF page coordinate system has axis x and y aligned with the corresponding sides of the media box.
		/// </summary>
		/// <param name="visualRectangle">The visual page coordinate system rectangle to convert.</param>
		/// <returns>A rectangle in the transformation.</returns>
		public PdfStandardRectangle ConvertVisualRectangleToStandardRectangle(PdfVisualRectangle visualRectangle)
		{
			// Rotation can swap the corners, so the result is rebuilt from the minimum and maximum
			// of both converted points.
			PdfPoint p1 = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left, visualRectangle.Top));
			PdfPoint p2 = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left + visualRectangle.Width, visualRectangle.Top + visualRectangle.Height));

			return new PdfStandardRectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
		}

		/// <summary>
		/// Converts a rectangle in standard PDF page coordinate system to the rectangle in visual page coordinate system.
		/// The standard PDF page coordinate system has axis x and y aligned with the corresponding sides of the media box.
		/// </summary>
		/// <param name="standardRectangle">The standard PDF page coordinate system rectangle to convert.</param>
		/// <returns>A rectangle in the transformation.</returns>
		public PdfVisualRectangle ConvertStandardRectangleToVisualRectangle(PdfStandardRectangle standardRectangle)
		{
			PdfPoint p1 = ConvertStandardPointToVisualPoint(standardRectangle.LL);
			PdfPoint p2 = ConvertStandardPointToVisualPoint(standardRectangle.UR);

			// Width and height are absolute differences because rotation can reverse either axis.
			return new PdfVisualRectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y));
		}
	}
}
