using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents PDF Document logical structure element.
    /// </summary>
    public class PdfStructureElement : IPdfStructureElement, IPdfStructureElementContent
    {


        /// <summary>
        /// Initializes a new <see cref="PdfStructureElement"/> class.
        /// </summary>
        public PdfStructureElement()
        {
            // A new element starts as a fresh dictionary typed StructElem, with marked-content
            // generation enabled by default.
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Type] = PdfNames.StructElem;

            generateMarkedContentSequence = true;
        }

        /// <summary>
        /// Initializes a new <see cref="PdfStructureElement"/> class with specified type.
        /// </summary>
        /// <param name="type"></param>
        public PdfStructureElement(string type) : this()
        {
            Type = type;
        }

        /// <summary>
        /// Wraps an existing dictionary read from a document, rebuilding the managed tree from it.
        /// </summary>
        internal PdfStructureElement(PdfCosDictionary dictionary, PdfFixedDocument document)
        {
            this.dictionary = dictionary;
            // As for a new element, content drawn under a loaded one gets marked content.
            generateMarkedContentSequence = true;
            
            // The element is registered against its dictionary before its children are built, so
            // lookups made while building descendants can find it.
            document.StructureElementCache[dictionary] = this;

            PdfCosDictionary pageDictionary = dictionary[PdfNames.Pg] as PdfCosDictionary;

            // Pg is resolved to a page only if it matches a page in the document; otherwise Page
            // stays null.
            int pageIndex = document.Pages.IndexOfPageDictionary(pageDictionary);
            if (pageIndex != -1)
            {
                page = document.Pages[pageIndex];
            }

            BuildupElement(dictionary, document);

            PdfCosArray references = dictionary[PdfNames.Ref] as PdfCosArray;
            if (references != null)
            {
                this.references = new PdfStructureElementCollection(references, document);
            }


            PdfCosArray attributes = dictionary[PdfNames.A] as PdfCosArray;
            if (attributes != null)
            {
                this.attributes = new PdfStructureElementAttributeCollection(attributes);
            }


            // C may be a single name or an array of names, so both forms are accepted; anything
            // else leaves ClassNames null.
            PdfCosArray classNames = dictionary[PdfNames.C] as PdfCosArray;
            if (classNames != null)
            {
                this.classNames = new PdfAttributeClassCollection(classNames);
            }
            else
            {
                PdfCosName singleClassName = dictionary[PdfNames.C] as PdfCosName;
                if (singleClassName != null)
                {
                    this.classNames = new PdfAttributeClassCollection(singleClassName);
                }
            }
        }

        /// <summary>
        /// Gets the underlying COS dictionary, associated with PDF Document structure element.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        /// <summary>
        /// Gets the parent <see cref="PdfStructureElement"/> or <c>null</c> if parent is Structure Tree Root.
        /// </summary>
        public PdfStructureElement Parent
        {
            get
            {
                return parent;
            }
            // Keeps the managed parent and the P entry in step; a null parent removes P.
            internal set
            {
                parent = value;
                dictionary[PdfNames.P] = parent != null ? parent.CosDictionary : null;
            }
        }

        internal PdfCosObject ParentEntry
        {
            get
            {
                return dictionary[PdfNames.P];
            }
            // Writes P directly without a managed parent object, so Parent reads null afterwards
            // even though P is set.
            set
            {
                parent = null;
                dictionary[PdfNames.P] = value;
            }
        }

        /// <summary>
        /// Gets the underlying <see cref="PdfCosObject"/> associated with <see cref="PdfStructureElement"/>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosObject CosContent
        {
            get
            {
                return dictionary;
            }
        }

        /// <summary>
        /// Gets or sets the child content of this <see cref="PdfStructureElement"/>
        /// </summary>
        public IPdfStructureElementContent Children
        {
            get
            {
                return children;
            }
            // Setting the children also writes K and points each structure-element child back to
            // this element, so the tree can be walked in both directions.
            set
            {
                children = value;

                dictionary[PdfNames.K] = children != null ? children.CosContent : null;

                PdfStructureElement child = children as PdfStructureElement;
                if (child != null)
                {
                    child.Parent = this;
                }
                else
                {
                    // Only structure elements get Parent set; other content kinds in the
                    // collection are left untouched.
                    PdfStructureElementContentCollection childCollection = value as PdfStructureElementContentCollection;
                    if (childCollection != null)
                    {
                        childCollection.ParentElement = this;
                        for (int i = 0; i < childCollection.Count; i++)
                        {
                            child = childCollection[i] as PdfStructureElement;
                            if (child != null)
                            {
                                child.Parent = this;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfPage"/> on which the structure element's content is rendered.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return page;
            }
            set
            {
                page = value;
                dictionary[PdfNames.Pg] = page != null ? page.CosDictionary : null;
            }
        }

        /// <summary>
        /// Gets or sets  the structure element type.
        /// </summary>
        public string Type
        {
            get
            {
                // A missing S reads as "/", which after the slash is stripped yields an empty
                // string.
                string result = dictionary.GetKeyValueAsString(PdfNames.S, "/");

                if (result.StartsWith("/"))
                {
                    result = result.Substring(1);
                }

                result = AssemblySerializer.UnescapeName(result);

                return result;
            }
            set
            {
                // Null or empty removes S instead of writing an empty name.
                if (string.IsNullOrEmpty(value))
                {
                    dictionary[PdfNames.S] = null;
                    return;
                }

                value = value.Trim();

                // A leading slash is added when absent, so "P" and "/P" store the same name.
                if (!value.StartsWith("/"))
                {
                    value = "/" + value;
                }

                value = AssemblySerializer.EscapeName(value, true);

                dictionary[PdfNames.S] = new PdfCosName(value);
            }
        }

        /// <summary>
        /// Gets or sets the string that shall uniquely identify the structure element among all those in the document.
        /// </summary>
        public string ID
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.ID, null);
            }
            set
            {
                // Null or empty removes ID; the same rule applies to Title, Language,
                // AlternateDescription and ExpandedForm below.
                dictionary[PdfNames.ID] = !string.IsNullOrEmpty(value) ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfStructureElementCollection"/> that contains cross-references to structure elements, each associated with a different page.
        /// </summary>
        public PdfStructureElementCollection References
        {
            get
            {
                return references;
            }
            set
            {
                references = value;

                dictionary[PdfNames.Ref] = references != null ? references.KidsArray : null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfStructureElementAttributeCollection"/> associated with this structure element.
        /// </summary>
        public PdfStructureElementAttributeCollection Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                attributes = value;

                dictionary[PdfNames.A] = attributes != null ? attributes.AttributesArray : null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PdfAttributeClassCollection"/> associated with this structure element.
        /// </summary>
        public PdfAttributeClassCollection ClassNames
        {
            get
            {
                return classNames;
            }
            set
            {
                classNames = value;

                dictionary[PdfNames.C] = classNames != null ? classNames.ClassNameObject : null;
            }
        }

        /// <summary>
        /// Gets or sets the revision number which tracks changes to the structure element.
        /// </summary>
        public int Revision
        {
            get
            {
                return dictionary.GetKeyValueAsInt(PdfNames.R, 0);
            }
            set
            {
                // Negative values remove R; 0 is stored, and a missing entry also reads back as 0.
                dictionary[PdfNames.R] = value >= 0 ? new PdfCosNumber(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the title of the structure element.
        /// </summary>
        public string Title
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.T, null);
            }
            set
            {
                dictionary[PdfNames.T] = !string.IsNullOrEmpty(value) ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the language/locale identifier for the element’s natural language, as defined by IETF BCP 47. 
        /// </summary>
        public string Language
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.Lang, null);
            }
            set
            {
                dictionary[PdfNames.Lang] = !string.IsNullOrEmpty(value) ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the alternate text to be used in place of the structure element’s content.
        /// </summary>
        public string AlternateDescription
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.Alt, null);
            }
            set
            {
                dictionary[PdfNames.Alt] = !string.IsNullOrEmpty(value) ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the string that shall be used for the element and its children.
        /// </summary>
        public string ExpandedForm
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.E, null);
            }
            set
            {
                dictionary[PdfNames.E] = !string.IsNullOrEmpty(value) ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the text that should replace replace all the sub-elements and marked-content sequences associated with this <see cref="PdfStructureElement"/>.
        /// </summary>
        public string ActualText
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.ActualText, null);
            }
            set
            {
                // Unlike the properties above, an empty string is stored here and only null
                // removes the entry; the same applies to the two phonetic properties below.
                dictionary[PdfNames.ActualText] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the string representing the phonetic alphabet, if any, in which the string in the <see cref="Phoneme"/> entry is written.
        /// </summary>
        public string PhoneticAlphabet
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.PhoneticAlphabet, null);
            }
            set
            {
                dictionary[PdfNames.PhoneticAlphabet] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the string to be used in place of the actual content of this <see cref="PdfStructureElement"/> when exporting to an audio stream.
        /// </summary>
        public string Phoneme
        {
            get
            {
                return dictionary.GetKeyValueAsString(PdfNames.Phoneme, null);
            }
            set
            {
                dictionary[PdfNames.Phoneme] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the marked-content sequence is generated for the <see cref="PdfStructureElement"/>.
        /// </summary>
        public bool GenerateMarkedContentSequence
        {
            get
            {
                // Kept only on this object and never written to the dictionary; new and loaded
                // elements start with true.
                return generateMarkedContentSequence;
            }
            set
            {
                generateMarkedContentSequence = value;
            }
        }

        /// <summary>
        /// Appends the specified child content to the <see cref="PdfStructureElement"/>.
        /// </summary>
        /// <param name="child"></param>
        public void AppendChild(IPdfStructureElementContent child)
        {
            // A single child is stored as-is; only when a second child arrives is the content
            // wrapped in a collection.
            if (Children == null)
            {
                Children = child;
                return;
            }

            PdfStructureElementContentCollection childrenCollection = children as PdfStructureElementContentCollection;
            if (childrenCollection == null)
            {
                childrenCollection = new PdfStructureElementContentCollection();
                // The existing child is moved into the new collection first, so it keeps position
                // 0 and the new child follows.
                childrenCollection.Add(Children);
                // Reassigning through the Children setter rewrites K to the collection's array and
                // reparents the existing child.
                Children = childrenCollection;
            }

            childrenCollection.Add(child);
        }

        void BuildupElement(PdfCosDictionary dictionary, PdfFixedDocument document)
        {
            PdfCosArray kids = dictionary[PdfNames.K] as PdfCosArray;
            if (kids != null)
            {
                // An array K becomes a collection; anything else is interpreted as a single item.
                children = new PdfStructureElementContentCollection(this, kids, document);
            }
            else
            {
                children = CreateContentItem(this, dictionary[PdfNames.K], document);
            }
        }

        /// <summary>
        /// A number becomes a marked-content id and an MCR or OBJR dictionary becomes a reference;
        /// any other dictionary is treated as a child structure element. Null or other kinds yield
        /// null.
        /// </summary>
        internal static IPdfStructureElementContent CreateContentItem(PdfStructureElement parent, PdfCosObject content, PdfFixedDocument document)
        {
            IPdfStructureElementContent result = null;

            PdfCosNumber contentIdentifier = content as PdfCosNumber;
            if (contentIdentifier != null)
            {
                result = new PdfMarkedContentSequenceIdentifier(contentIdentifier);
            }
            else
            {
                PdfCosDictionary contentDictionary = content as PdfCosDictionary;
                if (contentDictionary != null)
                {
                    string type = contentDictionary.GetKeyValueAsString(PdfNames.Type, "");

                    if (type == "/MCR")
                    {
                        result = new PdfMarkedContentReference(contentDictionary);
                    }
                    else if (type == "/OBJR")
                    {
                        result = new PdfObjectReference(contentDictionary);
                    }
                    else
                    {
                        PdfStructureElement child = new PdfStructureElement(contentDictionary, document);
                        child.Parent = parent;
                        result = child;
                    }
                }
            }

            return result;
        }

        PdfStructureElement parent;
        PdfCosDictionary dictionary;
        PdfStructureElementCollection references;

        IPdfStructureElementContent children;
        PdfPage page;

        PdfStructureElementAttributeCollection attributes;
        PdfAttributeClassCollection classNames;

        bool generateMarkedContentSequence;
    }
}
