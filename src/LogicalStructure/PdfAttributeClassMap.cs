using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents attribute map.
    /// </summary>
    public class PdfAttributeClassMap
    {
        #region Fields

        PdfCosDictionary _cosDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfAttributeClassMap"/> class.
        /// </summary>
        public PdfAttributeClassMap()
        {
            // The default constructor creates an empty map.
            _cosDictionary = new PdfCosDictionaryContainer();
        }

        internal PdfAttributeClassMap(PdfCosDictionary cosDictionary)
        {
            _cosDictionary = cosDictionary;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates or updates mapping of a name to an attribute.
        /// </summary>
        /// <param name="name">The name of a mapping to create or update.</param>
        /// <param name="attribute">The attribute new mapping.</param>
        public void CreateMapping(string name, PdfStructureElementAttribute attribute)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            // Keys are normalised by trimming, adding a slash and encoding, so " A" and "/A" refer
            // to the same entry.
            name = name.Trim();

            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            name = AssemblySerializer.EscapeName(name, true);

            // An existing key is overwritten, so creating a mapping also updates one.
            _cosDictionary[name] = attribute.CosDictionary;
        }

        /// <summary>
        /// Creates or updates mapping of a name to an attributes.
        /// </summary>
        /// <param name="name">The name of a mapping to create or update.</param>
        /// <param name="attributes">The attributes of a new mapping.</param>
        public void CreateMapping(string name, PdfStructureElementAttributeCollection attributes)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (attributes == null)
            {
                throw new ArgumentNullException("attribute");
            }

            name = name.Trim();

            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            name = AssemblySerializer.EscapeName(name, true);

            // A set of attributes maps a name to the collection's backing object instead of a
            // single dictionary.
            _cosDictionary[name] = attributes.AttributesArray;
        }

        /// <summary>
        /// Removes mapping with a specified name.
        /// </summary>
        /// <param name="name">The name of a mapping to remove.</param>
        public void RemoveMapping(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            name = name.Trim();

            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            // Uses the same normalisation as CreateMapping so the key matches.
            name = AssemblySerializer.EscapeName(name, true);

            _cosDictionary.RemoveKey(name);
        }

        /// <summary>
        /// Gets an array of existing mapping names.
        /// </summary>
        /// <returns>An array of existing mapping names.</returns>
        public string[] GetNames()
        {
            // Each key has its first character, the slash, removed; the names are not decoded
            // back.
            string[] names = _cosDictionary.Keys;

            for (int i = 0; i < names.Length; i++)
            {
                names[i] = names[i].Substring(1);
            }

            return names;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets PDF dictionary associated with this instance.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get { return _cosDictionary; }
        }

        #endregion
    }
}
