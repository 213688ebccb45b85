/*
 * Models a go-to-3D-view action whose /V entry picks the view and whose /TA entry points at the
 * target 3D annotation. View, ViewIndex and ViewName all write the same /V key, so the last setter
 * called decides which form is stored. View and TargetAnnotation keep cached wrappers that are
 * filled only by their setters, so on an action loaded from an existing dictionary both return
 * null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    public class PdfGoTo3DViewAction : PdfAction
    {
        /// <summary>
        /// Set only by the View setter; it is not rebuilt from /V when loading.
        /// </summary>
        private Annotations.Pdf3DView view;
        private Annotations.Pdf3DAnnotation targetAnnotation;

        public PdfGoTo3DViewAction()
        {
            this.CosAction[PdfNames.S] = PdfNames.GoTo3DView;
        }

        internal PdfGoTo3DViewAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        /// <summary>
        /// Gets or sets a view to activate.
        /// </summary>
        public Annotations.Pdf3DView View
        {
            get { return view; }
            set
            {
                view = value;
                if (value != null)
                {
                    this.CosAction[PdfNames.V] = value.ViewCosDictionary;
                }
                else
                {
                    this.CosAction[PdfNames.V] = null;
                }
            }
        }

        public int ViewIndex
        {
            // Falls back to -1, for example when /V is absent.
            get { return this.CosAction.GetKeyValueAsInt("/V", -1); }
            set
            {
                // A negative index assigns null to /V, so setting -1 means no view.
                if (value >= 0)
                {
                    this.CosAction[PdfNames.V] = new PdfCosNumber(value);
                }
                else
                {
                    this.CosAction[PdfNames.V] = null;
                }
            }
        }

        public string ViewName
        {
            get { return this.CosAction.GetKeyValueAsString("/V", ""); }
            set
            {
                if (value != null)
                {
                    // These five values are stored as PDF names; any other text, such as "Front",
                    // is stored as a string.
                    if ((value == "/F")
                        || (value == "/L")
                        || (value == "/N")
                        || (value == "/P")
                        || (value == "/D"))
                    {
                        this.CosAction[PdfNames.V] = new PdfCosName(value);
                    }
                    else
                    {
                        this.CosAction[PdfNames.V] = new PdfCosString(value);
                    }
                }
                else
                {
                    this.CosAction[PdfNames.V] = null;
                }
            }
        }

        public Annotations.Pdf3DAnnotation TargetAnnotation
        {
            get { return targetAnnotation; }
            set
            {
                targetAnnotation = value;
                // The annotation's own dictionary is referenced, not copied into a new one.
                if (targetAnnotation != null)
                {
                    this.CosAction[PdfNames.TA] = targetAnnotation.AnnotationDictionary;
                }
                else
                {
                    this.CosAction[PdfNames.TA] = null;
                }
            }
        }
    }
}
