using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;


namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color space for the pattern color.
    /// </summary>
    public class PdfPatternColorSpace : PdfColorSpace
    {
        private PdfPattern colorSpacePattern;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPatternColorSpace"/> class.
        /// </summary>
        /// <param name="pattern">PdfShadingPattern or PdfTilingPattern</param>
        public PdfPatternColorSpace(PdfPattern pattern) : base(new PdfCosArray())
        {
            // The pattern is stored by reference, so later changes to it show through this space.
            this.colorSpacePattern = pattern;
            // The type and the SCN and scn operators make fills and strokes in this space paint
            // with the pattern.
            type = PdfColorSpaceType.Pattern;
            strokeOperator = "SCN";
            fillOperator = "scn";

            // The order matters: Pattern must be the array's first element. DeviceRGB follows as
            // the underlying space of the pattern.
            this.PatternArray.Add(Mivoza.Pdf.Core.PdfNames.Pattern);
            this.PatternArray.Add(Mivoza.Pdf.Core.PdfNames.DeviceRGB);
        }

        /// <summary>
        /// This property reads the same array passed to the base constructor, so adding to it
        /// changes the colour space's contents. It is null if ColorSpaceCosObject is not a PdfCosArray.
        /// </summary>
        internal PdfCosArray PatternArray
        {
            get
            {
                return this.ColorSpaceCosObject as PdfCosArray; 
            }
        }

        /// <summary>
        /// Gets the PdfShadingPattern or PdfTilingPattern.
        /// </summary>
        public PdfPattern Pattern
        {
            get
            {
                return this.colorSpacePattern;
            }
        }

        /// <summary>
        /// The argument is ignored. Every call returns a new pattern colour bound to this space.
        /// </summary>
        internal override PdfColor CreateColor(double[] currentUrl)
        {
            return new PdfPatternColor(this);
        }
    }
}
