using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents basic PDF annotation object.
    /// </summary>
    public class PdfAnnotation
    {
        protected double[] doubleBuffer;
        protected PdfAnnotationType annotationType;
        private PdfCosDictionary annotationCosDictionary;
        private PdfAction enter;
        private PdfAction exit;
        private PdfAction mouseDown;
        private PdfAction mouseUp;
        private PdfAction pageOpen;
        private PdfAction pageClose;
        private PdfAction pageVisible;
        private PdfAction pageInvisible;
        protected PdfPage page;
        protected PdfVisualRectangle visualRectangle;
        protected PdfAnnotationAppearance appearance;
        protected bool isStandardAppearance = true;

        /// <summary>
        /// Constructs new instance of PdfAnnotation.
        /// </summary>
        protected PdfAnnotation()
        {
            // Scratch buffer for numeric work in subclasses; it is always allocated with 32 slots.
            this.doubleBuffer = new double[32];
            // A new annotation starts with its own empty dictionary, which the entries below fill.
            this.annotationCosDictionary = new PdfCosDictionaryContainer();

            this.annotationCosDictionary[PdfNames.Type] = PdfNames.Annot;
            // F holds the annotation flag bits. 4 is the Print bit, so a new annotation is
            // printable by default and no other flag is set.
            this.annotationCosDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);
            this.annotationCosDictionary[PdfNames.M] = new PdfCosString(QueueOptions.FormatPdfDate(DateTime.Now));
            // NM gets a fresh GUID in "D" format, so every new annotation has a unique name until
            // ID is set.
            this.annotationCosDictionary[PdfNames.NM] = new PdfCosString(Guid.NewGuid().ToString("D")); //Enforcing Guid                             
            // A 1x1 rectangle at the origin is a placeholder until a real rectangle or visual
            // rectangle is assigned.
            this.annotationCosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

            // This is kept in step with Rect. It is used on its own while no page is assigned, and
            // converted when Page is set.
            this.visualRectangle = new PdfVisualRectangle(0, 0, 1, 1);
            this.annotationType = PdfAnnotationType.Unknown;
            this.CreationDate = DateTime.Now;
        }

        /// <summary>
        /// Wraps an annotation dictionary read from a document. The dictionary is used as is, not
        /// copied, so changes made here go straight into the document.
        /// </summary>
        internal PdfAnnotation(PdfCosDictionary annotationDictionary)
        {
            this.annotationCosDictionary = annotationDictionary;
            this.annotationType = PdfAnnotationType.Unknown;

            this.doubleBuffer = new double[32];

            // The existing normal appearance must be loaded before the actions. Subclasses may
            // override both steps.
            this.LoadAppearance();
            this.LoadActions();
        }

        /// <summary>
        /// Gets the type of annotation.
        /// </summary>
        public PdfAnnotationType Type
        {
            get
            {
                return this.annotationType;
            }
        }

        internal PdfCosDictionary AnnotationDictionary
        {
            get
            {
                return this.annotationCosDictionary;
            }

            set
            {
                this.annotationCosDictionary = value;
            }
        }

        /// <summary>
        /// Gets the PDF dictionary (PdfCosDictionary) corresponding to this annotation.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return this.annotationCosDictionary; }
        }

        /// <summary>
        /// Gets the action that is executed when cursor is entering the boundaries of this annotation.
        /// </summary>
        public PdfAction MouseEnter
        {
            get { return this.enter; }
            set
            {
                this.enter = value;
                // A null value removes /E from the additional-actions dictionary instead of
                // storing null.
                this.SetAdditionalAction("/E", this.enter);
            }
        }

        /// <summary>
        /// Gets the action that is executed when cursor is leaving the boundaries of this annotation.
        /// </summary>
        public PdfAction MouseLeave
        {
            get { return this.exit; }
            set
            {
                this.exit = value;
                this.SetAdditionalAction("/X", this.exit);
            }
        }

        /// <summary>
        /// Gets the action that is executed when mouse button is pressed down inside the boundaries of this annotation.
        /// </summary>
        public PdfAction MouseDown
        {
            get { return this.mouseDown; }
            set
            {
                this.mouseDown = value;
                this.SetAdditionalAction("/D", this.mouseDown);
            }
        }

        /// <summary>
        /// Gets the action that is executed when mouse button is is released after it was pressed down inside the boundaries of this annotation.
        /// </summary>
        public PdfAction MouseUp
        {
            get
            {
                return this.mouseUp;
            }
            set
            {
                this.mouseUp = value;
                this.SetAdditionalAction("/U", this.mouseUp);
                // LoadActions loads a stored /A action into mouseUp as well. Removing /A keeps
                // the two from disagreeing once /U is set directly.
                this.annotationCosDictionary[PdfNames.A] = null;
            }
        }

        /// <summary>
        /// Gets the action executed when the page of this annotation is opened.
        /// </summary>
        public PdfAction PageOpen
        {
            get { return this.pageOpen; }
            set
            {
                this.pageOpen = value;
                this.SetAdditionalAction("/PO", this.pageOpen);
            }
        }

        /// <summary>
        /// Gets the action executed when the page of this annotation is closed.
        /// </summary>
        public PdfAction PageClose
        {
            get { return this.pageClose; }
            set
            {
                this.pageClose = value;
                this.SetAdditionalAction("/PC", this.pageClose);
            }
        }

        /// <summary>
        /// Gets the action executed when the page of this annotation in the view area.
        /// </summary>
        public PdfAction PageVisible
        {
            get { return this.pageVisible; }
            set
            {
                this.pageVisible = value;
                this.SetAdditionalAction("/PV", this.pageVisible);
            }
        }

        /// <summary>
        /// Gets the action executed when the page of this annotation is no longer visibile in the view area.
        /// </summary>
        public PdfAction PageInvisible
        {
            get { return this.pageInvisible; }
            set
            {
                this.pageInvisible = value;
                this.SetAdditionalAction("/PI", this.pageInvisible);
            }
        }

        /// <summary>
        /// Gets the page to which this annotation got added.
        /// </summary>
        public PdfPage Page
        {
            get { return this.page; }
            // Assigning a page turns the stored visual rectangle into page coordinates. The page's
            // rotation is inherited only when the annotation has no rotation and no /P entry.
            internal set
            {
                this.page = value;

                if (this.page != null)
                {
                    if (this.visualRectangle != null)
                    {
                        // Rectangle normalises corner order, so the converted rectangle may come
                        // out with its corners swapped into order.
                        this.RawRectangle = AssemblyOptions.VisualToPageRectangle(this.visualRectangle, this.page);
                    }

                    if (this.Rotation == 0)
                    {
                        if (this.page.Rotation != 0)
                        {
                            if (this.annotationCosDictionary["/P"] == null)
                            {
                                this.Rotation = this.page.Rotation;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the rotation of this annotation.
        /// </summary>
        public virtual int Rotation
        {
            get
            {
                // Negative stored rotations are accepted on read and mapped into 0-359. For
                // example, -90 is returned as 270.
                int rotation = this.annotationCosDictionary.GetKeyValueAsInt("/Rotate", 0);
                if (rotation < 0)
                {
                    rotation = 360 + rotation;
                }

                return rotation;
            }

            set
            {
                // Only quarter turns are accepted on write. Anything else, including negative
                // values, throws before the dictionary changes.
                if (value != 0 && value != 90 && value != 180 && value != 270)
                {
                    throw new ArgumentOutOfRangeException("Rotation");
                }

                this.annotationCosDictionary[PdfNames.Rotate] = new PdfCosNumber(value);
                if (this.appearance != null)
                {
                    // The appearance's Matrix is rebuilt for the new angle, so the rendered
                    // content turns with the annotation.
                    this.appearance.AppearanceRotation = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name identifier of this annotation.
        /// </summary>
        public string ID
        {
            get { return this.annotationCosDictionary.GetKeyValueAsString(PdfNames.NM, string.Empty); }
            set
            {
                // Setting null removes NM from the dictionary. Reading it back then gives an empty
                // string, not null.
                if (value != null)
                {
                    this.annotationCosDictionary[PdfNames.NM] = new PdfCosString(value);
                }
                else
                {
                    this.annotationCosDictionary[PdfNames.NM] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that should be displayed when the annotation has no normal appearance stream.
        /// </summary>
        public virtual string Contents
        {
            get { return this.annotationCosDictionary.GetKeyValueAsString("/Contents", string.Empty); }
            set
            {
                // The dictionary is written only when the value changes, so reading and writing
                // back the same text leaves the dictionary untouched.
                if (value != this.Contents)
                {
                    this.annotationCosDictionary[PdfNames.Contents] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the date and time when annotation was created.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                // A missing CreationDate comes back as an empty string and is parsed by
                // ParsePdfDate.
                return QueueOptions.ParsePdfDate(this.annotationCosDictionary.GetKeyValueAsString("/CreationDate", string.Empty));
            }

            set
            {
                // The getter is compared first, so writing an unchanged date does not touch the
                // dictionary.
                if (value != this.CreationDate)
                {
                    this.annotationCosDictionary[PdfNames.CreationDate] = new PdfCosString(QueueOptions.FormatPdfDate(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the date and time when annotation was modified.
        /// </summary>
        public DateTime ModifiedDate
        {
            get
            {
                return QueueOptions.ParsePdfDate(this.annotationCosDictionary.GetKeyValueAsString("/M", string.Empty));
            }

            set
            {
                if (value != this.ModifiedDate)
                {
                    this.annotationCosDictionary[PdfNames.M] = new PdfCosString(QueueOptions.FormatPdfDate(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation is invisible. If annotation has no subtype that is supported by the viewer the entire annotation must be considered as an instance of an unknown annotation type.
        /// </summary>
        public bool Invisible
        {
            get
            {
                // Each flag property tests one bit of F. The masks are 1, 2, 4, 8 and so on up to
                // 512, one bit per property.
                return this.GetFlag(1);
            }

            set
            {
                this.SetFlag(1, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation should be hidden and must not be displayed or printed.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return this.GetFlag(2);
            }

            set
            {
                this.SetFlag(2, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation should be printed when the page is printed. If set to false, the annotation must not be printed under any circumstances.
        /// </summary>
        public bool Print
        {
            get
            {
                return this.GetFlag((int)PdfAnnotationFlags.Print);
            }

            set
            {
                this.SetFlag((int)PdfAnnotationFlags.Print, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation's appearance should not be scaled to match the zoom factor of the page.
        /// </summary>
        public bool NoZoom
        {
            get
            {
                return this.GetFlag(8);
            }

            set
            {
                this.SetFlag(8, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation's appearance should not be rotated to match the rotation of the page.
        /// </summary>
        public bool NoRotate
        {
            get
            {
                return this.GetFlag(16);
            }

            set
            {
                this.SetFlag(16, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation should not be displayed on the screen or allowed to interact with the user.
        /// The annotation may still be printed, depending on the Print flag.
        /// </summary>
        public bool NoView
        {
            get
            {
                return this.GetFlag(32);
            }

            set
            {
                this.SetFlag(32, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether annotation should be read only. If this property is true, the annotation should not interact with the user.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.GetFlag(64);
            }

            set
            {
                this.SetFlag(64, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the annotation should be locked.
        /// </summary>
        public bool Locked
        {
            get
            {
                return this.GetFlag(128);
            }

            set
            {
                this.SetFlag(128, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the interpretation of the NoView property should be inverted for certain events.
        /// </summary>
        public bool ToggleNoView
        {
            get
            {
                return this.GetFlag(256);
            }

            set
            {
                this.SetFlag(256, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether content of this annotation should be locked and must not be modified when the annotation is displayed or printed.
        /// This flag does not restrict changes to the annotation's properties such its border, color, etc.
        /// </summary>
        public bool LockedContents
        {
            get
            {
                return this.GetFlag(512);
            }

            set
            {
                this.SetFlag(512, value);
            }
        }

        /// <summary>
        /// The raw /Rect in page space. This returns null when /Rect is missing or is not an array.
        /// </summary>
        internal virtual PdfStandardRectangle RawRectangle
        {
            get
            {
                PdfStandardRectangle pdfRectangle = null;
                PdfCosArray rectArray = this.annotationCosDictionary[PdfNames.Rect] as PdfCosArray;
                if (rectArray != null)
                {
                    pdfRectangle = new PdfStandardRectangle(rectArray);
                }

                return pdfRectangle;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");
                }

                // Corners are put in order before storing. For example, LLX 100 and URX 20 are
                // stored as LLX 20 and URX 100. The object passed in is changed too.
                if (value.LLX > value.URX)
                {
                    double temp = value.LLX;
                    value.LLX = value.URX;
                    value.URX = temp;
                }

                if (value.LLY > value.URY)
                {
                    double temp = value.LLY;
                    value.LLY = value.URY;
                    value.URY = temp;
                }

                this.annotationCosDictionary[PdfNames.Rect] = value.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the visual rectangle of this annotation.
        /// </summary>
        public virtual PdfVisualRectangle VisualRectangle
        {
            get
            {
                // Without a page, no conversion is possible, so the value last set is returned as
                // given. With a page, it is derived from /Rect every time.
                if (this.page == null)
                {
                    return this.visualRectangle;
                }
                else
                {
                    return AssemblyOptions.PageToVisualRectangle(this.RawRectangle, this.Page);
                }
            }

            set
            {
                this.visualRectangle = value;
                // The setter always keeps the visual rectangle. /Rect is updated only when a page
                // is known, and otherwise when Page is assigned.
                if (this.page != null)
                {
                    this.RawRectangle = AssemblyOptions.VisualToPageRectangle(value, this.page);
                }
            }
        }

        /// <summary>
        /// Gets or sets the normal appearance of this annotation.
        /// </summary>
        public virtual PdfAnnotationAppearance NormalAppearance
        {
            get { return this.appearance; }
            set
            {
                // Assigning the same instance again does nothing. A new appearance replaces the
                // whole /AP dictionary, so any rollover or down appearances are dropped.
                if (this.appearance != value)
                {
                    this.appearance = value;
                    if (this.appearance != null)
                    {
                        PdfCosDictionary apDictionary = new PdfCosDictionary();
                        apDictionary[PdfNames.N] = this.appearance.ContentStreamContainer;
                        this.annotationCosDictionary[PdfNames.AP] = apDictionary;
                        // A custom appearance is set, so the annotation no longer uses its
                        // standard appearance.
                        this.isStandardAppearance = false;
                    }
                    else
                    {
                        // Clearing the appearance removes /AP. isStandardAppearance keeps the
                        // value it had.
                        this.annotationCosDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens this annotation, rendering it on page and removing from annotations container.
        /// </summary>
        public void Flatten()
        {
            // Flattens without tagging the drawn content as part of any structure element.
            this.Flatten(null);
        }

        /// <summary>
        /// Flattens this annotation, rendering it on page and removing from annotations container.
        /// </summary>
        /// <param name="structureElement">The parent structure element.</param>
        public virtual void Flatten(PdfStructureElement structureElement)
        {
            PdfCosStream pageContentStream = null;
            bool createContent = true;

            // A page loaded without page graphics may hold a single content stream, or none; it
            // is put in an array so the flattened content can be added after it.
            PdfCosArray contentsArray = this.Page.ContentsArray();

            // Looks for a content stream this class created on an earlier flatten. The marker
            // key/value identifies it, so repeated flattens add to one stream instead of adding a
            // stream each time.
            for (int i = 0; i < contentsArray.Length; i++)
            {
                PdfCosStream candidateStream = contentsArray[i] as PdfCosStream;
                if (candidateStream.GetKeyValueAsString(PdfCustomNames.typeName, string.Empty) == PdfCustomNames.annotationsLayerName.Value)
                {
                    pageContentStream = candidateStream;
                    createContent = false;
                }
            }

            if (pageContentStream == null)
            {
                pageContentStream = new PdfCosStream();
                pageContentStream[PdfCustomNames.typeName] = PdfCustomNames.annotationsLayerName;
                // A new stream is added to the page only after drawing, and only when no marked
                // stream already exists.
                pageContentStream.InternalStream = new PdfBlockStream();
            }

            if (structureElement != null)
            {
                this.Page.Graphics.BeginStructureElement(structureElement);
            }

            // The appearance is drawn before the annotation is removed from the page, because
            // drawing still reads its rectangle and appearance.
            this.FlattenAppearance(pageContentStream.InternalStream);

            if (structureElement != null)
            {
                this.Page.Graphics.EndStructureElement();
            }

            bool result = this.Page.Annotations.Remove(this);

            if (createContent)
            {
                contentsArray.Add(pageContentStream);
            }
        }

        /// <summary>
        /// Creates normal appearance stream for annotation.
        /// </summary>
        /// <param name="overrideExisting">Flag indicating whether to override existing appearance stream if annotation have one.</param>
        public void CreateAppearance(bool overrideExisting)
        {
            // Builds an appearance when none exists, or when asked to replace one. The base class
            // builds nothing, so only subclasses produce one.
            if (this.annotationCosDictionary[PdfNames.AP] as PdfCosDictionary == null || overrideExisting)
            {
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Picks the wrapper class from /Subtype. The four text-markup subtypes share one class. An
        /// unknown or missing subtype gives a plain PdfAnnotation.
        /// </summary>
        internal static PdfAnnotation CreateAnnotation(PdfCosDictionary annotationDictionary)
        {
            PdfAnnotation annotation = null;

            string subType = annotationDictionary.GetKeyValueAsString(PdfNames.Subtype, string.Empty);
            if (subType == "/Text")
            {
                annotation = new PdfTextAnnotation(annotationDictionary);
            }
            else if (subType == "/Stamp")
            {
                annotation = new PdfRubberStampAnnotation(annotationDictionary);
            }
            else if (subType == "/FileAttachment")
            {
                annotation = new PdfFileAttachmentAnnotation(annotationDictionary);
            }
            else if (subType == "/Circle")
            {
                annotation = new PdfCircleAnnotation(annotationDictionary);
            } 
            else if (subType == "/Square")
            {
                annotation = new PdfSquareAnnotation(annotationDictionary);
            }
            else if (subType == "/Ink")
            {
                annotation = new PdfInkAnnotation(annotationDictionary);
                (annotation as PdfInkAnnotation).GrowRectToInkStrokes();                
            }
            else if (subType == "/Line")
            {
                annotation = new PdfLineAnnotation(annotationDictionary);
            }
            else if (subType == "/Link")
            {
                annotation = new PdfLinkAnnotation(annotationDictionary);
            }
            else if (subType == "/Highlight")
            {
                annotation = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subType == "/Underline")
            {
                annotation = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subType == "/StrikeOut")
            {
                annotation = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subType == "/Squiggly")
            {
                annotation = new PdfTextMarkupAnnotation(annotationDictionary);
            }
            else if (subType == "/FreeText")
            {
                annotation = new PdfFreeTextAnnotation(annotationDictionary);
            }
            else if (subType == "/Screen")
            {
                annotation = new PdfScreenAnnotation(annotationDictionary);
            }
            else if (subType == "/Sound")
            {
                annotation = new PdfSoundAnnotation(annotationDictionary);
            }
            else if (subType == "/RichMedia")
            {
                annotation = new PdfRichMediaAnnotation(annotationDictionary);
            }
            else if (subType == "/Polygon")
            {
                annotation = new PdfPolygonAnnotation(annotationDictionary);
            }
            else if (subType == "/PolyLine")
            {
                annotation = new PdfPolylineAnnotation(annotationDictionary);
            }
            else if (subType == "/3D")
            {
                annotation = new Pdf3DAnnotation(annotationDictionary);                
            }
            else if (subType == "/Redact")
            {
                annotation = new Annotations.PdfRedactionAnnotation(annotationDictionary);
            }
            else
            {
                annotation = new PdfAnnotation(annotationDictionary);
            }

            return annotation;
        }

        internal virtual PdfCosStream GetAppearanceStream()
        {
            PdfCosStream appearanceStream = null;

            PdfCosDictionary apDictionary = this.annotationCosDictionary[PdfNames.AP] as PdfCosDictionary;

            if (apDictionary == null)
            {
                // If no /AP exists, an appearance is built on demand. It can still be missing
                // afterwards, and then null is returned.
                this.CreateAppearanceStream();
                apDictionary = this.annotationCosDictionary[PdfNames.AP] as PdfCosDictionary;
            }

            if (apDictionary != null)
            {
                PdfCosDictionary apND = apDictionary[PdfNames.N] as PdfCosDictionary;
                // When /AS names a state, N is treated as a dictionary of states and that state's
                // stream is chosen. A state that is missing gives null.
                string selectedAppearanceState = this.annotationCosDictionary.GetKeyValueAsString(PdfNames.AS, string.Empty);

                if (selectedAppearanceState != string.Empty && apND != null)
                {
                    apND = apND[selectedAppearanceState] as PdfCosDictionary;
                }

                appearanceStream = apND as PdfCosStream;
            }

            return appearanceStream;
        }

        internal virtual void CreateAppearanceStream()
        {
            /* Subclasses must override this method to create appearance stream if possible. */
        }

        internal virtual void LoadAppearance()
        {
            PdfCosDictionary apDictionary = this.annotationCosDictionary[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary != null)
            {
                PdfCosStream apNormal = apDictionary[PdfNames.N] as PdfCosStream;
                if (apNormal != null)
                {
                    this.appearance = new PdfAnnotationAppearance(apNormal);
                    // The loaded stream is wrapped in an appearance object, so later rotation
                    // changes can rewrite its Matrix.
                    apNormal.IsModified = false;
                }
            }
        }

        internal virtual void LoadActions()
        {
            PdfCosDictionary aaDictionary = this.annotationCosDictionary[PdfNames.AA] as PdfCosDictionary;
            if (aaDictionary != null)
            {
                this.InitAdditionalAction(aaDictionary, "/E", ref this.enter);
                this.InitAdditionalAction(aaDictionary, "/X", ref this.exit);
                this.InitAdditionalAction(aaDictionary, "/D", ref this.mouseDown);
                this.InitAdditionalAction(aaDictionary, "/U", ref this.mouseUp);
                this.InitAdditionalAction(aaDictionary, "/PO", ref this.pageOpen);
                this.InitAdditionalAction(aaDictionary, "/PC", ref this.pageClose);
                this.InitAdditionalAction(aaDictionary, "/PV", ref this.pageVisible);
                this.InitAdditionalAction(aaDictionary, "/PI", ref this.pageInvisible);
            }

            // A plain /A action is treated as the mouse-up action. If /AA also holds /U, the /A
            // action wins because it is read last.
            PdfCosDictionary actionDictionary = this.annotationCosDictionary[PdfNames.A] as PdfCosDictionary;

            if (actionDictionary != null)
            {
                this.mouseUp = PdfAction.CreateAction(actionDictionary);
            }
        }

        protected void InitAdditionalAction(PdfCosDictionary aaDictionary, string actionKey, ref PdfAction action)
        {
            PdfCosDictionary actionDictionary = aaDictionary[actionKey] as PdfCosDictionary;
            // Keys that are missing or are not dictionaries leave the existing action unchanged.
            if (actionDictionary != null)
            {
                action = PdfAction.CreateAction(actionDictionary);
            }
        }

        internal void SetAdditionalAction(string key, PdfAction action)
        {
            if (action != null)
            {
                PdfCosDictionary aaDictionary = this.annotationCosDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDictionary == null)
                {
                    aaDictionary = new PdfCosDictionary();
                    this.annotationCosDictionary[PdfNames.AA] = aaDictionary;
                }

                aaDictionary[key] = action.CosAction;
            }
            else
            {
                PdfCosDictionary aaDictionary = this.annotationCosDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDictionary != null)
                {
                    aaDictionary[key] = null;
                    // An empty /AA is removed completely rather than left as an empty dictionary.
                    if (aaDictionary.Count == 0)
                    {
                        this.annotationCosDictionary[PdfNames.AA] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Writes content-stream operators that draw the appearance XObject into the annotation
        /// rectangle. Nothing is written when there is no appearance or when the width or height is
        /// zero.
        /// </summary>
        internal void FlattenAppearance(Stream outputStream)
        {
            PdfStandardRectangle rect = this.RawRectangle;
            
            double x = Math.Min(rect.LLX, rect.URX);
            double y = Math.Min(rect.LLY, rect.URY);
            double width = rect.Width;
            double height = rect.Height;

            PdfCosStream appearanceStream = this.GetAppearanceStream();

            if (appearanceStream != null && width > 0)
            {
                if (height > 0)
                {
                    double[] matrix = null;
                    PdfMatrix appearanceMatrix = new PdfMatrix();
                    PdfCosArray matrixArray = appearanceStream[PdfNames.Matrix] as PdfCosArray;
                    if (matrixArray != null)
                    {
                        // The bounding box is transformed by the form's own Matrix before scaling,
                        // so a rotated appearance still fills the rectangle.
                        matrix = matrixArray.ToDoubleArray();                           
                        appearanceMatrix = new PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);
                    }

                    PdfCosArray bboxArray = appearanceStream[PdfNames.BBox] as PdfCosArray;
                    if (bboxArray == null)
                    {
                        // A form with no BBox gets a unit box, which is stored back into the
                        // stream.
                        bboxArray = new PdfCosArray(new double[] { 0, 0, 1, 1 });
                        appearanceStream[PdfNames.BBox] = bboxArray;
                    }

                    double[] bbox = bboxArray.ToDoubleArray();
                    bbox = appearanceMatrix.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
                    // Scale maps the transformed box onto the rectangle. For example, a box of
                    // 0,0,200,100 drawn into a rectangle at 10,20 sized 100x50 gives a scale of
                    // 0.5,0.5 and a translation of 10,20. A degenerate box gives a scale of 0.
                    double scaleX = bbox[2] == bbox[0] ? 0 : width / (bbox[2] - bbox[0]);
                    double scaleY = bbox[3] == bbox[1] ? 0 : height / (bbox[3] - bbox[1]);
                    double translateX = x - bbox[0] * scaleX;
                    double translateY = y - bbox[1] * scaleY;
                    // Output is always appended at the end of the stream, after whatever was
                    // flattened before.
                    long pos = outputStream.Seek(0, SeekOrigin.End);
                    FileHelper.BatchBuildStream(outputStream, " q\n");
                    FileHelper.WriteDoubles(outputStream, new double[] { x, y, width, height });
                    // Clips to the annotation rectangle so that content outside the box is not
                    // drawn. q and Q keep the state change local.
                    FileHelper.BatchBuildStream(outputStream, " re W n\n");
                    FileHelper.WriteDoubles(outputStream, new double[] { scaleX, 0, 0, scaleY, translateX, translateY });
                    FileHelper.BatchBuildStream(outputStream, " cm\n");
                    // A GUID name cannot collide with existing XObject names, or with names from
                    // earlier flattens on the same page.
                    string resName = "/" + Guid.NewGuid().ToString().ToUpper();
                    FileHelper.BatchBuildStream(outputStream, resName + " Do\n");
                    FileHelper.BatchBuildStream(outputStream, " Q\n");

                    // The page gets Resources and XObject dictionaries if missing, so the Do
                    // operator above resolves.
                    PdfCosDictionary resources = this.Page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources == null)
                    {
                        resources = new PdfCosDictionary();
                        this.Page.ContentStreamContainer[PdfNames.Resources] = resources;
                    }

                    PdfCosDictionary xObjectDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
                    if (xObjectDictionary == null)
                    {
                        xObjectDictionary = new PdfCosDictionary();
                        resources[PdfNames.XObject] = xObjectDictionary;
                    }

                    xObjectDictionary[resName] = appearanceStream;
                }
            }
        }

        internal void FinishAppearanceFontSubsets()
        {
            PdfCosDictionary apDictionary = this.annotationCosDictionary[PdfNames.AP] as PdfCosDictionary;

            if (apDictionary != null)
            {
                // Goes through each appearance entry (N, R, D) and processes its resources,
                // whether the entry is a single form or a set of states.
                foreach (string key in apDictionary.Keys)
                {
                    PdfCosName currentKey = PdfNames.GetMatchingName(key);
                    PdfCosDictionary appearanceState = apDictionary[currentKey] as PdfCosDictionary;
                    if (appearanceState != null)
                    {
                        this.FinishAppearanceStateFonts(appearanceState);
                    }
                }
            }
        }

        /// <summary>
        /// Matrix that turns appearance content by the annotation rotation. Translation by the
        /// rectangle width or height keeps the result in positive space. For example, at 90 with a
        /// width of 40, the matrix is 0 1 -1 0 40 0. Other angles give the identity.
        /// </summary>
        internal PdfCosArray CreateRotationMatrix()
        {
            PdfCosArray matrixArray = new PdfCosArray(new double[] { 1, 0, 0, 1, 0, 0 });
            int rotation = this.Rotation;
            switch (rotation)
            {
                case 90:
                case -270:
                    matrixArray = new PdfCosArray(new double[] { 0, 1, -1, 0, 0 + this.RawRectangle.Width, 0 });
                    break;

                case 180:
                case -180:
                    matrixArray = new PdfCosArray(new double[] { -1, 0, 0, -1, 0 + this.RawRectangle.Width, 0 + this.RawRectangle.Height });
                    break;

                case 270:
                case -90:
                    matrixArray = new PdfCosArray(new double[] { 0, -1, 1, 0, 0, 0 + this.RawRectangle.Height });
                    break;
            }

            return matrixArray;
        }

        private void FinishAppearanceStateFonts(PdfCosDictionary appearanceState)
        {
            // One registry is shared across all substates of this entry, so resources that several
            // states share are processed once.
            Dictionary<PdfCosDictionary, PdfCosDictionary> registry = new Dictionary<PdfCosDictionary, PdfCosDictionary>();
            if (appearanceState.GetKeyValueAsString(PdfNames.Subtype, string.Empty) == "/Form")
            {
                PdfCosDictionary resources = appearanceState[PdfNames.Resources] as PdfCosDictionary;
                if (resources != null)
                {
                    AssemblyOptions.FinishFontSubsets(resources, registry);
                }
            }
            else
            {
                string[] supportedStateKeys = appearanceState.Keys;

                PdfCosName key = null;
                for (int i = 0; i < supportedStateKeys.Length; i++)
                {
                    key = PdfNames.GetMatchingName(supportedStateKeys[i]);
                    PdfCosDictionary appearanceSubstate = appearanceState[key] as PdfCosDictionary;
                    if (appearanceSubstate != null)
                    {
                        PdfCosDictionary resources = appearanceSubstate[PdfNames.Resources] as PdfCosDictionary;
                        if (resources != null)
                        {
                            AssemblyOptions.FinishFontSubsets(resources, registry);
                        }
                    }
                }
            }
        }

        private bool GetFlag(int mask)
        {
            int value = 0;
            PdfCosNumber numberValue = this.annotationCosDictionary[PdfNames.F] as PdfCosNumber;
            if (numberValue != null)
            {
                value = (int)numberValue.Value;
            }

            // True only when every bit in the mask is set. A missing or non-numeric F reads as all
            // flags clear.
            return ((value & mask) == mask);
        }

        internal void SetFlag(int mask, bool flagValue)
        {
            PdfCosNumber numberValue = this.annotationCosDictionary[PdfNames.F] as PdfCosNumber;
            if (numberValue == null)
            {
                // A missing F is created starting from zero before the bit is changed, so setting
                // one flag does not turn on Print.
                numberValue = new PdfCosNumber();
                this.annotationCosDictionary[PdfNames.F] = numberValue;
            }

            int value = (int)numberValue.Value;
            if (flagValue == true)
            {
                value = value | mask;
            }
            else
            {
                value = value & ~mask;
            }

            numberValue.Value = value;
        }
    }
}
