/*
 * Wraps the EF dictionary of a file specification and tracks the embedded file stored under its F
 * key. Built from an existing dictionary, it wraps the F entry when that entry is a stream. The
 * File setter keeps the wrapper field and the F entry in step, writing null to F when cleared.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using System.Resources;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Provides access to embedded file dictionary.
	/// </summary>
	internal class EmbeddedFileDictionary
	{
		#region private fields

		private PdfCosDictionary dictionary;
		private EmbeddedFile embeddedFile;

		#endregion //private fields

		#region constructos

		internal EmbeddedFileDictionary()
		{
            dictionary = new PdfCosDictionary();
        }

		internal EmbeddedFileDictionary(PdfCosDictionary dictionary)
		{
            this.dictionary = dictionary;
            // When F is missing or not a stream, File stays null.
            PdfCosStream fileStreamObject = dictionary[PdfNames.F] as PdfCosStream;
            if (fileStreamObject != null)
            {
                embeddedFile = new EmbeddedFile(fileStreamObject);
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

		/// <summary>
		/// Gets or sets embedded file. 
		/// </summary>
		internal EmbeddedFile File
		{
			get
			{
				return embeddedFile;
			}

			set
			{
				embeddedFile = value;

				if (embeddedFile != null)
				{
                    // The wrapper's own stream object is stored, so later edits through
                    // EmbeddedFile land in this dictionary.
                    dictionary[PdfNames.F] = embeddedFile.Stream;
                }
				else
				{
                    dictionary[PdfNames.F] = null;
                }
			}
		}

		#endregion //internal properties
	}
}
