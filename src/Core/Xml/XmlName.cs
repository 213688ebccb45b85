using System;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// A qualified XML name such as "rdf:about"; two names are equal when their text is equal.
    /// </summary>
    internal class XmlName
    {
        internal XmlName(string value)
        {
            this.value = value;
            int colon = value.IndexOf(':');
            this.prefix = colon < 0 ? "" : value.Substring(0, colon);
            this.localName = colon < 0 ? value : value.Substring(colon + 1);
        }

        /// <summary>
        /// The name as written, with its prefix.
        /// </summary>
        internal string Value
        {
            get { return this.value; }
        }

        internal string LocalName
        {
            get { return this.localName; }
        }

        internal string Prefix
        {
            get { return this.prefix; }
        }

        public override bool Equals(object obj)
        {
            XmlName other = obj as XmlName;
            return other != null && string.Equals(other.value, this.value, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        private string value;
        private string prefix;
        private string localName;
    }

    /// <summary>
    /// Hands out one XmlName object a name text.
    /// </summary>
    internal class XmlNameCache
    {
        internal XmlName GetName(string name)
        {
            XmlName result;
            if (!this.names.TryGetValue(name, out result))
            {
                result = new XmlName(name);
                this.names[name] = result;
            }

            return result;
        }

        private System.Collections.Generic.Dictionary<string, XmlName> names = new System.Collections.Generic.Dictionary<string, XmlName>();
    }
}
