using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a COS dictionary.
	/// </summary>
	/// <remarks>
	/// <para>PDF File Format Specificatin:</para>
	/// <para>The main constituents of a PDF document are objects. PDF supports eight basic types
	/// of objects:</para>
	/// <para><b>Dictionary objects</b> are associative tables (sometimes referred to as
	/// associative arrays or hash tables when discussing other programming languages)
	/// containing name-value pairs. Dictionaries represent "compound data types", and they
	/// are frequently used to define the attributes of other objects. "Name-value pair" is
	/// simply a way of expressing two data elements: the value of one element is associated
	/// with the value of another. The name serves as the key to retrieve another piece of
	/// information, the value, in certain circumstances. The specific syntax used for
	/// representing dictionaries is defined in Section 3.2.6, "Dictionary Objects." A
	/// dictionary is the main component of many objects, including the trailer, the
	/// catalog, pages, fonts, and so forth. Dictionaries are described in Section 3.2.6,
	/// "Dictionary Objects."</para>	
	/// </remarks>
	public class PdfCosDictionary : PdfCosObject
	{
		/// <summary>
		/// Missing keys read as null, and assigning null removes the key, so a null value is never
		/// stored.
		/// </summary>
		protected Dictionary<PdfCosName, PdfCosObject> items;

		private bool isModified;
		private int lastUpdateId = 0;

		public PdfCosDictionary() 
		{
			this.items = new Dictionary<PdfCosName, PdfCosObject>();
			this.isModified = true;
			this.cosObjectType = PdfCosObjectType.Dictionary;
		}

		internal PdfCosDictionary(params PdfCosObject[] items) : this()
		{
			// The arguments are alternating key, value pairs. A trailing odd argument is ignored,
			// and a key that is not a PdfCosName becomes a null key and throws.
			for (int i = 0; i < items.Length / 2; i++)
				this.items[items[2 * i] as PdfCosName] = items[(2 * i) + 1];
		}

		internal PdfCosDictionary(Dictionary<PdfCosName, PdfCosObject> items)
		{
			this.items = items ?? new Dictionary<PdfCosName, PdfCosObject>();
			// Wraps a dictionary that already exists, such as one just parsed, so it starts
			// unmodified and shares that instance.
			this.isModified = false;
			this.cosObjectType = PdfCosObjectType.Dictionary;
		}

		public PdfCosObject this[string key]
		{
			get
			{
				PdfCosName cosName = PdfNames.GetMatchingName(key);
				return this[cosName];
			}

			set
			{
				// The key is only checked when it is new; replacing an existing entry skips the
				// check.
				if(this[key] == null)
					ValidateKey(key);

				PdfCosName cosName = PdfNames.GetMatchingName(key);
				this[cosName] = value;
			}
		}

		private void ValidateKey(string key)
		{
			if (key == null || key.Length == 0)
				throw new ArgumentNullException("Dictionary key cannot be null or empty.");

			// Keys must include the leading slash, for example "/Type"; a bare "/" is rejected.
			if (!key.StartsWith("/") || key.Length == 1)
				throw new ArgumentException("Dictionary key must start with /.");
		}

		internal byte[] GetKeyValueAsBytes(string key, byte[] defaultValue)
		{
			PdfCosString cosString = this[key] as PdfCosString;
			if (cosString != null)
				return cosString.BinaryValue;

			return defaultValue;
		}

		internal PdfCosArray GetKeyValueAsArray(string key, PdfCosArray defaultValue)
		{
			PdfCosArray cosArray = this[key] as PdfCosArray;
			if(cosArray != null)
				return cosArray;

			return defaultValue;
		}

		internal PdfCosDictionaryContainer GetKeyValueAsDictionary(string key, PdfCosDictionaryContainer defaultValue)
		{
			PdfCosDictionaryContainer dictionary = this[key] as PdfCosDictionaryContainer;
			if (dictionary != null)
				return dictionary;

			return defaultValue;
		}

		internal double GetKeyValueAsNumber(string key, double defaultValue)
		{
			PdfCosNumber cosNumber = this[key] as PdfCosNumber;
			if (cosNumber != null)
				return cosNumber.Value;

			return defaultValue;
		}

		/// <summary>
		/// Gets the specified value as a number.
		/// </summary>
		/// <param name="key">The key of the element to return.</param>
		/// <param name="defaultValue">Default value to return if specified element was not found.</param>
		/// <returns>The specified value as a number.</returns>
		public double GetKeyValueAsNumber(PdfCosName key, double defaultValue)
		{
			PdfCosNumber number = this[key] as PdfCosNumber;
			if (number != null)
				return number.Value;
			
			return defaultValue;
		}

		internal int GetKeyValueAsInt(string key, int defaultValue)
		{
			PdfCosNumber cosNumber = this[key] as PdfCosNumber;
			if (cosNumber != null)
				return (int)cosNumber.Value;

			return defaultValue;
		}
		
		internal int GetKeyValueAsInt(PdfCosName key, int defaultValue)
		{
			PdfCosNumber cosNumber = this[key] as PdfCosNumber;
			if (cosNumber != null)
				return (int)cosNumber.Value;

			return defaultValue;
		}

		internal string GetKeyValueAsString(string key, string defaultValue)
		{
			PdfCosObject value = this[key];
			if(value != null)
				return value.ToString();

			return defaultValue;
		}

		/// <summary>
		/// Gets the specified value as a string.
		/// </summary>
		/// <param name="key">The key of the element to return.</param>
		/// <param name="defaultValue">Default value to return if specified element was not found.</param>
		/// <returns>The specified value as a string.</returns>
		public string GetKeyValueAsString(PdfCosName key, string defaultValue)
		{
			PdfCosObject cosObject = this[key];
			if (cosObject != null)
				return cosObject.ToString();

			return defaultValue;
		}

		internal bool GetKeyValueAsBool(string key, bool defaultValue)
		{
			PdfCosBoolean cosBoolean = this[key] as PdfCosBoolean;
			if (cosBoolean != null)
				return cosBoolean.Value;

			return defaultValue;
		}

		/// <summary>
		/// Gets the specified value as a bool.
		/// </summary>
		/// <param name="key">The key of the element to return.</param>
		/// <param name="defaultValue">Default value to return if specified element was not found.</param>
		/// <returns>The specified value as a bool.</returns>
		public bool GetKeyValueAsBool(PdfCosName key, bool defaultValue)
		{
			PdfCosBoolean boolean = this[key] as PdfCosBoolean;
			if (boolean != null)
				return boolean.Value;

			return defaultValue;
		}

		/// <summary>
		/// Removes element with the specified key from the dictionary.
		/// </summary>
		/// <param name="key">The key of the element to remove.</param>
		internal void RemoveKey(string key)
		{
			this.ValidateKey(key);
			PdfCosName cosName = PdfNames.GetMatchingName(key);
			// Setting null removes the entry through the PdfCosName indexer.
			this[cosName] = null;
			this.isModified = true;
		}

		internal PdfCosDictionaryContainer ToContainer()
		{
			// The new container shares this dictionary's items, so changes to either show in both.
			return new PdfCosDictionaryContainer(this.items);
		}

		internal PdfCosStream ToStream()
		{
			return new PdfCosStream(this.items);
		}

		/// <summary>
		/// Gets boolean value indicating that object or any of its nested objects was modified.
		/// </summary>
		internal bool IsModified
		{
			get
			{
				if (this.isModified == true)
					return this.isModified;

				foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in this.items)
				{
					PdfCosDictionary dictionary = pair.Value as PdfCosDictionary;
					// Only plain dictionaries are walked; containers, whose Type is Cos, have
					// their own save check.
					if (dictionary != null && dictionary.Type == PdfCosObjectType.Dictionary)
					{
						if (dictionary.IsModified)
							return dictionary.IsModified;
					}
					else
					{
						PdfCosArray array = pair.Value as PdfCosArray;
						if (array != null)
						{
							if (array.IsModified)
								return array.IsModified;
						}
					}
				}

				return false;
			}

			set { this.isModified = value; }
		}

		/// <summary>
		/// The live backing dictionary, not a copy.
		/// </summary>
		internal Dictionary<PdfCosName, PdfCosObject> BackingDictionary
		{
			get { return this.items; }
		}

		/// <summary>
		/// Gets the number of dictionary elements.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Gets all keys in the dictionary.
		/// </summary>
		public string[] Keys
		{
			get
			{
				string[] keys = new string[Count];
				int index = 0;

				foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in this.items)
				{
					keys[index] = pair.Key.Value;
					index++;
				}

				return keys;
			}
		}

		public PdfCosObject this[PdfCosName key]
		{
			get
			{
				if (items.ContainsKey(key))
					return items[key];

				return null;
			}
			set
			{
				if (value != null)
				{
					items[key] = value;
					this.isModified = true;
				}
				else
				{
					if (items.ContainsKey(key))
					{
						// Only an actual removal marks the dictionary modified.
						bool removed = this.items.Remove(key);
						this.isModified = true;
					}
				}
			}
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<<\n");

			foreach(KeyValuePair<PdfCosName, PdfCosObject> pair in items)
			{
				PdfCosDictionaryContainer Dictionary = pair.Value as PdfCosDictionaryContainer;
				if (Dictionary != null)
				{
					// Uses the existing number when no number has been assigned for this save.
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} 0 R\n", pair.Key, Dictionary.AssignedNumber == 0 ? Dictionary.ExistingNumber : Dictionary.AssignedNumber);
				}
				else
				{
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}\n", pair.Key, pair.Value.ToString());
				}
			}

			builder.Append(">>");
			return builder.ToString();
		}

		internal void SetModifiedRecursively(bool value, int message)
		{
			if (this.lastUpdateId == message)
				return;

			this.isModified = value;
			this.lastUpdateId = message;

			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in this.items)
			{
				PdfCosDictionary dictionary = pair.Value as PdfCosDictionary;
				if (dictionary != null)
					dictionary.SetModifiedRecursively(value, message);
				else
				{
					PdfCosArray array = pair.Value as PdfCosArray;
					if (array != null)
						array.SetModifiedRecursively(value, message);
				}
			}
		}

		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			this.WriteDictionary(saveContext, objectNumber);
		}

		internal void WriteDictionary(XmlFileResolver docSource, long objectNumber)
		{
			FileHelper.BatchBuildStream(docSource.SaveOutput, "<<");
			WriteEntries(docSource, objectNumber);
			FileHelper.BatchBuildStream(docSource.SaveOutput, ">>");
		}

		internal void WriteEntries(XmlFileResolver docSource, long objectNumber)
		{
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in this.items)
			{
				FileHelper.BatchBuildStream(docSource.SaveOutput, AssemblySerializer.EscapeName(pair.Key.Value, true));
				docSource.SaveOutput.WriteByte((byte)' ');

				// Indirect values are written as references such as "12 0 R" instead of being
				// written inline.
				PartitionSite indirectObject = pair.Value as PartitionSite;
				if (indirectObject != null)
				{
					FileHelper.WriteIntegers(docSource.SaveOutput, indirectObject.Number);
					FileHelper.BatchBuildStream(docSource.SaveOutput, "0 R");
				}
				else
				{
					pair.Value.Save(docSource, objectNumber);
				}
			}
		}
	}
}
