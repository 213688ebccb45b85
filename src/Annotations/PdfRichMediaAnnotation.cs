/*
 * Models a rich media annotation as wrappers over the RichMediaSettings and RichMediaContent
 * dictionaries, plus an optional placeholder form stored under MK/I. A new annotation creates both
 * wrappers and stores their dictionaries; a loaded one wraps what it finds, creating settings but
 * not content when they are missing. FlashPayload and FlashFile both work through the first asset
 * of the content, and FlashPayload also creates the first configuration and instance and points
 * that instance at the asset. The isStandardAppearance flag decides whether CreateAppearanceStream
 * draws the placeholder or keeps a loaded appearance and only refreshes its rotation matrix.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaAnnotation : PdfAnnotation
    {
        private PdfRichMediaSettings settings;
        private PdfRichMediaContent content;
        private PdfFormXObject placeholder;

        public PdfRichMediaAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.RichMedia;
            annotationType = PdfAnnotationType.RichMedia;
            content = new PdfRichMediaContent();
            AnnotationDictionary[PdfNames.RichMediaContent] = content.ContentCosDictionary;
            settings = new PdfRichMediaSettings();
            AnnotationDictionary[PdfNames.RichMediaSettings] = settings.SettingsCosDictionary;
        }

        /// <summary>
        /// Loading path: settings always exist afterwards, but content stays null when the
        /// dictionary has no RichMediaContent entry.
        /// </summary>
        internal PdfRichMediaAnnotation(PdfCosDictionary currentUrl) : base(currentUrl)
        {
            annotationType = PdfAnnotationType.RichMedia;

            PdfCosDictionary pdfCosDictionary = AnnotationDictionary[PdfNames.RichMediaSettings] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                settings = new PdfRichMediaSettings(pdfCosDictionary);
            }
            else
            {
                settings = new PdfRichMediaSettings();
                AnnotationDictionary[PdfNames.RichMediaSettings] = settings.SettingsCosDictionary;
            }

            PdfCosDictionary pdfCosDictionary2 = AnnotationDictionary[PdfNames.RichMediaContent] as PdfCosDictionary;
            if (pdfCosDictionary2 != null)
            {
                content = new PdfRichMediaContent(pdfCosDictionary2);
            }

            // A stream under MK/I is wrapped as the placeholder form, the same place the
            // Placeholder setter writes it.
            PdfCosDictionary pdfCosDictionary3 = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
            if (pdfCosDictionary3 != null)
            {
                PdfCosStream pdfCosStream = pdfCosDictionary3[PdfNames.I] as PdfCosStream;
                if (pdfCosStream != null)
                {
                    placeholder = new PdfFormXObject(pdfCosStream);
                }
            }

            // A loaded appearance marks the annotation as non-standard, so CreateAppearanceStream
            // keeps that appearance instead of drawing the placeholder.
            if (appearance != null)
            {
                isStandardAppearance = false;
            }
        }

        public PdfRichMediaSettings Settings
        {
            get
            {
                return settings;
            }
            // Keeps the field and the dictionary entry in step; null writes null to
            // RichMediaSettings.
            internal set
            {
                settings = value;
                AnnotationDictionary[PdfNames.RichMediaSettings] = settings?.SettingsCosDictionary;
            }
        }

        public PdfRichMediaContent RichMediaContent
        {
            get
            {
                return content;
            }
            // Only the field changes; the RichMediaContent entry in the dictionary is left as it
            // was.
            internal set
            {
                content = value;
            }
        }

        /// <summary>
        /// Returns the data of the first asset's embedded file, or null when content, assets or
        /// embedded files are missing.
        /// </summary>
        public byte[] FlashPayload
        {
            get
            {
                byte[] result = null;
                if (content != null)
                {
                    if (content.Assets != null)
                    {
                        if (content.Assets.Count > 0)
                        {
                            if (content.Assets[0].AssetFileSpecification.EmbeddedFiles != null)
                            {
                                result = content.Assets[0].AssetFileSpecification.EmbeddedFiles.File.Data;
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                // Null throws; otherwise the payload becomes the first asset, named FlashData,
                // either replacing an existing first asset or starting a new collection. Content
                // is created and stored in the dictionary first when it is missing.
                if (value == null)
                {
                    throw new ArgumentNullException("FlashPayload", "FlashPayload data cannot be null.");
                }
                if (content == null)
                {
                    content = new PdfRichMediaContent();
                    AnnotationDictionary[PdfNames.RichMediaContent] = content.ContentCosDictionary;
                }
                PdfRichMediaAsset pdfRichMediaAsset = new PdfRichMediaAsset("FlashData", value);
                if (content.Assets == null || content.Assets.Count == 0)
                {
                    content.Assets = new PdfRichMediaAssetCollection();
                    content.Assets.Add(pdfRichMediaAsset);
                }
                else
                {
                    content.Assets[0] = new PdfRichMediaAsset("FlashData", value);
                }
                // The first configuration and its first instance are created only when missing and
                // are linked to the new asset.
                if (content.Configurations.Count == 0)
                {
                    content.Configurations.Add(new PdfRichMediaConfiguration());
                }
                if (content.Configurations[0].Instances.Count == 0)
                {
                    content.Configurations[0].Instances.Add(new PdfRichMediaInstance());
                }
                content.Configurations[0].Instances[0].Asset = content.Assets[0];
            }
        }

        /// <summary>
        /// Falls back to ExplicitActivation when there are no settings or no activation entry; the
        /// setter first creates settings and stores them in the dictionary when they are missing.
        /// </summary>
        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                PdfRichMediaActivationCondition result = PdfRichMediaActivationCondition.ExplicitActivation;
                if (settings != null)
                {
                    if (settings.MediaActivation != null)
                    {
                        result = settings.MediaActivation.ActivationCondition;
                    }
                }
                return result;
            }
            set
            {
                if (settings == null)
                {
                    settings = new PdfRichMediaSettings();
                    AnnotationDictionary[PdfNames.RichMediaSettings] = settings.SettingsCosDictionary;
                }
                settings.MediaActivation.ActivationCondition = value;
            }
        }

        /// <summary>
        /// Falls back to ExplicitDeactivation only when settings are absent.
        /// </summary>
        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                PdfRichMediaDeactivationCondition result = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
                if (settings != null)
                {
                    result = settings.MediaDeactivation.DeactivationCondition;
                }
                return result;
            }
            set
            {
                if (settings == null)
                {
                    settings = new PdfRichMediaSettings();
                    AnnotationDictionary[PdfNames.RichMediaSettings] = settings.SettingsCosDictionary;
                }
                settings.MediaDeactivation.DeactivationCondition = value;
            }
        }

        public PdfFormXObject Placeholder
        {
            get
            {
                return placeholder;
            }
            set
            {
                if (placeholder != value)
                {
                    placeholder = value;
                    if (placeholder != null)
                    {
                        if (!(AnnotationDictionary[PdfNames.MK] is PdfCosDictionary pdfCosDictionary))
                        {
                            pdfCosDictionary = new PdfCosDictionary();
                            AnnotationDictionary[PdfNames.MK] = pdfCosDictionary;
                        }
                        pdfCosDictionary[PdfNames.I] = placeholder.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary pdfCosDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (pdfCosDictionary != null)
                        {
                            pdfCosDictionary[PdfNames.I] = null;
                            if (pdfCosDictionary.Count == 0)
                            {
                                AnnotationDictionary[PdfNames.MK] = null;
                            }
                        }
                    }
                    isStandardAppearance = true;
                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Standard mode takes its size from RawRectangle, then VisualRectangle, then 0 by 0, and
        /// stretches the placeholder over it; with no placeholder, NormalAppearance becomes null.
        /// Non-standard mode keeps the loaded appearance and only rewrites its Matrix from
        /// CreateRotationMatrix.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
            if (isStandardAppearance)
            {
                if (placeholder != null)
                {
                    double width = 0.0;
                    double height = 0.0;
                    if (RawRectangle != null)
                    {
                        width = RawRectangle.Width;
                        height = RawRectangle.Height;
                    }
                    else if (VisualRectangle != null)
                    {
                        width = VisualRectangle.Width;
                        height = VisualRectangle.Height;
                    }
                    PdfAnnotationAppearance pdfAnnotationAppearance = new PdfAnnotationAppearance(width, height);
                    pdfAnnotationAppearance.Graphics.DrawFormXObject(placeholder, 0.0, 0.0, pdfAnnotationAppearance.Width,
                        pdfAnnotationAppearance.Height);
                    NormalAppearance = pdfAnnotationAppearance;
                    return;
                }
                NormalAppearance = null;
                return;
            }
            PdfCosArray cosObject = CreateRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = cosObject;
        }

        /// <summary>
        /// Returns the file name of the first asset's file specification, or an empty string when
        /// any link up to its embedded files is missing.
        /// </summary>
        public string FlashFile
        {
            get
            {
                string result = "";
                if (content != null)
                {
                    if (content.Assets != null)
                    {
                        if (content.Assets.Count > 0)
                        {
                            if (content.Assets[0].AssetFileSpecification != null)
                            {
                                if (content.Assets[0].AssetFileSpecification.EmbeddedFiles != null)
                                {
                                    result = content.Assets[0].AssetFileSpecification.FileName;
                                }
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                // Null or empty throws. The value becomes both the file name and the asset name of
                // the first asset, which must already exist, for example after FlashPayload is
                // set, because this setter creates neither content nor assets.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FlashFile", "FlashFile cannot be null or empty.");
                }
                content.Assets[0].AssetFileSpecification.FileName = value;
                content.Assets[0].AssetName = value;
            }
        }
    }
}
