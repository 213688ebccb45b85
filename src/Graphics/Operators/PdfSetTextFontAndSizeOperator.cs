/*
 * Models a text font and size operator that writes a font name and a size. It can also register an
 * assigned font object in the container's Font resources under that name. Output order is name,
 * space, size, then base output. Registration happens afterwards, only when the Font property was
 * changed to a non-null value and a Context exists.
 */
using Mivoza.Pdf.Core;
using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetTextFontAndSizeOperator : PdfContentStreamOperator
	{
		public PdfSetTextFontAndSizeOperator() : base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
		}

		
		public PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize) : base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
			this.fontID = fontID;
			this.fontSize = fontSize;
		}

		
		internal PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize, PdfFont font) : this(fontID, fontSize)
		{
			this.font = font;
		}

		
		private PdfCosName fontID;
		private double fontSize;
		/// <summary>
		/// Only the Font setter sets this flag. A font passed to the internal constructor leaves it
		/// false and is not registered on write unless Font is reassigned to a different value.
		/// </summary>
		private bool fontChanged;
		private PdfFont font;
		
		
		public PdfCosName FontID
		{
			get
			{
				return this.fontID;
			}
			set
			{
				if ((value == null))
				{
					throw new ArgumentNullException("FontID");
				}
				this.fontID = value;
			}
		}

		public double FontSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				this.fontSize = value;
			}
		}

        public PdfFont Font
		{
			get
			{
				return this.font;
			}
			set
			{
				// The new font is compared with the current one before it is stored. Reassigning
				// the same font clears the flag, so a change followed by a repeat assignment skips
				// registration.
				this.fontChanged = (value != this.font);
				this.font = value;
			}
		}
        internal override void WriteOperatorTo(Stream stream)
        {
            // Without a font name nothing is written, and the size is not written either.
            if (this.fontID != null)
            {
                FileHelper.BatchBuildStream(stream, this.fontID.Value);
                stream.WriteByte(32);
                // The size is written as given, with no range check, so zero or negative sizes
                // pass through.
                FileHelper.WriteDoubles(stream, new double[]
				{
					this.fontSize
				});
                base.WriteOperatorTo(stream);
                if (this.fontChanged && this.font != null)
                {
                    if (this.Context != null)
                    {
                        // The as cast makes a missing Resources entry, or one that is not a
                        // dictionary, null, and a new dictionary then takes its place. The Font
                        // sub-dictionary is handled the same way.
                        PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                        if (resources == null)
                        {
                            resources = new PdfCosDictionary();
                            this.Context.ContentStreamContainer[PdfNames.Resources] = resources;
                        }
                        PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
                        if (fonts == null)
                        {
                            fonts = new PdfCosDictionary();
                            resources[PdfNames.Font] = fonts;
                        }
                        // Any existing font under this name is overwritten. The flag is not reset,
                        // so repeated writes register the font again.
                        fonts[this.fontID] = this.font.FontCosDictionary;
                    }
                }
            }
		}
	}
}
