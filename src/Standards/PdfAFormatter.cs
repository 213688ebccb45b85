/*
 * Checks a PDF document's object tree against the PDF/A-1, PDF/A-2 or PDF/A-3 rules picked by a
 * PdfAFormat value, and through Save writes the matching conformance metadata and saves the
 * document only when no rule failed. The checks do not throw one by one: each adds a PdfAException
 * to a shared list, and the entry points throw a single PdfAAggregateException holding them all.
 * ValidateCatalog runs the document-level checks, reads the output intents into two profile flags
 * and then walks the page tree. Each page goes through its annotations, its content streams and
 * its resources, and the resource checks recurse through XObjects and tiling patterns. The profile
 * flags must be set before the page walk, because the page, annotation, color space and shading
 * checks read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Represents PDF/A formatter.
	/// </summary>
	public class PdfAFormatter : PdfStandardFormatter
	{
		#region "Fields"

		/// <summary>
		/// The format chosen at construction. It decides which PDF/A-1-only checks run, and
		/// WriteConformanceMetadata maps it to the XMP part and conformance values.
		/// </summary>
		private PdfAFormat m_format;
		/// <summary>
		/// Short format label put into error messages. The constructor sets it, for example
		/// "PDF/A-2" for any of the three PDF/A-2 values.
		/// </summary>
		private string m_formatName;
		/// <summary>
		/// Collects every rule failure found during one walk, so the caller can report all of them
		/// in one aggregate exception instead of stopping at the first.
		/// </summary>
		private List<PdfAException> m_aggregatedExceptions;
		/// <summary>
		/// Set by ReadOutputIntents when a /GTS_PDFA1 output intent has a 3-component profile. Both
		/// this flag and the CMYK one can be true when the document has several intents.
		/// </summary>
		private bool m_rgbProfile;
		/// <summary>
		/// Set by ReadOutputIntents when a /GTS_PDFA1 output intent has a 4-component profile. The
		/// content, annotation color, color space and shading checks read this flag.
		/// </summary>
		private bool m_cmykProfile;
		// Resources dictionaries on the current walk, so a form or pattern whose resources lead
		// back to themselves is not walked again.
		private HashSet<PdfCosDictionary> m_resourcesOnWalk;

		#endregion

		#region "Constructors"

		/// <summary>
		/// Instantiates an instance of PdfAFormatter.
		/// </summary>
		private PdfAFormatter()
		{
			// add everything to aggregated exception.
			m_aggregatedExceptions = new List<PdfAException>();
			m_resourcesOnWalk = new HashSet<PdfCosDictionary>();
		}

		/// <summary>
		/// Instantiates an instance of PdfAFormatter
		/// 
		/// </summary>
		/// <param name="format">Specifies the PDF/A format to which current PDF document must conform.</param>
		public PdfAFormatter(PdfAFormat format)
			: this()
		{
			m_format = format;

			// This value is kept for any PdfAFormat value that the switch does not list. A listed
			// value replaces it: for example PdfA2u maps to "PDF/A-2" and PdfA3a maps to
			// "PDF/A-3".
			m_formatName = "PDF/A";
			switch (format)
			{
				case PdfAFormat.PdfA1b:
					m_formatName = "PDF/A-1";
					break;
				case PdfAFormat.PdfA2a:
				case PdfAFormat.PdfA2b:
				case PdfAFormat.PdfA2u:
					m_formatName = "PDF/A-2";
					break;
				case PdfAFormat.PdfA3a:
				case PdfAFormat.PdfA3b:
				case PdfAFormat.PdfA3u:
					m_formatName = "PDF/A-3";
					break;
			}
		}

		#endregion

		#region "Methods"

		/// <summary>
		/// Saves the document to specified stream.
		/// </summary>
		/// <param name="document">A reference to the document.</param>
		/// <param name="stream">A stream to save document to.</param>
		/// <param name="format">Specifies the PDF/A format to which document is validated against and saved to.</param>
		public static void Save(PdfFixedDocument document, Stream stream, PdfAFormat format)
		{
			// A fresh formatter is made for each save, so the error list and the profile flags
			// start empty.
			PdfAFormatter formatter = new PdfAFormatter(format);
			// Pending font subsets are written before the catalog is checked, so the checks see
			// the document in the state it is saved in. The TrueType embedding check is always on
			// for this path.
			document.WritePendingFontSubsets();
			formatter.ValidateCatalog(document.CosDictionary, true);
			// Nothing is written to the XMP metadata or to the stream when any error was
			// collected. The caller gets one exception that lists every failure.
			if (formatter.m_aggregatedExceptions.Count > 0)
			{
				throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, $"One or more errors have occured.",
				                                 formatter.m_aggregatedExceptions);
			}
			formatter.WriteConformanceMetadata(document);
			document.Save(stream);
		}

		internal override void ValidateDocument(PdfFixedDocument document, bool checkTrueTypeEmbedding)
		{
			// The list is cleared first so that errors from an earlier call on this formatter are
			// not reported again.
			m_aggregatedExceptions.Clear();
			ValidateCatalog(document.CosDictionary, checkTrueTypeEmbedding);
			if (m_aggregatedExceptions.Count > 0)
			{
				throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, $"One or more errors have occured.",
				                                 m_aggregatedExceptions);
			}
		}

		internal override void WriteConformanceMetadata(PdfFixedDocument document)
		{
			// Modified is set whatever the format, even for a value the switch does not list, in
			// which case the part and conformance keys are left unchanged.
			document.XmpMetadata.Modified = true;
			switch (m_format)
			{
				// Each case writes the part number and the conformance letter. For example PdfA2u
				// gives part "2" and conformance "U".
				case PdfAFormat.PdfA1b:
					document.XmpMetadata.PdfaPart = "1";
					document.XmpMetadata.PdfaConformance = "B";
					break;
				case PdfAFormat.PdfA2a:
					document.XmpMetadata.PdfaPart = "2";
					document.XmpMetadata.PdfaConformance = "A";
					break;
				case PdfAFormat.PdfA2b:
					document.XmpMetadata.PdfaPart = "2";
					document.XmpMetadata.PdfaConformance = "B";
					break;
				case PdfAFormat.PdfA2u:
					document.XmpMetadata.PdfaPart = "2";
					document.XmpMetadata.PdfaConformance = "U";
					break;
				case PdfAFormat.PdfA3a:
					document.XmpMetadata.PdfaPart = "3";
					document.XmpMetadata.PdfaConformance = "A";
					break;
				case PdfAFormat.PdfA3b:
					document.XmpMetadata.PdfaPart = "3";
					document.XmpMetadata.PdfaConformance = "B";
					break;
				case PdfAFormat.PdfA3u:
					document.XmpMetadata.PdfaPart = "3";
					document.XmpMetadata.PdfaConformance = "U";
					break;
			}
		}

		private void ValidateCatalog(PdfCosDictionary catalog, bool checkTrueTypeEmbedding)
		{
			// Attachments are checked only for PDF/A-1b. For the PDF/A-2 and PDF/A-3 values an
			// /EmbeddedFiles name tree passes.
			if (m_format == PdfAFormat.PdfA1b)
			{
				ValidateEmbeddedFiles(catalog, m_formatName);
			}
			// Optional content is likewise rejected only for PDF/A-1b.
			if (m_format == PdfAFormat.PdfA1b)
			{
				ValidateOptionalContent(catalog, m_formatName);
			}
			ValidateDocumentActions(catalog, m_formatName);
			ValidateMetadata(catalog, m_formatName);
			ValidateAcroForm(catalog, m_formatName);
			// This must run before ValidatePages. The page, annotation, color space and shading
			// checks read m_rgbProfile and m_cmykProfile, and before this call both are false,
			// which would report profile errors for every RGB or CMYK use.
			ReadOutputIntents(catalog);
			ValidatePages(catalog, checkTrueTypeEmbedding, m_format, m_formatName);
		}

		private void ValidateEmbeddedFiles(PdfCosDictionary catalog, string formatName)
		{
			// When /Names is missing or is not a dictionary there is nothing to check. An
			// /EmbeddedFiles entry counts only when it is a dictionary.
			PdfCosDictionary namesDictionary = catalog[PdfNames.Names] as PdfCosDictionary;

			if (namesDictionary != null)
			{
				if (namesDictionary[PdfNames.EmbeddedFiles] is PdfCosDictionary)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.DocumentAttachmentsAreNotAllowed,
					                                             $"Document: File attachments are not allowed in a {formatName} document."));
				}
			}
		}

		private void ValidateOptionalContent(PdfCosDictionary catalog, string formatName)
		{
			if (catalog[PdfNames.OCProperties] is PdfCosDictionary)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.OptionalContentIsNotAllowed,
				                                             $"Document: Optional content is not allowed in a {formatName} document."));
			}
		}

		private void ValidateDocumentActions(PdfCosDictionary catalog, string formatName)
		{
			// Any document-level /AA dictionary fails, whatever it holds.
			if (catalog[PdfNames.AA] is PdfCosDictionary)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.DocumentAdditionalActionsAreNotAllowed,
				                                             $"Document: Document additional actions are not allowed in a {formatName} document."));
			}

			// Only a dictionary /OpenAction is checked. An open action given as a destination
			// array fails the cast and passes. An action with no /S reads as "", which
			// IsActionTypeUnsupported accepts.
			PdfCosDictionary openAction = catalog[PdfNames.OpenAction] as PdfCosDictionary;

			if (openAction != null)
			{
				string actionType = openAction.GetKeyValueAsString("/S", "");
				if (IsActionTypeUnsupported(actionType))
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.DocumentOpenActionTypeIsNotAllowed,
					                                             $"Document: The type of the document's open action is not allowed in a {formatName} document."));
				}
			}
		}

		private void ValidateMetadata(PdfCosDictionary catalog, string formatName)
		{
			// The metadata entry must be a stream. A missing entry fails, and so does a /Metadata
			// of any other type.
			if (!(catalog[PdfNames.Metadata] is PdfCosStream))
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.DocumentMetadataIsMissing,
				                                             $"Document: Document metadata is mandatory in a {formatName} document."));
			}
		}

		private void ValidateAcroForm(PdfCosDictionary catalog, string formatName)
		{
			PdfCosDictionary acroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;

			if (acroForm != null)
			{
				// A missing /NeedAppearances reads as false and passes. Only an explicit true adds
				// the error.
				if (acroForm.GetKeyValueAsBool("/NeedAppearances", false))
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.DocumentAcroFormNeedAppearancesKeyIsNotAllowed,
					                                             $"Document: The /NeedAppearances key in document's AcroForm cannot be set to true in a {formatName} document."));
				}
			}
		}

		private void ReadOutputIntents(PdfCosDictionary catalog)
		{
			// Scans every output intent, but only entries whose /S is /GTS_PDFA1 and whose
			// /DestOutputProfile is a stream affect the flags. Other intents and non-dictionary
			// entries are skipped.
			PdfCosArray outputIntents = catalog[PdfNames.OutputIntents] as PdfCosArray;

			if (outputIntents != null)
			{
				for (int i = 0; i < outputIntents.Length; i++)
				{
					PdfCosDictionary outputIntentDictionary = outputIntents[i] as PdfCosDictionary;
					if (outputIntentDictionary != null)
					{
						if (outputIntentDictionary.GetKeyValueAsString("/S", "") == "/GTS_PDFA1")
						{
							PdfCosStream outputProfile = outputIntentDictionary[PdfNames.DestOutputProfile] as PdfCosStream;
							if (outputProfile != null)
							{
								// /N gives the profile's component count. A missing /N reads as 0,
								// and counts other than 3 and 4, such as 1 for a gray profile, set
								// neither flag.
								int profileComponentsCount = outputProfile.GetKeyValueAsInt("/N", 0);

								if (profileComponentsCount == 3)
								{
									m_rgbProfile = true;
								}

								if (profileComponentsCount == 4)
								{
									m_cmykProfile = true;
								}
							}
						}
					}
				}
			}
		}

		private void ValidatePages(PdfCosDictionary catalog, bool checkTrueTypeEmbedding, PdfAFormat format, string formatName)
		{
			PdfCosDictionary pages = catalog[PdfNames.Pages] as PdfCosDictionary;

			// Without a /Pages dictionary, or without a /Kids array in it, no page is checked and
			// no error is added.
			if (pages != null)
			{
				// Counts every entry in /Kids, including entries that are not dictionaries, so
				// indexes in error messages follow the page order. Nested page tree nodes (those
				// with /Kids) are walked in place and not counted themselves.
				int position = 0;

				// Worked example: the root /Kids array is [page, node with /Kids [page, page],
				// null]. The first page is checked at position 0. The node is walked in place, so
				// its two pages are checked at positions 1 and 2. The null entry is not checked
				// but still moves position to 4.
				void ValidateKids(PdfCosArray kids)
				{
					for (int i = 0; i < kids.Length; i++)
					{
						var page = kids[i] as PdfCosDictionary;
						if (page != null && page[PdfNames.Kids] is PdfCosArray nodeKids)
						{
							ValidateKids(nodeKids);
							continue;
						}
						if (page != null)
						{
							ValidatePage(page, position, checkTrueTypeEmbedding, format, formatName);
						}
						position++;
					}
				}

				if (pages[PdfNames.Kids] is PdfCosArray rootKids)
				{
					ValidateKids(rootKids);
				}
			}
		}

		private void ValidatePage(PdfCosDictionary page, int pageIndex, bool checkTrueTypeEmbedding,
		                          PdfAFormat format,
		                          string formatName)
		{
			// Annotations are checked before content. Annotation appearances and page resources
			// both pass through ValidateResources.
			ValidateAnnotations(page, pageIndex, checkTrueTypeEmbedding, format, formatName);
			ValidatePageContent(page, pageIndex, formatName);

			var resources = page[PdfNames.Resources] as PdfCosDictionary;

			// A page without a /Resources dictionary passes null, and ValidateResources returns at
			// once for null.
			ValidateResources(resources, $"Page {pageIndex}", checkTrueTypeEmbedding, format, formatName);
		}

		private void ValidatePageContent(PdfCosDictionary page, int pageIndex, string formatName)
		{
			#region page contents run

			// /Contents may be one stream or an array of streams. Both forms are turned into one
			// array so the loop below handles them alike. A missing /Contents gives an empty array
			// and no parsing.
			PdfCosArray contentsArray = page[PdfNames.Contents] as PdfCosArray;

			PdfCosStream contentStream;

			if (contentsArray == null)
			{
				contentsArray = new PdfCosArray();

				contentStream = page[PdfNames.Contents] as PdfCosStream;

				if (contentStream != null)
				{
					contentsArray.Add(contentStream);
				}
			}

			bool rgbColorsUsed = false;
			bool cmykColorsUsed = false;
			bool inlineImagesUsed = false;

			// One parser serves all the content streams of the page, with the page as its context,
			// and HandleEndParsing is called once after the last of them.
			OutlineSite parser = new OutlineSite();
			parser.Context = page;

			for (int i = 0; i < contentsArray.Length; i++)
			{
				contentStream = contentsArray[i] as PdfCosStream;
				if (contentStream != null)
				{
					// The internal stream's position is saved before parsing and restored after
					// it, so this check leaves the stream where it found it.
					long position = contentStream.InternalStream.Position;
					parser.ParseContent(contentStream.DecodedStream, false, false);
					contentStream.InternalStream.Position = position;
				}

				// The flags are ORed across the streams: once any stream sets one, it stays true
				// for the page. For example, if only the second of three streams sets
				// GenerateLine, rgbColorsUsed is true at the end.
				rgbColorsUsed = rgbColorsUsed || parser.GenerateLine;
				cmykColorsUsed = cmykColorsUsed || parser.CleanBookmark;
				inlineImagesUsed = inlineImagesUsed || parser.RebuildSelection;
			}

			parser.HandleEndParsing();

			// Any one output profile is enough for this check. RGB content with only a CMYK
			// profile passes here, and the color space checks do the finer matching.
			if (rgbColorsUsed || cmykColorsUsed)
			{
				if (!m_rgbProfile && !m_cmykProfile)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed,
					                                             $"Page {pageIndex}: RGB and/or CMYK colors cannot be used if the document does not include an output profile."));
				}
			}

			#endregion
		}

		private void ValidateAnnotations(PdfCosDictionary page, int pageIndex, bool checkTrueTypeEmbedding,
		                                 PdfAFormat format, string formatName)
		{
			// A page without /Annots, or whose /Annots is not an array, has no annotation checks.
			// Each entry is cast to a dictionary and its index i is the one used in the messages.
			PdfCosArray annotationsArray = page.GetKeyValueAsArray("/Annots", null);

			if (annotationsArray != null)
			{
				for (int i = 0; i < annotationsArray.Length; i++)
				{
					PdfCosDictionary annotationDictionary = annotationsArray[i] as PdfCosDictionary;

					string annotationSubtype = annotationDictionary.GetKeyValueAsString("/Subtype", "");

					ValidateAnnotation(annotationDictionary, pageIndex, i, checkTrueTypeEmbedding, format, formatName);

					// Widgets get the general annotation checks and then the widget-only checks.
					if (annotationSubtype == "/Widget")
					{
						ValidateWidget(annotationDictionary, pageIndex, i, format, formatName);
					}
				}
			}
		}

		private void ValidateAnnotation(PdfCosDictionary annotation, int pageIndex, int annotationIndex, bool checkTrueTypeEmbedding,
		                                PdfAFormat format, string formatName)
		{
			// A missing /Subtype reads as "", which is not in the allowed list, so it adds the
			// type error.
			string annotationSubtype = annotation.GetKeyValueAsString("/Subtype", "");

			if (annotationSubtype != "/Text" &&
				annotationSubtype != "/Link" &&
				annotationSubtype != "/FreeText" &&
				annotationSubtype != "/Line" &&
				annotationSubtype != "/Square" &&
				annotationSubtype != "/Circle" &&
				annotationSubtype != "/Highlight" &&
				annotationSubtype != "/Underline" &&
				annotationSubtype != "/Squiggly" &&
				annotationSubtype != "/StrikeOut" &&
				annotationSubtype != "/Stamp" &&
				annotationSubtype != "/Ink" &&
				annotationSubtype != "/Popup" &&
				annotationSubtype != "/Widget" &&
				annotationSubtype != "/PrinterMark" &&
				annotationSubtype != "/TrapNet")
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationTypeIsNotAllowed,
				                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation type \"{annotationSubtype}\" is not allowed in a {formatName} document."));
			}

			if (annotation[PdfNames.AA] is PdfCosDictionary)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationAdditionalActionsAreNotAllowed,
				                                             $""));
			}

			// Only a dictionary /A entry is checked, and its /S value goes to
			// IsActionTypeUnsupported. For example /JavaScript fails and /URI passes.
			PdfCosDictionary actionDictionary = annotation[PdfNames.A] as PdfCosDictionary;

			string fileExt = "";

			if (actionDictionary != null)
			{
				fileExt = actionDictionary.GetKeyValueAsString("/S", "");

				if (IsActionTypeUnsupported(fileExt))
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationActionTypeIsNotAllowed,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation action type \"{fileExt}\" is not allowed in a {formatName} document."));
				}
			}

			if (format == PdfAFormat.PdfA1b)
			{
				// Opacity is checked only for PDF/A-1b. A missing /CA reads as 1 and passes, while
				// 0.5 adds the error.
				if (annotation.GetKeyValueAsNumber("/CA", 1d) < 1)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationOpacityIsNotAllowed,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation opacity cannot be less than 1 in a {formatName} document."));
				}
			}

			if (annotation[PdfNames.F] == null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationFKeyIsMissing,
				                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation F (Flags) key is mandatory in a {formatName} document."));
			}
			else 
			{
				int flags = annotation.GetKeyValueAsInt("/F", 0);

				// The flag bits follow the PDF annotation flags. For example /F 4 (print only)
				// passes all three checks, while /F 6 adds the hidden error.
				if ((flags & 0x01) == 0x01)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationIsNotVisible,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Invisible annotation is not allowed in a {formatName} document."));
				}

				if ((flags & 0x02) == 0x02)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationIsHidden,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation cannot be hidden in a {formatName} document."));
				}

				if ((flags & 0x04) == 0)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationIsNotPrintable,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Unprintable annotation is not allowed in a {formatName} document."));
				}

				// Text annotations also need the NoZoom (8) and NoRotate (16) bits. /F 4 adds both
				// errors, and /F 28 (4 + 8 + 16) passes.
				if (annotationSubtype == "/Text")
				{
					if ((flags & 0x08) == 0)
					{
						m_aggregatedExceptions.Add(new PdfAException(PdfAError.TextAnnotationCanBeZoomed,
						                                             $"Page {pageIndex} Annotation {annotationIndex}: Text annotation with NoZoom flag set to false is not allowed in a {formatName} document."));
					}

					if ((flags & 0x10) == 0)
					{
						m_aggregatedExceptions.Add(new PdfAException(PdfAError.TextAnnotationCanBeRotated,
						                                             $"Page {pageIndex} Annotation {annotationIndex}: Text annotation with NoRotate flag set to false is not allowed in a {formatName} document."));
					}
				}
			}

			// Only an array color is tested. It must have exactly three components and the
			// document must have an RGB profile, so a 1- or 4-component array, an empty array, or
			// three components without an RGB profile all fail. A /C value that is present but is
			// not an array passes.
			if (annotation[PdfNames.C] != null)
			{
				bool colorArrayValid = true;
				PdfCosArray colorArray = annotation[PdfNames.C] as PdfCosArray;

				if (colorArray != null)
				{
					if (colorArray.Length != 3 || colorArray.Length == 3 && !m_rgbProfile)
					{
						colorArrayValid = false;
					}
				}

				if (!colorArrayValid)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationColorIsNotRgb,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation color must be RGB and document Output Profile must be RGB in a {formatName} document."));
				}
			}

			// The interior color follows the same rule as /C: three components and an RGB output
			// profile.
			if (annotation[PdfNames.IC] != null)
			{
				bool colorArrayValid = true;
				PdfCosArray colorArray = annotation[PdfNames.IC] as PdfCosArray;

				if (colorArray != null)
				{
					if (colorArray.Length != 3 || colorArray.Length == 3 && !m_rgbProfile)
					{
						colorArrayValid = false;
					}
				}

				if (!colorArrayValid)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationInteriorColorIsNotRgb,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation interior color must be RGB and document Output Profile must be RGB in a {formatName} document."));
				}
			}

			PdfCosDictionary appearanceDictionary = annotation[PdfNames.AP] as PdfCosDictionary;

			if (appearanceDictionary != null)
			{
				// An appearance dictionary without /N fails. Any key beside /N, such as /D or /R,
				// makes the count greater than 1 and adds the rollover/down error.
				if (appearanceDictionary[PdfNames.N] == null)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing,
					                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation normal appearance is mandatory in a {formatName} document."));
				}
				else
				{
					if (appearanceDictionary.Count != 1)
					{
						m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationAppearancesAreNotAllowed,
						                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation down and rollover appearances are not allowed in a {formatName} document."));
					}

					PdfCosDictionary normalAppearanceDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;

					if (normalAppearanceDictionary == null)
					{
						m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing,
						                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation normal appearance is mandatory in a {formatName} document."));
					}
					else
					{
						// An /N entry carrying /BBox is taken as one appearance form, and its
						// resources are checked. Otherwise each entry of /N is taken as an
						// appearance state that must be a stream, and the resources of each state
						// are checked.
						if (normalAppearanceDictionary[PdfNames.BBox] != null)
						{
							PdfCosDictionary xObjectResources = normalAppearanceDictionary[PdfNames.Resources] as PdfCosDictionary;

							ValidateResources(xObjectResources, $"Page {pageIndex} Annotation {annotationIndex}", checkTrueTypeEmbedding, format, formatName);
						}
						else
						{
							foreach (string stateKey in normalAppearanceDictionary.Keys)
							{
								PdfCosStream stateStream = normalAppearanceDictionary[stateKey] as PdfCosStream;

								if (stateStream == null)
								{
									m_aggregatedExceptions.Add(new PdfAException(PdfAError.AnnotationAppearanceIsInvalid,
									                                             $"Page {pageIndex} Annotation {annotationIndex}: Annotation normal appearance must be a form XObject in a {formatName} document."));
									// A non-stream state adds its error and the remaining states
									// are still checked.
									continue;
								}
								PdfCosDictionary xObjectResources = stateStream[PdfNames.Resources] as PdfCosDictionary;
								ValidateResources(xObjectResources, $"Page {pageIndex} Annotation {annotationIndex}", checkTrueTypeEmbedding, format, formatName);
							}
						}
					}
				}
			}
		}

		private void ValidateWidget(PdfCosDictionary widget, int pageIndex, int annotationIndex,
		                            PdfAFormat format, string formatName)
		{
			// The widget's /A is rejected even when its action type is one that ValidateAnnotation
			// accepts.
			if (widget[PdfNames.A] is PdfCosDictionary)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.FieldWidgetActionIsNotAllowed,
				                                             $"Page {pageIndex} Widget annotation {annotationIndex}: Widget action is not allowed in a {formatName} document."));

			}

			PdfCosDictionary appereanceDictionary = widget[PdfNames.AP] as PdfCosDictionary;

			// A missing /AP and an empty one both fail. Which appearances the entries hold is
			// checked in ValidateAnnotation.
			if (appereanceDictionary == null || appereanceDictionary.Count == 0)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.FieldWidgetAppearanceIsMissing,
				                                             $"Page {pageIndex} Widget annotation {annotationIndex}: Widget normal appearance is mandatory in a {formatName} document."));
			}

			PdfCosDictionary parentDictionary = widget[PdfNames.Parent] as PdfCosDictionary;

			// Walks up the field hierarchy through /Parent, checking each ancestor field for /AA.
			// The widget's own /AA was already checked by ValidateAnnotation. The walk ends at the
			// first /Parent that is missing or is not a dictionary.
			while (parentDictionary != null)
			{
				if (parentDictionary[PdfNames.AA] is PdfCosDictionary)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.FieldAdditionalActionsAreNotAllowed,
					                                             $"Page {pageIndex} Widget annotation {annotationIndex}: Widget additional actions are not allowed in a {formatName} document."));
				}

				parentDictionary = parentDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
		}

		/// <summary>
		/// A null resources dictionary is allowed and checks nothing, and so is one already on the
		/// current walk. Sub-dictionaries are checked only when they are dictionaries.
		/// </summary>
		private void ValidateResources(PdfCosDictionary resources, string location, bool checkTrueTypeEmbedding,
		                               PdfAFormat format, string formatName)
		{
			// HashSet.Add returns false when the dictionary is already on the current walk. That
			// ends the recursion for a form or pattern whose resources lead back to themselves.
			if (resources == null || !m_resourcesOnWalk.Add(resources))
			{
				return;
			}

			// Each category is checked only when it is present as a dictionary. Missing or
			// non-dictionary entries are skipped without error.
			PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
			if (xObjects != null)
			{
				ValidateXObjects(xObjects, location, checkTrueTypeEmbedding, format, formatName);
			}

			PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
			if (fonts != null)
			{
				ValidateFonts(fonts, location, checkTrueTypeEmbedding, formatName);
			}

			PdfCosDictionary extGState = resources[PdfNames.ExtGState] as PdfCosDictionary;
			if (extGState != null)
			{
				ValidateExtGStates(extGState, location, format, formatName);
			}

			PdfCosDictionary colorSpace = resources[PdfNames.ColorSpace] as PdfCosDictionary;
			if (colorSpace != null)
			{
				ValidateColorSpaces(colorSpace, location, formatName);
			}

			PdfCosDictionary patterns = resources[PdfNames.Pattern] as PdfCosDictionary;
			if (patterns != null)
			{
				ValidatePatterns(patterns, location, checkTrueTypeEmbedding, format, formatName);
			}

			PdfCosDictionary shadings = resources[PdfNames.Shading] as PdfCosDictionary;
			if (shadings != null)
			{
				ValidateShadings(shadings, location);
			}
			// Removing the entry on the way out keeps the set limited to the resources on the
			// current path. The same dictionary reached again later by another path is checked
			// again.
			m_resourcesOnWalk.Remove(resources);
		}

		private void ValidateXObjects(PdfCosDictionary xObjects, string location, bool checkTrueTypeEmbedding,
		                              PdfAFormat format, string formatName)
		{
			// Each entry is labelled with its resource key appended to the location, for example
			// "Page 0 Im1".
			foreach (string xObjectKey in xObjects.Keys)
			{
				PdfCosStream xObject = xObjects[xObjectKey] as PdfCosStream;

				// Soft masks and transparency groups on XObjects are checked only for PDF/A-1b.
				if (format == PdfAFormat.PdfA1b)
				{
					ValidateXObjectTransparency(xObject, location + " " + xObjectKey, formatName);
				}

				string xObjectSubtype = xObject.GetKeyValueAsString("/Subtype", "");

				// The subtype checks are independent ifs. An XObject whose subtype is none of
				// /Image, /Form or /PS gets no subtype-specific check, but its resources are still
				// walked.
				if (xObjectSubtype == "/Image")
				{
					ValidateImageXObject(xObject, location + " " + xObjectKey, formatName);
				}

				if (xObjectSubtype == "/Form")
				{
					ValidateFormXObject(xObject, location + " " + xObjectKey, formatName);
				}

				if (xObjectSubtype == "/PS")
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.PostScriptFormXObjectIsNotAllowed,
					                                             $"{location} {xObjectKey} XObject resource: PostScript form XObject is not allowed in a {formatName} document."));
				}

				// Nested resources are checked with the outer location label. The recursion stops
				// only at resources already on the current walk, so shared resources reached by
				// separate paths are checked on each.
				PdfCosDictionary resources = xObject[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					ValidateResources(resources, location, checkTrueTypeEmbedding, format, formatName);
				}
			}
		}

		private void ValidateXObjectTransparency(PdfCosStream xObject, string location, string formatName)
		{
			// A missing /SMask reads as /None and passes. Any other value read here adds the
			// error.
			if (xObject.GetKeyValueAsString("/SMask", "/None") != "/None")
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.XObjectSoftMaskIsNotAllowed,
				                                             $"{location} XObject Resource: XObject softmask is not allowed in a {formatName} document."));
			}

			PdfCosDictionary groupDictionary = xObject[PdfNames.Group] as PdfCosDictionary;

			if (groupDictionary != null)
			{
				// Only a /Group whose /S is /Transparency fails. Other group types and a group
				// without /S pass.
				if (groupDictionary.GetKeyValueAsString("/S", "") == "/Transparency")
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.XObjectTransparencyGroupIsNotAllowed,
					                                             $"{location} XObject Resource: XObject transparency group is not allowed in a {formatName} document."));
				}
			}
		}

		private void ValidateImageXObject(PdfCosStream image, string location, string formatName)
		{
			// /Alternates and /OPI fail when present with any value.
			if (image[PdfNames.Alternates] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ImageAlternatesKeyIsNotAllowed,
				                                             $"{location} XObject Resource: /Alternates key in image XObject is not allowed in a {formatName} document."));
			}

			if (image[PdfNames.OPI] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ImageOPIKeyIsNotAllowed,
				                                             $"{location} XObject Resource: /OPI key in image XObject is not allowed in a {formatName} document."));
			}

			// A missing /Interpolate reads as false. Only true adds the error.
			if (image.GetKeyValueAsBool("/Interpolate", false))
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ImageInterpolateKeyIsNotAllowed,
				                                             $"{location} XObject Resource: /Interpolate key in image XObject is not allowed in a {formatName} document."));
			}

			// A missing /Intent defaults to /RelativeColorimetric and passes. A value outside the
			// four listed rendering intents, for example /Foo, adds the error.
			string intent = image.GetKeyValueAsString("/Intent", "/RelativeColorimetric");

			if (intent != "/RelativeColorimetric" &&
				intent != "/AbsoluteColorimetric" &&
				intent != "/Perceptual" &&
				intent != "/Saturation")
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ImageRenderingIntentIsNotAllowed,
				                                             $"{location} XObject Resource: /Intent key in image XObject has a value that is not allowed in a {formatName} document."));
			}
		}

		private void ValidateFormXObject(PdfCosStream form, string location, string formatName)
		{
			// Each of these four keys fails when present, whatever its value.
			if (form[PdfNames.OPI] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.XObjectOPIKeyIsNotAllowed,
				                                             $"{location} XObject Resource: /OPI key in form XObject is not allowed in a {formatName} document."));
			}

			if (form[PdfNames.Subtype2] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.XObjectSubtype2KeyIsNotAllowed,
				                                             $"{location} XObject Resource: /Subtype2 key in form XObject is not allowed in a {formatName} document."));
			}

			if (form[PdfNames.PS] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.XObjectPSKeyIsNotAllowed,
				                                             $"{location} XObject Resource: /PS key in form XObject is not allowed in a {formatName} document."));
			}

			if (form[PdfNames.Ref] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.XObjectRefKeyIsNotAllowed,
				                                             $"{location} XObject Resource: /Ref key in form XObject is not allowed in a {formatName} document."));
			}
		}

		private void ValidateFonts(PdfCosDictionary fonts, string location, bool checkTrueTypeEmbedding,
		                           string formatName)
		{
			foreach (string fontResourceKey in fonts.Keys)
			{
				// Each font is labelled with its resource key, for example "Page 2 F1".
				PdfCosDictionary fontResourceDictionary = fonts[fontResourceKey] as PdfCosDictionary;

				ValidateFont(fontResourceDictionary, location + " " + fontResourceKey, checkTrueTypeEmbedding, formatName);
			}
		}

		private void ValidateFont(PdfCosDictionary font, string location, bool checkTrueTypeEmbedding, string formatName)
		{
			// A font without its own descriptor, as a Type0 font has, is checked through its first
			// descendant font. From then on that descendant stands in for the font, so the subtype
			// read below is the descendant's, such as /CIDFontType2.
			PdfCosDictionary fontDescriptorDictionary = font[PdfNames.FontDescriptor] as PdfCosDictionary;

			if (fontDescriptorDictionary == null)
			{
				PdfCosArray descendantFontsArray = font[PdfNames.DescendantFonts] as PdfCosArray;

				if (descendantFontsArray != null)
				{
					font = descendantFontsArray[0] as PdfCosDictionary;

					if (font != null)
					{
						fontDescriptorDictionary = font[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}

			// No descriptor, either direct or through the first descendant, is reported as a
			// standard 14 font. The embedding checks need a descriptor, so the method returns
			// here.
			if (fontDescriptorDictionary == null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.StandardPdfFontIsNotAllowed,
				                                             $"{location} Font Resource: Standard base 14 PDF fonts are not allowed in a {formatName} document."));
				return;
			}

			bool fontFileIsPresent = fontDescriptorDictionary[PdfNames.FontFile] is PdfCosStream;
			bool fontFile2IsPresent = fontDescriptorDictionary[PdfNames.FontFile2] is PdfCosStream;
			bool fontFile3IsPresent = fontDescriptorDictionary[PdfNames.FontFile3] is PdfCosStream;

			string fontSubtype = font.GetKeyValueAsString("/Subtype", "");

			// A Type1 font passes with either /FontFile or /FontFile3 as a stream.
			if (fontSubtype == "/Type1" && !fontFile3IsPresent && !fontFileIsPresent)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.Type1FontIsNotEmbedded,
				                                             $"{location} Font Resource: Type1 font must be embedded in a {formatName} document."));
			}

			// TrueType and CIDFontType2 fonts need /FontFile2, and only when
			// checkTrueTypeEmbedding is set. For example, a Type0 font whose descendant is a
			// CIDFontType2 with /FontFile2 passes.
			if ((fontSubtype == "/TrueType" ||
			     fontSubtype == "/CIDFontType2") && !fontFile2IsPresent && checkTrueTypeEmbedding)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.TrueTypeFontIsNotEmbedded,
				                                             $"{location} Font Resource: TrueType font must be embedded in a {formatName} document."));
			}

			// A CIDFontType0 descendant needs /FontFile3. Other subtypes, such as /Type3, get no
			// embedding check.
			if ((fontSubtype == "/CIDFontType0") && !fontFile3IsPresent)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.Type0FontIsNotEmbedded,
				                                             $"{location} Font Resource: Type0 font must be embedded in a {formatName} document."));
			}
		}

		private void ValidateExtGStates(PdfCosDictionary extGStates, string location, PdfAFormat format,
		                                string formatName)
		{
			foreach (string extendedGraphicStateResourceKey in extGStates.Keys)
			{
				PdfCosDictionary extendedGraphicStateResourceDictionary = extGStates[extendedGraphicStateResourceKey] as PdfCosDictionary;

				ValidateExtGState(extendedGraphicStateResourceDictionary, location + " " + extendedGraphicStateResourceKey, format, formatName);
			}
		}

		private void ValidateExtGState(PdfCosDictionary extGState, string location, PdfAFormat format,
		                               string formatName)
		{
			// /TR fails when present with any value. /TR2 passes only when missing or /Default.
			if (extGState[PdfNames.TR] != null)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateTRKeyIsNotAllowed,
				                                             $"{location} Extended Graphic State Resource: /TR key is not allowed in an extended graphic state in a {formatName} document."));
			}

			if (extGState.GetKeyValueAsString("/TR2", "/Default") != "/Default")
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateTR2KeyIsNotAllowed,
				                                             $"{location} Extended Graphic State Resource: /TR2 key with a value other than \"Default\" is not allowed in an extended graphic state in a {formatName} document."));
			}

			// A missing /RI defaults to /RelativeColorimetric. As with image intents, only the
			// four standard rendering intents pass.
			string intentValue = extGState.GetKeyValueAsString("/RI", "/RelativeColorimetric");

			if (intentValue != "/RelativeColorimetric" &&
				intentValue != "/AbsoluteColorimetric" &&
				intentValue != "/Perceptual" &&
				intentValue != "/Saturation")
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateRenderingIntentIsNotAllowed,
				                                             $"{location} Extended Graphic State Resource: Rendering intent \"{intentValue}\" is not allowed in an extended graphic state in a {formatName} document."));
			}

			// Soft mask, blend mode and alpha are checked only for PDF/A-1b. Under it the blend
			// mode must be /Normal or /Compatible, with a missing /BM read as /Normal.
			if (format == PdfAFormat.PdfA1b)
			{
				if (extGState.GetKeyValueAsString("/SMask", "/None") != "/None")
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateSoftMaskIsNotAllowed,
					                                             $"{location} Extended Graphic State Resource: Softmask is not allowed in an extended graphic state in a {formatName} document."));
				}

				string blendMode = extGState.GetKeyValueAsString("/BM", "/Normal");

				if (blendMode != "/Normal" && blendMode != "/Compatible")
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateBlendModeIsNotAllowed,
					                                             $"{location} Extended Graphic State Resource: Blend mode \"{blendMode}\" is not allowed in an extended graphic state in a {formatName} document."));
				}

				// The test rejects values both below and above 1, so the alpha must equal exactly
				// 1. For example 0.5 fails, while a missing key reads as 1 and passes. The same
				// test is repeated for the fill alpha /ca.
				double strokeAlpha = extGState.GetKeyValueAsNumber("/CA", 1d);

				if (strokeAlpha < 1 || strokeAlpha > 1)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed,
					                                             $"{location} Extended Graphic State Resource: Stroke alpha with a value less than 1 is not allowed in an extended graphic state in a {formatName} document."));
				}

				strokeAlpha = extGState.GetKeyValueAsNumber("/ca", 1d);

				if (strokeAlpha < 1 || strokeAlpha > 1)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed,
					                                             $"{location} Extended Graphic State Resource: Fill alpha with a value less than 1 is not allowed in an extended graphic state in a {formatName} document."));
				}
			}
		}

		private void ValidateColorSpaces(PdfCosDictionary colorSpaces, string location, string formatName)
		{
			// The two flags cover this one resource dictionary only. RGB in one page's color
			// spaces and CMYK in another's does not trigger the mix error.
			bool rgbColorspaceUsed = false;
			bool cmykColorspaceUsed = false;

			foreach (string colorSpaceResourceKey in colorSpaces.Keys)
			{
				// Only array color spaces are examined. A plain name entry is skipped.
				PdfCosArray colorSpaceArray = colorSpaces.GetKeyValueAsArray(colorSpaceResourceKey, null);

				if (colorSpaceArray != null)
				{
					PdfCosName colorSpaceType = colorSpaceArray[0] as PdfCosName;

					if (colorSpaceType != null)
					{
						// For both /Separation and /DeviceN arrays, index 2 holds the alternate
						// space, and only a name alternate of /DeviceRGB or /DeviceCMYK sets a
						// flag.
						if (colorSpaceType.Value == "/Separation")
						{
							PdfCosName alternativeColorSpaceName = colorSpaceArray[2] as PdfCosName;

							if (alternativeColorSpaceName != null)
							{
								if (alternativeColorSpaceName.Value == "/DeviceRGB")
								{
									rgbColorspaceUsed = true;
								}

								if (alternativeColorSpaceName.Value == "/DeviceCMYK")
								{
									cmykColorspaceUsed = true;
								}
							}
						}

						if (colorSpaceType.Value == "/DeviceN")
						{
							PdfCosName alternativeColorSpaceName = colorSpaceArray[2] as PdfCosName;

							if (alternativeColorSpaceName != null)
							{
								if (alternativeColorSpaceName.Value == "/DeviceRGB")
								{
									rgbColorspaceUsed = true;
								}

								if (alternativeColorSpaceName.Value == "/DeviceCMYK")
								{
									cmykColorspaceUsed = true;
								}
							}
						}
					}
				}
			}

			// Example: CS0 is a Separation with a /DeviceRGB alternate and CS1 is a DeviceN with a
			// /DeviceCMYK alternate. The mix error is added, and each profile check then adds its
			// own error if the matching profile flag is false.
			if (rgbColorspaceUsed && cmykColorspaceUsed)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed,
				                                             $"{location} ColorSpace Resource: RGB and CMYK colors cannot be used in the same time in a {formatName} document."));
			}

			if (rgbColorspaceUsed && !m_rgbProfile)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent,
				                                             $"{location} ColorSpace Resource: ColorSpace uses RGB colors but the document Output Profile is not set to RGB."));
			}

			if (cmykColorspaceUsed && !m_cmykProfile)
			{
				m_aggregatedExceptions.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent,
				                                             $"{location} ColorSpace Resource: ColorSpace uses CMYK colors but the document Output Profile is not set to CMYK."));
			}
		}


		private void ValidatePatterns(PdfCosDictionary patterns, string location, bool checkTrueTypeEmbedding, PdfAFormat format,
		                              string formatName)
		{
			foreach (string patternKey in patterns.Keys)
			{
				// The key is looked up through the name returned by GetMatchingName rather than by
				// the raw string.
				PdfCosName resourceName = PdfNames.GetMatchingName(patternKey);

				PdfCosDictionary patternResourceDictionary = patterns[resourceName] as PdfCosDictionary;

				// A missing /PatternType reads as 1. Types other than 1 and 2 are not checked.
				int patternType = patternResourceDictionary.GetKeyValueAsInt("/PatternType", 1);

				switch (patternType)
				{
					// A tiling pattern has its own resources and is checked like a page's,
					// labelled for example "Page 0 P0 Pattern Resource". A pattern without
					// resources moves straight on to the next key.
					case 1:
						PdfCosDictionary patternResources = patternResourceDictionary[PdfNames.Resources] as PdfCosDictionary;
						if (patternResources == null)
						{
							continue;
						}
						ValidateResources(patternResources, location + " " + patternKey + " Pattern Resource", checkTrueTypeEmbedding, format,
								   formatName);
						break;
					// A shading pattern's /ExtGState is checked as a single graphics state, not as
					// a map of named states, and its /Shading dictionary goes to the same shading
					// check used for shading resources.
					case 2:
						PdfCosDictionary patternExtendedGraphicStateResource =
							patternResourceDictionary[PdfNames.ExtGState] as PdfCosDictionary;
						if (patternExtendedGraphicStateResource != null)
						{
							ValidateExtGState(patternExtendedGraphicStateResource, location + " " + patternKey, format,
											formatName);
						}

						PdfCosDictionary patternShadingResource = patternResourceDictionary[PdfNames.Shading] as PdfCosDictionary;
						if (patternShadingResource != null)
						{
							ValidateShading(patternShadingResource, location + " " + patternKey);
						}

						break;
				}
			}
		}

		private void ValidateShadings(PdfCosDictionary shadings, string location)
		{
			foreach (string shadingResourceKey in shadings.Keys)
			{
				PdfCosDictionary shadingResourceDictionary = shadings[shadingResourceKey] as PdfCosDictionary;

				ValidateShading(shadingResourceDictionary, location + " " + shadingResourceKey);
			}
		}

		private void ValidateShading(PdfCosDictionary shading, string location)
		{
			// Only the color space names listed below add errors. Any other name adds nothing.
			string colorSpace = shading.GetKeyValueAsString(PdfNames.ColorSpace, "");

			// /DeviceGray falls into both tests. A gray shading needs both profile flags set, and
			// with neither flag set it adds both errors.
			if (colorSpace == "/DeviceGray" || colorSpace == "/DeviceRGB")
			{
				if (!m_rgbProfile)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent,
																 $"{location} Shading Resource: Shading content uses RGB colors but the document Output Profile is not set to RGB."));

				}				
			}

			if (colorSpace == "/DeviceGray" || colorSpace == "/DeviceCMYK")
			{
				if (!m_cmykProfile)
				{
					m_aggregatedExceptions.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent,
																 $"{location} Shading Resource: Shading content uses CMYK colors but the document Output Profile is not set to CMYK."));

				}				
			}			
		}

		/// <summary>
		/// These six action types are rejected. Any other value passes, including "" for a missing
		/// /S.
		/// </summary>
		private bool IsActionTypeUnsupported(string actionType)
		{
			switch (actionType)
			{
				case "/Launch":
				case "/Movie":
				case "/ResetForm":
				case "/ImportData":
				case "/JavaScript":
				case "/Sound":
					return true;
				default:
					return false;
			}
		}
		#endregion
	}
}
