using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Class representing Schema dictionary set for portfolio.
	/// </summary>
	public class PdfPortfolioAttributeDefinitions
	{
#region Private Fields
		/// <summary>
		/// Backing COS dictionary of type CollectionSchema; every definition added through the
		/// indexer is also stored here so the PDF stays in sync with the map.
		/// </summary>
		private PdfCosDictionary _schemaDictionary;
		/// <summary>
		/// Keyed by the full PDF name form ("/" plus the encoded key), the same key used in the
		/// schema dictionary.
		/// </summary>
		private Dictionary<string, PdfPortfolioAttributeDefinition> _definitionsByKey;
#endregion Private Fields

#region Constructors
		/// <summary>
		/// Creates new instance of portfolio attribute definitions.
		/// </summary>
		public PdfPortfolioAttributeDefinitions()
		{
			this._schemaDictionary = new PdfCosDictionary();
			this._schemaDictionary[Core.PdfNames.Type] = Core.PdfNames.CollectionSchema;
			this._definitionsByKey = new Dictionary<string, PdfPortfolioAttributeDefinition>();			
		}

		internal PdfPortfolioAttributeDefinitions(PdfCosDictionary schemaDictionary)
		{
			this._schemaDictionary = schemaDictionary;
			this._definitionsByKey = new Dictionary<string, PdfPortfolioAttributeDefinition>();
			// Only entries whose value is a dictionary become definitions; the /Type name and any
			// other non-dictionary values are skipped.
			foreach (string key in schemaDictionary.Keys)
			{
				PdfCosDictionary dic = schemaDictionary[key] as PdfCosDictionary;
				if (dic != null)
				{
					PdfPortfolioAttributeDefinition scheme = new PdfPortfolioAttributeDefinition(dic);
					this._definitionsByKey[key] = scheme;
				}
			}
		}
#endregion Constructors

#region Internal Properties
		internal PdfCosDictionary SchemaDictionary
		{
			get
			{
				return this._schemaDictionary;
			}
		}
#endregion Internal Properties

#region Public Properties
		/// <summary>
		/// Gets or sets portfolio attribute definition by key.
		/// </summary>
		/// <param name="key">Names of portfolio attribute definition.</param>
		/// <returns>Portfolio attribute definition.</returns>
		public PdfPortfolioAttributeDefinition this[string key]
		{
			get
			{
				if (key == null || key.Length == 0)
				{
					throw new ArgumentNullException("key", "key cannot be null or empty.");
				}

				// Lookup uses the same "/" plus EscapeName form as the setter, so a get with the
				// plain key finds what a set stored.
				key = "/" + AssemblySerializer.EscapeName(key);
				if (this._definitionsByKey.ContainsKey(key))
				{
					return this._definitionsByKey[key];
				}
				return null;
			}
			set
			{
				if (key == null || key.Length == 0)
				{
					throw new ArgumentNullException("key", "key cannot be null or empty.");
				}
				// The check runs on the raw key before encoding, so only the exact string "Type"
				// is rejected.
				if (key == "Type")
				{
					throw new ArgumentException("'Type' is a reserved key.", "key");
				}

				key = "/" + AssemblySerializer.EscapeName(key);
				if (value != null)
				{
					// The schema dictionary holds the definition's COS object, not a copy of the
					// map entry, so both must be updated together.
					this._schemaDictionary[key] = value.CollectionFieldDictionary;
					this._definitionsByKey[key] = value;
				}
				//remove item
				else
				{
					if (this._definitionsByKey.ContainsKey(key))
					{
						bool result = this._definitionsByKey.Remove(key);
					}
					// Removal from the COS dictionary runs even when the map had no entry, so a
					// key present only in the PDF is also dropped.
					this._schemaDictionary.RemoveKey(key);
				}
			}
		}

		/// <summary>
		/// Gets keys of defined schemas.
		/// </summary>
		public string[] Keys
		{
			get
			{
				// Keys come from the map, so schema entries that were not dictionaries on load
				// never appear here.
				string[] keys = new string[this._definitionsByKey.Count];
				this._definitionsByKey.Keys.CopyTo(keys, 0);
				for (int i = 0; i < keys.Length; i++)
				{
					//remove / from the key.
					keys[i] = AssemblySerializer.UnescapeName(keys[i].Substring(1));
				}
				return keys;
			}
		}
#endregion Public Properties
	}
}
