using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a PDF COS boolean object.
	/// </summary>
	public class PdfCosBoolean : PdfCosObject
	{
		private bool value;
		/// <summary>
		/// Shared instances. Value has a public setter, so changing one of them changes every user
		/// of True or False.
		/// </summary>
		private static PdfCosBoolean trueInstance = new PdfCosBoolean(true);
		private static PdfCosBoolean falseInstance = new PdfCosBoolean(false);

		public PdfCosBoolean() { this.cosObjectType = PdfCosObjectType.Bool; }
		public PdfCosBoolean(bool value) : this() { this.value = value; }

		/// <summary>
		/// Gets pdf boolean object with value true.
		/// </summary>
		public static PdfCosBoolean True
		{
			get
			{
				// Only reached if the static field has been cleared; it recreates the shared
				// instance.
				if (PdfCosBoolean.trueInstance == null)
					PdfCosBoolean.trueInstance = new PdfCosBoolean(true);

				return PdfCosBoolean.trueInstance;
			}
		}

		/// <summary>
		/// Gets pdf boolean object with value false.
		/// </summary>
		public static PdfCosBoolean False
		{
			get
			{
				if (PdfCosBoolean.falseInstance == null)
					PdfCosBoolean.falseInstance = new PdfCosBoolean(false);

				return PdfCosBoolean.falseInstance;
			}
		}

		/// <summary>
		/// Gets or sets boolean value.
		/// </summary>
		public bool Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public override string ToString()
		{
			if (this.value == false)
				return "false";

			return "true";
		}

		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			FileHelper.BatchBuildStream(saveContext.SaveOutput, this.value == true ? "true" : "false");
		}
		/// <summary>
		/// Determines whether objects are logical equal.
		/// </summary>
		/// <param name="objectToMatch">Object to compare with this boolean.</param>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosBoolean boolean = objectToMatch as PdfCosBoolean;
			if (boolean == null)
				return false;

			return (boolean.Value == this.Value);
		}

		internal override PdfCosObject DeepClone()
		{
			return new PdfCosBoolean(this.value);
		}
	}
}
