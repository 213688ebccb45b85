/*
 * Wraps the dictionary behind a DeviceN colour space's optional attributes. Parsed spaces pass in
 * their existing dictionary, while the public constructor starts from an empty
 * PdfCosDictionaryContainer.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Represents optional "Attributes" dictionary used in PdfDeviceNColorSpace.</summary>
	public class PdfDeviceNAttributes
	{
		#region Private Fields

		private PdfCosDictionary attributesDictionary;

		#endregion Private Fields

		#region Internal Constructors

		internal PdfDeviceNAttributes(PdfCosDictionary attributesDictionary)
		{
			this.attributesDictionary = attributesDictionary;
		}

		#endregion Internal Constructors

		#region Public Constructors

		public PdfDeviceNAttributes() : this(new PdfCosDictionaryContainer()) { }

		#endregion Public Constructors

		#region Internal Properties

		internal PdfCosDictionary DeviceNAttributesDictionary
		{
			get { return attributesDictionary; }
			// Assigning a new dictionary rebinds the wrapper to that object by reference.
			set { attributesDictionary = value; }
		}

		#endregion Internal Properties
	}
}
