using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents pdf rich media asset.
	/// </summary>
	public class PdfRichMediaAsset
	{
		private FileSpecification _fileSpecification;

		/// <summary>
		/// Creates new PdfRichMediaAsset object.
		/// </summary>
		public PdfRichMediaAsset()
		{
			// A new asset builds an empty embedded-file chain so the data and MIME setters can
			// write without null checks.
			_fileSpecification = new FileSpecification();
			_fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
			_fileSpecification.EmbeddedFiles.File = new EmbeddedFile();
		}

		/// <summary>
		/// Creates new PdfRichMediaAsset object.
		/// </summary>
		/// <param name="assetName">Asset name.</param>
		/// <param name="assetData">Asset data.</param>
		public PdfRichMediaAsset(string assetName, byte[] assetData)
			: this()
		{
			AssetName = assetName;
			AssetData = assetData;
		}

		/// <summary>
		/// Creates new PdfRichMediaAsset object.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="element">Pdf Cos element.</param>
		internal PdfRichMediaAsset(string name, PdfCosDictionary element)
		{
			// A loaded asset wraps the existing element, and its name comes from the caller, not
			// from the element.
			this._fileSpecification = new FileSpecification(element);
			AssetName = name;
		}

		internal FileSpecification AssetFileSpecification
		{
			get { return _fileSpecification; }
			set { _fileSpecification = value; }
		}

		/// <summary>
		/// Gets or sets asset name.
		/// </summary>
		public string AssetName
		{
			get
			{
				return _fileSpecification.FileName;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					// The single argument here is taken as the parameter name, not the message.
					// Empty strings are rejected as well as null.
					throw new ArgumentNullException("AssetName cannot be empty.");
				}

				_fileSpecification.FileName = value;
			}
		}

		/// <summary>
		/// Gets or sets asset data.
		/// </summary>
		public byte[] AssetData
		{
			get
			{
				return _fileSpecification.EmbeddedFiles.File.Data;
			}

			set
			{
				if (value == null)
				{
					// Null is rejected, but an empty array is accepted.
					throw new ArgumentNullException();
				}

				_fileSpecification.EmbeddedFiles.File.Data = value;
			}
		}

		/// <summary>
		/// Gets or sets mime type for embedded file data.
		/// </summary>
		public string MimeType
		{
			get
			{
				return _fileSpecification.EmbeddedFiles.File.MimeType;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
				}

				_fileSpecification.EmbeddedFiles.File.MimeType = value;
			}
		}
	}
}
