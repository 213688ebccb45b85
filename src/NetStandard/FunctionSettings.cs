/*
 * A PDF stream object whose content is produced at save time by the StreamSaver delegate. The
 * constructor puts a StoreEditor wrapping a new PdfCosNumber under Length, so the dictionary can
 * be written first and the number set once the content size is known. WriteNoCheck writes the
 * header, the dictionary, the stream keyword, the delegate output and the end markers. It then
 * fills in Length and, if the raw stream is owned, disposes it.
 */
using Mivoza.Pdf.Core;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using System.Globalization;

namespace Mivoza.Pdf.NetStandard
{
	internal class FunctionSettings : PdfCosStream
	{
		#region Fields

		protected Stream _rawData;
		private bool _ownRawData;
		internal DeploymentEventArgs StreamSaver;

		#endregion Fields

		#region Constructors and Destructors

		internal FunctionSettings(Stream rawData, bool ownRawData)
		{
			_rawData = rawData;
			_ownRawData = ownRawData;
			StoreEditor lengthObject = new StoreEditor(new PdfCosNumber());
			this[PdfNames.Length] = lengthObject;
		}

		#endregion Constructors and Destructors

		#region Properties

		internal bool OwnRawData
		{
			get
			{
				return _ownRawData;
			}
			set
			{
				_ownRawData = value;
			}
		}

		#endregion Properties

		#region Methods

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", AssignedNumber, Generation, base.ToString());
		}

		/// <summary>
		/// Writes only when the object changed or the save is not incremental. It writes at most
		/// once per save context, because WriteNoCheck stores the context id in saveContextID.
		/// </summary>
		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			if (IsModified || !saveContext.IsIncrementalSave)
			{
				if (saveContext.SaveContextId != saveContextID)
				{
					WriteNoCheck(saveContext, objectNumber);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			XmlFileResolver saveContext = saveContextObj as XmlFileResolver;
			saveContextID = saveContext.SaveContextId;
			// The offset is taken before the object number is written, so it points at the start
			// of the object.
			saveContext.ObjectOffsets[AssignedNumber] = saveContext.SaveOutput.Position;
			FileHelper.WriteIntegers(saveContext.SaveOutput, new long[]
				{
					AssignedNumber
				});
			saveContext.SaveOutput.Write(PdfCosObject.ObjBuf, 0, PdfCosObject.ObjBufLength);
			WriteDictionary(saveContext, AssignedNumber);
			saveContext.SaveOutput.Write(PdfCosObject.StreamNoLengthBuf, 0, PdfCosObject.StreamNoLengthBufLength);
			long streamPosition = saveContext.SaveOutput.Position;
			if (StreamSaver != null)
			{
				StreamSaver(_rawData, saveContext, AssignedNumber);
			}
			// Taken before the end markers are written, so Length counts only the bytes
			// StreamSaver wrote; with no StreamSaver it is 0.
			long streamEnd = saveContext.SaveOutput.Position;
			saveContext.SaveOutput.Write(PdfCosObject.EndStreamBuf, 0, PdfCosObject.EndStreamBufLength);
			saveContext.SaveOutput.Write(PdfCosObject.EndObjBuf, 0, PdfCosObject.EndObjBufLength);
			((this[PdfNames.Length] as StoreEditor).CosObject as PdfCosNumber).Value = streamEnd - streamPosition;
			if (_ownRawData)
			{
				_rawData.Dispose();
			}
		}

		#endregion Methods
	}
}
