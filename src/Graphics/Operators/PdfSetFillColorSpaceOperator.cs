/*
 * Models a fill color space operator that writes a color space name. When a color space object has
 * been newly assigned, it also registers that object under the same name in the resources of the
 * surrounding content stream container. The name is the only operand. The ColorSpace property and
 * its change flag decide whether the resource dictionaries are touched, and that happens only
 * inside WriteOperatorTo when a Context is present.
 */
using Mivoza.Pdf.Core;
using System;
using Mivoza.Pdf.Core.Cos;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetFillColorSpaceOperator : PdfContentStreamOperator
	{
        public PdfSetFillColorSpaceOperator() : base(PdfContentStreamOperatorType.SetFillColorSpace)
		{
		}

        
		public PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetFillColorSpace)
		{
			this.colorSpaceID = colorSpaceID;
		}

        
		internal PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace) : this(colorSpaceID)
		{
			this.colorSpace = colorSpace;
		}

		
		private PdfCosName colorSpaceID;
		/// <summary>
		/// Only the ColorSpace setter assigns this flag; the constructors leave it false. A color
		/// space passed to the internal constructor is therefore registered on write only after
		/// ColorSpace is assigned again with a different value.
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
				// The old value is compared before the new one is stored. Assigning X and then X
				// again leaves the flag false, so only an actual change leads to registration.
				this.colorSpaceChanged = (value != this.colorSpace);
				this.colorSpace = value;
			}
		}

        internal override void WriteOperatorTo(Stream stream)
        {
            // Without a name nothing is written at all, not even the base output, and no resources
            // are touched.
            if (this.colorSpaceID != null)
            {
                FileHelper.BatchBuildStream(stream, this.colorSpaceID.Value);
                stream.WriteByte(32);
                base.WriteOperatorTo(stream);
                if (this.colorSpaceChanged && this.colorSpace != null && this.Context != null)
                {
                    // The as cast turns both a missing entry and an entry of another type into
                    // null. Either case gets a fresh dictionary stored in place, so a
                    // non-dictionary Resources entry is replaced. The ColorSpace sub-dictionary
                    // below is handled the same way.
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
                    // Any existing entry under this name is overwritten. The flag is not cleared
                    // here, so every later write repeats the registration.
                    colorSpaces[this.colorSpaceID] = this.colorSpace.ColorSpaceCosObject;
                }
            }
		}
	}
}
