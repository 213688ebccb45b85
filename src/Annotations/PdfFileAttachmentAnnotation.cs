using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The file attachment annotation: an icon on the page that holds an embedded file.
    /// </summary>
    public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
    {
        private FileSpecification fileSpecification;

        /// <summary>
        /// Creates a new instance of the file attachment annotation.
        /// </summary>
        public PdfFileAttachmentAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/FileAttachment");
            AnnotationDictionary[PdfNames.Name] = new PdfCosName("/PushPin");
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            annotationType = PdfAnnotationType.FileAttachment;
            NoZoom = true;
            NoRotate = true;
            Print = true;
            CreateAppearanceStream();
        }

        /// <summary>
        /// Creates a new instance of the file attachment annotation that holds the given file.
        /// </summary>
        /// <param name="fileName">The name of the attached file.</param>
        /// <param name="fileData">The content of the attached file.</param>
        public PdfFileAttachmentAnnotation(string fileName, byte[] fileData)
            : this()
        {
            this.FileName = fileName;
            this.FileData = fileData;
        }

        internal PdfFileAttachmentAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary)
        {
            annotationType = PdfAnnotationType.FileAttachment;
            PdfCosDictionary fs = AnnotationDictionary[PdfNames.FS] as PdfCosDictionary;
            if (fs != null)
            {
                fileSpecification = new FileSpecification(fs);
            }
        }

        /// <summary>
        /// Gets or sets the name of the attached file.
        /// </summary>
        public string FileName
        {
            get { return fileSpecification != null ? fileSpecification.FileName : string.Empty; }
            set { this.GetFileSpecification().FileName = value; }
        }

        /// <summary>
        /// Gets or sets the content of the attached file.
        /// </summary>
        public byte[] FileData
        {
            get
            {
                if (fileSpecification == null || fileSpecification.EmbeddedFiles == null || fileSpecification.EmbeddedFiles.File == null)
                {
                    return null;
                }

                return fileSpecification.EmbeddedFiles.File.Data;
            }
            set { this.GetFileSpecification().EmbeddedFiles.File.Data = value; }
        }

        /// <summary>
        /// The location (upper left corner) of the file attachment annotation.
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                if (null != VisualRectangle)
                {
                    return new PdfPoint(VisualRectangle.Left, VisualRectangle.Top);
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Location));
                }

                // The icon keeps its 20 by 20 size.
                base.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, 20, 20);
            }
        }

        private FileSpecification GetFileSpecification()
        {
            if (fileSpecification == null)
            {
                fileSpecification = new FileSpecification();
                AnnotationDictionary[PdfNames.FS] = fileSpecification.Dictionary;
            }

            if (fileSpecification.EmbeddedFiles == null)
            {
                fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
            }

            if (fileSpecification.EmbeddedFiles.File == null)
            {
                fileSpecification.EmbeddedFiles.File = new EmbeddedFile();
            }

            return fileSpecification;
        }

        internal override void CreateAppearanceStream()
        {
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);
            appearanceStream[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            appearanceStream.InternalStream = new PdfBlockStream();
            // A pin: a round head on a short needle, drawn in black on white.
            FileHelper.BatchBuildStream(appearanceStream.InternalStream, pushPinIconContent);
            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = appearanceStream;
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
            appearance = new PdfAnnotationAppearance(appearanceStream);
        }

        private static string pushPinIconContent =
            "1 g 0 G 1 w\n" +
            "13 17 m 16.3 17 19 14.3 19 11 c 19 7.7 16.3 5 13 5 c 9.7 5 7 7.7 7 11 c 7 14.3 9.7 17 13 17 c b\n" +
            "8.8 6.8 m 1 1 l S\n";
    }
}
