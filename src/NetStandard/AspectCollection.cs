/*
 * Builds and edits a dictionary holding /S /MCD and a /P dictionary with a /TF string. It also
 * carries /N and /CT strings, which read back as empty when absent, and a /D entry taken from a
 * FileSpecification. AssistantLayout stores this dictionary under its /C key, and on load swaps in
 * an existing one through ReduceStream.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    class AspectCollection
    {
        PdfCosDictionaryContainer _cosDictionary;
        FileSpecification _collection;

        internal AspectCollection()
        {
            this._cosDictionary = new PdfCosDictionaryContainer();
            this._cosDictionary[PdfNames.S] = PdfNames.MCD;
            PdfCosDictionary p = new PdfCosDictionary();
            p[PdfNames.TF] = new PdfCosString("TEMPACCESS");
            this._cosDictionary[PdfNames.P] = p;
        }

        /// <summary>
        /// Replacing the dictionary leaves the cached FileSpecification as it was; AssistantLayout
        /// sets SaveIcon after this when the loaded clip has a /D dictionary.
        /// </summary>
        internal PdfCosDictionaryContainer ReduceStream
        {
            get { return _cosDictionary; }
            set { _cosDictionary = value; }
        }

        internal string ProcessQueue
        {
            get { return _cosDictionary.GetKeyValueAsString("/N", ""); }
            set { _cosDictionary[PdfNames.N] = new PdfCosString(value); }
        }

        public string DeployIcon
        {
            get { return _cosDictionary.GetKeyValueAsString("/CT", ""); }
            set { _cosDictionary[PdfNames.CT] = new PdfCosString(value); }
        }

        internal FileSpecification SaveIcon
        {
            get
            {
                return _collection;
            }

            set
            {
                _collection = value;
                // The cached file specification and /D are set together; null clears both.
                if (_collection != null)
                {
                    _cosDictionary[PdfNames.D] = _collection.Dictionary;
                }
                else
                {
                    _cosDictionary[PdfNames.D] = null;
                }
            }
        }
    }
}
