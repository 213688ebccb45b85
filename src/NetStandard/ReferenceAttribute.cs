/*
 * Holds one entry's tag, field type, raw value or offset, rational value and value count, with no
 * logic of its own.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class ReferenceAttribute
    {
        internal ReferenceAttribute()
        {
        }

        internal BitmapScope EntryTag { get; set; }
        internal ComponentAttribute FieldType { get; set; }
        internal uint ValueOrOffset { get; set; }

        internal double RationalValue { get; set; }

        internal int ValueCount { get; set; }
    }
}
