/*
 * Acts as the base for every content-stream operator: it stores the operator type and the
 * container the operator belongs to, and it maps each type to its PDF operator name. Subclasses
 * override WriteOperatorTo to emit their operands and then call the base method, which appends the
 * name, giving the operand-first layout of a content stream. A static table, built once in the
 * type initializer, supplies the names used both for writing and for OpCode. The two
 * GetOperatorType overloads go the other way: they turn operator text, taken from a string or from
 * raw bytes, into a type value by packing its character codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfContentStreamOperator
	{
		/// <summary>
		/// Shared by all instances and filled only in the static constructor. Any type without an
		/// entry makes OpCode, GetOperatorName and WriteOperatorTo throw KeyNotFoundException.
		/// </summary>
		private static Dictionary<PdfContentStreamOperatorType, string> opCodes;

		/// <summary>
		/// Only code inside the assembly can set this. PdfDisplayFormXObjectOperator reads
		/// ContentStreamContainer from it to start its resource lookup.
		/// </summary>
		private PdfContentStreamContainer context;

		private PdfContentStreamOperatorType type;

		/// <summary>
		/// Gets the container.
		/// </summary>
		public PdfContentStreamContainer Context
		{
			get
			{
				return context;
			}
			internal set
			{
				context = value;
			}
		}

		/// <summary>
		/// Gets the operator type.
		/// </summary>
		public PdfContentStreamOperatorType Type
		{
			get
			{
				return type;
			}
			// Changing the type changes only the name that is written and reported by OpCode; a
			// subclass still writes its own operands.
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Gets PDF operator.
		/// </summary>
		public string OpCode
		{
			get
			{
				return opCodes[type];
			}
		}

		/// <summary>
		/// The keys are case-sensitive, so b and B, f and F, and Tj and TJ each map to different
		/// types; ' and " are the two quote text operators.
		/// </summary>
		static PdfContentStreamOperator()
		{
			opCodes = new Dictionary<PdfContentStreamOperatorType, string>();
			opCodes[PdfContentStreamOperatorType.CloseFillNonZeroStroke] = "b";
			opCodes[PdfContentStreamOperatorType.FillNonZeroStroke] = "B";
			opCodes[PdfContentStreamOperatorType.CloseFillEvenOddStroke] = "b*";
			opCodes[PdfContentStreamOperatorType.FillEvenOddStroke] = "B*";
			opCodes[PdfContentStreamOperatorType.BeginMarkedContentPropertyList] = "BDC";
			opCodes[PdfContentStreamOperatorType.BeginImage] = "BI";
			opCodes[PdfContentStreamOperatorType.BeginMarkedContent] = "BMC";
			opCodes[PdfContentStreamOperatorType.BeginText] = "BT";
			opCodes[PdfContentStreamOperatorType.BeginCompatibilitySection] = "BX";
			opCodes[PdfContentStreamOperatorType.CCurveTo] = "c";
			opCodes[PdfContentStreamOperatorType.ConcatenateMatrix] = "cm";
			opCodes[PdfContentStreamOperatorType.SetFillColorSpace] = "cs";
			opCodes[PdfContentStreamOperatorType.SetStrokeColorSpace] = "CS";
			opCodes[PdfContentStreamOperatorType.SetLineDashPattern] = "d";
			opCodes[PdfContentStreamOperatorType.SetType3GlyphWidth] = "d0";
			opCodes[PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox] = "d1";
			opCodes[PdfContentStreamOperatorType.DisplayXObject] = "Do";
			opCodes[PdfContentStreamOperatorType.DefineMarkedContentPropertyList] = "DP";
			opCodes[PdfContentStreamOperatorType.EndImage] = "EI";
			opCodes[PdfContentStreamOperatorType.EndMarkedContent] = "EMC";
			opCodes[PdfContentStreamOperatorType.EndText] = "ET";
			opCodes[PdfContentStreamOperatorType.EndCompatibilitySection] = "EX";
			opCodes[PdfContentStreamOperatorType.FillNonZero] = "f";
			opCodes[PdfContentStreamOperatorType.FillNonZero2] = "F";
			opCodes[PdfContentStreamOperatorType.FillOddEven] = "f*";
			opCodes[PdfContentStreamOperatorType.SetGrayFill] = "g";
			opCodes[PdfContentStreamOperatorType.SetGrayStroke] = "G";
			opCodes[PdfContentStreamOperatorType.SetGraphicsState] = "gs";
			opCodes[PdfContentStreamOperatorType.CloseSubpath] = "h";
			opCodes[PdfContentStreamOperatorType.SetFlatnessTolerance] = "i";
			opCodes[PdfContentStreamOperatorType.BeginImageData] = "ID";
			opCodes[PdfContentStreamOperatorType.SetLineJoin] = "j";
			opCodes[PdfContentStreamOperatorType.SetLineCap] = "J";
			opCodes[PdfContentStreamOperatorType.SetCmykFill] = "k";
			opCodes[PdfContentStreamOperatorType.SetCmykStroke] = "K";
			opCodes[PdfContentStreamOperatorType.LineTo] = "l";
			opCodes[PdfContentStreamOperatorType.MoveTo] = "m";
			opCodes[PdfContentStreamOperatorType.SetMiterLimit] = "M";
			opCodes[PdfContentStreamOperatorType.DefineMarkedContent] = "MP";
			opCodes[PdfContentStreamOperatorType.EndPath] = "n";
			opCodes[PdfContentStreamOperatorType.SaveGraphicsState] = "q";
			opCodes[PdfContentStreamOperatorType.RestoreGraphicsState] = "Q";
			opCodes[PdfContentStreamOperatorType.Rectangle] = "re";
			opCodes[PdfContentStreamOperatorType.SetRgbFill] = "rg";
			opCodes[PdfContentStreamOperatorType.SetRgbStroke] = "RG";
			opCodes[PdfContentStreamOperatorType.SetRenderingIntent] = "ri";
			opCodes[PdfContentStreamOperatorType.CloseStroke] = "s";
			opCodes[PdfContentStreamOperatorType.Stroke] = "S";
			opCodes[PdfContentStreamOperatorType.SetFillColor] = "sc";
			opCodes[PdfContentStreamOperatorType.SetStrokeColor] = "SC";
			opCodes[PdfContentStreamOperatorType.SetFillColorN] = "scn";
			opCodes[PdfContentStreamOperatorType.SetStrokeColorN] = "SCN";
			opCodes[PdfContentStreamOperatorType.SetShading] = "sh";
			opCodes[PdfContentStreamOperatorType.MoveStartNextTextLine] = "T*";
			opCodes[PdfContentStreamOperatorType.SetCharacterSpacing] = "Tc";
			opCodes[PdfContentStreamOperatorType.MoveTextPosition] = "Td";
			opCodes[PdfContentStreamOperatorType.MoveTextPositionSetLeading] = "TD";
			opCodes[PdfContentStreamOperatorType.SetTextFontAndSize] = "Tf";
			opCodes[PdfContentStreamOperatorType.ShowText] = "Tj";
			opCodes[PdfContentStreamOperatorType.ShowText2] = "TJ";
			opCodes[PdfContentStreamOperatorType.SetTextLeading] = "TL";
			opCodes[PdfContentStreamOperatorType.SetTextMatrix] = "Tm";
			opCodes[PdfContentStreamOperatorType.SetTextRendering] = "Tr";
			opCodes[PdfContentStreamOperatorType.SetTextRise] = "Ts";
			opCodes[PdfContentStreamOperatorType.SetWordSpacing] = "Tw";
			opCodes[PdfContentStreamOperatorType.SetTextHorizontalScaling] = "Tz";
			opCodes[PdfContentStreamOperatorType.VCurveTo] = "v";
			opCodes[PdfContentStreamOperatorType.SetLineWidth] = "w";
			opCodes[PdfContentStreamOperatorType.SetClipNonZero] = "W";
			opCodes[PdfContentStreamOperatorType.SetClipEvenOdd] = "W*";
			opCodes[PdfContentStreamOperatorType.YCurveTo] = "y";
			opCodes[PdfContentStreamOperatorType.ShowText3] = "'";
			opCodes[PdfContentStreamOperatorType.ShowText4] = "\"";
		}

		public PdfContentStreamOperator(PdfContentStreamOperatorType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Writes only the operator name. Subclasses such as PdfMoveToOperator write their operands
		/// first and then call this, so the name comes after them.
		/// </summary>
		internal virtual void WriteOperatorTo(Stream stream)
		{
			FileHelper.BatchBuildStream(stream, opCodes[type]);
		}

		/// <summary>
		/// Packs the characters as base-256 digits, with the last character as the lowest digit.
		/// For cm, 'c' (99) and 'm' (109) give 99 * 256 + 109 = 25453. The cast does not check the
		/// result, so it names an enum member only if one has exactly that value.
		/// </summary>
		internal static PdfContentStreamOperatorType GetOperatorType(string opCode)
		{
			int value = 0;
			int multiplier = 1;
			for (int i = opCode.Length - 1; i >= 0; i--)
			{
				value += opCode[i] * multiplier;
				multiplier *= 256;
			}
			return (PdfContentStreamOperatorType)value;
		}

		internal static string GetOperatorName(PdfContentStreamOperatorType operatorType)
		{
			return opCodes[operatorType];
		}

		/// <summary>
		/// Uses the same packing as the string overload, but over the first length bytes of buffer,
		/// so an operator token can be classified without building a string. For BDC, the bytes 66,
		/// 68, 67 give 66 * 65536 + 68 * 256 + 67 = 4342851.
		/// </summary>
		internal static PdfContentStreamOperatorType GetOperatorType(byte[] buffer, int length)
		{
			int value = 0;
			int multiplier = 1;
			for (int i = length - 1; i >= 0; i--)
			{
				value += buffer[i] * multiplier;
				multiplier *= 256;
			}
			return (PdfContentStreamOperatorType)value;
		}
	}
}
