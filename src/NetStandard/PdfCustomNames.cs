/*
 * Creates shared PdfCosName instances once, as static fields: three keys with an XFSPDF prefix and
 * two layer names, so callers can reuse them instead of building new names.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class PdfCustomNames
	{
		internal static PdfCosName structureElementsName = new ActivatorInvoker("/XFSPDF:StructureElements");
		internal static PdfCosName typeName = new ActivatorInvoker("/XFSPDF:Type");
		internal static PdfCosName trueTypeParserName = new ActivatorInvoker("/XFSPDF:TrueTypeParser");

		internal static PdfCosName annotationsLayerName = new ActivatorInvoker("/AnnotationsLayer");
		internal static PdfCosName formFieldsLayerName = new ActivatorInvoker("/FormFieldsLayer");
	}
}
