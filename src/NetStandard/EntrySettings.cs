/*
 * Mutable holder for five values: an options scope, a layout attribute, an unsigned code, a double
 * and an index. It has no logic of its own, and a new instance starts with each field at its
 * default zero or null.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal class EntrySettings
    {
        BitmapScope options;
        ComponentAttribute layout;
        UInt32 code;
        double value;
        int index;

        internal EntrySettings()
        {
        }

        internal BitmapScope Options
        {
            get { return options; }
            set { options = value; }
        }

        internal ComponentAttribute Layout
        {
            get { return layout; }
            set { layout = value; }
        }

        internal UInt32 Code
        {
            get { return code; }
            set { code = value; }
        }

        internal double Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        internal int Index
        {
            get { return index; }
            set { index = value; }
        }
    }
}
