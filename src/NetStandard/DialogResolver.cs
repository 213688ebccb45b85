/*
 * Content-stream parser with two modes chosen by RemoveMode. In read mode it collects the
 * /Contents of each marked-content section whose property dictionary has /Subtype /BatesN,
 * descends into Form XObjects with nested parsers, and skips over inline image data. In remove
 * mode it copies the raw bytes of each operator to OutputStream, leaving out everything from such
 * a section's opening BDC through its matching EMC. Context must be set to the dictionary holding
 * the resources before ParseContent is called, and BatesNumbers keeps growing across calls.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System;
	using System.Collections.Generic;
	using Mivoza.Pdf.Content;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics.Operators;

	internal class DialogResolver : PdfContentParser
	{
		private bool removeMode;
		private byte[] copyBuffer;
		private PdfBlockStream outputStream;
		/// <summary>
		/// Marked-content depth inside the current Bates section. Zero means the parser is outside
		/// one, and operators are copied.
		/// </summary>
		private int batesNestingLevel;
		/// <summary>
		/// Offset of the open Bates section's BDC, or -1. A non-negative value separates the EMC
		/// that closes the section from an ordinary EMC, so the closing one is not copied.
		/// </summary>
		private long batesStartIndex;
		private List<string> batesNumbers;
		// Form XObjects currently being parsed along this chain of nested parsers.
		private HashSet<PdfCosStream> formsInProgress = new HashSet<PdfCosStream>();
		internal DialogResolver()
		{
			this.batesNumbers = new List<string>();
			this.outputStream = new PdfBlockStream();
			// Chunk size used when copying an operator's bytes to the output.
			this.copyBuffer = new byte[16384];
			this.batesNestingLevel = 0;
			this.batesStartIndex = -1;
		}
		internal bool RemoveMode
		{
			get
			{
				return removeMode;
			}
			set
			{
				removeMode = value;
			}
		}
		internal PdfBlockStream OutputStream
		{
			get
			{
				return outputStream;
			}
			set
			{
				outputStream = value;
			}
		}
		internal List<string> BatesNumbers
		{
			get
			{
				return batesNumbers;
			}
		}
		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (removeMode)
			{
				RemoveOperator(op, doubleOperands, objectOperands);
			}
			else
			{
				ReadOperator(op, doubleOperands, objectOperands);
			}
		}
		internal void ReadOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;
				PdfCosStream xObject = this.FindXObjectInResources(this.context as PdfCosDictionary, name);
				if (xObject != null)
				{
					// The set is shared by every nested parser, so a form that draws itself,
					// directly or through other forms, is skipped and recursion ends. Parent
					// points at the current context only while the nested parse runs. Numbers
					// found in the form are appended after those already found.
					if (xObject.GetKeyValueAsString("/Subtype", "") == "/Form" && !formsInProgress.Contains(xObject))
					{
						DialogResolver formParser = new DialogResolver();
						formParser.formsInProgress = formsInProgress;
						formsInProgress.Add(xObject);
						xObject[PdfNames.Parent] = context as PdfCosDictionary;
						formParser.Context = xObject;
						formParser.RemoveMode = removeMode;
						formParser.ParseContent(xObject.DecodedStream, false, true);
						xObject[PdfNames.Parent] = null;
						formsInProgress.Remove(xObject);
						for (int offset = 0; offset < formParser.BatesNumbers.Count; offset++)
						{
							batesNumbers.Add(formParser.BatesNumbers[offset]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// The dictionary up to ID is read, then the image data is skipped byte by byte so
				// it is not parsed as operators. A CR LF after ID is consumed as a single
				// end-of-line.
				PdfCosDictionary imageDictionary = scanner.ReadDictionary(workBuffer, 0, 0);
				int currentByte = scanner.InputStream.ReadByte();
				if (currentByte == 0x0D)
				{
					if (scanner.InputStream.Peek() == 0x0A)
					{
						currentByte = scanner.InputStream.ReadByte();
					}
				}
				int previousByte = 0;
				// The data ends at "EI" (0x45 0x49) followed by whitespace and preceded by
				// whitespace, '>' or '~'. The scan stops at the end of the stream if no such
				// marker is found.
				while (currentByte != -1)
				{
					if (currentByte == 0x45)
					{
						currentByte = scanner.InputStream.ReadByte();
						if (currentByte == 0x49)
						{
							if (AssemblySerializer.IsPdfWhiteSpace(scanner.InputStream.Peek()))
							{
								if (AssemblySerializer.IsPdfWhiteSpace(previousByte) || previousByte == 0x3E || previousByte == 0x7E)
								{
									break;
								}
							}
						}
					}
					previousByte = currentByte;
					currentByte = scanner.InputStream.ReadByte();
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
			{
				if (objectOperands.Count > 1)
				{
					PdfCosDictionary dictionary = objectOperands[1] as PdfCosDictionary;
					// Only a property dictionary given inline is examined, and an empty /Contents
					// is not recorded.
					if (dictionary != null && dictionary.GetKeyValueAsString("/Subtype", "") == "/BatesN")
					{
						string batesNumber = dictionary.GetKeyValueAsString("/Contents", "");
						if (batesNumber != "")
						{
							batesNumbers.Add(batesNumber);
						}
					}
				}
			}
		}
		internal void RemoveOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// Length of the current operator with its operands, taken before the scanner position
			// is moved below.
			long bytesToCopy = operatorEndIndex - operatorStartIndex;
			if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
			{
				// Inside a section each nested BDC or BMC deepens the level, so its own EMC does
				// not close the section early.
				if (batesNestingLevel > 0)
				{
					batesNestingLevel++;
				}
				else if (objectOperands.Count > 1)
				{
					PdfCosDictionary dictionary = objectOperands[1] as PdfCosDictionary;
					if (dictionary != null)
					{
						if (dictionary.GetKeyValueAsString("/Subtype", "") == "/BatesN")
						{
							batesNestingLevel++;
							// The section's BDC is not copied, because the level is now 1.
							batesStartIndex = this.operatorStartIndex;
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
			{
				if (batesNestingLevel > 0)
				{
					batesNestingLevel++;
				}
			}
			else if (op == PdfContentStreamOperatorType.EndMarkedContent)
			{
				if (batesNestingLevel > 0)
				{
					batesNestingLevel--;
				}
			}
			if (batesNestingLevel == 0)
			{
				// At level 0 every operator is copied except the EMC that closed a Bates section.
				// For "/Artifact <</Subtype /BatesN>> BDC ... Tj EMC", the BDC raises the level to
				// 1, Tj is skipped at level 1, and the EMC drops the level to 0 but is dropped
				// because batesStartIndex is set; the index is then reset.
				if (op != PdfContentStreamOperatorType.EndMarkedContent || (op == PdfContentStreamOperatorType.EndMarkedContent && batesStartIndex < 0))
				{
					base.HandleOperator(op, doubleOperands, objectOperands);
					// The operator's bytes are re-read from the input starting at
					// operatorStartIndex, which moves the position forward to the operator's end
					// again.
					scanner.InputStream.Position = operatorStartIndex;
					while (bytesToCopy > 0)
					{
						int length = (int)Math.Min(bytesToCopy, copyBuffer.Length);
						length = scanner.InputStream.Read(copyBuffer, 0, length);
						outputStream.Write(copyBuffer, 0, length);
						bytesToCopy -= length;
					}
				}
				if (op == PdfContentStreamOperatorType.EndMarkedContent && batesStartIndex >= 0)
				{
					batesStartIndex = -1;
				}
			}
		}
	}
}
