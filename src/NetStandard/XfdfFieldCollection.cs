/*
 * A list of XFDF field entries, used both for nested children and for the flattened dotted-name
 * list that ProjectToken returns.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal sealed class XfdfFieldCollection : System.Collections.Generic.List<XfdfFieldEntry>
	{
		internal XfdfFieldCollection(XfdfDocument converter) : base() { }
	}
}
