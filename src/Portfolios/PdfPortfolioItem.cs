using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Portfolios;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Represents a portfolio item.
	/// </summary>
	public class PdfPortfolioItem
	{
#region Private Fields
		FileSpecification _embeddedFile;
		PdfCosString _fileSpecification;
		PdfPortfolioItemAttributes _portfolioAttributes;
		PdfPortfolioFolder _folder;
#endregion Private Fields

#region Constructors
		/// <summary>
		/// Creates new instance of portfolio item.
		/// </summary>
		public PdfPortfolioItem()
		{
			// A new item gets an embedded file stream with an empty parameter set, so the date
			// setters below have somewhere to write.
			EmbeddedFile parameters = new EmbeddedFile();
			EmbeddedFileDictionary embeddedFileStream = new EmbeddedFileDictionary();
			embeddedFileStream.File = parameters;
			this._embeddedFile = new FileSpecification();
			this._embeddedFile.EmbeddedFiles = embeddedFileStream;
			this._fileSpecification = new PdfCosString();
			DateTime now = DateTime.Now;
			this.CreationDate = now;
			this.ModifyDate = now;
		}

		/// <summary>
		/// Loads portfolio item from stream.
		/// </summary>
		/// <param name="folder">File specification dictionary of the item.</param>
		internal PdfPortfolioItem(PdfCosDictionary folder)
		{
			// The loaded item starts with an empty specification string and is not synced with the
			// file name read from the dictionary.
			this._fileSpecification = new PdfCosString();
			this._embeddedFile = new FileSpecification(folder);
			PdfCosDictionary cid = folder[PdfNames.CI] as PdfCosDictionary;
			if (cid != null)
			{
				this._portfolioAttributes = new PdfPortfolioItemAttributes(cid);
			}
		}

		internal PdfPortfolioItem(byte[] data)
			: this()
		{
			this.Payload = data;
		}
#endregion Constructors

#region Public Properties
		internal FileSpecification EmbeddedFile
		{
			get
			{
				return this._embeddedFile;
			}
			set
			{
				this._embeddedFile = value;
			}
		}

		internal PdfCosString FileSpecification
		{
			get
			{
				return this._fileSpecification;
			}
			set
			{
				this._fileSpecification = value;
			}
		}
		/// <summary>
		/// Gets or sets the content of the file as byte array.
		/// </summary>
		public byte[] Payload
		{
			get
			{
				// Returns null whenever any level of the embedded file chain is missing.
				var data = (byte[])null;
				if (this._embeddedFile != null)
				{
					if (this._embeddedFile.EmbeddedFiles != null)
					{
						if (this._embeddedFile.EmbeddedFiles.File != null)
						{
							data = this._embeddedFile.EmbeddedFiles.File.Data;
						}
					}
				}
				return data;
			}
			set
			{
				// Null is rejected; to clear content, assign an empty array.
				if (value == null)
				{
					throw new ArgumentNullException("Data");
				}
				//create stream.	
				if (this._embeddedFile == null)
				{
					this._embeddedFile = new FileSpecification();
				}
				//create file stream
				if (this._embeddedFile.EmbeddedFiles == null)
				{
					this._embeddedFile.EmbeddedFiles = new EmbeddedFileDictionary();
				}
				//create paramerters.
				if (this._embeddedFile.EmbeddedFiles.File == null)
				{
					this._embeddedFile.EmbeddedFiles.File = new EmbeddedFile();
				}
				this._embeddedFile.EmbeddedFiles.File.Data = value;
				// Writing content resets both creation and modification dates to now.
				this._embeddedFile.EmbeddedFiles.File.CreationDate = DateTime.Now;
				this._embeddedFile.EmbeddedFiles.File.ModificationDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets filename associated with embedded file name.
		/// When creating a portfolio file, folder name, filename pairs should be unique.
		/// It means, files having the same name, should be placed into different folders.
		/// </summary>
		public string FileName
		{
			get
			{
				return this._embeddedFile.FileName;
			}
			set
			{
				// Equal names skip the write, so the specification string is only set on a change.
				if (value != this.FileName)
				{
					this._embeddedFile.FileName = value;
					this._fileSpecification.Value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the MimeType of the file.
		/// </summary>
		public string MimeType
		{
			get
			{
				var type = (string)null;
				if (this._embeddedFile != null)
				{
					if (this._embeddedFile.EmbeddedFiles != null)
					{
						if (this._embeddedFile.EmbeddedFiles.File != null)
						{
							type = this._embeddedFile.EmbeddedFiles.File.MimeType;
						}
					}
				}
				return type;
			}
			set
			{
				//create stream.	
				if (this._embeddedFile == null)
				{
					this._embeddedFile = new FileSpecification();
				}
				//create file stream
				if (this._embeddedFile.EmbeddedFiles == null)
				{
					this._embeddedFile.EmbeddedFiles = new EmbeddedFileDictionary();
				}
				//create paramerters.
				if (this._embeddedFile.EmbeddedFiles.File == null)
				{
					this._embeddedFile.EmbeddedFiles.File = new EmbeddedFile();
				}
				this._embeddedFile.EmbeddedFiles.File.MimeType = value;
				this._embeddedFile.EmbeddedFiles.File.ModificationDate = DateTime.Now;				
			}
		}

		/// <summary>
		/// Gets or sets the description of the file.
		/// </summary>
		public string Description
		{
			get
			{
				return this._embeddedFile.Description;
			}
			set
			{
				this._embeddedFile.Description = value;
				// Changing the description also bumps the modification date.
				this.ModifyDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets the creation date of the file.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				DateTime date = DateTime.MinValue;
				if (this._embeddedFile != null)
				{
					if (this._embeddedFile.EmbeddedFiles != null)
					{
						if (this._embeddedFile.EmbeddedFiles.File != null)
						{
							date = this._embeddedFile.EmbeddedFiles.File.CreationDate;
						}
					}
				}
				return date;
			}
			set
			{
				//create stream.	
				if (this._embeddedFile == null)
				{
					this._embeddedFile = new FileSpecification();
				}
				//create file stream
				if (this._embeddedFile.EmbeddedFiles == null)
				{
					this._embeddedFile.EmbeddedFiles = new EmbeddedFileDictionary();
				}
				//create paramerters.
				if (this._embeddedFile.EmbeddedFiles.File == null)
				{
					this._embeddedFile.EmbeddedFiles.File = new EmbeddedFile();
				}
				this._embeddedFile.EmbeddedFiles.File.CreationDate = value;
			}
		}

		/// <summary>
		/// Gets or sets the modification date of the file.
		/// </summary>
		public DateTime ModifyDate
		{
			get
			{
				DateTime date = DateTime.MinValue;
				if (this._embeddedFile != null)
				{
					if (this._embeddedFile.EmbeddedFiles != null && this._embeddedFile.EmbeddedFiles.File != null)
					{
						date = this._embeddedFile.EmbeddedFiles.File.ModificationDate;
					}
				}
				return date;
			}
			set
			{
				//create stream.	
				if (this._embeddedFile == null)
				{
					this._embeddedFile = new FileSpecification();
				}
				//create file stream
				if (this._embeddedFile.EmbeddedFiles == null)
				{
					this._embeddedFile.EmbeddedFiles = new EmbeddedFileDictionary();
				}
				//create paramerters.
				if (this._embeddedFile.EmbeddedFiles.File == null)
				{
					this._embeddedFile.EmbeddedFiles.File = new EmbeddedFile();
				}
				this._embeddedFile.EmbeddedFiles.File.ModificationDate = value;
			}
		}

		/// <summary>
		/// Gets or sets portfolio attributes.
		/// </summary>
		public PdfPortfolioItemAttributes Attributes
		{
			get
			{
				return this._portfolioAttributes;
			}
			set
			{
				if (value != this._portfolioAttributes)
				{
					this._portfolioAttributes = value;
					if (this._portfolioAttributes != null)
					{
						// The embedded file dictionary shares the attributes' dictionary under
						// /CI; this assumes _embeddedFile is not null.
						this._embeddedFile.Dictionary[PdfNames.CI] = this._portfolioAttributes.AttributesDictionary;
					}
					else
					{
						this._embeddedFile.Dictionary[PdfNames.CI] = null;
					}
				}

			}
		}

		/// <summary>
		/// Gets or sets owner folder of the item.
		/// </summary>
		public PdfPortfolioFolder Folder
		{
			get
			{
				return this._folder;
			}
			set
			{
				// Only the reference is stored; the folder dictionary is not updated here.
				this._folder = value;
			}
		}
#endregion Public Properties
	}
}
