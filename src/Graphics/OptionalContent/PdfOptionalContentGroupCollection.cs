using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents collection of Optional Content Groups.
    /// </summary>
    public class PdfOptionalContentGroupCollection : Collection<PdfOptionalContentGroup>
    {
        #region Constructor

        internal PdfOptionalContentGroupCollection()
            : base()
        {
            _isInternalAccess = false;
        }

        #endregion

        private bool _isInternalAccess;

        /// <summary>
        /// Acts as an internal gate: inserting or setting items is allowed only while this flag is
        /// true, and removing or clearing is never allowed.
        /// </summary>
        internal bool IsInternalAccess
        {
            get { return _isInternalAccess; }
            set { _isInternalAccess = value; }
        }

        /// <summary>
        /// Inserts an item in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The item to insert into the optional content groups.</param>
        protected override void InsertItem(int index, PdfOptionalContentGroup item)
        {
            // Outside code cannot add groups while the flag is false. Internal code sets the flag
            // before filling the collection.
            if (!_isInternalAccess)
            {
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            }

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Sets an item in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be set.</param>
        /// <param name="item">The new value for the optional content group.  
        /// This value cannot be null. </param>
        protected override void SetItem(int index, PdfOptionalContentGroup item)
        {
            if (!_isInternalAccess)
            {
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            }

            base.SetItem(index, item);

        }

        /// <summary>
        /// Clears all items from collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Clearing and removing always throw, whatever the flag says.
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }
    }
}
