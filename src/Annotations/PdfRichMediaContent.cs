/*
 * Wraps a rich media content dictionary that holds the asset collection under /Assets and a
 * configuration collection built over those assets. Assets are set up first because the
 * configuration collection is handed the asset field. A missing /Assets dictionary is replaced by
 * a new empty collection whose dictionary is written into /Assets.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaContent
    {
        private PdfCosDictionary cosDictionary;
        private PdfRichMediaConfigurationCollection configurations;
        private PdfRichMediaAssetCollection assets;

        public PdfRichMediaContent()
        {
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.cosDictionary[PdfNames.Type] = PdfNames.RichMediaContent;

            // The internal setter is used so that /Assets is made to point at the new collection's
            // dictionary; assigning the field alone would leave /Assets unset.
            this.Assets = new PdfRichMediaAssetCollection();
            this.configurations = new PdfRichMediaConfigurationCollection(this, assets);
        }

        internal PdfRichMediaContent(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;

            var assetsDictionary = cosDictionary[PdfNames.Assets] as PdfCosDictionary;
            if (assetsDictionary != null)
            {
                // The existing dictionary already sits under /Assets, so only the field is set.
                this.assets = new PdfRichMediaAssetCollection(assetsDictionary);
            }
            else
            {
                this.Assets = new PdfRichMediaAssetCollection();
            }

            // Needs assets to be set already; before the lines above it would be null.
            this.configurations = new PdfRichMediaConfigurationCollection(this, assets);
        }

        internal PdfCosDictionary ContentCosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        /// <summary>
        /// Gets the collection of rich media configurations.
        /// </summary>
        public PdfRichMediaConfigurationCollection Configurations
        {
            get { return configurations; }
        }

        /// <summary>
        /// Gets the collection of rich media assets.
        /// </summary>
        public PdfRichMediaAssetCollection Assets
        {
            get { return assets; }
            internal set
            {
                assets = value;
                if (assets != null)
                {
                    cosDictionary[PdfNames.Assets] = assets.AssetsCosDictionary;
                }
                else
                {
                    cosDictionary[PdfNames.Assets] = null;
                }
            }
        }
    }
}
