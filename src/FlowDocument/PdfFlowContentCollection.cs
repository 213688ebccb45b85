using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a collection of flow contents.
	/// </summary>
	public class PdfFlowContentCollection : Collection<PdfFlowContent>
	{
	}
}
