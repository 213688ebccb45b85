/*
 * Wraps another COS object so it is saved as a separate numbered object. Numbering, saving and
 * processing each keep their own save-context id, so within one save the wrapper gets one number,
 * is written once and reports itself as new once. Save writes the stored number, the ObjBuf
 * marker, the wrapped object and the EndObjBuf marker, and records the offset under that number.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;

namespace Mivoza.Pdf.NetStandard
{
	internal class StoreEditor : PdfCosObject, PartitionSite
	{
		#region Fields

		private PdfCosObject _cosObject;
		private long _currentObjectNumber;
		private long _objectNumber;
		private int _saveContextID;
		private int _saveContextIDCheck;
		private int _processedContextID;

		#endregion Fields

		#region Constructors and Destructors

		internal StoreEditor(PdfCosObject cosObject)
		{
			cosObjectType = PdfCosObjectType.CosContainer;
			_cosObject = cosObject;
		}

		#endregion Constructors and Destructors

		#region Properties

		internal PdfCosObject CosObject
		{
			get
			{
				return _cosObject;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return this.ObjectNumber;
			}
			// Assignments are ignored; the number comes only from the AssignNumber methods.
			set
			{
			}
		}

		internal long ObjectNumber
		{
			get
			{
				return _objectNumber;
			}
			set
			{
				_objectNumber = value;
			}
		}

		internal long ObjectOffset
		{
			get
			{
				return _currentObjectNumber;
			}
			set
			{
				_currentObjectNumber = value;
			}
		}

		#endregion Properties

		#region Methods

		internal long AssignNumber(XmlFileResolver saveContext, long objectNumber)
		{
			// Example: in a context with id 7, a call with 12 stores 12 and returns 13. A second
			// call in the same context returns its argument unchanged, so the caller's counter
			// does not advance.
			if (saveContext.SaveContextId != _saveContextIDCheck)
			{
				_saveContextIDCheck = saveContext.SaveContextId;
				_objectNumber = objectNumber;
				objectNumber++;
			}
			return objectNumber;
		}

		public bool ProcessObject(object saveContext)
		{
			XmlFileResolver ctx = saveContext as XmlFileResolver;
			// True on the first call for a context and false on repeats.
			bool nextProcessed = _processedContextID != ctx.SaveContextId;
			_processedContextID = ctx.SaveContextId;
			return nextProcessed;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return AssignNumber(saveContext as XmlFileResolver, objectNumber);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			// Assigns the number and advances even if this context already numbered the object.
			_saveContextIDCheck = (saveContext as XmlFileResolver).SaveContextId;
			_objectNumber = objectNumber;
			objectNumber++;
			return objectNumber;
		}

		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			// The objectNumber argument is ignored and the number from AssignNumber is written, so
			// numbering must come first in the same save.
			if (saveContext.SaveContextId != _saveContextID)
			{
				_saveContextID = saveContext.SaveContextId;
				saveContext.ObjectOffsets[_objectNumber] = saveContext.SaveOutput.Position;
				FileHelper.WriteIntegers(saveContext.SaveOutput, new long[]
					{
						_objectNumber
					});
				saveContext.SaveOutput.Write(PdfCosObject.ObjBuf, 0, PdfCosObject.ObjBufLength);
				CosObject.Save(saveContext, _objectNumber);
				saveContext.SaveOutput.Write(PdfCosObject.EndObjBuf, 0, PdfCosObject.EndObjBufLength);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			Save(saveContext as XmlFileResolver, objectNumber);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteNoCheck(object saveContext, long objectNumber)
		{
			// Goes through Save, so the once-per-context check still applies.
			Save(saveContext as XmlFileResolver, objectNumber);
		}

		#endregion Methods
	}
}
