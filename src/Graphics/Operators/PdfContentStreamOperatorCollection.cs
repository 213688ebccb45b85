/*
 * Keeps an ordered list of content-stream operators and adds nothing to Collection<T>.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfContentStreamOperatorCollection : Collection<PdfContentStreamOperator>
	{
		public PdfContentStreamOperatorCollection()
		{
		}
	}
}
