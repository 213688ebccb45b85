using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using System.Collections.ObjectModel;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Provides collectin for attribute class names.
    /// </summary>
    public class PdfAttributeClassCollection : Collection<string>
    {
        #region Fields

        PdfCosArray _cosArray; // backing cos array
        PdfCosName _cosName; // backing data.

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfAttributeClassCollection"/> class.
        /// </summary>
        public PdfAttributeClassCollection()
        {
            _cosArray = new PdfCosArray();
        }

        /// <summary>
        /// Keeps the array's positions: entries that are not names become null items, so the
        /// indexes in both lists match.
        /// </summary>
        internal PdfAttributeClassCollection(PdfCosArray cosArray)
        {
            _cosArray = cosArray;

            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosName name = cosArray[i] as PdfCosName;
                if (name != null)
                {
                    base.InsertItem(i, name.Value);
                }
                else
                {
                    base.InsertItem(i, null);
                }
            }
        }

        /// <summary>
        /// A single name is kept as it is until the first change, and only then is it turned into
        /// an array.
        /// </summary>
        internal PdfAttributeClassCollection(PdfCosName cosName)
        {
            _cosName = cosName;
            base.InsertItem(0, cosName.Value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts an element into the <see cref="Collection&lt;String&gt;" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, string newItem)
        {
            if (String.IsNullOrEmpty(newItem))
            {
                throw new ArgumentNullException("Attribute class name cannot be null or empty.");
            }

            // Does the same as EnsureCosArray inline; this must happen before inserting, because
            // the single-name form has no array to insert into.
            if (_cosArray == null && _cosName != null)
            {
                _cosArray = new PdfCosArray();
                _cosArray.Add(_cosName);
                _cosName = null;
            }

            // The trimmed name is stored in the collection without a slash, while the stored name
            // carries a slash and is encoded.
            newItem = newItem.Trim();
            base.InsertItem(index, newItem);

            if (!newItem.StartsWith("/"))
            {
                newItem = "/" + newItem;
            }

            newItem = AssemblySerializer.EscapeName(newItem, true);

            _cosArray.Insert(index, new PdfCosName(newItem));
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, string newItem)
        {
            if (String.IsNullOrEmpty(newItem))
            {
                throw new ArgumentNullException("Attribute class name cannot be null or empty.");
            }

            EnsureCosArray();

            newItem = newItem.Trim();
            base.SetItem(index, newItem);

            if (!newItem.StartsWith("/"))
            {
                newItem = "/" + newItem;
            }

            newItem = AssemblySerializer.EscapeName(newItem, true);

            _cosArray[index] = new PdfCosName(newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="Collection&lt;String&gt;" />.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            EnsureCosArray();
            base.RemoveItem(index);
            _cosArray.RemoveAt(index);
        }

        /// <summary>
        /// Removes all elements from the <see cref="Collection&lt;String&gt;" />.
        /// </summary>
        protected override void ClearItems()
        {
            EnsureCosArray();
            base.ClearItems();
            _cosArray.Clear();
        }

        void EnsureCosArray()
        {
            if (_cosArray == null && _cosName != null)
            {
                _cosArray = new PdfCosArray();
                _cosArray.Add(_cosName);
                _cosName = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the single name while no change has been made, otherwise the array.
        /// </summary>
        internal PdfCosObject ClassNameObject
        {
            get
            {
                if (_cosArray == null)
                {
                    return _cosName;
                }
                else
                {
                    return _cosArray;
                }
            }
        }

        #endregion
    }
}
