/*
 * Holds the redaction setup used while content is drawn, on top of the resources passed to the
 * base class. It keeps a list of areas, a list of content types to redact and a list of flags, all
 * created empty, plus a new font encoding collection. The lists are returned directly, so callers
 * fill and read them in place.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Pomocná třída uchovávající informace o aktuálním nastavení zajišťujíci redigování
    /// </summary>
    internal class StreamScope : DeviceEventArgs
    {
        /// <summary>
        /// Areas to redact. Nothing here ties this list's length to the two lists below, so a
        /// caller that reads all three by a shared index must add to each of them together.
        /// </summary>
        private System.Collections.Generic.List<PdfStandardRectangle> redactAreas;
        private System.Collections.Generic.List<PdfContentRedactType> redactTypes;
        private System.Collections.Generic.List<bool> isFakeRedactArea;

        /// <summary>
        /// Konstruktor
        /// </summary>
        internal StreamScope(PdfCosDictionary resources)
            : base(resources)
        {
            this.redactAreas = new System.Collections.Generic.List<PdfStandardRectangle>();
            this.FontEncodings = new PdfEncodingCollection();
            this.redactTypes = new System.Collections.Generic.List<PdfContentRedactType>();
            this.isFakeRedactArea = new System.Collections.Generic.List<bool>();
        }

        /// <summary>
        /// Redigované oblasti.
        /// </summary>
        internal System.Collections.Generic.List<PdfStandardRectangle> RedactAreas
        {
            get
            {
                return this.redactAreas;
            }
        }

        /// <summary>
        /// Typy vykreslovaného obsahu v redagované oblasti
        /// </summary>
        internal System.Collections.Generic.List<PdfContentRedactType> RedactTypes
        {
            get
            {
                return this.redactTypes;
            }
        }

        /// <summary>
        /// Nastavení falešného režimu pro redagované oblasti.
        /// </summary>
        internal System.Collections.Generic.List<bool> IsFakeRedactArea
        {
            get
            {
                return this.isFakeRedactArea;
            }
        }
    }
}
