/*
 * Maps structure type names to other type names in a role map dictionary, converting between plain
 * strings and slash-prefixed name keys. Reads prefix a slash for the lookup, then drop the first
 * character of the result and unescape it. Writes escape the value into a name. Keys strips the
 * first character from each dictionary key.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfRoleMap
	{
		private PdfCosDictionary roleMapDictionary;

		public PdfRoleMap()
		{
			roleMapDictionary = new PdfCosDictionaryContainer();
		}

		internal PdfRoleMap(PdfCosDictionary dictionary)
		{
			this.roleMapDictionary = dictionary;
		}

		internal PdfCosDictionary RoleMapDictionary
		{
			get
			{
				return roleMapDictionary;
			}
		}

		public string this[string structureType]
		{
			get
			{
				if (structureType == null)
					throw new ArgumentNullException("structureType cannot be null.");

				// The getter always prepends a slash, so callers pass the bare name, for example
				// "P" looks up "/P".
				string structType = roleMapDictionary.GetKeyValueAsString("/" + structureType, null);

				if (structType != null)
				{
					// Drops the stored string's leading character, expected to be the slash.
					structType = structType.Substring(1);
					structType = AssemblySerializer.UnescapeName((structType));
				}

				return structType;
			}
			set
			{
				if (structureType == null)
					throw new ArgumentNullException("structureType cannot be null.");

				if (!structureType.StartsWith("/"))
					structureType = "/" + structureType;

				string prefix = "/";
				bool isStdType = false;
				// A value starting with a slash counts as a standard type: "/Span" is stored as
				// EscapeName("/Span", true) with no extra prefix, while "MyTag" becomes "/" plus
				// EscapeName("MyTag", false).
				if (value != null && value.StartsWith("/"))
				{
					prefix = "";
					isStdType = true;
				}


				if (value != null)
					roleMapDictionary[structureType] = new PdfCosName(prefix + AssemblySerializer.EscapeName(value, isStdType));
				else
					roleMapDictionary[structureType] = null;
			}
		}

		public string[] Keys
		{
			get
			{
				string[] keys = roleMapDictionary.Keys;

				for (int i = 0; i < keys.Length; i++)
				{
					// For example "/Heading" becomes "Heading".
					keys[i] = keys[i].Substring(1);
				}

				return keys;
			}
		}
	}
}
