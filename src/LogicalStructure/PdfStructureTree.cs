/*
 * Wraps the structure tree root dictionary and keeps its entries in step with the typed members:
 * setting the root elements, ID map, role map or class map writes the matching key. Images, form
 * XObjects and annotations are registered with MapObjectReference. BuildParentTree later turns
 * those registrations, plus the content references found on each page and its form XObjects, into
 * parent tree entries. Their integer keys come from ParentTreeNextKey. OwnerDocument must be
 * assigned before BuildParentTree, because the page walk reads it and neither constructor sets it.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    using Actions;
    using Graphics;
    using System.Collections.Generic;

    /// <summary>
    /// Represents logical structure element tree.
    /// </summary>
    public class PdfStructureTree
    {
        /// <summary>
        /// Keyed by the COS dictionary of each registered object. Mapping the same object again
        /// replaces its element, so it still gets only one parent tree key.
        /// </summary>
        private Dictionary<PdfCosDictionary, PdfStructureElement> objectReferences;
        private PdfCosDictionary treeDictionary;
        private PdfFixedDocument ownerDocument;
        private IPdfStructureElement structureElement;
        private PdfIdMap mapInstance;
        private SelectionTree parentTree;
        private PdfRoleMap rolesInstance;
        private PdfAttributeClassMap attributeClassMapInstance;

        /// <summary>
        /// Initializes a new instance of the PdfStructureTree class.
        /// </summary>
        public PdfStructureTree()
        {
            // A new root starts with next key 0 and an empty parent tree whose root dictionary is
            // linked in at once, so BuildParentTree can insert without further setup.
            this.treeDictionary = new PdfCosDictionaryContainer();
            this.treeDictionary[PdfNames.Type] = PdfNames.StructTreeRoot;
            this.treeDictionary[PdfNames.ParentTreeNextKey] = new PdfCosNumber(0);
            this.parentTree = new SelectionTree();
            this.treeDictionary[PdfNames.ParentTree] = this.parentTree.RootDictionary;
            this.objectReferences = new Dictionary<PdfCosDictionary, PdfStructureElement>();
        }

        /// <summary>
        /// The document is passed only to the element constructors; OwnerDocument stays unset.
        /// </summary>
        internal PdfStructureTree(PdfCosDictionary dictionary, PdfFixedDocument document)
        {
            this.treeDictionary = dictionary;
            this.objectReferences = new Dictionary<PdfCosDictionary, PdfStructureElement>();
            // K may hold one element dictionary or an array of them. Any other value, or no K at
            // all, leaves StructureElements null.
            PdfCosObject kid = dictionary[PdfNames.K];
            if (kid != null)
            {
                PdfCosDictionary kidDictionary = kid as PdfCosDictionary;
                if (kidDictionary != null)
                {
                    this.structureElement = new PdfStructureElement(kidDictionary, document);
                }
                else
                {
                    PdfCosArray kidArray = kid as PdfCosArray;

                    if (kidArray != null)
                    {
                        // An array root becomes a PdfStructureElementCollection, so the setter's
                        // collection branch applies when it is assigned back.
                        this.structureElement = new PdfStructureElementCollection(kidArray, document);
                    }
                }
            }

            // Parent tree, ID tree, role map and class map are each optional; a missing or
            // non-dictionary entry leaves the member null, except the parent tree, which starts empty.
            PdfCosDictionary parentTreeDictionary = dictionary[PdfNames.ParentTree] as PdfCosDictionary;
            if (parentTreeDictionary != null)
            {
                this.parentTree = new SelectionTree(parentTreeDictionary);
            }
            else
            {
                // A parent tree is created and linked into the dictionary in both constructors,
                // because BuildParentTree inserts into it unconditionally.
                this.parentTree = new SelectionTree();
                this.treeDictionary[PdfNames.ParentTree] = this.parentTree.RootDictionary;
            }

            PdfCosDictionary idTreeDictionary = dictionary[PdfNames.IDTree] as PdfCosDictionary;
            if (idTreeDictionary != null)
            {
                this.mapInstance = new PdfIdMap(idTreeDictionary);
            }

            PdfCosDictionary roleMapDictionary = dictionary[PdfNames.RoleMap] as PdfCosDictionary;
            if (roleMapDictionary != null)
            {
                this.rolesInstance = new PdfRoleMap(roleMapDictionary);
            }

            PdfCosDictionary attributeClassMapDictionary = dictionary[PdfNames.ClassMap] as PdfCosDictionary;
            if (attributeClassMapDictionary != null)
            {
                this.attributeClassMapInstance = new PdfAttributeClassMap(attributeClassMapDictionary);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.treeDictionary;
            }
        }

        internal PdfFixedDocument OwnerDocument
        {
            get
            {
                return this.ownerDocument;
            }
            set
            {
                this.ownerDocument = value;
            }
        }

        /// <summary>
        /// Gets or sets structure element (structure tree root).
        /// </summary>
        public IPdfStructureElement StructureElements
        {
            get
            {
                return this.structureElement;
            }
            set
            {
                // A single element makes K its dictionary. A PdfStructureElementCollection makes K
                // its kids array and points the collection and each child at this root dictionary.
                // Other implementations are kept in the field, but K is left as it was.
                this.structureElement = value;
                if (this.structureElement != null)
                {
                    PdfStructureElement structureElement = value as PdfStructureElement;
                    if (structureElement != null)
                    {
                        this.treeDictionary[PdfNames.K] = structureElement.CosDictionary;
                        structureElement.ParentEntry = this.treeDictionary;
                    }
                    else
                    {
                        PdfStructureElementCollection seElCol = value as PdfStructureElementCollection;
                        if (seElCol != null)
                        {
                            this.treeDictionary[PdfNames.K] = seElCol.KidsArray;
                            seElCol.ParentEntry = this.treeDictionary;
                            for (int i = 0; i < seElCol.Count; i++)
                            {
                                seElCol[i].ParentEntry = this.treeDictionary;
                            }
                        }
                    }
                }
                else
                {
                    // Null writes a null K entry.
                    this.treeDictionary[PdfNames.K] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets Id tree map.
        /// </summary>
        public PdfIdMap IdentifierMap
        {
            get
            {
                return this.mapInstance;
            }
            set
            {
                this.mapInstance = value;
                // The dictionary entry follows the member: null writes null, and otherwise the
                // map's own tree object is linked.
                this.treeDictionary[PdfNames.IDTree] = this.mapInstance != null ? this.mapInstance.IdTreeObject : null;
            }
        }

        internal SelectionTree ParentTree
        {
            get
            {
                return this.parentTree;
            }
        }

        internal int ParentTreeNextKey
        {
            get
            {
                // Falls back to 0 when the key is missing, which matches the value the default
                // constructor writes.
                return this.treeDictionary.GetKeyValueAsInt(PdfNames.ParentTreeNextKey, 0);
            }
            set
            {
                this.treeDictionary[PdfNames.ParentTreeNextKey] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets role map.
        /// </summary>
        public PdfRoleMap RoleMap
        {
            get
            {
                return this.rolesInstance;
            }
            set
            {
                this.rolesInstance = value;
                this.treeDictionary[PdfNames.RoleMap] = this.rolesInstance != null ? this.rolesInstance.RoleMapDictionary : null;
            }
        }

        /// <summary>
        /// Gets or sets attribute class map.
        /// </summary>
        public PdfAttributeClassMap AttributeClassMap
        {
            get
            {
                return this.attributeClassMapInstance;
            }
            set
            {
                this.attributeClassMapInstance = value;
                this.treeDictionary[PdfNames.ClassMap] = this.attributeClassMapInstance != null ? this.attributeClassMapInstance.CosDictionary : null;
            }
        }

        /// <summary>
        /// Maps an object reference to a structure element in structure tree.
        /// </summary>
        /// <param name="image">Image containing an object reference.</param>
        /// <param name="structureElement">Structure element to be mapped to structure tree.</param>
        public void MapObjectReference(PdfImage image, PdfStructureElement structureElement)
        {
            // The image's dictionary gets its StructParent only in BuildParentTree; until then
            // only this table changes.
            this.objectReferences[image.CosDictionary] = structureElement;
        }

        /// <summary>
        /// Maps an object reference to a structure element in structure tree.
        /// </summary>
        /// <param name="formXObject">Form XObject containing an object reference.</param>
        /// <param name="structureElement">Structure element to be mapped to structure tree.</param>
        public void MapObjectReference(PdfFormXObject formXObject, PdfStructureElement structureElement)
        {
            this.objectReferences[formXObject.CosDictionary] = structureElement;
        }

        /// <summary>
        /// Maps an object reference to a structure element in structure tree.
        /// </summary>
        /// <param name="annotation">Annotation containing an object reference.</param>
        /// <param name="structureElement">Structure element to be mapped to structure tree.</param>
        public void MapObjectReference(PdfAnnotation annotation, PdfStructureElement structureElement)
        {
            this.objectReferences[annotation.CosDictionary] = structureElement;
        }

        internal void BuildParentTree()
        {
            // Keys continue from the stored next key. For example, with next key 5 and two
            // registered objects, they get StructParent 5 and 6, and page content numbering starts
            // at 7.
            int structId = this.ParentTreeNextKey;

            foreach (var pair in this.objectReferences)
            {
                // The registered object's own dictionary gets the key, so a reader can go from the
                // object back to its element through the parent tree.
                pair.Key[PdfNames.StructParent] = new PdfCosNumber(structId);
                this.parentTree.InsertPair(structId, pair.Value.CosDictionary);

                structId++;
            }

            // Pages are walked in document order. Each page, and each form XObject it reaches,
            // that needs a new key takes the next one.
            for (int i = 0; i < this.ownerDocument.Pages.Count; i++)
            {
                this.MapContentReferences(this.ownerDocument.Pages[i].CosDictionary, ref structId);
            }

            // Writing back the advanced counter keeps keys from a later build from colliding with
            // the ones handed out here.
            this.ParentTreeNextKey = structId;
        }

        /// <summary>
        /// Moves the pending content reference list, held under a custom key of a page or form
        /// dictionary, into the parent tree. It then recurses into the form XObjects in the
        /// dictionary's resources. nextKey is passed by reference so the whole walk shares one
        /// counter.
        /// </summary>
        private void MapContentReferences(PdfCosDictionary dictionary, ref int nextKey)
        {
            PdfCosArray annotsArray = dictionary[PdfCustomNames.structureElementsName] as PdfCosArray;
            if (annotsArray != null)
            {
                // The custom entry is cleared before it is copied. A form XObject reached again,
                // through another page or a later build, therefore does not have its list moved
                // twice.
                dictionary[PdfCustomNames.structureElementsName] = null;
                int structId = -1;
                // An existing StructParents is reused, so the object keeps its key. Only an object
                // without one consumes nextKey: for example, nextKey 7 gives this page 7 and
                // leaves 8 for the next.
                if (dictionary[PdfNames.StructParents] == null)
                {
                    structId = nextKey++;

                    dictionary[PdfNames.StructParents] = new PdfCosNumber(structId);
                }
                else
                {
                    structId = dictionary.GetKeyValueAsInt(PdfNames.StructParents, 0);
                }

                // Looks up the array for this key in case the parent tree already holds one, from
                // an earlier build or the loaded file.
                PdfCosArray newAnnotsArray = this.parentTree.FindValue(structId) as PdfCosArray;
                // An array already in the tree is filled in place; only a new one is added, so
                // the key is not listed twice.
                if (newAnnotsArray == null)
                {
                    newAnnotsArray = new PdfCosArray();
                    this.parentTree.InsertPair(structId, newAnnotsArray);
                }

                // The pending array is a flat list of pairs, an index followed by a value. For
                // example, [0, A, 2, B] sets element 0 to A and element 2 to B in the parent tree
                // array.
                for (int i = 0; i < annotsArray.Length; i += 2)
                {
                    PdfCosNumber index = annotsArray[i] as PdfCosNumber;
                    newAnnotsArray.SetElement((int)index.Value, annotsArray[i + 1], true);
                }
            }

            PdfCosDictionary resDict = dictionary[PdfNames.Resources] as PdfCosDictionary;
            if (resDict != null)
            {
                PdfCosDictionary xObjectDictionary = resDict[PdfNames.XObject] as PdfCosDictionary;
                if (xObjectDictionary != null)
                {
                    string[] keys = xObjectDictionary.Keys;
                    for (int i = 0; i < keys.Length; i++)
                    {
                        string xobjectKey = keys[i];
                        PdfCosDictionary xObject = xObjectDictionary[xobjectKey] as PdfCosDictionary;

                        if (xObject != null)
                        {
                            // Only dictionaries whose Subtype is Form are searched. Image XObjects
                            // are skipped, and so are those without a Subtype, which read as the
                            // empty default.
                            if (xObject.GetKeyValueAsString(PdfNames.Subtype, "") == PdfNames.Form.Value)
                            {
                                // Recursion reaches forms nested inside other forms' resources,
                                // and their keys come from the same counter.
                                this.MapContentReferences(xObject, ref nextKey);
                            }
                        }
                    }
                }
            }
        }
    }
}
