/*
 * Holds the parsing state that a StreamConverter shares with the child converters it creates for
 * form XObjects. This state is the resource dictionary used for name lookups, per-font caches of
 * decoders and metrics, the forms currently being parsed, and the encodings and extraction
 * options. Converters read these and swap the current resources while a form is parsed.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class DeviceEventArgs
	{
		/// <summary>
		/// Replaced by a form's dictionary while that form is parsed, then set back.
		/// </summary>
		private PdfCosDictionary resources;

		private Dictionary<PdfCosDictionary, PdfFontTextDecoder> fontDecoders;

		private Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;

		/// <summary>
		/// Not set by the constructor; null until assigned.
		/// </summary>
		private PdfEncodingCollection encodings;

		private PdfTextExtractionOptions extractionOptions;

		/// <summary>
		/// A form found here is already being parsed further up the chain.
		/// </summary>
		private HashSet<PdfCosStream> formsInProgress;

		internal DeviceEventArgs(PdfCosDictionary resources)
		{
			this.resources = resources;
			this.formsInProgress = new HashSet<PdfCosStream>();
			this.fontDecoders = new Dictionary<PdfCosDictionary, PdfFontTextDecoder>();
			this.fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
		}

		internal PdfCosDictionary CurrentResources
		{
			get { return this.resources; }
			set { this.resources = value; }
		}

		internal Dictionary<PdfCosDictionary, PdfFontTextDecoder> FontDecoders
		{
			get { return this.fontDecoders; }
		}

		internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetricsCache
		{
			get { return this.fontMetrics; }
		}

		internal HashSet<PdfCosStream> FormsInProgress
		{
			get { return this.formsInProgress; }
		}

		internal PdfEncodingCollection FontEncodings
		{
			get { return this.encodings; }
			set { this.encodings = value; }
		}

		internal PdfTextExtractionOptions ExtractionOptions
		{
			get { return this.extractionOptions; }
			set { this.extractionOptions = value; }
		}
	}
}
