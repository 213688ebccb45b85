using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Save context that COS objects are written through: the output stream, the security handler
	/// that encrypts strings and streams, the byte offset of each indirect object written, and the
	/// id of the save pass.
	/// </summary>
	internal class XmlFileResolver
	{
		private int contextId;
		private Stream output;
		private PdfSecurityHandler securityHandler;
		private bool incremental;
		private Dictionary<long, long> offsets = new Dictionary<long, long>();

		/// <summary>
		/// Creates a save context.
		/// </summary>
		/// <param name="contextId">Id of this save pass; objects remember it so each is numbered
		/// and written once per pass.</param>
		/// <param name="output">Stream the objects are written to.</param>
		/// <param name="securityHandler">Handler that encrypts strings and stream data.</param>
		/// <param name="incremental">True when only modified objects are written and existing
		/// objects keep their numbers.</param>
		internal XmlFileResolver(int contextId, Stream output, PdfSecurityHandler securityHandler, bool incremental)
		{
			this.contextId = contextId;
			this.output = output;
			this.securityHandler = securityHandler;
			this.incremental = incremental;
		}

		/// <summary>
		/// Id of this save pass.
		/// </summary>
		internal int SaveContextId
		{
			get { return this.contextId; }
		}

		/// <summary>
		/// The stream objects are written to.
		/// </summary>
		internal Stream SaveOutput
		{
			get { return this.output; }
		}

		/// <summary>
		/// Security handler that encrypts strings and stream data.
		/// </summary>
		internal PdfSecurityHandler SaveSecurityHandler
		{
			get { return this.securityHandler; }
		}

		/// <summary>
		/// True for an incremental save: only modified objects are written and existing objects keep
		/// their numbers.
		/// </summary>
		internal bool IsIncrementalSave
		{
			get { return this.incremental; }
		}

		/// <summary>
		/// Byte offset in the output of each indirect object written, by object number.
		/// </summary>
		internal Dictionary<long, long> ObjectOffsets
		{
			get { return this.offsets; }
		}
	}
}
