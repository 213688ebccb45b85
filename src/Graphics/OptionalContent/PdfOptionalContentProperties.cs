/*
 * Builds or loads an optional content properties dictionary. It holds the OCGs array of all groups
 * and a default configuration D with ON, OFF and Locked arrays plus an Order display tree. Each
 * group list is bound to a COS array inside the dictionary, so adding groups to a list also
 * changes the dictionary. When loading, any missing array is created and stored, each group's
 * DefaultState and Locked flag are set from which arrays list its dictionary, and the display tree
 * is parsed from Order against the full group list.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents Optional Content Configuration Dictionary. "PDF 1.7 Reference Chapter 4.10.3. Optional Content Configuration Dictionary"
    /// </summary>
    public class PdfOptionalContentProperties
    {
        /// <summary>
        /// The group lists hold arrays that live inside this dictionary, so it is the single place
        /// where their changes end up.
        /// </summary>
        PdfCosDictionary _cosOptionalContentPropertiesDictionary;
        PdfOptionalContentGroupList _ocgs;
        PdfOptionalContentGroupList _ocgOn;
        PdfOptionalContentGroupList _ocgOff;
        PdfOptionalContentGroupList _ocgsLocked;
        PdfOptionalContentDisplayTree _ocgOrder;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfOptionalContentProperties()
        {
            _cosOptionalContentPropertiesDictionary = new PdfCosDictionaryContainer();
            
            _ocgs = new PdfOptionalContentGroupList();
            // The array object itself is stored, so groups added to _ocgs later appear in OCGs.
            _cosOptionalContentPropertiesDictionary[PdfNames.OCGs] = _ocgs.CosOCGArray;

            var cosOCConfiguration = new PdfCosDictionary();

            // Every configuration built here gets this fixed name.
            cosOCConfiguration[PdfNames.Name] = new PdfCosString("MIVOZA.PDF:OptionalContent");

            _ocgOn = new PdfOptionalContentGroupList();
            cosOCConfiguration[PdfNames.ON] = _ocgOn.CosOCGArray;

            _ocgOff = new PdfOptionalContentGroupList();
            cosOCConfiguration[PdfNames.OFF] = _ocgOff.CosOCGArray;

            _ocgsLocked = new PdfOptionalContentGroupList();
            cosOCConfiguration[PdfNames.Locked] = _ocgsLocked.CosOCGArray;

            _cosOptionalContentPropertiesDictionary[PdfNames.D] = cosOCConfiguration;

            // A new instance starts with an empty tree, and no Order entry is put into D here.
            _ocgOrder = new PdfOptionalContentDisplayTree();
        }

        internal PdfOptionalContentProperties(PdfCosDictionary cosOptionalContentPropertiesDictionary)
        {
            _cosOptionalContentPropertiesDictionary = cosOptionalContentPropertiesDictionary;

            // The list constructor reads OCGs, creates and stores it when absent, and wraps each
            // dictionary entry in a new group.
            _ocgs = new PdfOptionalContentGroupList(cosOptionalContentPropertiesDictionary);

            var cosOCConfiguration = _cosOptionalContentPropertiesDictionary[PdfNames.D] as PdfCosDictionary;

            if (cosOCConfiguration == null)
            {
                cosOCConfiguration = new PdfCosDictionary();
                _cosOptionalContentPropertiesDictionary[PdfNames.D] = cosOCConfiguration;
            }

            // Records that ON was missing, so that every group is treated as On in the loop below.
            bool newArray = false;
            var ocOnArray = cosOCConfiguration[PdfNames.ON] as PdfCosArray;
            if (ocOnArray == null)
            {
                ocOnArray = new PdfCosArray();
                cosOCConfiguration[PdfNames.ON] = ocOnArray;
                newArray = true;
            }
            // The list starts empty but points at the existing array. InsertItem skips
            // dictionaries already in the array, so the Add calls below fill the list without
            // duplicating entries in ON, and the same holds for OFF and Locked.
            _ocgOn = new PdfOptionalContentGroupList();
            _ocgOn.CosOCGArray = ocOnArray;

            var cosOffArray = cosOCConfiguration[PdfNames.OFF] as PdfCosArray;
            if (cosOffArray == null)
            {
                cosOffArray = new PdfCosArray();
                cosOCConfiguration[PdfNames.OFF] = cosOffArray;
            }
            _ocgOff = new PdfOptionalContentGroupList();
            _ocgOff.CosOCGArray = cosOffArray;
            
            var cosLockedArray = cosOCConfiguration[PdfNames.Locked] as PdfCosArray;
            if (cosLockedArray == null)
            {
                cosLockedArray = new PdfCosArray();
                cosOCConfiguration[PdfNames.Locked] = cosLockedArray;
            }
            _ocgsLocked = new PdfOptionalContentGroupList();
            _ocgsLocked.CosOCGArray = cosLockedArray;

            for (int i = 0; i < _ocgs.Count; i++)
            {
                // With ON missing, every group is added, which also writes it into the new ON
                // array; for example, groups A, B and C with no ON entry give ON [A B C].
                if (ocOnArray.IndexOf(_ocgs[i].CosOptionalContentGroup) != -1 || newArray)
                {
                    _ocgs[i].DefaultState = PdfOptionalContentGroupDefaultState.On;
                    _ocgOn.Add(_ocgs[i]);
                }

                // This check runs after ON, so a group listed in both ends up Off but stays in
                // both lists.
                if (cosOffArray.IndexOf(_ocgs[i].CosOptionalContentGroup) != -1)
                {
                    _ocgs[i].DefaultState = PdfOptionalContentGroupDefaultState.Off;
                    _ocgOff.Add(_ocgs[i]);
                }

                if (cosLockedArray.IndexOf(_ocgs[i].CosOptionalContentGroup) != -1)
                {
                    // The lock is applied independently of the On or Off state.
                    _ocgs[i].Locked = true;
                    _ocgsLocked.Add(_ocgs[i]);
                }
            }

            // A missing Order entry is replaced by an empty array, which yields an empty tree.
            var cosOrderArray = cosOCConfiguration[PdfNames.Order] as PdfCosArray;
            if (cosOrderArray == null)
            {
                cosOrderArray = new PdfCosArray();
                cosOCConfiguration[PdfNames.Order] = cosOrderArray;
            }

            // The tree resolves entries against _ocgs, so its nodes share group objects with these
            // lists. Order entries naming dictionaries that OCGs does not list are dropped.
            _ocgOrder = new PdfOptionalContentDisplayTree(cosOrderArray, _ocgs);
        }

        #region CosProperties

        internal PdfCosDictionary CosDictionary 
        {
            get { return _cosOptionalContentPropertiesDictionary; }
            set { _cosOptionalContentPropertiesDictionary = value; }
        }

        internal PdfOptionalContentGroupList OptionalContentGroups
        {
            get { return _ocgs; }
        }

        internal PdfOptionalContentGroupList OnGroups
        {
            get { return _ocgOn; }
        }

        internal PdfOptionalContentGroupList OffGroups
        {
            get { return _ocgOff; }
        }

        internal PdfOptionalContentGroupList LockedGroups
        {
            get { return _ocgsLocked; }
        }

        #endregion

        /// <summary>
        /// Gets display tree for optional content groups in the producer application.
        /// </summary>
        public PdfOptionalContentDisplayTree DisplayTree
        {
            get { return _ocgOrder; }
        }

    }
}
