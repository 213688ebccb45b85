/*
 * Wraps a 3D stream object whose dictionary holds the model bytes, their format, an array of
 * views, a default view, an instantiation script and animation settings. Both constructors make
 * sure a "/VA" array exists and hand it to a Pdf3DViewCollection, so Views works directly on the
 * array inside the dictionary. The script, default view and animation are cached in fields and
 * written into the dictionary when set. When an existing dictionary is loaded, only the animation
 * is rebuilt, so OnInstantiate and DefaultView start as null. DefaultView, DefaultViewIndex and
 * DefaultViewName all write the same "/DV" key, so the last one set wins.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents MivozaPdf 3D stream object.
    /// </summary>
    public class Pdf3DStream
    {
        private PdfCosDictionary pdfCosDictionary;

        /// <summary>
        /// Cached script wrapper. The getter returns this field and never reads "/OnInstantiate"
        /// back.
        /// </summary>
        private PdfJavaScriptBlock javaScript;

        private Pdf3DViewCollection views;

        /// <summary>
        /// Cached default view, returned by DefaultView without consulting "/DV".
        /// </summary>
        private Pdf3DView defaultView;

        private Pdf3DAnimation animation;

        /// <summary>
        /// Creates new instance of Pdf3DStream object.
        /// </summary>
        public Pdf3DStream()
        {
            // Creates a stream object rather than a plain dictionary, because Content casts the
            // dictionary to PdfCosStream.
            pdfCosDictionary = new PdfCosStream();
            pdfCosDictionary[PdfNames.Type] = PdfNames._3D;
            // New streams start with the U3D subtype.
            pdfCosDictionary[PdfNames.Subtype] = PdfNames.U3D;

            PdfCosArray viewArray = new PdfCosArray();

            pdfCosDictionary[PdfNames.VA] = viewArray;

            this.views = new Pdf3DViewCollection(viewArray);
        }

        internal Pdf3DStream(PdfCosDictionary pdfDictionary)
        {
            pdfCosDictionary = pdfDictionary;

            PdfCosArray viewArray = pdfCosDictionary[PdfNames.VA] as PdfCosArray;

            // A loaded dictionary without "/VA" gets an empty array added, so wrapping it modifies
            // the dictionary.
            if (viewArray == null)
            {
                viewArray = new PdfCosArray();
                pdfCosDictionary[PdfNames.VA] = viewArray;
            }

            this.views = new Pdf3DViewCollection(viewArray);

            // Only the animation is restored from a loaded dictionary, and only when "/AN" is a
            // dictionary.
            PdfCosDictionary pdfAnimationDictionary = pdfCosDictionary[PdfNames.AN] as PdfCosDictionary;

            if (pdfAnimationDictionary != null)
            {
                animation = new Pdf3DAnimation(pdfAnimationDictionary);
            }
        }

        internal PdfCosDictionary Stream3DCosDictionary
        {
            get
            {
                return pdfCosDictionary;
            }

            // Replacing the dictionary does not rebuild views, animation or the cached fields,
            // which keep referring to the old dictionary's objects.
            set
            {
                pdfCosDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets 3D stream format.
        /// </summary>
        public Pdf3DStreamFormat Format
        {
            get
            {
                Pdf3DStreamFormat format = Pdf3DStreamFormat.Unknown;

                // A missing "/Subtype", or any value other than "/U3D" or "/PRC", reads as
                // Unknown.
                string formatString = pdfCosDictionary.GetKeyValueAsString(PdfNames.Subtype, "");

                switch (formatString)
                {
                    case "/U3D":
                        format = Pdf3DStreamFormat.U3D;
                        break;

                    case "/PRC":
                        format = Pdf3DStreamFormat.PRC;
                        break;
                }

                return format;
            }

            set
            {
                switch (value)
                {
                    case Pdf3DStreamFormat.U3D:
                        pdfCosDictionary[PdfNames.Subtype] = new PdfCosName("/U3D");
                        break;

                    case Pdf3DStreamFormat.PRC:
                        pdfCosDictionary[PdfNames.Subtype] = new PdfCosName("/PRC");
                        break;

                    default:
                        // Unknown and any other value are rejected, and "/Subtype" is left
                        // unchanged.
                        throw new ArgumentException("Type must be U3D or PRC.");
                }
            }
        }

        /// <summary>
        /// Gets or sets 3D model content.
        /// </summary>
        public byte[] Content
        {
            get
            {
                // Returns the decoded bytes, relying on the dictionary being a PdfCosStream and
                // its decoded stream being a PdfBlockStream.
                return (((PdfCosStream)pdfCosDictionary).DecodedStream as PdfBlockStream).ToArray();
            }

            set
            {
                // Null is rejected before the stream is touched.
                if (value == null)
                {
                    throw new ArgumentNullException("Content", "Content canot be null.");
                }

                ((PdfCosStream)pdfCosDictionary).InternalStream = PluginHelper.DeflateData(new MemoryStream(value));

                // Marks the stored data as FlateDecode so that it is paired with the DeflateData
                // call that produced it.
                pdfCosDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
            }
        }

        /// <summary>
        /// Gets or sets 3d stream instatiation action.
        /// </summary>
        public PdfJavaScriptBlock OnInstantiate
        {
            get { return javaScript; }

            set
            {
                javaScript = value;

                if (javaScript != null)
                {
                    // Takes the "/JS" entry of the script block's dictionary. If that entry is not
                    // a dictionary, null is stored under "/OnInstantiate".
                    PdfCosDictionary pdfAction = javaScript.JavaScriptDictionary[PdfNames.JS] as PdfCosDictionary; 

                    pdfCosDictionary[PdfNames.OnInstantiate] = pdfAction;
                }
                else
                {
                    pdfCosDictionary[PdfNames.OnInstantiate] = null; 
                }
            }
        }

        /// <summary>
        /// Gets collection of 3d stream views.
        /// </summary>
        public Pdf3DViewCollection Views
        {
            get { return views; }
        }

        /// <summary>
        /// Gets or sets 3d stream default view.
        /// </summary>
        public Pdf3DView DefaultView
        {
            get { return defaultView; }
            set
            {
                defaultView = value;

                if (defaultView != null)
                {
                    // Stores the view's own dictionary under "/DV", replacing any index or name
                    // written there before.
                    pdfCosDictionary[PdfNames.DV] = defaultView.ViewCosDictionary;
                }
                else
                {
                    pdfCosDictionary[PdfNames.DV] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets zero-based index of the default view in Views collection.
        /// </summary>
        public int DefaultViewIndex
        {
            get
            {
                // Returns -1 when "/DV" is absent.
                return pdfCosDictionary.GetKeyValueAsInt("/DV", -1);
            }

            set
            {
                // Overwrites "/DV" but leaves the cached view unchanged, so DefaultView can still
                // return the previous view.
                pdfCosDictionary[PdfNames.DV] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets name of the default view in Views collection.
        /// </summary>
        public string DefaultViewName
        {
            get { return pdfCosDictionary.GetKeyValueAsString("/DV", null); }

            set
            {
                if (value != null)
                {
                    // A name stored here replaces any view or index previously held in "/DV".
                    pdfCosDictionary[PdfNames.DV] = new PdfCosString(value);
                }
                else
                {
                    pdfCosDictionary[PdfNames.DV] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets animation settings.
        /// </summary>
        public Pdf3DAnimation Animation
        {
            get
            {
                return animation;
            }

            set
            {
                animation = value;
                if (animation != null)
                {
                    // Links the animation's own dictionary under "/AN". Assigning null sets the
                    // key to null.
                    pdfCosDictionary[PdfNames.AN] = animation.AnimationCosDictionary;
                }
                else
                {
                    pdfCosDictionary[PdfNames.AN] = null;
                }
            }
        }
    }
}
