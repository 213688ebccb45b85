namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents flags that determines content that should be loaded or not when PDF file is opened.
	/// Disabling of content might increase performance and decrease memory usage.
	/// </summary>
	public class PdfDocumentFeatures
	{
		/// <summary>
		/// Fields not assigned in a constructor keep the bool default of false.
		/// </summary>
		bool enablePages;
		bool enablePageGraphics;
		bool enablePageAnnotations;
		bool enableDocumentOutline;
		bool enableDocumentFormFields;
		bool enableDocumentJavaScriptBlocks;
		bool enableDocumentFileAttachments;
		bool enableDocumentNamedDestinations;
		bool printBitmap;
		bool reduceContext;
		/// <summary>
		/// Initializes a new instance of the PdfDocumentFeatures class.
		/// </summary>
		public PdfDocumentFeatures()
		{
			// Only pages start enabled here. Every other flag keeps the default false, so a new
			// instance loads page objects but no graphics, annotations, outline, form fields,
			// scripts, attachments or named destinations until the caller turns them on.
			this.printBitmap = false;
			this.reduceContext = false;
			this.enablePages = true;
		}
		/// <summary>
		/// Initializes a new instance of the PdfDocumentFeatures class.
		/// </summary>
		/// <param name="loadAllContent">Specifies if all content should be loaded when PDF file is opened.</param>
		internal PdfDocumentFeatures(bool loadAllContent)
		{
			// Every flag, including the internal ones, takes the same value. Passing true enables
			// all content. Passing false disables everything, even pages, which differs from the
			// public constructor where pages stay on.
			this.enableDocumentFileAttachments = loadAllContent;
			this.enableDocumentFormFields = loadAllContent;
			this.enableDocumentJavaScriptBlocks = loadAllContent;
			this.enableDocumentNamedDestinations = loadAllContent;

			this.enableDocumentOutline = loadAllContent;

			// PrintBitmap and ReduceContext follow loadAllContent as well, so a load-all instance
			// also has both of these set.
			this.reduceContext = loadAllContent;
			this.printBitmap = loadAllContent;
			this.enablePageAnnotations = loadAllContent;
			this.enablePageGraphics = loadAllContent;

			// Pages are set last, but the order has no effect because each assignment is
			// independent.
			this.enablePages = loadAllContent;
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF file pages should be loaded or not.
		/// </summary>
		public bool EnablePages
		{
			get
			{
				return enablePages;
			}
			set
			{
				enablePages = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF file page graphics should be loaded or not.
		/// </summary>
		public bool EnablePageGraphics
		{
			get
			{
				return enablePageGraphics;
			}
			set
			{
				enablePageGraphics = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF file page annotations should be loaded or not.
		/// </summary>
		public bool EnablePageAnnotations
		{
			get
			{
				return enablePageAnnotations;
			}
			set
			{
				enablePageAnnotations = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF document outline (bookmarks) should be loaded or not.
		/// </summary>
		public bool EnableDocumentOutline
		{
			get
			{
				return enableDocumentOutline;
			}
			set
			{
				enableDocumentOutline = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF document form fields should be loaded or not.
		/// </summary>
		public bool EnableDocumentFormFields
		{
			get
			{
				return enableDocumentFormFields;
			}
			set
			{
				enableDocumentFormFields = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF document JavaScript blocks should be loaded or not.
		/// </summary>
		public bool EnableDocumentJavaScriptBlocks
		{
			get
			{
				return enableDocumentJavaScriptBlocks;
			}
			set
			{
				enableDocumentJavaScriptBlocks = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF document file attachments should be loaded or not.
		/// </summary>
		public bool EnableDocumentFileAttachments
		{
			get
			{
				return enableDocumentFileAttachments;
			}
			set
			{
				enableDocumentFileAttachments = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether PDF document named destinations should be loaded or not.
		/// </summary>
		public bool EnableDocumentNamedDestinations
		{
			get
			{
				return enableDocumentNamedDestinations;
			}
			set
			{
				enableDocumentNamedDestinations = value;
			}
		}
		/// <summary>
		/// This is internal, so library users cannot change it directly. It changes only through
		/// the internal constructor or internal code.
		/// </summary>
		internal bool PrintBitmap
		{
			get
			{
				return printBitmap;
			}
			set
			{
				printBitmap = value;
			}
		}
		/// <summary>
		/// This is internal like PrintBitmap. The public constructor sets it to false.
		/// </summary>
		internal bool ReduceContext
		{
			get
			{
				return reduceContext;
			}
			set
			{
				reduceContext = value;
			}
		}
	}
}
