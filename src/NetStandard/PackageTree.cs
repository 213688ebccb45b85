/*
 * Carries one form field read from an FDF field dictionary: its full dotted name, either a single
 * value or an array of values, and six flag numbers. StubOptions.ProcessField fills the name,
 * values and flags while it walks the field tree and adds each record to a StubToken.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	internal class PackageTree
	{
		string m_fieldName;
		string m_fieldValue;
		string[] m_fieldValues;
		/// <summary>
		/// All six flag fields start at long.MaxValue and keep it until a loader assigns them.
		/// </summary>
		long m_ffFlags = long.MaxValue;
		long m_ffSet = long.MaxValue;
		long m_ffClear = long.MaxValue;
		long m_flags = long.MaxValue;
		long m_flagsSet = long.MaxValue;
		long m_flagsClear = long.MaxValue;
		Pdf.Core.Cos.PdfCosArray m_fieldFlags;

		internal PackageTree()
		{
		}

		internal string Name { get => m_fieldName; set => m_fieldName = value; }
		internal string Value { get => m_fieldValue; set => m_fieldValue = value; }
		internal string[] Values { get => m_fieldValues; set => m_fieldValues = value; }
		internal long FieldFlags { get => m_ffFlags; set => m_ffFlags = value; }
		internal long FieldFlagsSet { get => m_ffSet; set => m_ffSet = value; }
		internal long FieldFlagsClear { get => m_ffClear; set => m_ffClear = value; }
		internal long Flags { get => m_flags; set => m_flags = value; }
		internal long FlagsSet { get => m_flagsSet; set => m_flagsSet = value; }
		internal long FlagsClear { get => m_flagsClear; set => m_flagsClear = value; }
		internal Core.Cos.PdfCosArray FieldArray { get => m_fieldFlags; set => m_fieldFlags = value; }
	}
}
