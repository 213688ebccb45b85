using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// The signature dictionary. While it is written it records where its /ByteRange and
	/// /Contents placeholders land in the output, so the signature can be patched in afterwards.
	/// </summary>
	internal class CosDictionary : PdfCosDictionaryContainer
	{
		/// <summary>
		/// Width of the /ByteRange placeholder; the real array is padded with spaces to it.
		/// </summary>
		internal const int ByteRangeLength = 34;

		internal CosDictionary()
		{
		}

		internal CosDictionary(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		/// <summary>
		/// Offset of the '[' of /ByteRange in the written file.
		/// </summary>
		internal long ByteRangePosition { get; set; }

		/// <summary>
		/// Offset of the '&lt;' of /Contents in the written file: the end of the first signed range.
		/// </summary>
		internal long ByteRange1Position { get; set; }

		/// <summary>
		/// Offset just after the '&gt;' of /Contents: the start of the second signed range.
		/// </summary>
		internal long ByteRange2Position { get; set; }

		/// <summary>
		/// Puts the /ByteRange and /Contents placeholders in; /Contents keeps room for
		/// signatureSize bytes.
		/// </summary>
		internal void ReservePlaceholders(int signatureSize)
		{
			this[PdfNames.ByteRange] = new Placeholder(this, true, ByteRangeLength);
			this[PdfNames.Contents] = new Placeholder(this, false, 2 * signatureSize + 2);
		}

		/// <summary>
		/// A value written as a run of blanks (byte range) or zeros between angle brackets
		/// (contents), recording its offset in the dictionary that holds it.
		/// </summary>
		private class Placeholder : PdfCosObject
		{
			private readonly CosDictionary owner;
			private readonly bool byteRange;
			private readonly int length;

			internal Placeholder(CosDictionary owner, bool byteRange, int length)
			{
				this.owner = owner;
				this.byteRange = byteRange;
				this.length = length;
				// A leaf value: the object walk of the writer does not descend into it.
				cosObjectType = PdfCosObjectType.String;
			}

			internal override void Save(XmlFileResolver saveContext, long objectNumber)
			{
				long position = saveContext.SaveOutput.Position;
				if (byteRange)
				{
					owner.ByteRangePosition = position;
					FileHelper.BatchBuildStream(saveContext.SaveOutput, "[0 0 0 0]".PadRight(length, ' '));
				}
				else
				{
					owner.ByteRange1Position = position;
					FileHelper.BatchBuildStream(saveContext.SaveOutput, "<" + new string('0', length - 2) + ">");
					owner.ByteRange2Position = saveContext.SaveOutput.Position;
				}
			}
		}
	}
}
