using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Represents portfolio item's attributes.
	/// </summary>
	public class PdfPortfolioItemAttributes
	{
#region Private Fields
		/// <summary>
		/// Dictionary of type CollectionItem; attribute values are written into it directly.
		/// </summary>
		PdfCosDictionary _attributesDictionary;
#endregion Private Fields

#region Constructors
		/// <summary>
		/// Creates new instance of portfolio item's attributes.
		/// </summary>
		public PdfPortfolioItemAttributes()
		{
			this._attributesDictionary = new PdfCosDictionary();
			this._attributesDictionary[PdfNames.Type] = PdfNames.CollectionItem;
		}

		internal PdfPortfolioItemAttributes(PdfCosDictionary attributesDictionary)
		{
			this._attributesDictionary = attributesDictionary;
		}
#endregion Constructors

#region Internal Properties
		internal PdfCosDictionary AttributesDictionary
		{
			get
			{
				return this._attributesDictionary;
			}
		}
#endregion Internal Properties

#region Public Properties
		/// <summary>
		/// Gets or sets the attribute value of the portfolio file.
		/// </summary>
		/// <param name="attributeKey">Attribute key. It is not possible to use reserverd key 'Type'.</param>
		/// <returns>Value of the attribute.</returns>
		public PdfCosObject this[string attributeKey]
		{
			get
			{
				if (string.IsNullOrEmpty(attributeKey))
				{
					throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
				}

				// Keys are encoded the same way as schema keys, so an attribute matches its
				// definition by name.
				attributeKey = "/" + AssemblySerializer.EscapeName(attributeKey);

				return this._attributesDictionary[attributeKey];
			}
			set
			{
				if (string.IsNullOrEmpty(attributeKey))
				{
					throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
				}
				// The raw key is compared before encoding, so only the exact "Type" is blocked.
				if (attributeKey == "Type")
				{
					throw new ArgumentException("'Type' is a reserved key, it cannot be used as an attribute key.", "attributeKey");
				}

				attributeKey = "/" + AssemblySerializer.EscapeName(attributeKey);

				if (value != null)
				{
					this._attributesDictionary[attributeKey] = value;
				}
				else
				{
					// Null removes the entry instead of storing a null value.
					this._attributesDictionary.RemoveKey(attributeKey);					
				}
			}
		}

		/// <summary>
		/// Gets keys of all defined attribute keys.
		/// </summary>
		public string[] Keys
		{
			get
			{
				List<string> names = new List<string>();
				var keys = this._attributesDictionary.Keys;
				for (int i = 0; i < keys.Length; i++)
				{
					// The reserved /Type entry is left out; the leading "/" is stripped and the
					// rest decoded back to the caller's form.
					if (keys[i] != "/Type")
					{
						string key = AssemblySerializer.UnescapeName(keys[i].Substring(1));
						names.Add(key);
					}
				}
				return names.ToArray();
			}
		}
#endregion Public Properties
	}
}
