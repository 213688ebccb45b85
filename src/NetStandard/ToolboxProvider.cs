using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// List of form fields read from XML; the converter argument is not used.
	/// </summary>
	internal sealed class ToolboxProvider : System.Collections.Generic.List<OptionsOptions>
	{
		internal ToolboxProvider(LineConverter converter) : base() { }
	}
}
