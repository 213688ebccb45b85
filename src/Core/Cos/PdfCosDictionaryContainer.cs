using System.Collections.Generic;
using Mivoza.Pdf.NetStandard;
using System.ComponentModel;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents an indirect COS dictionary object.
	/// </summary>
	public class PdfCosDictionaryContainer : PdfCosDictionary, PartitionSite
	{
		long number;
		long publishValue;
		long existingNumber;
		protected int processContextID;
		protected int setObjectNumberContextID;
		protected int saveContextID;
		long originalObjectNumber;

		/// <summary>
		/// Creates new empty instance of <see cref="PdfCosDictionaryContainer"/> class.
		/// </summary>
		public PdfCosDictionaryContainer()
		{
			this.existingNumber = 0;
			this.cosObjectType = PdfCosObjectType.Cos;
		}

		/// <summary>
		/// Creates new instance of <see cref="PdfCosDictionaryContainer"/> class
		/// using specified <see cref="PdfCosDictionary"/>
		/// </summary>
		/// <param name="items"><see cref="PdfCosDictionary"/> that will be set as a dictionary
		/// of new indirect object.</param>
		internal PdfCosDictionaryContainer(Dictionary<PdfCosName, PdfCosObject> items) : base(items)
		{
			this.existingNumber = 0;
			this.cosObjectType = PdfCosObjectType.Cos;
		}

		/// <summary>
		/// Creates new intance of <see cref="PdfCosDictionaryContainer"/> class.
		/// </summary>
		internal PdfCosDictionaryContainer(params PdfCosObject[] items) : base(items)
		{
			this.existingNumber = 0;
			this.cosObjectType = PdfCosObjectType.Cos;
		}

		/// <summary>
		/// Creates new indirect dictionary object.
		/// </summary>
		/// <param name="dictionary">Dictionary that will be set as a 
		/// dictionary for specified indirect object.</param>
		public PdfCosDictionaryContainer(PdfCosDictionary dictionary)
		{
			this.existingNumber = 0;
			this.cosObjectType = PdfCosObjectType.Cos;
			
			foreach (string key in dictionary.Keys)
				this[key] = dictionary[key];

			// Copying keys through the indexer marks the container modified, so the flag is
			// cleared afterwards.
			this.IsModified = false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number { get{ return this.number; } set{ } }

		internal long AssignedNumber
		{
			get { return this.number; }
			set { this.number = value; }
		}

		internal long Generation
		{
			get { return this.publishValue; }
			set { this.publishValue = value; }
		}

		internal long ExistingNumber
		{
			get { return this.existingNumber; }
			set { this.existingNumber = value; }
		}

		/// <summary>
		/// Gets original indirect object number of this <see cref="PdfCosDictionaryContainer"/>, zero is returned if indirect object was not imported.
		/// </summary>
		public long OriginalObjectNumber
		{
			get{ return this.originalObjectNumber; }
			internal set{ this.originalObjectNumber = value; }
		}

		internal override void ClearContent()
		{
			this.BackingDictionary.Clear();
		}

		internal virtual long AssignNumberOnce(XmlFileResolver saveContext, long objectNumber)
		{
			// A number is given only once per pass; later calls in the same pass return
			// objectNumber unchanged.
			if (this.setObjectNumberContextID != saveContext.SaveContextId)
			{
				this.setObjectNumberContextID = saveContext.SaveContextId;
				if (saveContext.IsIncrementalSave == true)
				{
					// With IsIncrementalSave set, an object that already has a number keeps it and
					// the counter does not move. A new object takes the next number, for example
					// 7, and 8 is returned.
					if (this.existingNumber == 0)
					{
						this.number = objectNumber;
						objectNumber++;
					}
					else
					{
						this.number = this.existingNumber;
					}
				}
				else
				{
					this.number = objectNumber;
					objectNumber++;
				}
			}

			return objectNumber;
		}

		public bool ProcessObject(object saveContext)
		{
			XmlFileResolver invocationContext = saveContext as XmlFileResolver;

			// True only on the first call within a pass, so each object is processed once.
			bool result = (this.processContextID != invocationContext.SaveContextId);
			this.processContextID = invocationContext.SaveContextId;
			return result;
		}

		internal bool IsProcessedInContext(int invocationContextID)
		{
			return this.processContextID == invocationContextID;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.AssignNumberOnce(saveContext as XmlFileResolver, objectNumber);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			this.setObjectNumberContextID = (saveContext as XmlFileResolver).SaveContextId;
			this.number = objectNumber;
			return ++objectNumber;
		}
		
		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			// When IsIncrementalSave is set, only modified objects are written; otherwise every
			// object is. In both cases each object is written at most once per pass.
			if (this.IsModified == true || saveContext.IsIncrementalSave == false)
				if (this.saveContextID != saveContext.SaveContextId)
					this.WriteNoCheck(saveContext, objectNumber);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			this.Save(saveContext as XmlFileResolver, objectNumber);
		}

		[EditorBrowsable(EditorBrowsableState.Never )]
		public virtual void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			XmlFileResolver saveContext = saveContextObj as XmlFileResolver;	

			// The pass id is recorded first, so a reference cycle that reaches this object again
			// does not write it twice.
			this.saveContextID = saveContext.SaveContextId;

			// Records the object's byte offset under its number before writing any of it.
			saveContext.ObjectOffsets[number] = saveContext.SaveOutput.Position;
			Mivoza.Pdf.NetStandard.FileHelper.WriteIntegers(saveContext.SaveOutput, number);
			saveContext.SaveOutput.Write(PdfCosObject.ObjBuf, 0, PdfCosObject.ObjBufLength);

			base.Save(saveContext, number);

			saveContext.SaveOutput.Write(PdfCosObject.EndObjBuf, 0, PdfCosObject.EndObjBufLength);
		}
	}
}
