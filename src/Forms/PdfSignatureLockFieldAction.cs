using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents the field lock action of a signature field.
	/// </summary>
	public class PdfSignatureLockFieldAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSignatureLockFieldAction"/> class.
		/// </summary>
		public PdfSignatureLockFieldAction(): this(new PdfCosDictionaryContainer())
		{
			// New actions lock all fields by default.
			signatureLockDictionary[PdfNames.Type] = PdfNames.SigFieldLock;
			signatureLockDictionary[PdfNames.Action] = PdfNames.All;
		}

		internal PdfSignatureLockFieldAction(PdfCosDictionary fd)
		{
			signatureLockDictionary = fd;
		}

		/// <summary>
		/// Gets or sets which fields are locked.
		/// </summary>
		public PdfSignatureLockType SignatureLockType
		{
			get
			{
				PdfSignatureLockType retValue = PdfSignatureLockType.All;
				// A missing or unrecognised Action value reads as All.
				string sR = signatureLockDictionary.GetKeyValueAsString("/Action", "/All");
				
				if (sR == "/All")
				{
					retValue = PdfSignatureLockType.All;
				}
				else if (sR == "/Exclude")
				{
					retValue = PdfSignatureLockType.Exclude;
				}
				else if (sR == "/Include")
				{
					retValue = PdfSignatureLockType.Include;
				}

				return retValue;
			}
			set
			{
                // The enum member name becomes the PDF name, so Exclude is written as /Exclude.
                // Renaming enum members changes the output.
                signatureLockDictionary[PdfNames.Action] = new PdfCosName("/" + value.ToString());
			}
		}

		/// <summary>
		/// Gets or sets the names of the fields the lock type refers to.
		/// </summary>
		public string[] Fields
		{
			get
			{
				List<string> tmp = new List<string>();

                // A missing Fields array reads as an empty array, not null.
                PdfCosArray fds = signatureLockDictionary[PdfNames.Fields] as PdfCosArray;

				if (fds != null)
				{
					for (int j = 0; j < fds.Length; j++)
					{
						tmp.Add(fds.GetElementAsString(j));
					}
				}
				return tmp.ToArray();
			}
			set
			{
				// Null removes the Fields entry, while an empty array writes an empty PDF array.
				if (value == null)
				{                    
                    signatureLockDictionary[PdfNames.Fields] = null;
				}
				else
				{
					PdfCosArray sa = new PdfCosArray();

					for (int i = 0; i < value.Length; i++)
						sa.Add(new PdfCosString(value[i]));

                    signatureLockDictionary[PdfNames.Fields] = sa;
				}
			}
		}
		internal PdfCosDictionary SignatureLockCosDictionary
		{
			get { return signatureLockDictionary; }
		}
		PdfCosDictionary signatureLockDictionary;
	}
}
