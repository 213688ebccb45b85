using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Pdf RichMedia Activation.
	/// </summary>
	public class PdfRichMediaActivation
	{
		private PdfCosDictionary _element;
		private PdfRichMediaConfiguration _configuration;

		/// <summary>
		/// Creates new PdfRichMediaActivation object.
		/// </summary>
		public PdfRichMediaActivation()
		{
			// By default the content is embedded with no navigation pane, toolbar, context-click
			// pass-through or transparency, and it activates only on explicit user action (/XA).
			PdfCosDictionary presentation = new PdfCosDictionary();
			presentation[PdfNames.NavigationPane] = PdfCosBoolean.False;
			presentation[PdfNames.PassContextClick] = PdfCosBoolean.False;
			presentation[PdfNames.Toolbar] = PdfCosBoolean.False;
			presentation[PdfNames.Transparent] = PdfCosBoolean.False;
			presentation[PdfNames.Style] = PdfNames.Embedded;

			_element = new PdfCosDictionary();
			_element[PdfNames.Condition] = PdfNames.XA;
			_element[PdfNames.Presentation] = presentation;
			_element[PdfNames.Type] = PdfNames.RichMediaActivation;
		}

		/// <summary>
		/// Creates new PdfRichMediaActivation object.
		/// </summary>
		/// <param name="element">Pdf Cos element.</param>
		internal PdfRichMediaActivation(PdfCosDictionary element)
		{
			// Wraps the existing dictionary without adding defaults, so missing keys fall back to
			// the getters' defaults.
			_element = element;
		}

		internal PdfCosDictionary ActivationCosDictionary
		{
			get { return _element; }
		}

		/// <summary>
		/// Gets or sets activation condition determines when to activate the rich media content.
		/// </summary>
		public PdfRichMediaActivationCondition ActivationCondition
		{
			get
			{
				PdfRichMediaActivationCondition activationCondition = PdfRichMediaActivationCondition.ExplicitActivation;

				// A missing or unknown /Condition reads as ExplicitActivation.
				string activationConditionName = _element.GetKeyValueAsString("/Condition", "/XA");

				switch (activationConditionName)
				{
					case "/XA":
						activationCondition = PdfRichMediaActivationCondition.ExplicitActivation;
						break;
					case "/PO":
						activationCondition = PdfRichMediaActivationCondition.PageOpen;
						break;
					case "/PV":
						activationCondition = PdfRichMediaActivationCondition.PageVisible;
						break;
				}

				return activationCondition;
			}

			set
			{
				// Values outside the three known conditions leave /Condition unchanged.
				switch (value)
				{
					case PdfRichMediaActivationCondition.ExplicitActivation:
						_element[PdfNames.Condition] = PdfNames.XA;
						break;
					case PdfRichMediaActivationCondition.PageOpen:
						_element[PdfNames.Condition] = PdfNames.PO;
						break;
					case PdfRichMediaActivationCondition.PageVisible:
						_element[PdfNames.Condition] = PdfNames.PV;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets pdf rich media configuration that controls how the content shall be generated or played at the time of activation.
		/// </summary>
		public PdfRichMediaConfiguration Configuration
		{
			// For an activation loaded from a dictionary this stays null until it is assigned,
			// even if /Configuration exists.
			get { return _configuration; }
			set
			{
				_configuration = value;
				// Assigning null removes /Configuration from the dictionary.
				_element[PdfNames.Configuration] = value != null ? value.ConfigurationCosDictionary : null;
			}
		}
	}
}
