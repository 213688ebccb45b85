using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Ordered list of COS objects. Every mutator except Clear sets the modified flag, which
	/// IsModified reports together with the flags of nested arrays and dictionaries.
	/// </summary>
	public class PdfCosArray : PdfCosObject
	{
		/// <summary>
		/// Array items.
		/// </summary>
		private List<PdfCosObject> items;

		private bool isModified;
		private int lastUpdateId = 0;

		/// <summary>
		/// Creates new empty instance of <see cref="PdfCosArray"/> class.
		/// </summary>
		public PdfCosArray() : this(new List<PdfCosObject>())
		{
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfCosArray"/> class.
		/// </summary>
		/// <param name="items">Array elements.</param>
		internal PdfCosArray(params PdfCosObject[] items) : this()
		{
			if (items == null)
				throw new ArgumentNullException("Items cannot be null");

			// Runs after the chained constructor, so the new array starts out marked as modified.
			this.items.AddRange(items);
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfCosArray"/> class.
		/// </summary>
		/// <param name="items">Array elements.</param>
		internal PdfCosArray(List<PdfCosObject> items)
		{
			if (items == null)
				throw new ArgumentNullException("Items cannot be null");

			// The list is kept by reference, not copied, so later changes by the caller show up in
			// this array.
			this.items = items;
			this.isModified = true;
			this.cosObjectType = PdfCosObjectType.Array;
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfCosArray"/> class.
		/// </summary>
		/// <param name="items">Array of double precision float value to create numerical array.</param>
		internal PdfCosArray(double[] items) : this()
		{
			if (items == null)
				throw new ArgumentNullException("Items cannot be null");

			for (int i = 0; i < items.Length; i++)
				this.items.Add(new PdfCosNumber(items[i]));
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfCosArray"/> class.
		/// </summary>
		/// <param name="items">Array of integer values to create numerical array.</param>
		internal PdfCosArray(int[] items) : this()
		{
			if (items == null)
				throw new ArgumentNullException("Items cannot be null");

			for (int i = 0; i < items.Length; i++)
				this.items.Add(new PdfCosNumber(items[i]));
		}

		internal bool IsModified
		{
			get
			{
				// Reports this array's own flag first; nested items are only walked when it is
				// false.
				if (this.isModified == true)
					return this.isModified;

				for (int i = 0; i < this.items.Count; i++)
				{
					PdfCosDictionary dictionary = this.items[i] as PdfCosDictionary;
					// The Type check skips containers, whose Type is Cos, so a modified indirect
					// dictionary does not mark the array that refers to it.
					if (dictionary != null && dictionary.Type == PdfCosObjectType.Dictionary)
					{
						if (dictionary.IsModified)
							return dictionary.IsModified;
					}
					else
					{
						PdfCosArray array = this.items[i] as PdfCosArray;
						if (array != null)
						{
							if (array.IsModified)
								return array.IsModified;
						}
					}
				}

				return false;
			}

			// Setting the flag touches only this array; use SetModifiedRecursively to reset a whole tree.
			set { this.isModified = value; }
		}

		/// <summary>
		/// Array length.
		/// </summary>
		public int Length 
		{ 
			get 
			{
				return this.items.Count; 
			} 
		}

		/// <summary>
		/// Gets or sets array element at specified index.
		/// </summary>
		/// <param name="index">Zero-based index of the element to get or set.</param>
		/// <returns>Specified array element.</returns>
		public PdfCosObject this[int index]
		{
			get
			{
				if (index < 0 || index >= this.items.Count)
					throw new ArgumentOutOfRangeException("index");

				return this.items[index];
			}
			set
			{
				if (index < 0 || index >= this.items.Count)
					throw new ArgumentOutOfRangeException("index");
					
				this.items[index] = value;
				this.isModified = true;
			}
		}

		/// <summary>
		/// Adds specified item to the end of array.
		/// </summary>
		/// <param name="item">Element to add to the end of the array.</param>
		public void Add(PdfCosObject item)
		{
			if (item == null)
				throw new ArgumentNullException("item", "item cannot be null.");

			this.items.Add(item);
			this.isModified = true;
		}

		/// <summary>
		/// Adds elements of specified <see cref="PdfCosArray"/>
		/// to the end of the current array.
		/// </summary>
		public void AddRange(PdfCosArray array)
		{
			if (array == null)
				throw new ArgumentNullException("array", "array cannot be null.");

			for (int i = 0; i < array.Length; i++)
				this.Add(array[i]);

			// Add has already set the flag, so this only matters when the source array is empty.
			isModified = true;
		}

		/// <summary>
		/// Inserts an item to the array at a specified index.
		/// </summary>
		/// <param name="index">Zero-based index at which item should be inserted.</param>
		public void Insert(int index, PdfCosObject item)
		{
			if (item == null)
				throw new ArgumentNullException("item", "item cannot be null.");

			// The index is not checked here; List.Insert throws for an index below zero or above
			// Length.
			this.items.Insert(index, item);
			this.isModified = true;
		}

		/// <summary>
		/// Removes all items from the array.
		/// </summary>
		public void Clear()
		{
			// The modified flag is left as it was.
			this.items.Clear();
		}

		/// <summary>
		/// Removes the array item at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index of item to remove.</param>
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= this.items.Count)
				throw new ArgumentOutOfRangeException("index");

			this.items.RemoveAt(index);
			this.isModified = true;
		}
		
		/// <summary>
		/// Removes the specified <see cref="PdfCosObject"/> from the array.
		/// </summary>
		public void Remove(PdfCosObject obj)
		{
			// Items are matched with Equals. The array is marked modified even when nothing was
			// removed.
			bool removed = this.items.Remove(obj);
			this.isModified = true;
		}

		/// <summary>
		/// Gets index of specified <see cref="PdfCosObject"/>.
		/// </summary>
		/// <param name="obj"><see cref="PdfCosObject"/> for which index must be found.</param>
		/// <returns>Zero-based index of the specified object.</returns>
		public int IndexOf(PdfCosObject obj)
		{
			return this.items.IndexOf(obj);
		}

		internal PdfCosObject GetElement(int index)
		{
			if (index < 0 || index >= this.items.Count)
				throw new ArgumentOutOfRangeException("index");

			return this.items[index];
		}

		/// <summary>
		/// Gets array element at specified index as a number.
		/// </summary>
		public double GetElementAsNumber(int index)
		{
			PdfCosNumber number = this.GetElement(index) as PdfCosNumber;
			if (number != null)
				return number.Value;

			// Elements that are not numbers read as 0, so 0 cannot be told apart from a wrong
			// type.
			return 0.0d;
		}

		internal int GetElementAsInt(int index)
		{
			PdfCosNumber cosNumber = this.GetElement(index) as PdfCosNumber;
			if (cosNumber != null)
				return (int)cosNumber.Value;

			return 0;
		}

		/// <summary>
		/// Gets array element at specified index as a string.
		/// </summary>
		public string GetElementAsString(int index)
		{
			PdfCosObject obj = this.GetElement(index);
			if (obj != null)
				return obj.ToString();

			return null;
		}

		/// <summary>
		/// Gets array element at specified index as a bool.
		/// </summary>
		public bool GetElementAsBool(int index)
		{
			PdfCosBoolean boolValue = this.GetElement(index) as PdfCosBoolean;
			if (boolValue != null)
				return boolValue.Value;

			return false;
		}

		internal void SetElement(int index, PdfCosObject item, bool contextRegister)
		{
			if (item == null)
				throw new ArgumentNullException("item", "item cannot be null.");

			// Replaces an existing slot, appends at Length, or pads with null objects up to the
			// index. For example, index 5 on a 3-item array adds nulls at 3, 4 and 5, then sets
			// slot 5.
			if (index < this.items.Count)
			{
				this[index] = item;
				return;
			}
			if (index == this.items.Count)
			{
				this.Add(item);
				return;
			}

			for (int i = this.items.Count; i <= index; i++)
			{
				this.Add(PdfCosNull.SharedInstance);
			}
			this[index] = item;
		}

		internal int[] ToIntArray()
		{
			int[] result = new int[this.items.Count];
			for (int i = 0; i < result.Length; i++)
			{
				PdfCosNumber item = this.items[i] as PdfCosNumber;
				// Every element must be a number; any other type leaves item null and throws.
				result[i] = (int)item.Value;
			}

			return result;
		}

		internal double[] ToDoubleArray()
		{
			double[] result = new double[this.items.Count];
			for (int i = 0; i < result.Length; i++)
			{
				PdfCosNumber item = this.items[i] as PdfCosNumber;
				// Elements that are not numbers are left as 0.0 in the result.
				if (item != null)
					result[i] = item.Value;
			}

			return result;
		}

		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			FileHelper.BatchBuildStream(saveContext.SaveOutput, "[");

			for (int i = 0; i < this.items.Count; i++)
			{
				// Indirect dictionaries are written as "N 0 R" references using their assigned
				// number, not their content.
				PdfCosDictionaryContainer container = this.items[i] as PdfCosDictionaryContainer;
				if (container != null)
				{
					FileHelper.WriteIntegers(saveContext.SaveOutput, container.AssignedNumber);
					FileHelper.BatchBuildStream(saveContext.SaveOutput, "0 R ");
				}
				else
				{
					items[i].Save(saveContext, objectNumber);
					FileHelper.BatchBuildStream(saveContext.SaveOutput, " ");
				}
			}

			FileHelper.BatchBuildStream(saveContext.SaveOutput, "]");
		}

		internal override void ClearContent()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].ClearContent();
			}
			// Each child is released before the list is emptied.
			items.Clear();
		}

		internal override PdfCosObject DeepClone()
		{
			PdfCosArray result = new PdfCosArray();
			for (int i = 0; i < items.Count; i++)
			{
				// A deep copy: each child is cloned through its own DeepClone.
				result.Add(items[i].DeepClone());
			}

			return result;
		}

		internal void SetModifiedRecursively(bool value, int message)
		{
			// The id stops repeated visits within one pass, so shared or cyclic children are
			// handled once. The field starts at 0, so a pass with id 0 changes nothing on a new
			// array.
			if (this.lastUpdateId == message)
				return;

			this.isModified = value;
			this.lastUpdateId = message;

			for (int i = 0; i < this.items.Count; i++)
			{
				PdfCosDictionary dictionary = this.items[i] as PdfCosDictionary;
				if (dictionary != null)
					dictionary.SetModifiedRecursively(value, message);
				else
				{
					PdfCosArray array = this.items[i] as PdfCosArray;
					if (array != null)
						array.SetModifiedRecursively(value, message);
				}
			}
		}

		/// <summary>
		/// Determines whether objects are logical equal.
		/// </summary>
		/// <param name="objectToMatch">Object to compare with this array.</param>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosArray array = objectToMatch as PdfCosArray;
			if (array == null)
				return false;

			if (array.Length != this.Length)
				return false;

			for (int i = 0; i < this.Length; i++)
			{
				PdfCosObject obj = array.GetElement(i);
				if (!this.GetElement(i).IsLogicalMatch(obj))
					return false;
			}

			return true;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("[");
			for (int i = 0; i < this.items.Count; i++)
			{
				PdfCosDictionaryContainer Dictionary = this.items[i] as PdfCosDictionaryContainer;
				if (Dictionary != null)
				{
					// Uses the number assigned for this save when it is set, otherwise the
					// existing number.
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0} 0 R ", Dictionary.AssignedNumber != 0 ? Dictionary.AssignedNumber : Dictionary.ExistingNumber);
				}
				else
				{
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", this.items[i].ToString());
				}
			}
			builder.Append("]");
			return builder.ToString();
		}
	}
}
