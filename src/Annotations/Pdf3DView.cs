/*
 * Wraps a PDF 3D view dictionary and reads and writes its entries in place, so every change shows
 * up in the dictionary returned by ViewCosDictionary. Projection, background, render mode and
 * lighting scheme are each cached in a field: the loading constructor fills it from the
 * dictionary, and the setter updates both the field and the entry. The cross-section and node
 * collections are built over the same dictionary. The CameraToWorldMatrix and U3DPath setters both
 * write the MS entry, so whichever is set last decides it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DView
    {
        public Pdf3DView()
        {
            // A new view starts as an otherwise empty dictionary with only its Type entry set.
            this.dictionary = new PdfCosDictionaryContainer();
            this.dictionary[PdfNames.Type] = PdfNames._3DView;

            // Both collections get this view's own dictionary, so their edits land in the same
            // object that gets saved.
            this.crossSections = new Pdf3DCrossSectionCollection(dictionary);
            this.nodes = new Pdf3DNodeCollection(dictionary);
        }

        /// <summary>
        /// Keeps a reference to the given dictionary rather than building a new one. A P, BG, RM or
        /// LS entry that is not a dictionary is ignored, and its field stays null.
        /// </summary>
        internal Pdf3DView(PdfCosDictionary pdf3DViewDictionary)
        {
            this.dictionary = pdf3DViewDictionary;
            this.crossSections = new Pdf3DCrossSectionCollection(dictionary);
            this.nodes = new Pdf3DNodeCollection(dictionary);

            var projectionDictionary = pdf3DViewDictionary[PdfNames.P] as PdfCosDictionary;
            if (projectionDictionary != null)
            {
                this.projection = new Pdf3DProjection(projectionDictionary);
            }

            var backgroundDictionary = pdf3DViewDictionary[PdfNames.BG] as PdfCosDictionary;
            if (backgroundDictionary != null)
            {
                this.background = new Pdf3DBackground(backgroundDictionary);
            }

            var renderModeDictionary = pdf3DViewDictionary[PdfNames.RM] as PdfCosDictionary;
            if (renderModeDictionary != null)
            {
                this.renderMode = new Pdf3DRendering(renderModeDictionary);
            }

            var lightingSchemeDictionary = pdf3DViewDictionary[PdfNames.LS] as PdfCosDictionary;
            if (lightingSchemeDictionary != null)
            {
                this.lightingScheme = new Pdf3DLightingScheme(lightingSchemeDictionary);
            }
        }

        /// <summary>
        /// Pdf3DViewCollection uses this to place the view's dictionary in its array and to find it
        /// again there.
        /// </summary>
        internal PdfCosDictionary ViewCosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        private PdfCosDictionary dictionary;

        public string ExternalName
        {
            get
            {
                // Passes null as the fallback when the XN entry is absent.
                return dictionary.GetKeyValueAsString("/XN", null);
            }
            set
            {
                // Null and empty values throw, so this property can never remove the XN entry; the
                // same holds for InternalName.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("ExternalName", "ExternalName cannot be null or empty.");
                }

                dictionary[PdfNames.XN] = new PdfCosString(value);
            }
        }

        public string InternalName
        {
            get
            {
                return dictionary.GetKeyValueAsString("/IN", null);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("InternalName", "InternalName cannot be null or empty.");
                }

                dictionary[PdfNames.IN] = new PdfCosString(value);
            }
        }

        public double[] CameraToWorldMatrix
        {
            get
            {
                // Stays null when C2W is missing or is not an array.
                double[] result = null;
                var cameraToWorldMatrixArray = dictionary[PdfNames.C2W] as PdfCosArray;
                if (cameraToWorldMatrixArray != null)
                {
                    result = cameraToWorldMatrixArray.ToDoubleArray();
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    // The matrix must be passed as a flat array of exactly 12 numbers; any other
                    // length throws and leaves the dictionary unchanged.
                    if (value.Length != 12)
                    {
                        throw new ArgumentOutOfRangeException("CameraToWorldMatrix", "CameraToWorldMatrix array must have 12 elements.");
                    }

                    var cameraToWorldMatrixArray = new PdfCosArray(value);
                    dictionary[PdfNames.C2W] = cameraToWorldMatrixArray;

                    // Writing the matrix also sets MS to M. Setting U3DPath afterwards changes MS
                    // to U3D but leaves C2W in place.
                    dictionary[PdfNames.MS] = PdfNames.M;
                }
                else
                {
                    // Null removes both C2W and MS together, even if MS was last set by U3DPath.
                    dictionary[PdfNames.C2W] = null;
                    dictionary[PdfNames.MS] = null;
                }
            }
        }

        public string U3DPath
        {
            get
            {
                return dictionary.GetKeyValueAsString("/U3DPath", null);
            }
            set
            {
                // Unlike the name properties, null or empty is accepted here and removes both
                // U3DPath and MS.
                if (string.IsNullOrEmpty(value))
                {
                    dictionary[PdfNames.U3DPath] = null;
                    dictionary[PdfNames.MS] = null;
                }
                else
                {
                    dictionary[PdfNames.U3DPath] = new PdfCosString(value);
                    dictionary[PdfNames.MS] = PdfNames.U3D;
                }
            }
        }

        public double CenterOfOrbit
        {
            get
            {
                // Returns 0 when CO is absent. The setter always writes the number it is given and
                // does no range check.
                return dictionary.GetKeyValueAsNumber("/CO", default(double));
            }
            set
            {
                dictionary[PdfNames.CO] = new PdfCosNumber(value);
            }
        }

        private Pdf3DProjection projection;

        public Pdf3DProjection Projection
        {
            get
            {
                return projection;
            }
            set
            {
                // The field is cached before the entry is written, so the getter returns this
                // object even if its ProjectionCosDictionary result differs.
                projection = value;
                if (projection != null)
                {
                    dictionary[PdfNames.P] = projection.ProjectionCosDictionary;
                }
                else
                {
                    dictionary[PdfNames.P] = null;
                }
            }
        }

        private Pdf3DBackground background;

        public Pdf3DBackground Background
        {
            get
            {
                return background;
            }
            set
            {
                // Same caching as Projection; null removes the BG entry.
                background = value;
                if (background != null)
                {
                    dictionary[PdfNames.BG] = background.BackgroundCosDictionary;
                }
                else
                {
                    dictionary[PdfNames.BG] = null;
                }
            }
        }

        private Pdf3DRendering renderMode;

        public Pdf3DRendering RenderMode
        {
            get
            {
                return renderMode;
            }
            set
            {
                // Same caching as Projection; null removes the RM entry.
                renderMode = value;
                if (renderMode != null)
                {
                    dictionary[PdfNames.RM] = renderMode.RenderModeCosDictionary;
                }
                else
                {
                    dictionary[PdfNames.RM] = null;
                }
            }
        }

        private Pdf3DLightingScheme lightingScheme;

        public Pdf3DLightingScheme LightingScheme
        {
            get
            {
                return lightingScheme;
            }
            set
            {
                // Same caching as Projection; null removes the LS entry.
                lightingScheme = value;
                if (lightingScheme != null)
                {
                    dictionary[PdfNames.LS] = lightingScheme.LightingSchemeCosDictionary;
                }
                else
                {
                    dictionary[PdfNames.LS] = null;
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so callers change cross sections
        /// only through this collection.
        /// </summary>
        private Pdf3DCrossSectionCollection crossSections;

        public Pdf3DCrossSectionCollection CrossSections
        {
            get
            {
                return crossSections;
            }
        }

        private Pdf3DNodeCollection nodes;
        public Pdf3DNodeCollection Nodes
        {
            get
            {
                return nodes;
            }
        }

        public bool ResetNodes
        {
            get
            {
                // Reads false when NR is absent. The setter always writes an explicit boolean,
                // even false.
                return dictionary.GetKeyValueAsBool("/NR", false);
            }
            set
            {
                dictionary[PdfNames.NR] = new PdfCosBoolean(value);
            }
        }
    }
}
