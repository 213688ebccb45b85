/*
 * Wraps a collection sort dictionary, typed /CollectionSort when created here, and maps its /S
 * field names to a string array and its /A ascending flags to a bool array. Both getters accept
 * either an array or a single value, wrapping a single value in a one-element array, and return
 * null when the entry is absent. The setters write arrays: SortFields rejects null or empty input,
 * while Ascending removes /A for it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents portfolio sorting information.
    /// </summary>
    public class PdfPortfolioSortInformation
    {
        #region Fields

        PdfCosDictionary _cosDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPortfolioSortInformation"/> class.
        /// </summary>
        public PdfPortfolioSortInformation()
        {
            _cosDictionary = new PdfCosDictionary();
            _cosDictionary[PdfNames.Type] = PdfNames.CollectionSort;
        }

        internal PdfPortfolioSortInformation(PdfCosDictionary cosDictionary)
        {
            _cosDictionary = cosDictionary;
        }

        #endregion

        #region Methods

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the backing dictionary itself, so edits through these properties show in
        /// whatever holds it.
        /// </summary>
        internal PdfCosDictionary SortDictionary => _cosDictionary;

        /// <summary>
        /// Gets/sets ascending values for sort fields.
        /// </summary>
        public bool[] Ascending
        {
            get
            {
                bool[] values = null;
                PdfCosArray array = _cosDictionary[PdfNames.A] as PdfCosArray;

                if (array == null)
                {
                    // A lone boolean, such as /A true, reads as the one-element array [true].
                    PdfCosBoolean boolean = _cosDictionary[PdfNames.A] as PdfCosBoolean;

                    if (boolean != null)
                    {
                        array = new PdfCosArray();
                        array.Add(boolean);
                    }
                }

                if (array != null)
                {
                    values = new bool[array.Length];

                    for (int i = 0; i < values.Length; i++)
                    {
                        PdfCosBoolean boolean = array[i] as PdfCosBoolean;

                        if (boolean != null)
                        {
                            values[i] = boolean.Value;
                        }
                        else
                        {
                            // Entries that are not booleans read as true, so /A [false 3] gives
                            // [false, true].
                            values[i] = true;
                        }
                    }
                }

                return values;
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    // Null or an empty array clears /A instead of writing an empty array.
                    _cosDictionary[PdfNames.A] = null;
                }
                else
                {
                    PdfCosArray array = new PdfCosArray();

                    for (int i = 0; i < value.Length; i++)
                    {
                        array.Add(new PdfCosBoolean(value[i]));
                    }

                    _cosDictionary[PdfNames.A] = array;
                }
            }
        }

        /// <summary>
        /// Gets/sets sort fields.
        /// </summary>
        public string[] SortFields
        {
            get
            {
                string[] values = null;
                PdfCosArray array = _cosDictionary[PdfNames.S] as PdfCosArray;

                if (array == null)
                {
                    // A lone name under /S is wrapped the same way and reads as a one-element
                    // array.
                    PdfCosName name = _cosDictionary[PdfNames.S] as PdfCosName;

                    if (name != null)
                    {
                        array = new PdfCosArray();
                        array.Add(name);
                    }
                }

                if (array != null)
                {
                    values = new string[array.Length];

                    for (int i = 0; i < values.Length; i++)
                    {
                        string value = array.GetElementAsString(i);

                        // The slash is stripped only when present, before unescaping, so the
                        // getter returns bare field names.
                        if (value.StartsWith("/"))
                        {
                            value = value.Substring(1);
                        }

                        value = Mivoza.Pdf.NetStandard.AssemblySerializer.UnescapeName(value);

                        values[i] = value;
                    }
                }

                return values;
            }

            set
            {
                if (value == null || value.Length == 0)
                {
                    // Unlike Ascending, this setter offers no way to clear /S; null or empty input
                    // throws.
                    throw new ArgumentNullException("SortFields", "SortFields property cannot be null or empty.");
                }
                else
                {
                    PdfCosArray array = new PdfCosArray();

                    for (int i = 0; i < value.Length; i++)
                    {
                        string val = value[i];
                        // Each field is escaped and then prefixed with a slash, the reverse of the
                        // getter's strip-then-unescape order.
                        val = "/" + Mivoza.Pdf.NetStandard.AssemblySerializer.EscapeName(val);

                        array.Add(new PdfCosName(val));
                    }

                    // The new array replaces any previous /S, whether that was an array or a
                    // single name.
                    _cosDictionary[PdfNames.S] = array;
                }
            }
        }

        #endregion
    }
}
