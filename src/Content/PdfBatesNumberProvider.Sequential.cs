 /*
  * Builds Bates page labels from a start number, a minimum digit count, a prefix and a suffix. The
  * public properties hold the settings, and two internal methods read them: one writes them out as
  * an XML element, and one turns a page offset into a label string.
  */
 using System;
using System.Globalization;

namespace Mivoza.Pdf.Content
{
    public class PdfBatesNumberProvider
    {
        private int m_start;
        private int m_numberOfDigits;
        private string m_prefix;
        private string m_suffix;

        public PdfBatesNumberProvider()
        {
            m_start = 1;
            m_numberOfDigits = 6;
            m_prefix = "";
            m_suffix = "";
        }

        public int StartNumber
        {
            get
            {
                return m_start;
            }
            set
            {
                m_start = value;
            }
        }

        public int NumberOfDigits
        {
            get
            {
                return m_numberOfDigits;
            }
            set
            {
                m_numberOfDigits = value;
            }
        }

        public string Prefix
        {
            get
            {
                return m_prefix;
            }
            set
            {
                // Null is stored as empty so FormatBatesNumber can concatenate without a null check.
                m_prefix = value ?? "";
            }
        }

        public string Suffix
        {
            get
            {
                return m_suffix;
            }
            set
            {
                m_suffix = value ?? "";
            }
        }

        /// <summary>
        /// Numbers are written with the invariant culture, so the XML is the same on every locale.
        /// The prefix and suffix go through SecurityElement.Escape, so characters such as &lt; or
        /// &amp; cannot break the attribute values.
        /// </summary>
        internal string GetSettingsXml()
        {
            return String.Format(CultureInfo.InvariantCulture, "<Bates start=\"{0}\" ndigits=\"{1}\" prefix=\"{2}\" suffix=\"{3}\"/>", m_start, m_numberOfDigits, System.Security.SecurityElement.Escape(m_prefix), System.Security.SecurityElement.Escape(m_suffix));
        }
        /// <summary>
        /// The page number is the start number plus the offset, and PadLeft pads it with zeros on
        /// the left up to NumberOfDigits. For example, start 1, offset 4, 6 digits and prefix "ABC"
        /// give "ABC000005". PadLeft never truncates, so a number longer than NumberOfDigits is
        /// kept in full.
        /// </summary>
        internal string FormatBatesNumber(int pageOffset)
        {
            int page = m_start + pageOffset;
            string text = String.Format(CultureInfo.InvariantCulture, "{0}", page);
            text = text.PadLeft(m_numberOfDigits, '0');
            return m_prefix + text + m_suffix;
        }
    }
}
