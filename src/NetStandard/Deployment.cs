/*
 * Rebuilds a content stream through a page transform: the base parser calls HandleOperator for
 * each operator it reads, CreateOperator turns the numeric and object operands into a typed
 * operator object, and the transform rewrites it into the operators it adds to its shared
 * outputOperators list. Those operators are written one per line to the stream on top of the
 * transform's transformedStreams stack, and then the list is emptied for the next operator.
 * Operators with no typed class, and XObjects that are neither images nor forms, are copied back
 * from their source bytes. Inline images are read here byte by byte, and form XObjects met on the
 * way are recorded in the transform's displayedForms.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Reads the operators of a content stream as operator objects, hands each one to a page
	/// transform and writes what the transform returns to the transform's output stream.
	/// </summary>
	internal class Deployment : PdfContentParser
	{
		/// <summary>
		/// Supplies the transform step, the shared output list, the output stream stack and the
		/// displayed forms set.
		/// </summary>
		private PdfPageTransform transform;

		internal Deployment(PdfPageTransform transform)
		{
			this.transform = transform;
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// Null when the parser's context is not a content stream container; in that case
			// XObject lookup below is skipped.
			PdfContentStreamContainer container = context as PdfContentStreamContainer;
			PdfContentStreamOperator input = CreateOperator(op, doubleOperands, objectOperands, container);
			input.Context = container;

			// The transform appends its result to outputOperators; the list may hold any number of
			// operators, including none.
			transform.TransformOperatorInternal(input, transform.outputOperators);

			// Peek, not Pop: the stream stays on the stack so later operators of the same content
			// stream go to it too.
			Stream output = transform.transformedStreams.Peek();
			for (int i = 0; i < transform.outputOperators.Count; i++)
			{
				transform.outputOperators[i].WriteOperatorTo(output);
				// A newline after each operator keeps operators apart in the rebuilt stream.
				output.WriteByte((byte)'\n');
			}
			// Without this, every operator already written would be written again after the next
			// one.
			transform.outputOperators.Clear();
		}

		/// <summary>
		/// d[0] holds the operand count and the operands start at d[1], so "0.5 0.25 0.1 rg" gives
		/// d = {3, 0.5, 0.25, 0.1} and SetRgbFill reads d[1] to d[3].
		/// </summary>
		private PdfContentStreamOperator CreateOperator(PdfContentStreamOperatorType op, double[] d, List<PdfCosObject> o, PdfContentStreamContainer container)
		{
			// The first object operand, if it is a name; otherwise null, which the name-taking
			// operators receive as-is.
			PdfCosName name = o.Count > 0 ? o[0] as PdfCosName : null;
			switch (op)
			{
				case PdfContentStreamOperatorType.BeginMarkedContent:
					return new PdfBeginMarkedContentOperator(name);
				case PdfContentStreamOperatorType.BeginMarkedContentPropertyList:
					return new PdfBeginMarkedContentPropertyListOperator(name, o.Count > 1 ? o[1] : null);
				case PdfContentStreamOperatorType.DefineMarkedContent:
					return new PdfDefineMarkedContentOperator(name);
				case PdfContentStreamOperatorType.DefineMarkedContentPropertyList:
					return new PdfDefineMarkedContentPropertyListOperator(name, o.Count > 1 ? o[1] : null);
				case PdfContentStreamOperatorType.CCurveTo:
					return new PdfCCurveToOperator(d[1], d[2], d[3], d[4], d[5], d[6]);
				case PdfContentStreamOperatorType.ConcatenateMatrix:
					return new PdfConcatenateMatrixOperator(d[1], d[2], d[3], d[4], d[5], d[6]);
				case PdfContentStreamOperatorType.SetFillColorSpace:
					return new PdfSetFillColorSpaceOperator(name);
				case PdfContentStreamOperatorType.SetStrokeColorSpace:
					return new PdfSetStrokeColorSpaceOperator(name);
				case PdfContentStreamOperatorType.SetLineDashPattern:
					return new PdfSetLineDashPatternOperator((o[0] as PdfCosArray).ToDoubleArray(), d[1]);
				case PdfContentStreamOperatorType.SetGrayFill:
					return new PdfSetGrayFillOperator(d[1]);
				case PdfContentStreamOperatorType.SetGrayStroke:
					return new PdfSetGrayStrokeOperator(d[1]);
				case PdfContentStreamOperatorType.SetGraphicsState:
					return new PdfSetGraphicsStateOperator(name);
				case PdfContentStreamOperatorType.SetFlatnessTolerance:
					return new PdfSetFlatnessToleranceOperator(d[1]);
				case PdfContentStreamOperatorType.SetLineJoin:
					return new PdfSetLineJoinOperator((PdfLineJoin)(int)d[1]);
				case PdfContentStreamOperatorType.SetLineCap:
					return new PdfSetLineCapOperator((PdfLineCap)(int)d[1]);
				case PdfContentStreamOperatorType.SetCmykFill:
					return new PdfSetCmykFillOperator(d[1], d[2], d[3], d[4]);
				case PdfContentStreamOperatorType.SetCmykStroke:
					return new PdfSetCmykStrokeOperator(d[1], d[2], d[3], d[4]);
				case PdfContentStreamOperatorType.LineTo:
					return new PdfLineToOperator(d[1], d[2]);
				case PdfContentStreamOperatorType.MoveTo:
					return new PdfMoveToOperator(d[1], d[2]);
				case PdfContentStreamOperatorType.SetMiterLimit:
					return new PdfSetMiterLimitOperator(d[1]);
				case PdfContentStreamOperatorType.Rectangle:
					return new PdfRectangleOperator(d[1], d[2], d[3], d[4]);
				case PdfContentStreamOperatorType.SetRgbFill:
					return new PdfSetRgbFillOperator(d[1], d[2], d[3]);
				case PdfContentStreamOperatorType.SetRgbStroke:
					return new PdfSetRgbStrokeOperator(d[1], d[2], d[3]);
				case PdfContentStreamOperatorType.SetRenderingIntent:
					return new PdfSetRenderingIntentOperator(name);
				case PdfContentStreamOperatorType.SetFillColor:
					return new PdfSetFillColorOperator(Operands(d));
				case PdfContentStreamOperatorType.SetStrokeColor:
					return new PdfSetStrokeColorOperator(Operands(d));
				case PdfContentStreamOperatorType.SetFillColorN:
					return new PdfSetFillColorNOperator(Operands(d), name);
				case PdfContentStreamOperatorType.SetStrokeColorN:
					return new PdfSetStrokeColorNOperator(Operands(d), name);
				case PdfContentStreamOperatorType.SetShading:
					return new PdfSetShadingOperator(name);
				case PdfContentStreamOperatorType.SetCharacterSpacing:
					return new PdfSetCharacterSpacingOperator(d[1]);
				case PdfContentStreamOperatorType.MoveTextPosition:
					return new PdfMoveTextPositionOperator(d[1], d[2]);
				case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
					return new PdfMoveTextPositionSetLeadingOperator(d[1], d[2]);
				case PdfContentStreamOperatorType.SetTextFontAndSize:
					return new PdfSetTextFontAndSizeOperator(name, d[1]);
				case PdfContentStreamOperatorType.SetTextLeading:
					return new PdfSetTextLeadingOperator(d[1]);
				case PdfContentStreamOperatorType.SetTextMatrix:
					return new PdfSetTextMatrixOperator(d[1], d[2], d[3], d[4], d[5], d[6]);
				case PdfContentStreamOperatorType.SetTextRendering:
					return new PdfSetTextRenderingOperator((int)d[1]);
				case PdfContentStreamOperatorType.SetTextRise:
					return new PdfSetTextRiseOperator(d[1]);
				case PdfContentStreamOperatorType.SetTextHorizontalScaling:
					return new PdfSetTextHorizontalScalingOperator(d[1]);
				case PdfContentStreamOperatorType.DisplayXObject:
					// The XObject is looked up by name in the resources of the container's content
					// stream.
					PdfCosStream xObject = container != null ? FindXObjectInResources(container.ContentStreamContainer, name) : null;
					if (xObject != null && xObject.GetKeyValueAsString("/Subtype", "") == "/Image")
					{
						return new PdfDisplayImageXObjectOperator(name, xObject);
					}
					if (xObject != null && xObject.GetKeyValueAsString("/Subtype", "") == "/Form")
					{
						// Recorded so the transform knows which form streams this page displays.
						transform.displayedForms.Add(xObject);
						return new PdfDisplayFormXObjectOperator(name);
					}
					// Not found, or a subtype other than /Image or /Form: falls through to the
					// byte copy below.
					break;
				case PdfContentStreamOperatorType.BeginImage:
					return ReadInlineImage();
			}

			// Operators without their own class are written back as they were read.
			long end = scanner.InputStream.Position;
			// The span from operatorStartIndex to operatorEndIndex is the operator's text as the
			// parser recorded it.
			byte[] source = new byte[operatorEndIndex - operatorStartIndex];
			scanner.InputStream.Position = operatorStartIndex;
			scanner.InputStream.Read(source, 0, source.Length);
			// Restores the position so parsing resumes after the operator rather than at its
			// start.
			scanner.InputStream.Position = end;
			return new SourceOperator(op, source);
		}

		private static double[] Operands(double[] d)
		{
			// Takes the count from d[0] and copies that many operands from d[1] onward; d = {2,
			// 0.5, 0.25} gives {0.5, 0.25}.
			double[] values = new double[(int)d[0]];
			System.Array.Copy(d, 1, values, 0, values.Length);
			return values;
		}

		/// <summary>
		/// Reads an inline image: its dictionary up to ID, one white-space byte, then the data up
		/// to the EI that follows white space.
		/// </summary>
		private PdfBeginImageDataOperator ReadInlineImage()
		{
			PdfCosDictionary imageDictionary = scanner.ReadDictionary(workBuffer, 0, 0);
			// Abbreviated keys are written in full, as the image code reads the full keys.
			string[] keys = { "/CS", "/ColorSpace", "/W", "/Width", "/H", "/Height", "/BPC", "/BitsPerComponent", "/D", "/Decode", "/IM", "/ImageMask", "/DP", "/DecodeParms", "/F", "/Filter", "/I", "/Interpolate" };
			// Keys go in pairs: abbreviation at even index, full name after it. /W 10 becomes
			// /Width 10.
			for (int i = 0; i < keys.Length; i += 2)
			{
				// Copied only when the full key is absent, so if both are present both stay and
				// the full key's value wins.
				if (imageDictionary[keys[i]] != null && imageDictionary[keys[i + 1]] == null)
				{
					imageDictionary[keys[i + 1]] = imageDictionary[keys[i]];
					imageDictionary[keys[i]] = null;
				}
			}

			PdfStream stream = scanner.InputStream;
			// Consumes the single white-space byte after ID; a CR directly followed by LF counts
			// as one separator and both are consumed.
			int first = stream.ReadByte();
			if (first == '\r' && stream.Peek() == '\n')
			{
				stream.ReadByte();
			}

			MemoryStream data = new MemoryStream();
			int current;
			while ((current = stream.ReadByte()) != -1)
			{
				data.WriteByte((byte)current);
				long length = data.Length;
				// GetBuffer avoids a copy per byte, but its capacity can exceed the data, so the
				// indexes use length, not the buffer size.
				byte[] buffer = data.GetBuffer();
				// The data ends at white space, then E, then I; for example "...\nEI" followed by
				// a space matches here.
				if (length >= 3 && buffer[length - 2] == 'E' && buffer[length - 1] == 'I' && AssemblySerializer.IsPdfWhiteSpace(buffer[length - 3]))
				{
					int next = stream.Peek();
					// Peek does not consume, so the byte after EI stays in the stream; requiring
					// white space or end of stream keeps "EI" inside the data from ending it.
					if (next == -1 || AssemblySerializer.IsPdfWhiteSpace(next))
					{
						// Drops the white space and EI, 3 bytes, leaving only the image data. If
						// no end marker is found, all remaining bytes become data.
						data.SetLength(length - 3);
						break;
					}
				}
			}

			// Set here because the inline image was read outside the parser; the position is just
			// after EI.
			operatorEndIndex = stream.Position;
			return new PdfBeginImageDataOperator(imageDictionary, data.ToArray());
		}

		/// <summary>
		/// An operator written back with the bytes it was read from.
		/// </summary>
		private sealed class SourceOperator : PdfContentStreamOperator
		{
			/// <summary>
			/// The operator's bytes as read from the source stream.
			/// </summary>
			private byte[] source;

			internal SourceOperator(PdfContentStreamOperatorType type, byte[] source) : base(type)
			{
				this.source = source;
			}

			internal override void WriteOperatorTo(Stream stream)
			{
				// Writes the bytes unchanged, so operators without a typed class keep their exact
				// source form.
				stream.Write(source, 0, source.Length);
			}
		}
	}
}
