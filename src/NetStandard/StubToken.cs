/*
 * An ordered list of the field records that StubOptions collects from an FDF field tree.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	internal class StubToken : List<PackageTree>
	{
		internal StubToken() { }
	}
}
