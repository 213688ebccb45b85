/*
 * Holds one XFDF field: a name that is a single segment while nested and a dotted path once
 * flattened, a Value or a Values array, and child Fields, which stays null for leaves.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal class XfdfFieldEntry
	{
		string m_name;
		string m_value;
		XfdfFieldCollection m_fields;
		string[] m_values;

		internal XfdfFieldEntry(string name, string value, string[] values)
		{
			m_name = name;
			m_value = value;
			m_values = values;
		}

		internal string Name { get => m_name; set => m_name = value; }
		internal string Value { get => m_value; set => m_value = value; }
		internal string[] Values { get => m_values; set => m_values = value; }
		internal XfdfFieldCollection Fields {  get => m_fields; set => m_fields = value; }
	}
}
