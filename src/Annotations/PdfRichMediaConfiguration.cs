/*
 * Wraps a rich media configuration dictionary and maps its /Subtype name to and from
 * PdfRichMediaType. A new configuration gets the RichMediaConfiguration type, the Flash subtype
 * and an instance collection built over a freshly created, empty asset collection. A loaded
 * configuration passes the caller's asset collection to its instances instead.
 * PdfRichMediaInstance matches each instance's /Asset dictionary against that collection, so
 * loaded instances can share the content's asset objects.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaConfiguration
    {
        private PdfCosDictionary cosDictionary;
        private PdfRichMediaInstanceCollection instances;

        public PdfRichMediaConfiguration()
        {
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.cosDictionary[PdfNames.Type] = PdfNames.RichMediaConfiguration;
            this.cosDictionary[PdfNames.Subtype] = PdfNames.Flash;
            // The asset collection is created here rather than shared with any content object.
            this.instances = new PdfRichMediaInstanceCollection(this, new PdfRichMediaAssetCollection());
        }

        internal PdfRichMediaConfiguration(PdfCosDictionary cosDictionary, PdfRichMediaAssetCollection assets)
        {
            this.cosDictionary = cosDictionary;
            this.instances = new PdfRichMediaInstanceCollection(this, assets);
        }

        internal PdfCosDictionary ConfigurationCosDictionary
        {
            get { return cosDictionary; }
            // Only the dictionary is replaced; MediaType then reads and writes the new one.
            set { cosDictionary = value; }
        }

        public PdfRichMediaType MediaType
        {
            get
            {
                PdfRichMediaType mediaType = PdfRichMediaType.Unknown;
                // A missing or non-name /Subtype, or an unrecognised name such as "/Model", leaves
                // the result Unknown.
                var name = cosDictionary[PdfNames.Subtype] as PdfCosName;
                if (name != null)
                {
                    switch (name.Value)
                    {
                        case "/3D":
                            mediaType = PdfRichMediaType.ThreeD;
                            break;
                        case "/Flash":
                            mediaType = PdfRichMediaType.Flash;
                            break;
                        case "/Sound":
                            mediaType = PdfRichMediaType.Sound;
                            break;
                        case "/Video":
                            mediaType = PdfRichMediaType.Video;
                            break;
                    }
                }
                return mediaType;
            }
            set
            {
                // Unknown assigns null to /Subtype, so writing back a value read as Unknown drops
                // an unrecognised subtype.
                if (value == PdfRichMediaType.Unknown)
                {
                    cosDictionary[PdfNames.Subtype] = null;
                }
                else
                {
                    switch (value)
                    {
                        case PdfRichMediaType.ThreeD:
                            cosDictionary[PdfNames.Subtype] = PdfNames._3D;
                            break;
                        case PdfRichMediaType.Flash:
                            cosDictionary[PdfNames.Subtype] = PdfNames.Flash;
                            break;
                        case PdfRichMediaType.Sound:
                            cosDictionary[PdfNames.Subtype] = PdfNames.Sound;
                            break;
                        case PdfRichMediaType.Video:
                            cosDictionary[PdfNames.Subtype] = PdfNames.Video;
                            break;
                    }
                }
            }
        }

        #region Instances

        /// <summary>
        /// Gets the collection of rich media instances.
        /// </summary>
        public PdfRichMediaInstanceCollection Instances
        {
            get { return instances; }
        }

        #endregion
    }
}
