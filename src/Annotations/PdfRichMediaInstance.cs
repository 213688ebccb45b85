/*
 * Wraps a rich media instance dictionary: /Subtype maps to PdfRichMediaType, /Params to a
 * parameters object, and /Asset to one of the content's assets. On load, the /Asset dictionary is
 * compared against the given asset collection so the instance reuses the matching asset object,
 * and an unmatched dictionary gets its own wrapper. The Parameters and Asset setters write the
 * wrapped dictionary back into the instance dictionary.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaInstance
    {
        private PdfCosDictionary cosDictionary;
        private PdfRichMediaParameters parameters;
        private PdfRichMediaAsset asset;

        public PdfRichMediaInstance()
        {
            this.cosDictionary = new PdfCosDictionaryContainer();
            this.cosDictionary[PdfNames.Type] = PdfNames.RichMediaInstance;
            this.cosDictionary[PdfNames.Subtype] = PdfNames.Flash;
            // The setter also stores the new parameters dictionary under /Params.
            this.Parameters = new PdfRichMediaParameters();
        }

        internal PdfRichMediaInstance(PdfCosDictionary cosDictionary, PdfRichMediaAssetCollection assets)
        {
            this.cosDictionary = cosDictionary;

            // A missing /Params leaves parameters null and adds nothing, unlike the parameterless
            // constructor.
            PdfCosDictionary paramsObj = cosDictionary[PdfNames.Params] as PdfCosDictionary;
            if (paramsObj != null)
            {
                this.parameters = new PdfRichMediaParameters(paramsObj);
            }

            // Null when /Asset is missing or is not a dictionary.
            var assetObj = cosDictionary[PdfNames.Asset] as PdfCosDictionary;

            int i = 0;
            // Each asset's file specification dictionary is compared with ==; the loop keeps going
            // after a match, so with duplicates the last match wins.
            while (i < assets.Count)
            {
                if (assets[i].AssetFileSpecification.Dictionary == assetObj)
                {
                    this.asset = assets[i];
                }

                ++i;
            }

            // An /Asset dictionary found in no asset's file specification gets a wrapper named
            // "RichMediaAsset" that is not added to the collection.
            if ((this.asset == null) && (assetObj != null))
            {
                this.asset = new PdfRichMediaAsset("RichMediaAsset", assetObj);
            }
        }

        internal PdfCosDictionary InstanceCosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        public PdfRichMediaType MediaType
        {
            get
            {
                PdfRichMediaType mediaType = PdfRichMediaType.Unknown;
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
                // Unknown assigns null to /Subtype; any other value writes the matching name, the
                // same mapping the getter reads.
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

        /// <summary>
        /// Gets or sets the parameters for this rich media instance.
        /// </summary>
        public PdfRichMediaParameters Parameters
        {
            get { return parameters; }
            set
            {
                parameters = value;
                if (parameters != null)
                {
                    cosDictionary[PdfNames.Params] = parameters.ParametersCosDictionary;
                }
                else
                {
                    cosDictionary[PdfNames.Params] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the asset for this rich media instance.
        /// </summary>
        public PdfRichMediaAsset Asset
        {
            get { return asset; }
            set
            {
                asset = value;
                if (asset != null)
                {
                    // This is the same file specification dictionary that the asset collection
                    // stores in its /Names array, so on reload the comparison in the constructor
                    // finds the asset again.
                    cosDictionary[PdfNames.Asset] = asset.AssetFileSpecification.Dictionary;
                }
                else
                {
                    cosDictionary[PdfNames.Asset] = null;
                }
            }
        }
    }
}
