/*
 * Supplies a fixed set of named spot colours as static properties, each built fresh on every read
 * rather than stored. Each getter runs the same three steps. It creates an exponential tint
 * function and puts four full-tint values in its C1 array. It wraps that function, with a colorant
 * name, in a separation colour space. It then hands that colour space to the constructor, which
 * passes it unchanged to PdfSeparationColor. The getters share no state and differ only in the C1
 * numbers and the colorant string.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a standard solid-tone color to be used as Separation with unique colorant name.
    /// </summary>
    public partial class PdfPantoneColor : PdfSeparationColor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPantoneColor"/> class in the given separation color space.
        /// </summary>
        /// <param name="colorSpace">Separation color space naming the Pantone colorant.</param>
        public PdfPantoneColor(PdfSeparationColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets the Pantone802 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE802
        {
            // Runs on every read and allocates a new function, colour space and colour each time.
            // Two reads of the same property therefore give distinct objects, and changing one
            // leaves the other untouched.
            get
            {
                // Every getter passes the same true here, so all colours in this class share
                // whatever setup that flag selects.
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // In the exponential form C0 + t^N·(C1 − C0) used by PDF Type 2 functions, C1 is
                // the output at full tint t = 1, so these four numbers are the colour at 100%.
                // Entries ending in f are float literals widened to double, so 0.35f is stored as
                // about 0.3499999940 rather than the double 0.35.
                exparams.C1 = new double[] { 0.35f, 0, 0.6f, 0 };

                // A new colour space object per read; nothing is kept on the class between calls.
                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 802 C";
                // The tint transform maps one tint value to as many outputs as C1 has entries.
                // That count of four must equal the component count of the alternate space the
                // outputs feed.
                colSpace.TintTransform = exparams;

                // The colour space is fully configured before it reaches the constructor, so the
                // new colour is never built around a half-set space.
                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone803 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE803
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Only the third entry is non-zero, so at full tint this colour lies wholly in one
                // component, at 0.7f, which widens to about 0.6999999881.
                exparams.C1 = new double[] { 0, 0, 0.7f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                // Each getter uses its own colorant string; two getters sharing a name would
                // denote the same device colorant.
                colSpace.Colorant = "PANTONE 803 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone804 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE804
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Mixes a zero first and last entry with two widened floats, 0.2f and 0.35f, in
                // the middle.
                exparams.C1 = new double[] { 0, 0.2f, 0.35f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 804 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone805 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE805
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // 0.4f widens to about 0.4000000060. The unsuffixed 0.25 is already a double and
                // stays exact.
                exparams.C1 = new double[] { 0, 0.4f, 0.25, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 805 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone806 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE806
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // All four entries are plain doubles here, so 0.5 is stored exactly and no
                // widening occurs.
                exparams.C1 = new double[] { 0, 0.5, 0, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 806 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone807 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE807
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Combines a widened 0.15f with an exact double 0.75; the array type is double[],
                // so both forms are accepted in one initializer.
                exparams.C1 = new double[] { 0.15f, 0.75, 0, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 807 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone808 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE808
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                exparams.C1 = new double[] { 0.8f, 0, 0.4f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 808 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone809 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE809
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // The third entry is the integer literal 1, which converts to 1.0 and is the
                // largest value any entry in this class reaches.
                exparams.C1 = new double[] { 0.1f, 0, 1, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 809 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone810 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE810
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                exparams.C1 = new double[] { 0, 0.1f, 0.35f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 810 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone811 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE811
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Two equal plain doubles, 0.25 in the second and third slots; no suffix, so both
                // are exact.
                exparams.C1 = new double[] { 0, 0.25, 0.25, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 811 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone812 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE812
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                exparams.C1 = new double[] { 0, 0.5, 0.15f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 812 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone813 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE813
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                exparams.C1 = new double[] { 0, 0.7f, 0, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 813 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone814 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE814
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Here the first two entries are set and the last two are zero.
                exparams.C1 = new double[] { 0.55f, 0.6f, 0, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 814 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone871 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE871
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // This is the first colour in the class with a non-zero fourth entry. As a worked
                // case, if C0 were all zeros and N were 1, a tint of 0.5 would give about {0.1,
                // 0.125, 0.3, 0.125}.
                exparams.C1 = new double[] { 0.2f, 0.25, 0.6f, 0.25 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 871 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone872 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE872
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // All four entries carry the f suffix, so each one is a widened float rather than
                // an exact decimal double.
                exparams.C1 = new double[] { 0.2f, 0.3f, 0.7f, 0.15f };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 872 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone873 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE873
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                exparams.C1 = new double[] { 0.3f, 0.3f, 0.6f, 0.1f };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 873 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone874 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE874
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Mixes suffixed and unsuffixed values. 0.5 stays exact while 0.2f and 0.3f widen
                // slightly.
                exparams.C1 = new double[] { 0, 0.2f, 0.5, 0.3f };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 874 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone875 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE875
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Same shape as the colours above it, with a zero last entry and three non-zero
                // ones.
                exparams.C1 = new double[] { 0.3f, 0.4f, 0.7f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 875 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone876 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE876
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Like 875 but with larger second and third entries, 0.5 and 0.85f.
                exparams.C1 = new double[] { 0.3f, 0.5, 0.85f, 0 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 876 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone877 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE877
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Only the last of the four entries is set, so the full-tint output lies entirely
                // in that one component, at 0.4f widened.
                exparams.C1 = new double[] { 0, 0, 0, 0.4f };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 877 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8003 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8003
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // 0.20f is the same float as 0.2f; the trailing zero in the literal changes
                // nothing.
                exparams.C1 = new double[] { 0.3f, 0.25, 0.4f, 0.20f };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                // The longer four-digit code is still one colorant name; the digits are text, not
                // a number, so leading or trailing digits matter exactly as written.
                colSpace.Colorant = "PANTONE 8003 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8021 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8021
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // The fourth entry 0.25 is an exact double while 0.2f and 0.3f widen, so these
                // outputs are not all exact decimals.
                exparams.C1 = new double[] { 0, 0.2f, 0.3f, 0.25 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 8021 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8062 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8062
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Every entry is non-zero, the smallest being the widened 0.05f.
                exparams.C1 = new double[] { 0.05f, 0.35f, 0.15f, 0.25 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 8062 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8100 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8100
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Another colour with all four entries set; 0.20f again equals 0.2f.
                exparams.C1 = new double[] { 0.1f, 0.15f, 0.05f, 0.20f };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 8100 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8201 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8201
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Only the first and last entries are non-zero, both the exact double 0.25.
                exparams.C1 = new double[] { 0.25, 0, 0, 0.25 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 8201 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8281 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8281
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Matches 8201 in its zero second entry and 0.25 last entry, and adds 0.2f in the
                // third slot.
                exparams.C1 = new double[] { 0.35f, 0, 0.2f, 0.25 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                colSpace.Colorant = "PANTONE 8281 C";
                colSpace.TintTransform = exparams;

                return new PdfPantoneColor(colSpace);
            }
        }

        /// <summary>
        /// Gets the Pantone8321 C color.
        /// </summary>
        public static PdfPantoneColor PANTONE8321
        {
            get
            {
                PdfExponentialFunction exparams = new PdfExponentialFunction(true);
                // Differs from 8281 only in the first and third values, which are swapped in size:
                // 0.2f first, 0.3f third.
                exparams.C1 = new double[] { 0.2f, 0, 0.3f, 0.25 };

                PdfSeparationColorSpace colSpace = new PdfSeparationColorSpace();
                // As in every getter, the colorant string has to match the property it belongs to;
                // nothing checks the two against each other.
                colSpace.Colorant = "PANTONE 8321 C";
                colSpace.TintTransform = exparams;

                // Returns the finished colour. Adding a colour means repeating this getter's steps
                // with a new C1 array and colorant string, keeping C1 at four entries.
                return new PdfPantoneColor(colSpace);
            }
        }
    }
}
