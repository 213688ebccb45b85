/*
 * Scans a content stream and records whether it selects DeviceRGB, DeviceCMYK or DeviceGray
 * colour, either by naming the colour space or through the direct RGB, CMYK and gray colour
 * operators. The three flags start false and only ever turn on. Each form XObject the stream draws
 * is parsed by a nested instance, and that instance's flags are ORed into this one. Inline image
 * data is read past byte by byte, so parsing continues after the image.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.NetStandard
{
	internal class OutlineSite : PdfContentParser
	{
		private bool usesRgb;
		private bool usesCmyk;
		private bool usesGray;
		/// <summary>
		/// The same set is passed to every nested analyzer. It holds the forms currently being
		/// parsed, so a form that draws itself, directly or through other forms, is skipped instead
		/// of recursing without end.
		/// </summary>
		private HashSet<PdfCosStream> formsInProgress = new HashSet<PdfCosStream>();

		internal OutlineSite()
		{ }

		internal bool GenerateLine
		{
			get
			{
				return usesRgb;
			}
		}

		internal bool CleanBookmark
		{
			get
			{
				return usesCmyk;
			}
		}

		internal bool RebuildSelection
		{
			get
			{
				return usesGray;
			}
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfCosName imId = objectOperands[0] as PdfCosName;
				PdfCosStream xobjectStream = FindXObjectInResources(Context as PdfCosDictionary, imId);
				if (xobjectStream != null && (xobjectStream.GetKeyValueAsString("/Subtype", "") == "/Form"))
				{
					// Add returns false when this form is already on the current nesting path.
					if (!formsInProgress.Add(xobjectStream))
					{
						return;
					}

					OutlineSite tmpAnalyzer = new OutlineSite();
					tmpAnalyzer.formsInProgress = formsInProgress;
					// The form gets the current container as its Parent only for the nested parse
					// and has it set back to null afterwards.
					xobjectStream[PdfNames.Parent] = Context as PdfCosDictionary;
					tmpAnalyzer.Context = xobjectStream;
					try
					{
						tmpAnalyzer.ParseContent(xobjectStream.DecodedStream, false, true);
					}
					finally
					{
						// Removing the form in finally lets a form drawn again later, outside this
						// path, still be analyzed.
						formsInProgress.Remove(xobjectStream);
					}
					xobjectStream[PdfNames.Parent] = null;

					usesRgb = usesRgb || tmpAnalyzer.GenerateLine;
					usesCmyk = usesCmyk || tmpAnalyzer.CleanBookmark;
					usesGray = usesGray || tmpAnalyzer.RebuildSelection;
					return;
				}

			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				PdfCosDictionary dictionary = scanner.ReadDictionary(workBuffer, 0L, 0);

				// A CR LF pair after the image dictionary is consumed as one separator before the
				// data starts.
				int curr = scanner.InputStream.ReadByte();
				if (curr == 13 && scanner.InputStream.Peek() == 10)
				{
					curr = scanner.InputStream.ReadByte();
				}

				int last = 0;
				while (curr != -1)
				{
					// The image ends at "EI" that is followed by whitespace and preceded by
					// whitespace, '>' or '~'. For example, in "...0A EI 0A" the scan returns. An
					// "EI" inside the binary data that lacks these neighbours is read past.
					if (curr == (int)'E')
					{
						curr = scanner.InputStream.ReadByte();
						if (curr == (int)'I')
						{
							if (AssemblySerializer.IsPdfWhiteSpace(scanner.InputStream.Peek()))
							{
								if (AssemblySerializer.IsPdfWhiteSpace(last) || last == (int)'>' || last == (int)'~')
								{
									return;
								}
							}
						}
					}

					last = curr;
					curr = scanner.InputStream.ReadByte();
				}

				return;

			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				PdfCosName colorSpaceName = objectOperands[0] as PdfCosName;
				// Naming a colour space sets only the matching flag. Any other name leaves all
				// three flags unchanged.
				usesRgb = usesRgb || colorSpaceName.Value == "/DeviceRGB";
				usesCmyk = usesCmyk || colorSpaceName.Value == "/DeviceCMYK";
				usesGray = usesGray || colorSpaceName.Value == "/DeviceGray";
				return;

			}
			else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				PdfCosName colorSpaceName = objectOperands[0] as PdfCosName;
				usesRgb = usesRgb || colorSpaceName.Value == "/DeviceRGB";
				usesCmyk = usesCmyk || colorSpaceName.Value == "/DeviceCMYK";
				usesGray = usesGray || colorSpaceName.Value == "/DeviceGray";
				return;

			}
			else if (op == PdfContentStreamOperatorType.SetRgbStroke || op == PdfContentStreamOperatorType.SetRgbFill)
			{
				usesRgb = true;
				return;
			}
			else if (op == PdfContentStreamOperatorType.SetCmykStroke || op == PdfContentStreamOperatorType.SetCmykFill)
			{
				usesCmyk = true;
				return;
			}
			else if (op == PdfContentStreamOperatorType.SetGrayStroke || op == PdfContentStreamOperatorType.SetGrayFill)
			{
				usesGray = true;
			}
		}
	}
}
