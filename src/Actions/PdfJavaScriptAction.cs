using System.Text;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Provides definition of PDF JavaScript action.
	/// </summary>
	public class PdfJavaScriptAction : PdfAction
	{
		/// <summary>
		/// Initialize new instanse of <see cref="PdfJavaScriptAction"/> class.
		/// </summary>
		public PdfJavaScriptAction()
		{
			this.CosAction[PdfNames.S] = PdfNames.JavaScript;
		}

		internal PdfJavaScriptAction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			// A /JS given as a plain string is rewritten here as a stream, so the Script getter
			// only has to read streams.
			PdfCosStream stream = this.CosAction[PdfNames.JS] as PdfCosStream;

			if (stream == null)
			{
				stream = new PdfCosStream();
				string script = CosAction.GetKeyValueAsString("/JS", "");
				if (script != "")
				{
					// The script is stored as UTF-16 big-endian with a leading byte order mark, so
					// "ab" becomes 6 bytes: FE FF 00 61 00 62.
					byte[] buffer = Encoding.BigEndianUnicode.GetBytes("\uFEFF" + script);
					// Only payloads over 64 bytes are compressed and tagged FlateDecode; shorter
					// ones stay raw so no filter entry is written.
					if (buffer.Length > 64)
					{
						stream.InternalStream = PluginHelper.DeflateData(new MemoryStream(buffer));
						stream[PdfNames.Filter] = PdfNames.FlateDecode;
					}
					else
					{
						stream.Stream = buffer;
					}
				}
				// Even an empty or missing script leaves an empty stream under /JS.
				this.CosAction[PdfNames.JS] = stream;
			}
		}

		/// <summary>
		/// gets or sets the script.
		/// </summary>
		public string Script
		{
			get
			{
				PdfCosStream stream = this.CosAction[PdfNames.JS] as PdfCosStream;

				if (stream == null)
				{
					return "";
				}

				// Reads the decoded bytes, so a Flate-compressed script is returned inflated.
				byte[] bytes = (stream.DecodedStream as PdfBlockStream).ToArray();

				return QueueOptions.DecodeTextString(bytes, 0, bytes.Length);
			}
			set
			{
				string newScript = value;

				// A null script is stored as an empty string, which still encodes to the 2-byte
				// byte order mark.
				if (newScript == null)
				{
					newScript = "";
				}

				PdfCosStream stream = this.CosAction[PdfNames.JS] as PdfCosStream;

				if (stream == null)
				{
					stream = new PdfCosStream();
					this.CosAction[PdfNames.JS] = stream;
				}

				byte[] buffer = Encoding.BigEndianUnicode.GetBytes("\uFEFF" + newScript);

				if (buffer.Length > 64)
				{
					stream.InternalStream = PluginHelper.DeflateData(new MemoryStream(buffer));
					stream[PdfNames.Filter] = PdfNames.FlateDecode;
				}
				else
				{
					// create PdfBlockStream.
					stream.InternalStream = new PdfBlockStream();
					// Short scripts replace the stream body uncompressed, without a filter.
					stream.InternalStream.Write(buffer, 0, buffer.Length);
					stream[PdfNames.Filter] = null;
					stream[PdfNames.DecodeParms] = null;
				}
			}
		}
	}
}
