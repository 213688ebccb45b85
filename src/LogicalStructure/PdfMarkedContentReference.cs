/*
 * Wraps a marked-content reference dictionary, typed /MCR when created here, and exposes its page
 * (/Pg), content stream (/Stm) and marked-content identifier (/MCID). The Page and Stream setters
 * cache the object and write its dictionary into the entry. The getters return only that cache, so
 * on an instance built from a loaded dictionary they return null until set, even when /Pg or /Stm
 * exist.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents marked content reference.
    /// </summary>
    public class PdfMarkedContentReference : IPdfStructureElementContent
    {
        #region Fields

        PdfCosDictionary _cosDictionary;
        PdfPage _page;
        PdfFormXObject _stream;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMarkedContentReference"/> class.
        /// </summary>
        public PdfMarkedContentReference()
        {
            _cosDictionary = new PdfCosDictionaryContainer();
            _cosDictionary[PdfNames.Type] = PdfNames.MCR;
        }

        internal PdfMarkedContentReference(PdfCosDictionary cosDictionary)
        {
            _cosDictionary = cosDictionary;
        }

        #endregion

        #region Methods

        #endregion

        #region Properties

        /// <summary>
        /// Gets PDF object associated with this instance.
        /// </summary>
        public PdfCosObject CosContent
        {
            get { return _cosDictionary; }
        }

        /// <summary>
        /// Gets/sets page.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return _page;
            }

            set
            {
                _page = value;
                // The cached page and the /Pg entry are updated together, so both name the same
                // page; a null page writes null under /Pg.
                _cosDictionary[PdfNames.Pg] = (_page == null) ? null : _page.CosDictionary;
            }
        }

        /// <summary>
        /// Gets/sets stream.
        /// </summary>
        public PdfFormXObject Stream
        {
            get
            {
                return _stream;
            }

            set
            {
                _stream = value;
                // Same pairing as Page: the cached stream and /Stm change together.
                _cosDictionary[PdfNames.Stm] = (_stream != null) ? _stream.CosDictionary : null;
            }
        }

        /// <summary>
        /// Gets/sets identifier.
        /// </summary>
        public int Identifier
        {
            // Reads 0 when /MCID is absent, so an unset reference and one with identifier 0 look
            // the same here.
            get { return _cosDictionary.GetKeyValueAsInt(PdfNames.MCID, 0); }
            set { _cosDictionary[PdfNames.MCID] = new PdfCosNumber(value); }
        }

        #endregion
    }
}
