/*
 * Models a stroke color space operator that writes a color space name. On write, it can also store
 * an assigned color space object in the container's resources under that name. Registration
 * requires a name, a ColorSpace that was changed through its setter, and a non-null Context, in
 * that order of checks. The missing Resources and ColorSpace dictionaries are created as needed.
 */
using Mivoza.Pdf.Core;
using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetStrokeColorSpaceOperator : PdfContentStreamOperator
	{
		public PdfSetStrokeColorSpaceOperator() : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
		}

		
		public PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
			this.colorSpaceID = colorSpaceID;
		}

		
		internal PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace) : this(colorSpaceID)
		{
			this.colorSpace = colorSpace;
		}

		
		private PdfCosName colorSpaceID;
		/// <summary>
		/// Only the ColorSpace setter changes this flag. A color space given to the internal
		/// constructor leaves it false, so that object is not registered until ColorSpace is
		/// reassigned to a different value.
		/// </summary>
		private bool colorSpaceChanged;
		private PdfColorSpace colorSpace;
		
		public PdfCosName ColorSpaceID
		{
			get
			{
				return this.colorSpaceID;
			}
			set
			{
				if ((value == null))
				{
					throw new ArgumentNullException("ColorSpaceID");
				}
				else
				{
					this.colorSpaceID = value;
				}
			}
		}

        public PdfColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
			set
			{
				// The flag reflects only the most recent assignment. Setting Y after X makes it
				// true, but setting Y again makes it false, which cancels registration.
				this.colorSpaceChanged = (value != this.colorSpace);
				this.colorSpace = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // With a null name nothing is written or registered.
            if ((this.colorSpaceID != null))
            {
                FileHelper.BatchBuildStream(stream, this.colorSpaceID.Value);
                stream.WriteByte(32);
                base.WriteOperatorTo(stream);
                if (this.colorSpaceChanged && this.colorSpace != null)
                {
                    if (this.Context != null)
                    {
                        // A Resources entry that is missing, or not a dictionary, becomes null
                        // through the as cast and is replaced by a new empty dictionary. The
                        // ColorSpace sub-dictionary gets the same treatment.
                        PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                        if (resources == null)
                        {
                            resources = new PdfCosDictionary();
                            this.Context.ContentStreamContainer[PdfNames.Resources] = resources;
                        }
                        PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (colorSpaces == null)
                        {
                            colorSpaces = new PdfCosDictionary();
                            resources[PdfNames.ColorSpace] = colorSpaces;
                        }
                        // The entry under this name is replaced if one exists. The flag stays set
                        // afterwards, so each further write stores the object again.
                        colorSpaces[this.colorSpaceID] = this.colorSpace.ColorSpaceCosObject;
                    }
                }
            }
		}
	}
}
