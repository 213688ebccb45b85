using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

using System;

// Implements common properties/behaviors for markup annotations (Markup subtype)
// PDF...MarkupAnnotation class family:
//    Extends PdfAnnotation, base class for all specialized markup annotation, except of widget.
namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Base for markup annotations. Holds the author (/T), subject (/Subj), opacity (/CA) and reply
    /// threading (/IRT, /RT).
    /// </summary>
    public class PdfMarkupAnnotation : PdfAnnotation
    {
        private PdfAnnotation inReplyTo;
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member 'type'

        /// <summary>
        ///   Creates a new markup annotation with the creation date set to the current time
        ///   and the subject set to the annotation type name.
        /// </summary>
        protected PdfMarkupAnnotation()
        {
            AnnotationDictionary[PdfNames.CreationDate] = new PdfCosString(QueueOptions.FormatPdfDate(DateTime.Now));
            // The default subject is the runtime type name, so subclasses get their own class
            // name.
            this.Subject = GetType().Name;
        }

        /// <summary>
        /// Creates new markup annotation using existing PDF dictionary, for internal use only
        /// </summary>
        /// <param name="dictionary">Annotation dictionary</param>
        internal PdfMarkupAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Gets or sets opacity of annotation.
        /// </summary>
        /// <remarks>
        /// Value between 0.0 (fully transparent) and 1.0 (fully opaque)
        /// </remarks>
        public virtual double Opacity
        {
            get
            {
                // A stored /CA outside 0..1 is clamped on read. A missing /CA means fully opaque.
                double result = AnnotationDictionary.GetKeyValueAsNumber("/CA", 1.0);
                if (result > 1.0)
                {
                    result = 1.0;
                }
                if (result < 0.0)
                {
                    result = 0.0;
                }
                return result;
            }

            set
            {
                // The comparison uses the clamped current value against the unclamped new one. For
                // example, setting 5.0 when opacity is already 1.0 still writes 1.0.
                if (Opacity != value)
                {
                    if (value > 1.0)
                    {
                        value = 1.0;
                    }

                    if (value < 0.0)
                    {
                        value = 0.0;
                    }

                    AnnotationDictionary[PdfNames.CA] = new PdfCosNumber(value);
                    // Opacity affects the rendered appearance, so the appearance is regenerated.
                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Gets or sets author of annotation, or mail author.
        /// </summary>
        public string Author
        {
            get
            {
                return AnnotationDictionary.GetKeyValueAsString("/T", "");
            }

            set
            {
                if (value != Author)
                {
                    AnnotationDictionary[PdfNames.T] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets subject of annotation, or email subject.
        /// </summary>
        public string Subject
        {
            get
            {
                return AnnotationDictionary.GetKeyValueAsString("/Subj", "");
            }

            set
            {
                if (value != Subject)
                {
                    AnnotationDictionary[PdfNames.Subj] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// This is used when this annotation forms reply to annotation specified by InReplyTo property.
        /// </summary>
        public PdfAnnotation InReplyTo
        {
            get
            {
                return this.inReplyTo;
            }

            set
            {
                if (!ReferenceEquals(value, InReplyTo))
                {
                    this.inReplyTo = value;
                    if (this.inReplyTo == null)
                    {
                        AnnotationDictionary[PdfNames.IRT] = null;
                        AnnotationDictionary[PdfNames.RT] = null;
                    }
                    else
                    {
                        // /IRT stores the parent's own dictionary, so it is written as a reference
                        // to that object.
                        AnnotationDictionary[PdfNames.IRT] = value.AnnotationDictionary;
                        // A reply is hidden whenever a parent is assigned, which overrides any
                        // earlier Hidden setting.
                        this.Hidden = true; // Threads are not visible by default
                        // An existing reply type such as /Group is kept. Only a missing one
                        // defaults to /R.
                        if (AnnotationDictionary[PdfNames.RT] == null)
                        {
                            AnnotationDictionary[PdfNames.RT] = PdfNames.R;
                        }

                        if (AnnotationDictionary[PdfNames.Rect] == null)
                        {
                            // PDF Specification: "If the annotation is a reply to another markup annotation, 
                            //   Rect and NM entries are optional but should be the same as those of the annotation being replied to"
                            AnnotationDictionary[PdfNames.Rect] = this.inReplyTo.AnnotationDictionary[PdfNames.Rect];
                        }
                    }
                }
            }
        }
    }
}
