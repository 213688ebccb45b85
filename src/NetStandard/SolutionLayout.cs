/*
 * Holds the settings a DCT stage takes from its parameter dictionary, namely whether /ColorSpace
 * is four-component and the /Height value, and passes them to a WindowResolver that decodes the
 * input into the output stream.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	internal class SolutionLayout
	{
		private PdfCosDictionary decodeParms;
		private bool isCmyk;
		private int height;
		private bool splitControl;

		internal SolutionLayout(PdfCosDictionary decodeParms)
		{
			this.decodeParms = decodeParms;
			if (this.decodeParms != null)
			{
				string str = this.decodeParms.GetKeyValueAsString("/ColorSpace", "");
				isCmyk = IsCmykColorSpace(this.decodeParms);
				// Height falls back to -1 when the key is absent; with a null dictionary it stays
				// 0 and the CMYK flag stays false.
				height = this.decodeParms.GetKeyValueAsInt(PdfNames.Height, -1);
			}
		}

		internal bool SplitControl
		{
			get
			{
				return splitControl;
			}
			set
			{
				splitControl = value;
			}
		}

		/// <summary>
		/// True for a /DeviceCMYK or /CMYK name, or for an array whose first entry is /ICCBased and
		/// whose second is a stream with /N equal to 4; anything else gives false.
		/// </summary>
		private bool IsCmykColorSpace(PdfCosDictionary dictionary)
		{
			bool flag = false;
			PdfCosName cosObject = dictionary[PdfNames.ColorSpace] as PdfCosName;
			if (cosObject != null)
			{
				flag = (cosObject.Value == "/DeviceCMYK") || (cosObject.Value == "/CMYK");
			}
			else
			{
				PdfCosArray array = dictionary[PdfNames.ColorSpace] as PdfCosArray;
				if (array != null)
				{
					if (array.Length > 0)
					{
						cosObject = array[0] as PdfCosName;
						if (cosObject != null)
						{
							if (cosObject.Value == "/ICCBased")
							{
								PdfCosStream stream = array[1] as PdfCosStream;
								if (stream != null)
								{
									flag = stream.GetKeyValueAsInt(PdfNames.N, 0) == 4;
								}
							}
						}
					}
				}
			}
			return flag;
		}
		internal void EditEditor(Stream input, PdfStream output, bool firstOption, bool secondOption)
		{
			WindowResolver decoder = new WindowResolver(input);
			decoder.OrderDatabase(this.isCmyk, this.height);
			decoder.AllocateGroup(output, firstOption);
		}
	}
}
