/*
 * Keeps structure elements keyed by identifier in an in-memory dictionary, and mirrors every store
 * or removal into a name tree held by a PcitureResolver, whose dictionary IdTreeObject exposes.
 * Lookups read only the in-memory dictionary, so they find only elements stored through this
 * instance's indexer. The constructor that takes an existing PDF dictionary hands it to the
 * resolver but leaves the in-memory dictionary empty.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

using System.Collections.Generic;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents dictionary that maps element identifiers to the corresponding structure elements.
    /// </summary>
    public class PdfIdMap
    {
        #region Fields

        /// <summary>
        /// Element objects by identifier; the indexer getter answers from this dictionary alone,
        /// never from the name tree.
        /// </summary>
        Dictionary<string, PdfStructureElement> _dictionary;
        PcitureResolver _cosDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIdMap"/> class.
        /// </summary>
        public PdfIdMap()
        {
            _cosDictionary = new PcitureResolver();
            _dictionary = new Dictionary<string, PdfStructureElement>();
        }

        internal PdfIdMap(PdfCosDictionary cosDictionary)
        {
            _cosDictionary = new PcitureResolver(cosDictionary);
            _dictionary = new Dictionary<string, PdfStructureElement>();
        }

        #endregion

        #region Methods

        #endregion

        #region Properties

        internal PdfCosObject IdTreeObject
        {
            get { return _cosDictionary.NameTreeDictionary; }
        }

        /// <summary>
        /// Gets/sets structure element associated with specified element identifier.
        /// </summary>
        /// <param name="identifier">The element identifier.</param>
        /// <returns>Structure element associated with specified element identifier.</returns>
        public PdfStructureElement this[string identifier]
        {
            get
            {
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier cannot be null.");
                }

                PdfStructureElement entry = null;

                // A missing identifier yields null instead of throwing, as a plain dictionary
                // lookup would.
                if (_dictionary.ContainsKey(identifier))
                {
                    entry = _dictionary[identifier];
                }

                return entry;
            }
            set
            {
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier cannot be null.");
                }

                // A null value acts as a delete and removes the identifier from both stores, so
                // the two stay in step. A non-null value replaces any earlier element under the
                // same identifier in both.
                if (value != null)
                {
                    _dictionary[identifier] = value;
                    _cosDictionary.InsertName(identifier, value.CosDictionary);
                }
                else
                {
                    _dictionary.Remove(identifier);
                    _cosDictionary.RemoveName(identifier);
                }
            }
        }

        #endregion
    }
}
