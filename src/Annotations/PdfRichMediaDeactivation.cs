/*
 * Wraps a rich media deactivation dictionary and maps its /Condition name to and from
 * PdfRichMediaDeactivationCondition: /XD to ExplicitDeactivation, /PC to PageClose and /PI to
 * PageInvisible.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Pdf RichMedia Deactivation.
	/// </summary>
	public class PdfRichMediaDeactivation
	{
		private PdfCosDictionary _element;

		/// <summary>
		/// Creates new PdfRichMediaDeactivation object.
		/// </summary>
		public PdfRichMediaDeactivation()
		{
			// A new dictionary starts with explicit deactivation and its /Type name, and has no
			// presentation entries.
			_element = new PdfCosDictionary();
			_element[PdfNames.Condition] = PdfNames.XD;
			_element[PdfNames.Type] = PdfNames.RichMediaDeactivation;
		}

		/// <summary>
		/// Creates new PdfRichMediaDeactivation object.
		/// </summary>
		/// <param name="element">Pdf Cos element.</param>
		internal PdfRichMediaDeactivation(PdfCosDictionary element)
		{
			// The given dictionary is used as is, with no defaults added, and reads fall back to
			// /XD when /Condition is missing.
			_element = element;
		}

		internal PdfCosDictionary DeactivationCosDictionary
		{
			get { return _element; }
		}

		/// <summary>
		/// Gets or sets deactivation condition determines when to deactivate the rich media content.
		/// </summary>
		public PdfRichMediaDeactivationCondition DeactivationCondition
		{
			get
			{
				// Because this starts from ExplicitDeactivation, a missing key or any name other
				// than the three listed also reads as explicit deactivation.
				PdfRichMediaDeactivationCondition deactivationCondition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;

				string deactivationConditionName = _element.GetKeyValueAsString("/Condition", "/XD");

				switch (deactivationConditionName)
				{
					case "/XD":
						deactivationCondition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
						break;
					case "/PC":
						deactivationCondition = PdfRichMediaDeactivationCondition.PageClose;
						break;
					case "/PI":
						deactivationCondition = PdfRichMediaDeactivationCondition.PageInvisible;
						break;
				}

				return deactivationCondition;
			}

			set
			{
				// A value outside the three cases leaves /Condition unchanged.
				switch (value)
				{
					case PdfRichMediaDeactivationCondition.ExplicitDeactivation:
						_element[PdfNames.Condition] = PdfNames.XD;
						break;
					case PdfRichMediaDeactivationCondition.PageClose:
						_element[PdfNames.Condition] = PdfNames.PC;
						break;
					case PdfRichMediaDeactivationCondition.PageInvisible:
						_element[PdfNames.Condition] = PdfNames.PI;
						break;
				}
			}
		}
	}
}
