using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Screen annotation (PDF 1.5).
	/// </summary>
	/// <remarks>
	/// <para>In PDF 1.5 screen annotation is not fully documented and actually only used to show media clips.</para>
	/// </remarks>
	public class PdfScreenAnnotation : PdfAnnotation
	{
		/// <summary>
		/// Media clip action.
		/// </summary>
		private PartitionToken renditionAction;

		/// <summary>
		/// Icon of the annotation.
		/// </summary>
		private PdfFormXObject placeholderForm;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfScreenAnnotation"/> class.
		/// </summary>
		public PdfScreenAnnotation()
		{
			this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Screen;
			this.annotationType = PdfAnnotationType.Screen;

			// The whole action chain is built up front so the media setters can follow it without
			// null checks down to ProcessQueue.
			this.renditionAction = new PartitionToken();
			// The action points back to this annotation.
			this.renditionAction.PrintBitmap = this;
			this.renditionAction.ReplaceDeployment = new AssistantLayout();
			this.renditionAction.ReplaceDeployment.DeployIcon = new AspectCollection();
			this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon = new FileSpecification();
			this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.EmbeddedFiles = new EmbeddedFileDictionary();
			this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.EmbeddedFiles.File = new EmbeddedFile();

			// The action dictionary is stored as the A entry so it is saved with the annotation.
			this.AnnotationDictionary[PdfNames.A] = this.renditionAction.CosAction;
		}

                /// <summary>
                /// Initializes a new instance of the <see cref="PdfScreenAnnotation"/> class.
                /// </summary>
                /// <param name="currentUrl">Annotation dictionary.</param>
                internal PdfScreenAnnotation(PdfCosDictionary currentUrl)
                                : base(currentUrl)
		{
			this.annotationType = PdfAnnotationType.Screen;

			// When the dictionary has no A entry, renditionAction stays null. The media getters
			// then return their defaults and the setters do nothing.
			PdfCosDictionary jsObject = currentUrl[PdfNames.A] as PdfCosDictionary;

			if (jsObject != null)
			{
				this.renditionAction = new PartitionToken(jsObject);
				this.renditionAction.PrintBitmap = this;
			}

			PdfCosDictionary mkObject = currentUrl[PdfNames.MK] as PdfCosDictionary;

			if (mkObject != null)
			{
				PdfCosStream appearanceStreamObject = mkObject[PdfNames.I] as PdfCosStream;

				if (appearanceStreamObject != null)
				{
					// An existing MK /I icon stream is wrapped so that Placeholder returns it.
					this.placeholderForm = new PdfFormXObject(appearanceStreamObject);
				}
			}

			// A loaded appearance is kept. CreateAppearanceStream then only updates its Matrix and does not
			// redraw it.
			if (this.appearance != null)
			{
				this.isStandardAppearance = false;
			}
		}

		/// <summary>
		/// Gets or sets annotation's icon label text.
		/// </summary>
		public string Title
		{
			get
			{
				// Returns an empty string when there is no T entry.
				return this.AnnotationDictionary.GetKeyValueAsString("/T", "");
			}

			set
			{
				if (value != null)
				{
					this.AnnotationDictionary[PdfNames.T] = new PdfCosString(value);
				}
				else
				{
					// Assigning null removes the T entry.
					this.AnnotationDictionary[PdfNames.T] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the media clip data dictionary.
		/// </summary>
		public byte[] MoviePayload
		{
			get
			{
				byte[] clone = null;

				if (this.renditionAction != null)
				{
					clone = this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.EmbeddedFiles.File.Data;
				}

				return clone;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("MoviePayload", "MoviePayload cannot be null.");
				}

				if (this.renditionAction != null)
				{
					this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.EmbeddedFiles.File.Data = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets MIME type for the in-memory media clip data.
		/// </summary>
		public string MimeType
		{
			get
			{
				string insertPath = null;

				if (this.renditionAction != null)
				{
					insertPath = this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.EmbeddedFiles.File.MimeType;
				}

				return insertPath;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
				}

				if (this.renditionAction != null)
				{
					// The MIME type is written at two levels of the media chain, and the two have
					// to stay equal.
					this.renditionAction.ReplaceDeployment.DeployIcon.DeployIcon = value;
					this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.EmbeddedFiles.File.MimeType = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the annotation's icon.
		/// </summary>
		public PdfFormXObject Placeholder
		{
			get
			{
				return this.placeholderForm;
			}

			set
			{
				// Reference comparison: assigning the same icon object again does not rebuild the
				// appearance.
				if (this.placeholderForm != value)
				{
					this.placeholderForm = value;

					if (this.placeholderForm != null)
					{
						PdfCosDictionary queuePointer = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

						if (queuePointer == null)
						{
							queuePointer = new PdfCosDictionary();
							this.AnnotationDictionary[PdfNames.MK] = queuePointer;
						}

						queuePointer[PdfNames.I] = this.placeholderForm.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary divisionHandler = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

						if (divisionHandler != null)
						{
							divisionHandler[PdfNames.I] = null;

							// The MK dictionary is removed once removing the icon has left it
							// empty.
							if (divisionHandler.Count == 0)
							{
								this.AnnotationDictionary[PdfNames.MK] = null;
							}
						}
					}

					// Setting an icon switches to a generated appearance and replaces any
					// appearance that was loaded.
					this.isStandardAppearance = true;
					this.CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets flag specifying whether the movie player for the media clip should have user interface. Default value: false.
		/// </summary>
		public bool ShowMoviePlayerUserInterface
		{
			get
			{
				bool wasUpdate = false;

				if (this.renditionAction != null)
				{
					wasUpdate = this.renditionAction.ReplaceDeployment.SaveIcon;
				}

				return wasUpdate;
			}

			set
			{
				if (this.renditionAction != null)
				{
					this.renditionAction.ReplaceDeployment.SaveIcon = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the media clip duration in seconds (as a positive real number), or -1 if no duration is specified.
		/// </summary>
		public double Duration
		{
			get
			{
				double clone = -1;

				if (this.renditionAction != null)
				{
					clone = this.renditionAction.ReplaceDeployment.ReduceTemplate;
				}

				return clone;
			}

			set
			{
				if (this.renditionAction != null)
				{
					this.renditionAction.ReplaceDeployment.ReduceTemplate = value;
				}
			}
		}

        internal override void CreateAppearanceStream()
        {
            if (this.isStandardAppearance)
            {
                if (this.placeholderForm != null)
                {
                    double width = 0;
                    double height = 0;

                    // The rectangle is used first, then VisualRectangle. If both are null, the
                    // size is 0x0.
                    if (this.RawRectangle != null)
                    {
                        width = this.RawRectangle.Width;
                        height = this.RawRectangle.Height;
                    }
                    else if (this.VisualRectangle != null)
                    {
                        width = this.VisualRectangle.Width;
                        height = this.VisualRectangle.Height;
                    }

                    PdfAnnotationAppearance updateResource = new PdfAnnotationAppearance(width, height);
                    // The icon is stretched to fill the whole appearance area.
                    updateResource.Graphics.DrawFormXObject(this.placeholderForm, 0, 0, updateResource.Width, updateResource.Height);
                    this.NormalAppearance = updateResource;
                }
                else
                {
                    // With no icon, the generated appearance is removed.
                    this.NormalAppearance = null;
                }
            }
            else
            {
                PdfCosArray matrix = this.CreateRotationMatrix();
                // A loaded appearance only has its Matrix refreshed; its content is never changed
                // here.
                this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }

		/// <summary>
		/// Gets or sets the file for the media clip data.
		/// </summary>
		/// <remarks>
		/// <para>Media can be specified only with its file name or full file path dependent on how you want Adobe Acrobat to open it.</para>
		/// <para>Remove values from the File, T, F and Dos properties of specification to specify in-memory media otherwise media with file name or path will be used.</para>
		/// </remarks>
		public string MovieFile
		{
			get
			{
				// Returns an empty string rather than null when there is no media action.
				string insertPath = "";

				if (this.renditionAction != null)
				{
					insertPath = this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.FileName;
				}

				return insertPath;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("MovieFile", "MovieFile cannot be null or empty.");
				}

				if (this.renditionAction != null)
				{
					string file = value;
					// The same path is written to three levels of the media chain so they stay
					// consistent.
					this.renditionAction.ReplaceDeployment.DeployIcon.SaveIcon.FileName = file;
					this.renditionAction.ReplaceDeployment.ProcessQueue = file;
					this.renditionAction.ReplaceDeployment.DeployIcon.ProcessQueue = file;
				}
			}
		}
	}
}
