using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

using COSDictionary = Mivoza.Pdf.Core.Cos.PdfCosDictionary;
using COSObject = Mivoza.Pdf.Core.Cos.PdfCosObject;
using COSArray = Mivoza.Pdf.Core.Cos.PdfCosArray;
using COSStream = Mivoza.Pdf.Core.Cos.PdfCosStream;
using COSString = Mivoza.Pdf.Core.Cos.PdfCosString;
using COSName = Mivoza.Pdf.Core.Cos.PdfCosName;

namespace Mivoza.Pdf.Redaction {
    /// <summary>
    /// Represents a content redactor that is capable of redacting text and images from PDF content streams.
    /// </summary>
    public class PdfContentRedactor {

        #region Fields
        /// <summary>
        /// Page whose content streams are rewritten in place and on whose graphics the fill boxes
        /// are drawn.
        /// </summary>
        PdfPage page;
        /// <summary>
        /// The four area lists are parallel: entry i of each describes the same area, so they are
        /// always added to and cleared together.
        /// </summary>
        List<PdfStandardRectangle> areas;
        List<PdfColor> areaColors;
        List<PdfContentRedactType> areaTypes;
        List<bool> areaPartials;
        /// <summary>
        /// True between BeginRedaction and ApplyRedaction; while set, RedactArea only queues areas
        /// instead of redacting at once.
        /// </summary>
        bool inTransaction;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initialize a new instance of the PdfContentRedactor class.
        /// </summary>
        /// <param name="page">Page to be redacted.</param>
        public PdfContentRedactor(PdfPage page) {
            this.page = page;
            inTransaction = false;
            areas = new List<PdfStandardRectangle>();
            areaColors = new List<PdfColor>();
            areaTypes = new List<PdfContentRedactType>();
            areaPartials = new List<bool>();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Begin a transaction of addig multiple areas for redaction.
        /// You should call this method to begin a cluster of redactable areas and then call further ApplyRedaction to commit all the areas in one procedure.
        /// </summary>
        public void BeginRedaction() {
            inTransaction = true;
        }

        /// <summary>
        /// Commit the transaction opened with BeginRedaction, and perform redactions on areas that have been added since then.
        /// </summary>
        public void ApplyRedaction() {
            // Calling ApplyRedaction without BeginRedaction, or after adding no areas, throws
            // instead of doing a no-op.
            if (!inTransaction || areas.Count == 0) {
                throw new InvalidOperationException("Redaction has not been initialized or no redaction areas have been created.");
            }
            RedactContent(areas, areaColors, areaTypes, areaPartials);
            // The queued areas are kept after commit; the next RedactArea outside a transaction
            // clears them before adding its own.
            inTransaction = false;
        }

        /// <summary>
        /// Redact textual and raster content in the specified area with black box and delete included content.
        /// </summary>
        /// <param name="redactionArea">Area to be redacted.</param>
        public void RedactArea(PdfVisualRectangle redactionArea) {
            // The null color means no box is drawn, so the redacted area is left empty.
            RedactArea(redactionArea, (PdfColor)null);
        }

        /// <summary>
        /// Redact textual and raster content in the specified area with box in the specified color and delete included content.
        /// </summary>
        /// <param name="redactionArea">Area to be redacted.</param>
        /// <param name="redactionColor">Redaction color. If no color is specified, part of page that belonged to the redacted area will remain hollow.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor) {
            // By default both text and images are removed.
            RedactArea(redactionArea, redactionColor, PdfContentRedactType.Text | PdfContentRedactType.Image);
        }


        /// <summary>
        /// Redact textual and raster content in the specified area with box in the specified color and specified type.
        /// </summary>
        /// <param name="redactionArea">Area to be redacted.</param>
        /// <param name="redactionColor">Redaction color. If no color is specified, part of page that belonged to the redacted area will remain hollow.</param>
        /// <param name="contentRedactType">Redacted content type.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor, PdfContentRedactType contentRedactType) {
            PdfContentRedactionOptions options = new PdfContentRedactionOptions();
            options.RedactionColor = redactionColor;
            options.ContentRedactType = contentRedactType;
            RedactArea(redactionArea, options);
        }

        /// <summary>
        /// Redact textual and raster content in the specified area with box in the specified color and specified options.
        /// </summary>
        /// <param name="redactionArea">Area to be redacted.</param>
        /// <param name="redactionOptions">Content Redaction Options.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfContentRedactionOptions redactionOptions) {
            if (redactionOptions == null) {
                throw new ArgumentNullException("redactionOptions cannot be null.");
            }
            // Outside a transaction each call redacts only its own area, so areas left over from
            // earlier calls are dropped first.
            if (!inTransaction) {
                areas.Clear();
                areaColors.Clear();
                areaTypes.Clear();
                areaPartials.Clear();
            }
            // The visual rectangle is converted against this page before storing, so queued areas
            // stay tied to the page the redactor was built for.
            PdfStandardRectangle sr = AssemblyOptions.VisualToPageRectangle(redactionArea, page);
            areas.Add(sr);
            areaColors.Add(redactionOptions.RedactionColor);
            areaTypes.Add(redactionOptions.ContentRedactType);
            areaPartials.Add(redactionOptions.IncludePartialCharacters);
            if (!inTransaction) {
                // Inside a transaction redaction is deferred to ApplyRedaction; here it runs at
                // once for this single area.
                RedactContent(areas, areaColors, areaTypes, areaPartials);
            }
        }

        /// <summary>
        /// Redact textual and raster content that exists within all redaction annotation areas.
        /// </summary>
        public void RedactAnnotations() {
            List<PdfStandardRectangle> rectangles = new List<PdfStandardRectangle>();
            List<PdfColor> colors = new List<PdfColor>();
            List<PdfContentRedactType> types = new List<PdfContentRedactType>();
            List<bool> partials = new List<bool>();
            List<PdfRedactionAnnotation> redactionAnnotations = new List<PdfRedactionAnnotation>();
            for (int i = 0; i < page.Annotations.Count; i++) {
                // Annotations of other kinds are skipped; only redaction annotations define areas.
                PdfRedactionAnnotation annotation = ((page.Annotations)[i] as PdfRedactionAnnotation);
                if (annotation != null) {
                    rectangles.Add(annotation.RawRectangle);
                    // No fill color is given, so RedactContent draws no box; the annotation's own
                    // appearance is drawn afterwards instead.
                    colors.Add(null);
                    types.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
                    // Annotation areas always include partially covered characters.
                    partials.Add(true);
                    redactionAnnotations.Add(annotation);
                }
            }
            // All annotation areas are redacted in one pass over the content, then each
            // annotation's appearance is painted over its area.
            RedactContent(rectangles, colors, types, partials);
            for (int i = 0; i < redactionAnnotations.Count; i++) {
                PdfFormXObject xo = new PdfFormXObject(redactionAnnotations[i].CreateOverlayAppearance());
                PdfVisualRectangle vr = redactionAnnotations[i].VisualRectangle;
                page.Graphics.DrawFormXObject(xo, vr.Left, vr.Top, vr.Width, vr.Height);
            }
        }

        /// <summary>
        /// Redact textual and raster content that exists within the specified redaction annotation area.
        /// </summary>
        public void RedactAnnotation(PdfRedactionAnnotation redactionAnnotation) {
            if (redactionAnnotation == null) {
                throw new ArgumentNullException("redactionAnnotation");
            }
            // An annotation from another page would map its rectangle onto the wrong content.
            if (redactionAnnotation.Page != page) {
                throw new ArgumentException("The redaction annotation does not belong to current page.");
            }
            List<PdfStandardRectangle> rectangles = new List<PdfStandardRectangle>();
            rectangles.Add(redactionAnnotation.RawRectangle);
            List<PdfColor> colors = new List<PdfColor>();
            colors.Add(null);
            List<PdfContentRedactType> types = new List<PdfContentRedactType>();
            types.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
            List<bool> partials = new List<bool>();
            partials.Add(true);
            // Content is removed first and the appearance drawn afterwards, so the new drawing is
            // not itself redacted.
            RedactContent(rectangles, colors, types, partials);
            PdfFormXObject xo = new PdfFormXObject(redactionAnnotation.CreateOverlayAppearance());
            PdfVisualRectangle vr = redactionAnnotation.VisualRectangle;
            page.Graphics.DrawFormXObject(xo, vr.Left, vr.Top, vr.Width, vr.Height);
        }

        /// <summary>
        /// Rewrites the page content with redacted areas removed, then paints a filled box for
        /// every area that has a color. The lists must be the same length and in matching order.
        /// </summary>
        void RedactContent(List<PdfStandardRectangle> rectangles, List<PdfColor> colors, List<PdfContentRedactType> types, List<bool> partials) {
            // A Contents array is rewritten; a single stream, as a page loaded without page
            // graphics may have, is first put in an array. For any other form only the fill boxes
            // are drawn.
            PdfCosObject pageContents = this.page.ContentStreamContainer[PdfNames.Contents];
            PdfCosArray contents = pageContents is PdfCosStream ? this.page.ContentsArray() : pageContents as PdfCosArray;
            if (contents != null) {
                PageAttribute parser = new PageAttribute();
                ProcessEditor editor = new ProcessEditor(this.page.ContentStreamContainer);
                editor.PrintBitmap.AddRange(rectangles);
                editor.ReduceContext.AddRange(types);
                editor.AllocateStream.AddRange(partials);
                parser.Context = editor;
                PdfBlockStream buffer = new PdfBlockStream();
                int index = 0;
                int firstIndex = -1;
                int mergedCount = 0;
                // The do-while reads contents[0] before checking the length, so an empty array
                // would fail here.
                do {
                    PdfCosStream cs = (contents[index] as PdfCosStream);
                    if (cs != null) {
                        // Streams for which IsGraphicsStream is false are collected into one buffer,
                        // so an operator sequence split across several streams is parsed as a
                        // whole. A line break follows each, as streams are joined with white space
                        // between them.
                        if (!cs.IsGraphicsStream) {
                            if (firstIndex == -1) {
                                firstIndex = index;
                            }
                            cs.DecodedStream.WriteTo(buffer);
                            FileHelper.BatchBuildStream(buffer, "\n");
                            mergedCount++;
                        } else if (buffer.Position > 0) {
                            buffer.Position = 0;
                            parser.DeploySelection = new PdfBlockStream();
                            parser.ParseContent(buffer, true, true);
                            parser.DeploySelection.Position = 0;
                            cs = new PdfCosStream();
                            cs[PdfNames.Filter] = PdfNames.FlateDecode;
                            cs.InternalStream = PluginHelper.DeflateData(parser.DeploySelection);
                            // Removing at the same index repeatedly deletes the whole run, because
                            // later items shift down each time.
                            for (; mergedCount > 0; mergedCount--) {
                                contents.RemoveAt(firstIndex);
                            }
                            contents.Insert(firstIndex, cs);
                            // The index goes back to the merged slot, so the stream that ended the
                            // run is parsed next; the buffer and start index are reset so the next
                            // run starts fresh.
                            index = firstIndex;
                            firstIndex = -1;
                            buffer.SetLength(0);
                        } else {
                            parser.DeploySelection = new PdfBlockStream();
                            parser.ParseContent(cs.DecodedStream, true, true);
                            parser.DeploySelection.Position = 0;
                            if (cs[PdfNames.Filter] != null) {
                                cs.InternalStream = PluginHelper.DeflateData(parser.DeploySelection);
                            } else {
                                // Left at its end after a line break, so drawing on the page
                                // graphics, whose stream this may be, goes on after the kept content.
                                cs.InternalStream = parser.DeploySelection;
                                cs.InternalStream.Position = cs.InternalStream.Length;
                                FileHelper.BatchBuildStream(cs.InternalStream, "\n");
                            }
                        }
                    }
                    index++;
                } while (index < contents.Length);
                // A run that reaches the end of Contents, as on a page loaded without page
                // graphics, has no graphics stream after it and is merged here.
                if (buffer.Position > 0) {
                    buffer.Position = 0;
                    parser.DeploySelection = new PdfBlockStream();
                    parser.ParseContent(buffer, true, true);
                    parser.DeploySelection.Position = 0;
                    PdfCosStream cs = new PdfCosStream();
                    cs[PdfNames.Filter] = PdfNames.FlateDecode;
                    cs.InternalStream = PluginHelper.DeflateData(parser.DeploySelection);
                    for (; mergedCount > 0; mergedCount--) {
                        contents.RemoveAt(firstIndex);
                    }
                    contents.Insert(firstIndex, cs);
                }
            }
            // One brush is reused, with its color set again for each area.
            PdfBrush brush = new PdfBrush();
            for (int i2 = 0; i2 < rectangles.Count; i2++) {
                if (colors[i2] != null) {
                    PdfVisualRectangle vr = AssemblyOptions.PageToVisualRectangle(rectangles[i2], this.page);
                    brush.Color = colors[i2];
                    this.page.Graphics.DrawRectangle(brush, vr.Left, vr.Top, vr.Width, vr.Height);
                }
            }
        }

        #endregion Methods
    }
}
