using System;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Converts between enum members and the PDF names written for them ("/" + member name).
    /// </summary>
    internal static class PdfEnumConverter
    {
        /// <summary>
        /// Gets the member whose name is the PDF name without its slash, or the default value when
        /// the name is missing or matches no member.
        /// </summary>
        internal static T FromPdfName<T>(string pdfName, T defaultValue) where T : struct
        {
            T value;
            if (pdfName != null && pdfName.StartsWith("/") && Enum.TryParse(pdfName.Substring(1), false, out value) && Enum.IsDefined(typeof(T), value))
            {
                return value;
            }

            return defaultValue;
        }
    }
}
