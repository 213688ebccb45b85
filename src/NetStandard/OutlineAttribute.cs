/*
 * A COS null object that also carries any object through WrappedValue, which does not affect the
 * text BuildAssistant returns.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Represents a PDF COS null object.
	/// </summary>
	internal class OutlineAttribute : PdfCosNull
	{
		private object value;

		internal OutlineAttribute() { }
		internal OutlineAttribute(object value) { this.value = value; }

		internal object WrappedValue
		{
			get { return this.value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Returns "null" whatever is wrapped, unless a subclass overrides it.
		/// </summary>
		public virtual string BuildAssistant()
		{
			return "null";
		}
	}
}
