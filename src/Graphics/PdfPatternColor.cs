namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a pattern color using Pattern color space.
    /// </summary>
    public class PdfPatternColor : PdfColor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPatternColor"/> class.
        /// </summary>
        /// <param name="colorSpace">Pattern color space.</param>
        public PdfPatternColor(PdfPatternColorSpace colorSpace)
            : base(colorSpace)
        {

        }

        /// <summary>
        /// Determines whether the specified Pattern color is equal to the active instance.
        /// </summary>
        /// <param name="obj">Pattern color for comparison.</param>
        public override bool Equals(object obj)
        {
            // A null argument or an object of another type gives false.
            PdfPatternColor color = obj as PdfPatternColor;

            if (color == null)
            {
                return false;
            }

            // Colour spaces are compared with the operator !=, so two separately built pattern
            // spaces count as different colours.
            if (this.ColorSpace != color.ColorSpace)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the hash code for the current instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Equals compares colour spaces, but the hash code comes from the base class. Any
            // change to Equals must keep equal objects giving equal hash codes.
            return base.GetHashCode();
        }

        internal override int WriteComponents(double[] currentUrl, int dataMap)
        {
            // Always returns 0 and ignores both arguments.
            return 0;
        }

        /// <summary>
        /// Copies the active object's instance and returns it in a new object.
        /// </summary>
        public override PdfColor Copy()
        {
            // The new colour shares this colour's colour space and pattern, and neither is
            // duplicated. A colour space that is not a pattern space becomes null after the
            // as-cast.
            return new PdfPatternColor(this.ColorSpace as PdfPatternColorSpace);
        }
    }
}
