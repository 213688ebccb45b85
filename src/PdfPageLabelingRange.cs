/*
 * Holds one page label range: the start number, prefix and numbering style live in its dictionary,
 * while the document page number is a separate field. When the range belongs to a collection,
 * changing that page number writes it back through the collection.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// One page label range; its page number lives outside the dictionary and is written by the
	/// owning collection into the Nums array, also when it is changed later.
	/// </summary>
	public class PdfPageLabelingRange
	{
		private PdfCosDictionary dictionary;
		private int documentPageNumber;
		/// <summary>
		/// Set by the collection on load, insert and replace, and used by DocumentPageNumber to
		/// write back.
		/// </summary>
		internal PdfPageLabelingRangeCollection owner;
		public PdfPageLabelingRange()
		{
			dictionary = new PdfCosDictionary();
			// owner is still null here, so these defaults do not touch any collection.
			DocumentPageNumber = 0;
			LabelPageNumber = 1;
			Prefix = "";
			PageLabelNumberStyle = PdfPageLabelNumberStyle.Arabic;
		}
		internal PdfPageLabelingRange(PdfCosDictionary dictionary)
		{
			// The dictionary is taken as it is; documentPageNumber stays 0 until the loader sets
			// it.
			this.dictionary = dictionary;
		}
		internal PdfCosDictionary PageLabelDictionary
		{
			get{return dictionary;}
			set
			{
				dictionary = value;
			}
		}
		public int DocumentPageNumber
		{
			get{return documentPageNumber;}
			set
			{
				documentPageNumber = value;
				// A range held in a collection has its key in the Nums array rewritten too.
				int index = owner != null ? owner.IndexOf(this) : -1;
				if(index >= 0)
				{
					// Reassigning through the indexer runs the collection's SetItem, which
					// rewrites Nums[2*index] and Nums[2*index + 1]; for index 2 those are Nums[4]
					// and Nums[5].
					owner[index] = this;
				}
			}
		}
		public int LabelPageNumber
		{
			// A missing /St reads as 1.
			get{return dictionary.GetKeyValueAsInt("/St", 1);}
			set
			{
				dictionary[PdfNames.St] = new PdfCosNumber(value);
			}
		}
		public string Prefix
		{
			get{return dictionary.GetKeyValueAsString("/P", "");}
			set
			{
				dictionary[PdfNames.P] = new PdfCosString(value);
			}
		}
		public PdfPageLabelNumberStyle PageLabelNumberStyle
		{
			get
			{
				// A missing or unlisted /S reads as None.
				PdfPageLabelNumberStyle style = PdfPageLabelNumberStyle.None;
				string str = dictionary.GetKeyValueAsString("/S", "");
				switch (str)
				{
					case "/D":
					{
						style = PdfPageLabelNumberStyle.Arabic;
						break;
					}
					case "/R":
					{
						style = PdfPageLabelNumberStyle.UppercaseRoman;
						break;
					}
					case "/r":
					{
						style = PdfPageLabelNumberStyle.LowercaseRoman;
						break;
					}
					case "/A":
					{
						style = PdfPageLabelNumberStyle.UppercaseLetter;
						break;
					}
					case "/a":
					{
						style = PdfPageLabelNumberStyle.LowercaseLetter;
						break;
					}
				}
				return style;
			}
			set
			{
				string styleName = "";
				switch(value)
				{
					case PdfPageLabelNumberStyle.Arabic:
					{
						styleName = "/D";
						break;
					}
					case PdfPageLabelNumberStyle.UppercaseRoman:
					{
						styleName = "/R";
						break;
					}
					case PdfPageLabelNumberStyle.LowercaseRoman:
					{
						styleName = "/r";
						break;
					}
					case PdfPageLabelNumberStyle.UppercaseLetter:
					{
						styleName = "/A";
						break;
					}
					case PdfPageLabelNumberStyle.LowercaseLetter:
					{
						styleName = "/a";
						break;
					}
				}
				// The five styles map to the same one-letter names the getter reads.
				dictionary[PdfNames.S] = new PdfCosName(styleName);
			}
		}
	}
}
