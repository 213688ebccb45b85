/*
 * Wraps a PDF shading dictionary and exposes its color space and anti-alias flag, which are read
 * from and written straight into that dictionary. Setting ColorSpace updates both the cached
 * object and the dictionary's /ColorSpace entry. CreateShading picks a subclass from the
 * dictionary's ShadingType.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Pdf shading object.
    /// </summary>
    public class PdfShading
    {
        internal Core.Cos.PdfCosDictionaryContainer _shading;
        private PdfColorSpace colorSpaceImpl = null;

        /// <summary>
        /// Assigning through the ColorSpace property, not the field, also writes the RGB
        /// /ColorSpace entry into the new dictionary.
        /// </summary>
        internal PdfShading()
        {
            _shading = new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
            this.ColorSpace = new PdfRgbColorSpace();
        }

        /// <summary>
        /// The field is set directly, so the dictionary is not rewritten; ColorSpace stays null
        /// when the dictionary has no /ColorSpace entry.
        /// </summary>
        internal PdfShading(Core.Cos.PdfCosDictionaryContainer cosShading)
        {
            _shading = cosShading;
            Core.Cos.PdfCosObject colorSpaceObj = cosShading[Core.PdfNames.ColorSpace];
            if (colorSpaceObj != null)
            {
                colorSpaceImpl = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObj);
            }
        }
        internal Core.Cos.PdfCosDictionaryContainer ShadingDictionary
        {
            get
            {
                return _shading;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="PdfColorSpace"/> that is used to specify color values.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpaceImpl;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorSpace", "ColorSpace cannot be null.");
                }
                colorSpaceImpl = value;
                // Keeps the dictionary in step with the cached color space.
                _shading["/ColorSpace"] = colorSpaceImpl.CosObject;
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if anti-aliased rendering should be used when drawing shading pattern.
        /// </summary>
        public bool AntiAlias
        {
            get
            {
                // A missing /AntiAlias entry reads as false.
                return _shading.GetKeyValueAsBool(Core.PdfNames.AntiAlias, false);
            }
            set
            {
                _shading[Core.PdfNames.AntiAlias] = new Core.Cos.PdfCosBoolean(value);
            }
        }

        internal static PdfShading CreateShading(Core.Cos.PdfCosDictionaryContainer cosShadingDict)
        {
            PdfShading result = null;
            // A missing ShadingType reads as 0 and falls to the default branch, as do 4 and above;
            // the number is cast to int, so 2.0 selects axial shading.
            switch ((int)cosShadingDict.GetKeyValueAsNumber(Core.PdfNames.ShadingType, 0))
            {
                case 1:
                    result = new PdfFunctionShading(cosShadingDict);
                    break;
                case 2:
                    result = new PdfAxialShading(cosShadingDict);
                    break;
                case 3:
                    result = new PdfRadialShading(cosShadingDict);
                    break;
                default:
                    result = new PdfShading(cosShadingDict);
                    break;
            }
            return result;
        }
    }
}
