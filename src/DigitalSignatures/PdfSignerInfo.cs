using System.IO;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// What a signature is computed over: the signed bytes of the written file.
	/// </summary>
	internal class PdfSignerInfo
	{
		internal PdfSignerInfo(Stream signedContent)
		{
			this.SignedContent = signedContent;
		}

		/// <summary>
		/// The signed bytes (the byte ranges of the file).
		/// </summary>
		internal Stream SignedContent { get; }

		/// <summary>
		/// Reads all signed bytes.
		/// </summary>
		internal byte[] ReadAll()
		{
			MemoryStream data = new MemoryStream();
			SignedContent.Position = 0;
			SignedContent.CopyTo(data);
			return data.ToArray();
		}
	}
}
