using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a PDF COS string object.
	/// </summary>
	public class PdfCosBinaryString : PdfCosObject
	{
		private byte[] value;

		public PdfCosBinaryString() { this.cosObjectType = PdfCosObjectType.String; }
		public PdfCosBinaryString(byte[] value) : this() { this.value = value; }

		/// <summary>
		/// Gets or sets string value.
		/// </summary>
		public byte[] Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			if (this.value != null)
			{
				for (int i = 0; i < this.value.Length; i++)
				{
					builder.AppendFormat("{0:X02}", this.value[i]);
				}
			}

			return "<" + builder.ToString() + ">";
		}

		internal override void Save(XmlFileResolver saveContext, long objectNumber)
		{
			string hex = "0123456789ABCDEF";
			int b = 0;
			// The bytes pass through the save context's EncryptData with the object number and
			// generation 0 before they are written, so the output can differ from Value.
			byte[] encryptedData = saveContext.SaveSecurityHandler.EncryptData(this.value, (int)objectNumber, 0);

			saveContext.SaveOutput.WriteByte((byte)'<');

			if (encryptedData != null)
			{
				for (int i = 0; i < encryptedData.Length; i++)
				{
					b = (encryptedData[i] >> 4) & 15;
					saveContext.SaveOutput.WriteByte((byte)hex[b]);
					b = encryptedData[i] & 15;
					saveContext.SaveOutput.WriteByte((byte)hex[b]);
				}
			}

			saveContext.SaveOutput.WriteByte((byte)'>');
		}
		/// <summary>
		/// Determines whether objects are logical equal.
		/// </summary>
		/// <param name="objectToMatch">Object to compare with this string.</param>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			// Never equal to anything, itself included.
			return false;
		}

		internal override PdfCosObject DeepClone()
		{
			// Shares the same byte array, so a change to its bytes shows in both objects.
			return new PdfCosBinaryString(this.value);
		}
	}
}
