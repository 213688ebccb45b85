/*
 * Wraps a file specification dictionary: its file name, description and EF dictionary of embedded
 * files. The parameterless constructor builds a new container dictionary and marks its Type as
 * Filespec; the other constructor wraps an existing dictionary and builds the EF wrapper when one
 * is present. Setters write straight into the dictionary, and EmbeddedFiles keeps its field and
 * the EF entry in step.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Provides access to file specification.
	/// </summary>
	internal class FileSpecification
	{
		#region private fields

		private PdfCosDictionary dictionary;
		private EmbeddedFileDictionary embeddedFiles;

		#endregion //private fields

		#region constructos

		/// <summary>
		/// The chained constructor runs first; its EF lookup finds nothing in the new dictionary,
		/// then Type is set.
		/// </summary>
		internal FileSpecification()
			: this(new PdfCosDictionaryContainer())
		{
            dictionary[PdfNames.Type] = PdfNames.Filespec;
        }

		internal FileSpecification(PdfCosDictionary dictionary)
		{
            this.dictionary = dictionary;
            PdfCosDictionary efDictionary = dictionary[PdfNames.EF] as PdfCosDictionary;
            if (efDictionary != null)
            {
                embeddedFiles = new EmbeddedFileDictionary(efDictionary);
            }
        }

		#endregion //constructos

		#region internal properties

		internal PdfCosDictionary Dictionary
		{
			get
			{
				return dictionary;
			}
		}

		internal string FileName
		{
			get
			{
                // UF is preferred; the null default tells a missing UF apart from an empty one,
                // and the fallback to F yields "" when neither exists.
                string fileName = dictionary.GetKeyValueAsString("/UF", null);
                if (fileName == null)
                {
                    fileName = dictionary.GetKeyValueAsString("/F", "");
                }

                return fileName;
            }

            set
			{
                // Both null and empty strings are rejected.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FileName");
                }

                // F and UF get the same string, so the getter returns it whichever key it ends up
                // reading.
                dictionary[PdfNames.F] = new PdfCosString(value);
                dictionary[PdfNames.UF] = new PdfCosString(value);
            }
		}

		internal string Description
		{
			get
			{
                return dictionary.GetKeyValueAsString("/Desc", "");
            }

            set
			{
                if (value != null)
                {
                    dictionary[PdfNames.Desc] = new PdfCosString(value);
                }
				else
				{
                    dictionary[PdfNames.Desc] = null;
                }
			}
		}

		/// <summary>
		/// Gets or sets embedded file object. 
		/// </summary>
		internal EmbeddedFileDictionary EmbeddedFiles
		{
			get
			{
				return embeddedFiles;
			}

			set
			{
				embeddedFiles = value;

				if (embeddedFiles != null)
				{
                    // The wrapper's dictionary object itself is stored, so edits through it appear
                    // under EF.
                    dictionary[PdfNames.EF] = embeddedFiles.Dictionary;
                }
				else
				{
                    dictionary[PdfNames.EF] = null;
                }
			}
		}

		#endregion //internal properties
	}
}
